/*
 * When the screen is wider than the 1280x720 reference ratio, sets this object's CanvasScaler to
 * match height; otherwise its inspector setting stays.
 */
using UnityEngine;

namespace TelvaBex.CalnoTor
{
    public class CanvasScalerControl : MonoBehaviour
    {
        float width = 1280f;
        float height = 720f;
        // Start is called before the first frame update
        void Start()
        {
            var scaler = GetComponent<UnityEngine.UI.CanvasScaler>();

            // The float cast avoids integer division. For example, 2436x1125 gives 2.17, which is
            // greater than 1.78, so match becomes 1.
            if ((float)Screen.width / Screen.height > width / height)
            {
                scaler.matchWidthOrHeight = 1f;
            }
        }
    }
}
