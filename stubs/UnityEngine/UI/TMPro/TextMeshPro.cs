// Stand-in for TMPro.TextMeshPro (TextMesh Pro): text placed in the world (e.g. an enemy's hit
// points). It is not on a canvas, so UI raycasts pass it by; the camera's render step counts an
// enabled one as a renderer.
namespace TMPro
{
    public class TextMeshPro : TMP_Text
    {
    }
}
