// Stand-in for UnityEngine.Renderer (Unity engine): a component that draws its object. Nothing is
// drawn here; `enabled` decides whether cameras count the object as rendered (Camera.RenderStep).
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }
    }
}
