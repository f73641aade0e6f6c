// Stand-in for UnityEngine.CanvasGroup (Unity UI): the group's opacity, kept between 0 and 1 as
// Unity keeps it. Nothing is drawn here.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField]
        private float m_Alpha = 1f;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }
    }
}
