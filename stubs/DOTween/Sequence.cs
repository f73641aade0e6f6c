// Stand-in for DG.Tweening.Sequence (DOTween): a timeline of nested tweens. Append places a tween
// after the current end, Join at the start of the last one added. The sequence's own ease (Linear by
// default) bends its time; each nested tween then applies its own ease. Nested tweens are driven by
// the sequence only, and read their start values when the play head first reaches them.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private readonly List<Tween> children = new List<Tween>();
        private float lastInsertTime;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        internal void Add(Tween tween, bool join)
        {
            if (tween == null || tween == this || tween.killed || tween.nested)
            {
                return;
            }
            DOTween.Remove(tween);
            tween.nested = true;
            tween.playing = false;
            tween.insertTime = join ? lastInsertTime : duration;
            lastInsertTime = tween.insertTime;
            duration = Math.Max(duration, tween.insertTime + tween.duration);
            children.Add(tween);
        }

        internal override void Startup()
        {
        }

        internal override void Render(float time)
        {
            float t = time >= duration ? duration : duration * EaseCurve.Evaluate(ease, time / duration);
            foreach (Tween child in children)
            {
                if (child.killed || child.insertTime > t)
                {
                    continue;
                }
                float end = child.insertTime + child.duration;
                float local = t >= end ? child.duration : t - child.insertTime;
                if (child.started && local == child.position)
                {
                    continue;
                }
                if (!child.EnsureStarted())
                {
                    continue;
                }
                child.position = local;
                child.Render(local);
            }
        }

        internal override void Rewind()
        {
            for (int i = children.Count - 1; i >= 0; i--)
            {
                Tween child = children[i];
                if (child.started && !child.killed)
                {
                    child.Rewind();
                    child.position = 0f;
                }
            }
        }
    }
}
