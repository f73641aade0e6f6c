// Stand-in for UnityEngine.Time (Unity engine): game time advanced by the frame loop (Engine.Step).
// realtimeSinceStartup counts the frames' unscaled time, not the wall clock, so runs repeat.
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD;
        internal static double realtime;

        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float time
        {
            get { return (float)timeD; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)realtime; }
        }

        public static int frameCount { get; private set; }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale { get; set; } = 1f;

        internal static void ResetState()
        {
            timeD = 0;
            realtime = 0;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            frameCount = 0;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            timeD += deltaTime;
            realtime += dt;
        }
    }
}
