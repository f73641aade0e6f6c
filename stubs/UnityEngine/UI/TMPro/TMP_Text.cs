// Stand-in for TMPro.TMP_Text (TextMesh Pro): the base of both TextMesh Pro text components; a
// Graphic holding a string (null is kept as "").
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField]
        private string m_text = string.Empty;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? string.Empty; }
        }
    }
}
