// Stand-in for UnityEngine.UI.CanvasScaler (Unity UI): keeps the width/height match weight. The
// overlay canvas here is laid out in screen pixels, so nothing is rescaled.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField]
        private float m_MatchWidthOrHeight = 0f;

        public float matchWidthOrHeight
        {
            get { return m_MatchWidthOrHeight; }
            set { m_MatchWidthOrHeight = value; }
        }
    }
}
