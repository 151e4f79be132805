// Plain stand-in for Unity's UnityEngine.Video.VideoPlayer, written from the game's callers:
// nothing is played.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public void Prepare() { }
    }
}
