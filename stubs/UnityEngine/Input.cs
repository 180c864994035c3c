// Unity stand-in: Input reads what the host program or a test feeds in (internal Feed* members);
// a key or button release lasts one frame, touches until the frame they are read in ends.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> _keysUp = new HashSet<KeyCode>();
        static readonly HashSet<int> _mouseButtonsUp = new HashSet<int>();
        static readonly HashSet<int> _mouseButtonsDown = new HashSet<int>();
        static Touch[] _touches = new Touch[0];

        public static Vector3 mousePosition { get; internal set; }

        public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }

        public static int touchCount { get { return _touches.Length; } }

        public static Touch GetTouch(int index)
        {
            return _touches[index];
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return _keysUp.Contains(key);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return _mouseButtonsUp.Contains(button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return _mouseButtonsDown.Contains(button);
        }

        internal static void FeedKeyUp(KeyCode key)
        {
            _keysUp.Add(key);
        }

        internal static void FeedMouseButton(int button, bool down, Vector3 position)
        {
            mousePosition = position;
            (down ? _mouseButtonsDown : _mouseButtonsUp).Add(button);
        }

        internal static void FeedTouches(params Touch[] touches)
        {
            _touches = touches;
        }

        internal static void EndFrame()
        {
            _keysUp.Clear();
            _mouseButtonsUp.Clear();
            _mouseButtonsDown.Clear();
            _touches = new Touch[0];
        }
    }
}
