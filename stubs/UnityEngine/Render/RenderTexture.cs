// Stand-in for UnityEngine.RenderTexture (Unity engine): a texture a camera draws into. Nothing is
// drawn here (so the depth buffer's bits are not kept); it keeps its size, which sets the aspect
// of a camera that targets it.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
            : base("RenderTexture", width, height)
        {
        }
    }
}
