// Stands in for Unity's Input and Touch; not Unity itself. The host sets what each frame sees.
using System.Collections.Generic;

namespace UnityEngine
{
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
        public int fingerId { get; internal set; }
        public Vector2 position { get; internal set; }
        public Vector2 deltaPosition { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    public static class Input
    {
        internal static bool held, wasHeld;
        internal static Vector3 lastMousePosition;
        internal static readonly List<Touch> touches = new List<Touch>();

        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount => touches.Count;

        /// <summary>
        /// Only button 0 ever reads as pressed in this stub; Unity also reports the right and
        /// middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && held && !wasHeld;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonUp(int button) => button == 0 && !held && wasHeld;

        public static Touch GetTouch(int index) => touches[index];

        // The mouse's move since the last frame, in pixels times 0.1.
        public static float GetAxis(string axisName)
        {
            Vector3 move = (mousePosition - lastMousePosition) * 0.1f;
            if (axisName == "Mouse X") return move.x;
            if (axisName == "Mouse Y") return move.y;
            throw new System.ArgumentException("Input Axis " + axisName + " is not set up");
        }
    }
}
