// Stand-in for DG.Tweening.DOTween and the DOGetter/DOSetter delegates (DOTween): the entry point that
// makes generic tweens and sequences, and the register of the running tweens. A hidden
// DontDestroyOnLoad runner (TweenRunner), made on first use, advances them once a frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<T>();

    public delegate void DOSetter<T>(T pNewValue);
}

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> active = new List<Tween>();
        private static TweenRunner runner;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float start = 0f;
            return Make(duration, null,
                () => start = getter(),
                e => setter(start + (endValue - start) * e));
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            int start = 0;
            return Make(duration, null,
                () => start = getter(),
                e => setter((int)Math.Round(start + (endValue - start) * (double)e)));
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            Color start = default;
            return Make(duration, null,
                () => start = getter(),
                e => setter(new Color(
                    start.r + (endValue.r - start.r) * e,
                    start.g + (endValue.g - start.g) * e,
                    start.b + (endValue.b - start.b) * e,
                    start.a + (endValue.a - start.a) * e)));
        }

        /// <summary>Tweens only the alpha; the other channels are read live each time.</summary>
        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            float start = 0f;
            return Make(duration, null,
                () => start = getter().a,
                e =>
                {
                    Color color = getter();
                    color.a = start + (endValue - start) * e;
                    setter(color);
                });
        }

        public static Sequence Sequence()
        {
            var sequence = new Sequence();
            Add(sequence);
            return sequence;
        }

        /// <summary>Forgets every tween and the runner (the engine's reset calls this).</summary>
        internal static void ResetState()
        {
            active.Clear();
            runner = null;
        }

        internal static Tweener Make(float duration, UnityEngine.Object target, Action startup, Action<float> apply)
        {
            var tweener = new Tweener(duration, target, startup, apply);
            Add(tweener);
            return tweener;
        }

        private static void Add(Tween tween)
        {
            // Unity's == treats a destroyed runner as null, so a lost runner is made again.
            if (runner == null)
            {
                var holder = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(holder);
                runner = holder.AddComponent<TweenRunner>();
            }
            active.Add(tween);
        }

        internal static void Remove(Tween tween)
        {
            active.Remove(tween);
        }

        /// <summary>One frame: every playing tween made before this update moves on.</summary>
        internal static void UpdateAll()
        {
            Tween[] batch = active.ToArray();
            foreach (Tween tween in batch)
            {
                if (tween.killed || !tween.playing)
                {
                    continue;
                }
                tween.Update(tween.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
            }
        }

        /// <summary>Runs a callback; an exception is logged and does not stop the other tweens.</summary>
        internal static void Invoke(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }
    }
}
