// Stand-in for UnityEngine.Rendering.SplashScreen (Unity engine): there is no splash screen here, so
// it has always finished.
namespace UnityEngine.Rendering
{
    public static class SplashScreen
    {
        public static bool isFinished
        {
            get { return true; }
        }
    }
}
