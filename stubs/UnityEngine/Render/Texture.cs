// Stand-in for UnityEngine.Texture (Unity engine): an image's size; no pixels are kept. The public
// constructor is the host's handle for a placeholder texture.
namespace UnityEngine
{
    public class Texture : Object
    {
        private readonly int m_Width;
        private readonly int m_Height;

        public Texture(string name, int width, int height)
        {
            this.name = name;
            m_Width = width;
            m_Height = height;
        }

        public int width
        {
            get { return m_Width; }
        }

        public int height
        {
            get { return m_Height; }
        }
    }
}
