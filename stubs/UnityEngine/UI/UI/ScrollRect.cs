// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): keeps whether horizontal scrolling is allowed.
// No finger drags UI content here; the scripts move their pages themselves.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [SerializeField]
        private bool m_Horizontal = true;

        public bool horizontal
        {
            get { return m_Horizontal; }
            set { m_Horizontal = value; }
        }
    }
}
