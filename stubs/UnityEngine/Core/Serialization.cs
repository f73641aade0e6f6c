// Stand-in for Unity's serializer rules (Unity engine), shared by Object.Instantiate (Cloner) and
// JsonUtility: which fields are serialized (public or [SerializeField], not [NonSerialized], static
// or readonly, of a serializable type) and how a serialized value is copied into a clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serialization
    {
        internal const int MaxDepth = 10;

        private static readonly Dictionary<(Type, bool), FieldInfo[]> cache = new Dictionary<(Type, bool), FieldInfo[]>();

        // The bookkeeping of these core classes is never copied field by field.
        private static readonly HashSet<Type> coreTypes = new HashSet<Type>
        {
            typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour),
            typeof(ScriptableObject), typeof(Transform), typeof(RectTransform), typeof(GameObject),
        };

        // Base class fields first. With allOfStubs every field a stand-in class declares counts, as an
        // engine component copies its whole state.
        internal static FieldInfo[] Fields(Type type, bool allOfStubs)
        {
            if (cache.TryGetValue((type, allOfStubs), out var cached))
            {
                return cached;
            }
            var list = new List<FieldInfo>();
            for (var t = type; t != null && !coreTypes.Contains(t); t = t.BaseType)
            {
                var own = new List<FieldInfo>();
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || !IsSerializable(f.FieldType))
                    {
                        continue;
                    }
                    bool stub = allOfStubs && f.DeclaringType.Assembly == typeof(Object).Assembly;
                    if (stub || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly))
                    {
                        own.Add(f);
                    }
                }
                list.InsertRange(0, own);
            }
            return cache[(type, allOfStubs)] = list.ToArray();
        }

        // Primitives, strings, enums, Unity's structs, [Serializable] classes and structs, engine
        // objects (as references), and arrays or lists of those.
        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            var element = ElementType(t);
            if (element != null)
            {
                return ElementType(element) == null && IsSerializable(element);
            }
            if (t.IsAbstract || t.IsInterface || t.IsPointer || t.IsGenericTypeDefinition || typeof(Delegate).IsAssignableFrom(t))
            {
                return false;
            }
            if (t.Assembly == typeof(Object).Assembly)
            {
                return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
            }
            return t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? string.Empty).StartsWith("System");
        }

        internal static Type ElementType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            }
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth, bool allOfStubs)
        {
            foreach (var field in Fields(from.GetType(), allOfStubs))
            {
                field.SetValue(to, Copy(field.GetValue(from), map, depth, allOfStubs));
            }
        }

        // References to objects inside the cloned hierarchy point at their clones; nested classes and
        // collections are copied deeply, as Unity's serializer would.
        private static object Copy(object value, Dictionary<Object, Object> map, int depth, bool allOfStubs)
        {
            // A null field of a [Serializable] class stays null in the copy, whereas Unity's
            // serializer fills such a field with a new default instance.
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            if (value is Object o)
            {
                return map != null && map.TryGetValue(o, out var clone) ? clone : o;
            }
            if (depth >= MaxDepth)
            {
                return null;
            }
            var type = value.GetType();
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Copy(array.GetValue(i), map, depth + 1, allOfStubs), i);
                }
                return copy;
            }
            if (value is IList list)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list)
                {
                    copy.Add(Copy(item, map, depth + 1, allOfStubs));
                }
                return copy;
            }
            // The copy keeps the value's runtime class, whereas Unity's serializer stores a field
            // by its declared type, so there a derived instance comes back as the base class.
            var instance = Activator.CreateInstance(type, true);
            CopyFields(value, instance, map, depth + 1, allOfStubs);
            return instance;
        }
    }

    // Object.Instantiate: new component instances (their field initializers run), then the serialized
    // fields copied from the original, with references into the cloned hierarchy remapped.
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, (Vector3 position, Quaternion rotation)? pose)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is ScriptableObject asset)
            {
                var copy = ScriptableObject.CreateInstance(asset.GetType());
                Serialization.CopyFields(asset, copy, null, 0, true);
                copy.name = asset.name + "(Clone)";
                return copy;
            }
            var source = original as GameObject ?? (original as Component)?.go;
            if ((object)source == null)
            {
                // Any other asset, such as an AudioClip or a TextAsset, throws here, whereas
                // Unity's Instantiate copies any Object.
                throw new ArgumentException("Cannot instantiate a " + original.GetType().Name);
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var clone = CloneTree(source, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component component && !(component is Transform))
                {
                    Serialization.CopyFields(component, pair.Value, map, 0, true);
                    if (component is Behaviour behaviour)
                    {
                        ((Behaviour)pair.Value).enabledFlag = behaviour.enabledFlag;
                    }
                }
            }
            clone.name = source.name + "(Clone)";

            var from = source.transformComponent;
            var to = clone.transformComponent;
            if ((object)parent == null)
            {
                Engine.PlaceRoot(clone);
                to.localPos = from.position;
                to.localRot = from.rotation;
            }
            else
            {
                to.parentT = parent;
                parent.children.Add(to);
                if (worldPositionStays)
                {
                    to.position = from.position;
                    to.rotation = from.rotation;
                }
            }
            if (pose.HasValue)
            {
                to.position = pose.Value.position;
                to.rotation = pose.Value.rotation;
            }
            Engine.Sync(clone);
            return original is Component originalComponent ? map[originalComponent] : clone;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var from = source.transformComponent;
            var go = new GameObject(from.GetType(), source.name);
            var to = go.transformComponent;
            go.tag = source.tag;
            go.layer = source.layer;
            go.activeSelfFlag = source.activeSelfFlag;
            to.localPos = from.localPos;
            to.localRot = from.localRot;
            to.localScl = from.localScl;
            if (from is RectTransform fromRect && to is RectTransform toRect)
            {
                toRect.anchorMin = fromRect.anchorMin;
                toRect.anchorMax = fromRect.anchorMax;
                toRect.sizeDelta = fromRect.sizeDelta;
            }
            map[source] = go;
            map[from] = to;
            foreach (var component in source.components)
            {
                if (!(component is Transform))
                {
                    map[component] = go.AddComponentRaw(component.GetType());
                }
            }
            foreach (var child in from.children)
            {
                var childClone = CloneTree(child.go, map).transformComponent;
                childClone.parentT = to;
                to.children.Add(childClone);
            }
            return go;
        }
    }
}
