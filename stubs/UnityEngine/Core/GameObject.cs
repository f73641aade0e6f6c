// Stand-in for UnityEngine.GameObject (Unity engine): a named holder of components with a Transform.
// A root object belongs to a scene (sceneData); a root without one is a prefab template.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformComponent;
        internal SceneData sceneData;
        internal bool activeSelfFlag = true;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, Type.EmptyTypes)
        {
        }

        // Made at run time: goes into the active scene (or the scene being built) and is awakened at
        // once unless a scene builder is running.
        public GameObject(string name, params Type[] components) : this(typeof(Transform), name)
        {
            Engine.PlaceRoot(this);
            foreach (var type in components)
            {
                AddComponentRaw(type);
            }
            Engine.Sync(this);
        }

        // A detached object in no scene (a template, or a clone before it is placed).
        internal GameObject(Type transformType, string name)
        {
            this.name = name;
            AddComponentRaw(transformType);
        }

        public Transform transform
        {
            get { return transformComponent; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return activeSelfFlag; }
        }

        // False for templates: they are never active.
        public bool activeInHierarchy
        {
            get
            {
                var parent = transformComponent.parentT;
                return activeSelfFlag && ((object)parent == null ? sceneData != null : parent.go.activeInHierarchy);
            }
        }

        public UnityEngine.SceneManagement.Scene scene
        {
            get { return new UnityEngine.SceneManagement.Scene(RootScene); }
        }

        internal SceneData RootScene
        {
            get { return transformComponent.root.go.sceneData; }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value)
            {
                return;
            }
            activeSelfFlag = value;
            Engine.Sync(this);
        }

        public T GetComponent<T>()
        {
            foreach (var component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default;
        }

        // Depth first from this object; inactive objects are skipped unless includeInactive.
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (includeInactive || activeInHierarchy)
            {
                var own = GetComponent<T>();
                if (own != null)
                {
                    return own;
                }
            }
            foreach (var child in transformComponent.children)
            {
                var found = child.go.GetComponentInChildren<T>(includeInactive);
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            var component = AddComponentRaw(componentType);
            if (component is Behaviour behaviour)
            {
                Engine.SyncBehaviour(behaviour);
            }
            return component;
        }

        // Creates the component without lifecycle calls. A RectTransform replaces the plain Transform.
        internal Component AddComponentRaw(Type type)
        {
            var old = transformComponent;
            if (typeof(Transform).IsAssignableFrom(type) && (object)old != null
                && (type != typeof(RectTransform) || old is RectTransform))
            {
                return old;
            }
            var saved = Engine.ConstructingFor;
            Engine.ConstructingFor = this;
            Component component;
            try
            {
                component = (Component)Activator.CreateInstance(type, true);
            }
            finally
            {
                Engine.ConstructingFor = saved;
            }
            component.go = this;
            if (component is Transform t)
            {
                transformComponent = t;
                if ((object)old != null)
                {
                    old.ReplaceWith(t);
                    return t;
                }
            }
            components.Add(component);
            return component;
        }

        // The first active object with that name, in hierarchy order.
        public static GameObject Find(string name)
        {
            foreach (var go in Engine.ActiveObjects())
            {
                if (go.name == name)
                {
                    return go;
                }
            }
            return null;
        }
    }
}
