// Stand-in for UnityEngine.GUILayout and GUILayoutOption (Unity IMGUI): the automatic-layout
// controls. Nothing is drawn, so no layout is computed: buttons and labels behave as GUI's do
// (tapped by label, recorded per pass), and a window calls its function at once and keeps its rect.
namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal enum Kind
        {
            MaxWidth,
            MaxHeight,
        }

        internal readonly Kind kind;
        internal readonly float value;

        internal GUILayoutOption(Kind kind, float value)
        {
            this.kind = kind;
            this.value = value;
        }
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return GUI.Press(text);
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            GUI.RecordLabel(text);
        }

        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
        {
            func(id);
            return screenRect;
        }

        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static void FlexibleSpace()
        {
        }

        public static GUILayoutOption MaxWidth(float maxWidth)
        {
            return new GUILayoutOption(GUILayoutOption.Kind.MaxWidth, maxWidth);
        }

        public static GUILayoutOption MaxHeight(float maxHeight)
        {
            return new GUILayoutOption(GUILayoutOption.Kind.MaxHeight, maxHeight);
        }
    }
}
