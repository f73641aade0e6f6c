// Stand-in for DOTween's shortcut methods on Transform and RectTransform (DG.Tweening.ShortcutExtensions
// and the UI module's DOAnchorPosX): tweens of position, scale and anchored position with the
// transform as target, so a destroyed transform kills its tween quietly. Shake and punch run a path
// of decaying offsets at an even pace and end where they started.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return ToVector(target, () => target.position, v => target.position = v, endValue, duration, snapping);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return ToVector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);
        }

        /// <summary>Moves only local x; y and z are read live.</summary>
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return ToAxis(target, () => target.localPosition.x, x =>
            {
                Vector3 p = target.localPosition;
                p.x = x;
                target.localPosition = p;
            }, endValue, duration, snapping);
        }

        /// <summary>Moves only local y; x and z are read live.</summary>
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return ToAxis(target, () => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            }, endValue, duration, snapping);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return ToVector(target, () => target.localScale, v => target.localScale = v, endValue, duration, false);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>Moves only anchoredPosition.x; y is read live.</summary>
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return ToAxis(target, () => target.anchoredPosition.x, x =>
            {
                Vector2 p = target.anchoredPosition;
                p.x = x;
                target.anchoredPosition = p;
            }, endValue, duration, snapping);
        }

        /// <summary>
        /// Shakes the local position: vibrato points a second, each a random direction turned about
        /// 180 degrees (plus or minus randomness) from the last, scaled by strength and, with fadeOut,
        /// shrinking to nothing; the last point is the start.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength,
            int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            Vector3 start = default;
            Vector3[] path = null;
            Tweener tweener = DOTween.Make(duration, target,
                () =>
                {
                    start = target.localPosition;
                    path = ShakePath(duration, strength, vibrato, randomness, fadeOut);
                },
                e => target.localPosition = Snap(Add(start, AlongPath(path, e)), snapping));
            tweener.ease = Ease.Linear;
            return tweener;
        }

        /// <summary>
        /// Punches the local scale towards start + punch and swings back and forth (the backswings
        /// scaled by elasticity) with shrinking size, ending at the start scale.
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration,
            int vibrato = 10, float elasticity = 1)
        {
            Vector3 start = default;
            Vector3[] path = null;
            Tweener tweener = DOTween.Make(duration, target,
                () =>
                {
                    start = target.localScale;
                    path = PunchPath(duration, punch, vibrato, elasticity);
                },
                e => target.localScale = Add(start, AlongPath(path, e)));
            tweener.ease = Ease.Linear;
            return tweener;
        }

        private static Tweener ToVector(Transform target, Func<Vector3> getter, Action<Vector3> setter,
            Vector3 endValue, float duration, bool snapping)
        {
            Vector3 start = default;
            return DOTween.Make(duration, target,
                () => start = getter(),
                e => setter(Snap(new Vector3(
                    start.x + (endValue.x - start.x) * e,
                    start.y + (endValue.y - start.y) * e,
                    start.z + (endValue.z - start.z) * e), snapping)));
        }

        private static Tweener ToAxis(Transform target, Func<float> getter, Action<float> setter,
            float endValue, float duration, bool snapping)
        {
            float start = 0f;
            return DOTween.Make(duration, target,
                () => start = getter(),
                e =>
                {
                    float value = start + (endValue - start) * e;
                    setter(snapping ? (float)Math.Round(value) : value);
                });
        }

        private static int PointCount(float duration, int vibrato)
        {
            return Math.Max(2, (int)(vibrato * duration));
        }

        private static Vector3[] ShakePath(float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut)
        {
            int count = PointCount(duration, vibrato);
            var path = new Vector3[count];
            float angle = UnityEngine.Random.Range(0f, 360f);
            for (int i = 0; i < count - 1; i++)
            {
                if (i > 0)
                {
                    angle += 180f + UnityEngine.Random.Range(-randomness, randomness);
                }
                float size = fadeOut ? (count - i) / (float)count : 1f;
                double radians = angle * Math.PI / 180.0;
                path[i] = new Vector3(
                    (float)Math.Cos(radians) * strength.x * size,
                    (float)Math.Sin(radians) * strength.y * size,
                    UnityEngine.Random.Range(-1f, 1f) * strength.z * size);
            }
            path[count - 1] = new Vector3(0f, 0f, 0f);
            return path;
        }

        private static Vector3[] PunchPath(float duration, Vector3 punch, int vibrato, float elasticity)
        {
            int count = PointCount(duration, vibrato);
            float back = Math.Max(0f, Math.Min(1f, elasticity));
            var path = new Vector3[count];
            for (int i = 0; i < count - 1; i++)
            {
                float size = (count - i) / (float)count * (i % 2 == 0 ? 1f : -back);
                path[i] = new Vector3(punch.x * size, punch.y * size, punch.z * size);
            }
            path[count - 1] = new Vector3(0f, 0f, 0f);
            return path;
        }

        /// <summary>The offset at progress e along a path that starts at zero, one point per equal step.</summary>
        private static Vector3 AlongPath(Vector3[] path, float e)
        {
            if (path == null || path.Length == 0)
            {
                return new Vector3(0f, 0f, 0f);
            }
            float step = e * path.Length;
            int index = Math.Min((int)step, path.Length - 1);
            float f = Math.Min(1f, step - index);
            Vector3 from = index == 0 ? new Vector3(0f, 0f, 0f) : path[index - 1];
            Vector3 to = path[index];
            return new Vector3(
                from.x + (to.x - from.x) * f,
                from.y + (to.y - from.y) * f,
                from.z + (to.z - from.z) * f);
        }

        private static Vector3 Add(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        private static Vector3 Snap(Vector3 v, bool snapping)
        {
            if (!snapping)
            {
                return v;
            }
            return new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
        }
    }
}
