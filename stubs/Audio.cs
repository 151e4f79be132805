// Plain stand-in for Unity's audio (AudioSource, AudioClip, AudioListener), written from the
// game's callers: nothing is heard; a source keeps the clips it played (stand-in `played`).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;
        public AudioClip clip { get; set; }

        /// <summary>Stand-in: every clip Play/PlayOneShot played; a null clip is ignored.</summary>
        [NonSerialized] public List<AudioClip> played = new List<AudioClip>();

        public void Play()
        {
            if (clip != null) played.Add(clip);
        }

        public void Stop() { }

        public void PlayOneShot(AudioClip _clip)
        {
            if (_clip != null) played.Add(_clip);
        }
    }
}
