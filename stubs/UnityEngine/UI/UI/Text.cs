// Stand-in for UnityEngine.UI.Text (Unity UI): a Graphic holding a string (null is kept as "", as
// Unity does).
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField]
        private string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }
}
