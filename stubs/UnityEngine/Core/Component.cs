// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity engine): the parts of a
// GameObject. The frame loop (Engine) calls a behaviour's Awake, OnEnable, Start, Update, ... by name.
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public Component()
        {
            // Set before the subclass constructor body runs, so it can already reach its object.
            go = Engine.ConstructingFor;
        }

        public GameObject gameObject
        {
            get { return go; }
        }

        public Transform transform
        {
            get { return go.transformComponent; }
        }

        public string tag
        {
            get { return go.tag; }
            set { go.tag = value; }
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return go.GetComponentInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        internal bool awakeCalled;
        internal bool enableCalled;
        internal bool startCalled;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value)
                {
                    return;
                }
                enabledFlag = value;
                Engine.SyncBehaviour(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs the body up to its first yield before returning; null on an inactive object, as in Unity.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (!go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            Coroutine.All.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this)
            {
                routine.Stop();
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var coroutine in Coroutine.All)
            {
                if (coroutine.owner == this && coroutine.routine == routine)
                {
                    coroutine.Stop();
                }
            }
        }
    }
}
