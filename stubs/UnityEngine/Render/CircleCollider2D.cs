// Stand-in for UnityEngine.CircleCollider2D (Unity engine): a circle at the object's position whose
// radius is scaled by the larger of |lossyScale.x| and |lossyScale.y|, as Unity scales it.
using System;

namespace UnityEngine
{
    public class CircleCollider2D : Collider2D
    {
        [SerializeField] private float m_Radius = 0.5f;

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        internal override Shape2D WorldShape()
        {
            Vector3 scale = transform.lossyScale;
            float factor = Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
            return Shape2D.Circle(transform.position, m_Radius * factor);
        }
    }
}
