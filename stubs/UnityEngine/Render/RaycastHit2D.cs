// Stand-in for UnityEngine.RaycastHit2D (Unity engine): what Physics2D.Raycast found; `collider` is
// null when nothing was hit.
namespace UnityEngine
{
    public struct RaycastHit2D
    {
        private Collider2D m_Collider;

        internal RaycastHit2D(Collider2D collider)
        {
            m_Collider = collider;
        }

        public Collider2D collider
        {
            get { return m_Collider; }
        }
    }
}
