// Stand-in for DG.Tweening.TweenExtensions (DOTween): controls on a tween. Like DOTween's, each accepts
// a null or already killed tween and then does nothing.
namespace DG.Tweening
{
    public static class TweenExtensions
    {
        /// <summary>Jumps to the end; OnComplete runs once (a second call, e.g. from inside it, does nothing).</summary>
        public static void Complete(this Tween t)
        {
            if (t != null)
            {
                t.CompleteNow();
            }
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null)
            {
                t.KillNow(complete);
            }
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null)
            {
                t.PauseNow();
            }
            return t;
        }

        /// <summary>Back to the start values and playing again from the beginning (delay included).</summary>
        public static void Restart(this Tween t)
        {
            if (t != null)
            {
                t.RestartNow();
            }
        }
    }
}
