// Stand-in for UnityEngine.GUI (Unity IMGUI): buttons, the skin and the transform matrix. Nothing
// is drawn and no pointer hits a rectangle: a button returns true in the OnGUI pass after the host
// tapped its label, and the labels drawn in each pass are recorded for the host's `show`.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        public delegate void WindowFunction(int id);

        private static GUISkin currentSkin = new GUISkin();
        private static List<string> pendingTaps = new List<string>();
        private static List<string> armedTaps = new List<string>();
        private static List<string> passLabels = new List<string>();
        private static List<string> lastLabels = new List<string>();

        public static GUISkin skin
        {
            get { return currentSkin; }
            set { currentSkin = value ?? new GUISkin(); }
        }

        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static bool Button(Rect position, string text)
        {
            return Press(text);
        }

        // Dragging needs a pointer on the window's title bar; no pointer drags windows here.
        public static void DragWindow()
        {
        }

        // Host handle: the next OnGUI pass's first button labelled `label` returns true, once.
        public static void HostTap(string label)
        {
            pendingTaps.Add(label);
        }

        // Host handle: the button and label texts drawn in the last complete OnGUI pass, in drawing order.
        public static IReadOnlyList<string> LastLabels
        {
            get { return lastLabels; }
        }

        // Records a drawn button and tells whether a tap on it is due in this pass.
        internal static bool Press(string label)
        {
            passLabels.Add(label);
            return armedTaps.Remove(label);
        }

        internal static void RecordLabel(string text)
        {
            passLabels.Add(text);
        }

        // Called by the frame loop before OnGUI is sent: the taps made since the last pass are due now.
        internal static void BeginPass()
        {
            armedTaps = pendingTaps;
            pendingTaps = new List<string>();
            passLabels = new List<string>();
            matrix = Matrix4x4.identity;
        }

        // Called by the frame loop after OnGUI: taps on buttons that were not drawn lapse.
        internal static void EndPass()
        {
            armedTaps.Clear();
            lastLabels = passLabels;
            passLabels = new List<string>();
        }

        internal static void ResetState()
        {
            currentSkin = new GUISkin();
            matrix = Matrix4x4.identity;
            pendingTaps = new List<string>();
            armedTaps = new List<string>();
            passLabels = new List<string>();
            lastLabels = new List<string>();
        }
    }
}
