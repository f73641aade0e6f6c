// Stand-in for UnityEngine.Screen (Unity engine): the window size in pixels, 1280x720 until
// SetResolution. The safe area is the whole screen (no notch here).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1280;

        public static int height { get; private set; } = 720;

        public static Rect safeArea
        {
            get { return new Rect(0f, 0f, width, height); }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }

        internal static void ResetState()
        {
            width = 1280;
            height = 720;
        }
    }
}
