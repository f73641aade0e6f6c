// Stand-in for DG.Tweening.Tweener (DOTween): a tween of one value. It reads its start value when it
// first plays and writes start + (end - start) * ease(progress) through a setter. Safe mode: when its
// target object is destroyed or the getter/setter throws, it is killed quietly.
using System;

namespace DG.Tweening
{
    public sealed class Tweener : Tween
    {
        private readonly UnityEngine.Object target;
        private readonly Action startup;
        private readonly Action<float> apply;

        /// <param name="startup">Reads the start value (and anything else fixed at first play).</param>
        /// <param name="apply">Writes the value at an eased progress from 0 (start) to 1 (end).</param>
        internal Tweener(float duration, UnityEngine.Object target, Action startup, Action<float> apply)
        {
            this.duration = duration > 0f ? duration : 0f;
            this.target = target;
            this.startup = startup;
            this.apply = apply;
            ease = Ease.OutQuad;
        }

        internal override void Startup()
        {
            Guard(startup);
        }

        internal override void Render(float time)
        {
            float progress = duration > 0f ? time / duration : 1f;
            float eased = EaseCurve.Evaluate(ease, progress);
            Guard(() => apply(eased));
        }

        internal override void Rewind()
        {
            Guard(() => apply(0f));
        }

        private void Guard(Action action)
        {
            if (killed)
            {
                return;
            }
            // Unity's == treats a destroyed object as null.
            if ((object)target != null && target == null)
            {
                Die();
                return;
            }
            try
            {
                action();
            }
            catch (Exception)
            {
                Die();
            }
        }
    }
}
