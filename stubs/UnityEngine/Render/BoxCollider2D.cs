// Stand-in for UnityEngine.BoxCollider2D (Unity engine): a rectangle of `size` at the object's
// position, scaled by the object's lossy scale and turned with its rotation about z.
using System;

namespace UnityEngine
{
    public class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_Size = new Vector2(1f, 1f);

        public Vector2 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override Shape2D WorldShape()
        {
            Vector3 scale = transform.lossyScale;
            Vector2 halfSize = new Vector2(m_Size.x * Math.Abs(scale.x) * 0.5f, m_Size.y * Math.Abs(scale.y) * 0.5f);
            // The box's x axis is the object's right direction projected onto the xy plane.
            Vector2 axisX = ((Vector2)(transform.rotation * Vector3.right)).normalized;
            if (axisX.sqrMagnitude == 0f)
            {
                axisX = new Vector2(1f, 0f);
            }
            return Shape2D.Box(transform.position, halfSize, axisX);
        }
    }
}
