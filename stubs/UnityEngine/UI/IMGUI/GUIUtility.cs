// Stand-in for UnityEngine.GUIUtility (Unity IMGUI): scaling the GUI around a pivot, which
// multiplies GUI.matrix as Unity's does.
namespace UnityEngine
{
    public static class GUIUtility
    {
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
        {
            Vector3 pivot = new Vector3(pivotPoint.x, pivotPoint.y, 0f);
            Matrix4x4 around = Matrix4x4.TRS(pivot, Quaternion.identity, new Vector3(scale.x, scale.y, 1f))
                * Matrix4x4.TRS(-pivot, Quaternion.identity, Vector3.one);
            GUI.matrix = around * GUI.matrix;
        }
    }
}
