// Stand-in for UnityEngine.Coroutine and the yield instructions (Unity engine): YieldInstruction,
// CustomYieldInstruction, WaitForSeconds, WaitForSecondsRealtime, WaitUntil, WaitWhile,
// WaitForEndOfFrame, AsyncOperation and ResourceRequest. The frame loop resumes coroutines after
// Update (and at the end of the frame for WaitForEndOfFrame).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The yield instructions here are plain data; the Coroutine class reads them to decide when to
    /// resume. Advance runs the routine's enumerator stack until a yield that waits, and records
    /// that value with the frame number and, for WaitForSeconds, the scaled end time. Each Pass
    /// checks Ready for each coroutine in a snapshot of All. A coroutine whose owner is destroyed
    /// or inactive is stopped, and one whose wait is over is advanced. Finished coroutines are
    /// removed from All only at the end of the pass. A coroutine never resumes in the frame it
    /// yielded, except on WaitForEndOfFrame.
    /// </summary>
    public class YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float seconds;
        private double until;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }

        public override bool keepWaiting
        {
            get { return Time.realtime < until; }
        }

        // The wait starts when the instruction is yielded.
        internal void Begin()
        {
            until = Time.realtime + seconds;
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return predicate(); }
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int startFrame = Time.frameCount;
        internal string sceneName;
        internal bool unload;
        internal UnityEngine.SceneManagement.LoadSceneMode mode;

        public bool isDone { get; internal set; }

        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;
    }

    public class ResourceRequest : AsyncOperation
    {
        internal string path;
        internal Type type;

        public Object asset { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> All = new List<Coroutine>();

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingFor;
        private int waitFrame;
        private double resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            stack.Clear();
        }

        // Runs until the next yield that waits; a yielded IEnumerator runs nested at once.
        internal void Advance()
        {
            while (!done)
            {
                var top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        Finish();
                    }
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingFor = current;
                waitFrame = Time.frameCount;
                if (current is WaitForSeconds seconds)
                {
                    resumeAt = Time.timeD + seconds.seconds;
                }
                else if (current is WaitForSecondsRealtime realtime)
                {
                    realtime.Begin();
                }
                return;
            }
        }

        // A coroutine waiting on this one resumes as soon as it ends.
        private void Finish()
        {
            done = true;
            foreach (var other in All.ToArray())
            {
                if (!other.done && ReferenceEquals(other.waitingFor, this))
                {
                    other.Advance();
                }
            }
        }

        private bool Ready(bool endOfFrame)
        {
            if (waitingFor is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame || waitFrame == Time.frameCount)
            {
                return false;
            }
            switch (waitingFor)
            {
                case WaitForSeconds _:
                    return Time.timeD >= resumeAt - 1e-6;
                case CustomYieldInstruction custom:
                    return !custom.keepWaiting;
                case AsyncOperation operation:
                    return operation.isDone;
                case Coroutine other:
                    return other.done;
                default:
                    return true;
            }
        }

        // One pass of the frame loop over the coroutines started before it.
        internal static void Pass(bool endOfFrame)
        {
            foreach (var coroutine in All.ToArray())
            {
                if (coroutine.done)
                {
                    continue;
                }
                if (Object.IsNull(coroutine.owner) || !coroutine.owner.go.activeInHierarchy)
                {
                    coroutine.Stop();
                    continue;
                }
                bool ready;
                try
                {
                    ready = coroutine.Ready(endOfFrame);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    coroutine.Stop();
                    continue;
                }
                if (ready)
                {
                    coroutine.Advance();
                }
            }
            All.RemoveAll(c => c.done);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var coroutine in All)
            {
                if (ReferenceEquals(coroutine.owner, owner))
                {
                    coroutine.Stop();
                }
            }
        }
    }
}
