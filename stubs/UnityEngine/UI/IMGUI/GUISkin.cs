// Stand-in for UnityEngine.GUISkin and GUIStyle (Unity IMGUI): the styles the scripts resize.
// Nothing is drawn, so a style only keeps its font size (0, the font's own size, by default).
namespace UnityEngine
{
    public class GUIStyle
    {
        public int fontSize { get; set; }
    }

    public class GUISkin
    {
        public GUIStyle box { get; set; } = new GUIStyle();
        public GUIStyle button { get; set; } = new GUIStyle();
        public GUIStyle toggle { get; set; } = new GUIStyle();
        public GUIStyle label { get; set; } = new GUIStyle();
        public GUIStyle window { get; set; } = new GUIStyle();
    }
}
