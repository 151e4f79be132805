// Plain stand-in for Unity's Input (touch, mouse position, keys), Touch, TouchPhase and KeyCode,
// written from the game's callers. PressKey, SetTouch and ReleaseTouch are the host's controls.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { Escape = 27 }

    public enum TouchPhase { Began, Moved, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();
        static Touch touch;
        static bool touching;

        public static int touchCount => touching ? 1 : 0;
        public static Vector3 mousePosition { get; private set; }

        public static Touch GetTouch(int _index) => touch;
        public static bool GetKeyUp(KeyCode _key) => released.Contains(_key);

        /// <summary>Stand-in: GetKeyUp(_key) is true during the next frame only.</summary>
        public static void PressKey(KeyCode _key) { pending.Add(_key); }

        /// <summary>Stand-in: one finger down from now on; mousePosition follows it.</summary>
        public static void SetTouch(Vector2 _position, TouchPhase _phase)
        {
            touch = new Touch { position = _position, phase = _phase };
            touching = true;
            mousePosition = _position;
        }

        /// <summary>Stand-in: no finger.</summary>
        public static void ReleaseTouch() { touching = false; }

        internal static void BeginFrame()
        {
            released.UnionWith(pending);
            pending.Clear();
        }

        internal static void EndFrame() { released.Clear(); }

        internal static void Reset()
        {
            pending.Clear();
            released.Clear();
            touching = false;
            mousePosition = Vector3.zero;
        }
    }
}
