// Stand-in for UnityEngine.Transform and RectTransform (Unity engine): a real hierarchy with local
// position, rotation and scale; world values are composed through the parents. Enumerating a
// Transform gives its children.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; }
        }

        public Quaternion localRotation
        {
            get { return localRot; }
            set { localRot = value; }
        }

        public Vector3 localScale
        {
            get { return localScl; }
            set { localScl = value; }
        }

        public Vector3 position
        {
            get { return (object)parentT == null ? localPos : parentT.TransformPoint(localPos); }
            set { localPos = (object)parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return (object)parentT == null ? localRot : parentT.rotation * localRot; }
            set { localRot = (object)parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        /// <summary>
        /// Multiplies the parents' local scales axis by axis and ignores rotation, whereas Unity
        /// derives lossyScale from the world rotation-and-scale matrix, so the two differ when a
        /// rotated object sits under a non-uniformly scaled parent.
        /// </summary>
        public Vector3 lossyScale
        {
            get { return (object)parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl); }
        }

        // Degrees in 0..360, as Unity reports them.
        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRot.eulerAngles; }
            set { localRot = Quaternion.Euler(value); }
        }

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return (object)parentT == null ? this : parentT.root; }
        }

        /// <summary>
        /// Enumerates a copy of the children taken at the call, so reparenting inside a foreach
        /// leaves the loop unchanged, unlike Unity, whose enumerator reads the live child list by
        /// index.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            var inParent = localPos + localRot * Vector3.Scale(localScl, point);
            return (object)parentT == null ? inParent : parentT.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var inParent = (object)parentT == null ? point : parentT.InverseTransformPoint(point);
            var unrotated = Quaternion.Inverse(localRot) * (inParent - localPos);
            return new Vector3(Divide(unrotated.x, localScl.x), Divide(unrotated.y, localScl.y), Divide(unrotated.z, localScl.z));
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        public void Rotate(Vector3 eulers)
        {
            localRot = localRot * Quaternion.Euler(eulers);
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        // With worldPositionStays the world pose is kept; else the local values are.
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, parentT))
            {
                return;
            }
            for (var t = parent; (object)t != null; t = t.parentT)
            {
                if (ReferenceEquals(t, this))
                {
                    return;
                }
            }
            var worldPos = position;
            var worldRot = rotation;
            var worldScale = lossyScale;
            var scene = go.RootScene;
            Detach();
            if ((object)parent == null)
            {
                go.sceneData = scene;
                scene?.roots.Add(go);
            }
            else
            {
                parentT = parent;
                parent.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                var parentScale = (object)parentT == null ? Vector3.one : parentT.lossyScale;
                localScl = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            Engine.Sync(go);
        }

        // Takes the object out of its parent's children or its scene's roots.
        internal void Detach()
        {
            if ((object)parentT != null)
            {
                parentT.children.Remove(this);
                parentT = null;
            }
            else if (go.sceneData != null)
            {
                go.sceneData.roots.Remove(go);
            }
            go.sceneData = null;
        }

        // Puts another Transform (a RectTransform) in this one's place, keeping pose and links.
        internal void ReplaceWith(Transform other)
        {
            other.localPos = localPos;
            other.localRot = localRot;
            other.localScl = localScl;
            other.parentT = parentT;
            other.children = children;
            foreach (var child in children)
            {
                child.parentT = other;
            }
            if ((object)parentT != null)
            {
                parentT.children[parentT.children.IndexOf(this)] = other;
            }
            go.components[go.components.IndexOf(this)] = other;
            children = new List<Transform>();
            destroyed = true;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        /// <summary>
        /// Reads and writes localPosition's x and y directly and ignores anchors, pivot and parent
        /// size, which Unity's anchoredPosition takes into account.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPos.x, localPos.y); }
            set { localPos = new Vector3(value.x, value.y, localPos.z); }
        }
    }
}
