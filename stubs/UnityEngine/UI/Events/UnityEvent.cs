// Stand-in for UnityEngine.Events.UnityEvent and UnityEvent<T0> (Unity engine): lists of runtime
// listeners that Invoke calls in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not serialized, so an instantiated copy starts with none, as in Unity.
        private readonly List<Delegate> listeners = new List<Delegate>();

        protected void Add(Delegate listener)
        {
            listeners.Add(listener);
        }

        // A copy, so that listeners added or removed while invoking take effect from the next Invoke.
        protected List<Delegate> Snapshot()
        {
            return new List<Delegate>(listeners);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            Add(call);
        }

        public void Invoke()
        {
            foreach (var call in Snapshot())
            {
                ((UnityAction)call)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (var call in Snapshot())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }
}
