// Stand-in for DG.Tweening.Ease (DOTween): the easing curves the game picks, with their real shapes.
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        OutSine,
        OutQuad,
        OutQuart,
    }

    /// <summary>Maps a linear 0..1 progress through an ease curve.</summary>
    internal static class EaseCurve
    {
        internal static float Evaluate(Ease ease, float x)
        {
            if (x <= 0f)
            {
                return 0f;
            }
            if (x >= 1f)
            {
                return 1f;
            }
            switch (ease)
            {
                case Ease.Linear:
                    return x;
                case Ease.OutSine:
                    return (float)Math.Sin(x * Math.PI / 2.0);
                case Ease.OutQuart:
                    float u = x - 1f;
                    return 1f - u * u * u * u;
                default:
                    // OutQuad, DOTween's default ease.
                    return x * (2f - x);
            }
        }
    }
}
