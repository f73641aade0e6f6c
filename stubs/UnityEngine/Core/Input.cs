// Stand-in for UnityEngine.Input, Touch and TouchPhase (Unity engine): one finger that is also mouse
// button 0. The host's handles (HostDown, HostMove, HostUp, HostPoint) queue presses; each frame
// takes the next one, so a press, a move and a release each show in a frame of their own.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
    }

    public struct Touch
    {
        public Vector2 position { get; set; }

        public Vector2 deltaPosition { get; set; }

        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly Queue<(TouchPhase phase, Vector2 at)> pending = new Queue<(TouchPhase, Vector2)>();
        private static bool hostFingerDown;
        private static bool touching;
        private static Touch touch;
        private static bool buttonDown;
        private static bool buttonUp;
        
        public static Vector3 mousePosition { get; private set; }

        public static int touchCount
        {
            get { return touching ? 1 : 0; }
        }

        public static Touch[] touches
        {
            get { return touching ? new[] { touch } : new Touch[0]; }
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && buttonDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && buttonUp;
        }

        // Host handle: a finger goes down at screen pixel (x, y).
        public static void HostDown(float x, float y)
        {
            hostFingerDown = true;
            Queue(TouchPhase.Began, x, y);
        }

        // Host handle: the finger moves; with no finger down only the pointer moves.
        public static void HostMove(float x, float y)
        {
            if (hostFingerDown)
            {
                Queue(TouchPhase.Moved, x, y);
            }
            else
            {
                mousePosition = new Vector3(x, y, 0f);
            }
        }

        // Host handle: the finger lifts.
        public static void HostUp(float x, float y)
        {
            if (hostFingerDown)
            {
                hostFingerDown = false;
                Queue(TouchPhase.Ended, x, y);
            }
        }

        // Host handle: puts the pointer at (x, y) at once, without pressing.
        public static void HostPoint(float x, float y)
        {
            mousePosition = new Vector3(x, y, 0f);
        }

        private static void Queue(TouchPhase phase, float x, float y)
        {
            mousePosition = new Vector3(x, y, 0f);
            pending.Enqueue((phase, new Vector2(x, y)));
        }

        internal static void ResetState()
        {
            pending.Clear();
            hostFingerDown = touching = buttonDown = buttonUp = false;
            touch = default;
            mousePosition = Vector3.zero;
        }

        // At the start of a frame: last frame's press or move turns Stationary, a release ends the
        // touch, then the next queued press, move or release applies.
        internal static void Advance()
        {
            buttonDown = buttonUp = false;
            if (touching && touch.phase == TouchPhase.Ended)
            {
                touching = false;
            }
            else if (touching)
            {
                touch.phase = TouchPhase.Stationary;
                touch.deltaPosition = Vector2.zero;
            }
            if (pending.Count == 0)
            {
                return;
            }
            var (phase, at) = pending.Dequeue();
            if (phase == TouchPhase.Began)
            {
                touching = buttonDown = true;
                touch = new Touch { position = at, phase = TouchPhase.Began };
            }
            else if (touching)
            {
                touch.deltaPosition = at - touch.position;
                touch.position = at;
                touch.phase = phase;
                buttonUp = phase == TouchPhase.Ended;
            }
        }
    }
}
