// Plain stand-in for TextMesh Pro's TextMeshProUGUI (namespace TMPro), written from the game's
// callers: the text and colour are kept.
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        public string text { get; set; } = "";
    }
}
