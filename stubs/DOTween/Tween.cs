// Stand-in for DG.Tweening.Tween (DOTween): the common part of Tweener and Sequence. It keeps the
// settings (ease, loops, delay, update type, callbacks) and plays the timeline: delay, then loops of
// `duration` seconds, then OnComplete and autokill.
namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        // Settings.
        internal float duration;
        internal int loops = 1;
        internal float delay;
        internal Ease ease;
        internal bool unscaled;
        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;

        // State.
        internal bool playing = true;
        internal bool started;
        internal bool complete;
        internal bool killed;
        internal bool nested;
        internal float insertTime;
        internal float delayElapsed;
        internal float position;
        internal int completedLoops;

        internal Tween()
        {
        }

        /// <summary>First play: a Tweener reads its start value here.</summary>
        internal abstract void Startup();

        /// <summary>Shows the state at `time` seconds into one loop (before the ease).</summary>
        internal abstract void Render(float time);

        /// <summary>Puts the targets back to their start values.</summary>
        internal abstract void Rewind();

        /// <summary>One frame of a top-level tween, with that frame's delta time.</summary>
        internal void Update(float dt)
        {
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay)
                {
                    return;
                }
                dt = delayElapsed - delay;
            }
            if (!EnsureStarted())
            {
                return;
            }
            bool finished = Advance(dt);
            if (killed)
            {
                return;
            }
            DOTween.Invoke(onUpdate);
            if (finished)
            {
                Finish();
            }
        }

        /// <summary>Moves the play head on; true when the last loop has ended.</summary>
        private bool Advance(float dt)
        {
            float remaining = dt;
            while (true)
            {
                if (duration > 0f && position + remaining < duration)
                {
                    position += remaining;
                    Render(position);
                    return false;
                }
                remaining -= duration - position;
                position = duration;
                Render(duration);
                if (killed)
                {
                    return false;
                }
                completedLoops++;
                if (loops >= 0 && completedLoops >= loops)
                {
                    return true;
                }
                if (duration <= 0f)
                {
                    return false;
                }
                if (remaining > duration)
                {
                    remaining %= duration;
                }
                Rewind();
                position = 0f;
            }
        }

        internal bool EnsureStarted()
        {
            if (!started)
            {
                started = true;
                Startup();
            }
            return !killed;
        }

        private void Finish()
        {
            complete = true;
            playing = false;
            DOTween.Invoke(onComplete);
            if (complete)
            {
                Die();
            }
        }

        /// <summary>Marks the tween dead and drops it from the runner.</summary>
        internal void Die()
        {
            killed = true;
            playing = false;
            DOTween.Remove(this);
        }

        internal void CompleteNow()
        {
            // Infinite loops have no end to jump to; a nested tween is driven by its sequence.
            if (killed || nested || complete || loops < 0)
            {
                return;
            }
            delayElapsed = delay;
            if (!EnsureStarted())
            {
                return;
            }
            position = duration;
            Render(duration);
            if (killed)
            {
                return;
            }
            completedLoops = loops;
            DOTween.Invoke(onUpdate);
            Finish();
        }

        internal void KillNow(bool completeFirst)
        {
            if (killed || nested)
            {
                return;
            }
            if (completeFirst)
            {
                CompleteNow();
            }
            Die();
        }

        internal void PauseNow()
        {
            if (!killed && !nested)
            {
                playing = false;
            }
        }

        internal void RestartNow()
        {
            if (killed || nested)
            {
                return;
            }
            if (started)
            {
                Rewind();
            }
            position = 0f;
            completedLoops = 0;
            delayElapsed = 0f;
            complete = false;
            playing = true;
        }
    }
}
