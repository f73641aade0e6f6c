// Stand-in for UnityEngine.UI.RawImage (Unity UI): a Graphic showing a texture (e.g. a camera's
// RenderTexture).
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        [SerializeField]
        private Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }
    }
}
