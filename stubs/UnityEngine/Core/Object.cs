// Stand-in for UnityEngine.Object (Unity engine): the base of everything the engine owns. A destroyed
// object (or one left over from before Engine.Reset) compares equal to null and converts to false.
namespace UnityEngine
{
    public class Object
    {
        private string objectName = string.Empty;
        internal bool destroyed;
        internal readonly int generation = Engine.Generation;

        public Object()
        {
        }

        // A component's name is its GameObject's name, as in Unity.
        public string name
        {
            get
            {
                var component = this as Component;
                return component != null && (object)component.go != null ? component.go.objectName : objectName;
            }
            set
            {
                var component = this as Component;
                if (component != null && (object)component.go != null)
                {
                    component.go.objectName = value;
                }
                else
                {
                    objectName = value;
                }
            }
        }

        internal static bool IsNull(Object o)
        {
            return (object)o == null || o.destroyed || o.generation != Engine.Generation;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, false, null);
        }

        // The clone keeps the original's local pose under the new parent.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, false, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, worldPositionStays, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, false, (position, rotation));
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, false, (position, rotation));
        }

        // Marks the object; it goes at the end of the current frame.
        public static void Destroy(Object obj)
        {
            Engine.MarkForDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.DestroyNow(obj);
        }

        // Moves a root object (with its children) into the hidden DontDestroyOnLoad scene.
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.go;
            if (IsNull(go) || (object)go.transformComponent.parentT != null || go.sceneData == null)
            {
                return;
            }
            go.sceneData.roots.Remove(go);
            go.sceneData = Engine.DontDestroyScene;
            go.sceneData.roots.Add(go);
        }

        // The first component of type T on an active object of a loaded scene, in hierarchy order.
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in Engine.ActiveObjects())
            {
                foreach (var component in go.components)
                {
                    if (component is T found && !IsNull(component))
                    {
                        return found;
                    }
                }
            }
            return null;
        }
    }
}
