// Stand-in for UnityEngine.UI.Button (Unity UI): an onClick event and the interactable switch.
// There is no pointer here: the host invokes onClick when it taps an enabled, interactable button.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : UIBehaviour
    {
        [SerializeField]
        private bool m_Interactable = true;

        // Listeners are added at run time, so each instance (and each clone) has its own event.
        private UnityEvent m_OnClick = new UnityEvent();

        public UnityEvent onClick
        {
            get { return m_OnClick; }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }
    }
}
