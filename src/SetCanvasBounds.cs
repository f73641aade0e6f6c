/*
 * Stretches this canvas's RectTransform over a rectangle given in screen pixels by turning that
 * rectangle into normalized anchors. GetSafeArea returns the full screen, so the anchors span the
 * whole parent.
 */
using UnityEngine;

public class SetCanvasBounds : MonoBehaviour
{
    Rect GetSafeArea()
    {
        var safeAreaOriginX = 0f;
        var safeAreaOriginY = 0f;
        var safeAreaSizeWidth = Screen.width;
        var safeAreaSizeHeight = Screen.height;

        // Rectオブジェクト生成
        return new Rect(
            safeAreaOriginX,
            safeAreaOriginY,
            safeAreaSizeWidth,
            safeAreaSizeHeight
        );
    }

    // Use this for initialization
    void Start()
    {
        ApplySafeArea(GetSafeArea());
    }

    void ApplySafeArea(Rect area)
    {
        var canvasRectTransform = GetComponent<RectTransform>();

        var anchorMin = area.position;
        // A full-screen area of (0, 0, 1920, 1080) gives a minimum of (0, 0) and a maximum of
        // (1920, 1080), which the divisions below turn into (1, 1).
        var anchorMax = area.position + area.size;

        // セーフエリアの原点とサイズを正規化して、RectTransformの原点とサイズに変換
        anchorMin.x /= Screen.width;
        anchorMin.y /= Screen.height;
        anchorMax.x /= Screen.width;
        anchorMax.y /= Screen.height;

        canvasRectTransform.anchorMin = anchorMin;
        canvasRectTransform.anchorMax = anchorMax;
    }
}
