/*
 * Keeps a UI marker pinned to an enemy's screen position, clamped inside the safe area with an
 * inset. When the enemy is off screen, the marker stays visible at the edge.
 * CreateEnemyDirectionObject computes the clamp bounds once and caches the RectTransform, so it
 * must be called before PositionReset or EnemyDirectionUpdate.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelvaBex
{
    namespace CalnoTor
    {
        public class ScreenEnemyDirection : MonoBehaviour
        {
            static readonly float screenX = 1280.0f;
            static readonly float screenY = 720.0f;
            Transform targetObject;
            RectTransform myRect;

            float right;
            float left;
            float up;
            float down;

            [SerializeField]
            float insideLength = 50.0f;

            /// <summary>
            /// 方向を指示するオブジェクトの設定
            /// </summary>
            /// <param name="targetTranfrom"></param>
            public void CreateEnemyDirectionObject(Transform targetTranfrom)
            {
                targetObject = targetTranfrom;
                var safeRect = Screen.safeArea;

                float scaleMarginWidth = Screen.width / screenX;
                float scaleMarginHeight = Screen.height / screenY;

                // A screen no larger than 1280 by 720 in a dimension gets no extra margin there. A
                // larger one gets twice the ratio: width 1920 gives a ratio of 1.5 and a margin of
                // 3 pixels.
                scaleMarginWidth = scaleMarginWidth <= 1.0f ? 0.0f : scaleMarginWidth * 2.0f;
                scaleMarginHeight = scaleMarginHeight <= 1.0f ? 0.0f : scaleMarginHeight * 2.0f;

                // With width 1920, no safe-area offset and the defaults, right is 1920 - 50 - 0 -
                // 3 = 1867 and left is 53.
                right = Screen.width  - insideLength - safeRect.x - scaleMarginWidth;
                left = insideLength + safeRect.x      + scaleMarginWidth;
                // The top edge is the safe area's top, below a notch or cutout.
                up = safeRect.y + safeRect.height - insideLength - scaleMarginHeight;
                down = insideLength + safeRect.y      + scaleMarginHeight;
                myRect = GetComponent<RectTransform>();
            }

            public void PositionReset(Transform traget)
            {
                targetObject = traget;
                Vector3 screenPos = Camera.main.WorldToScreenPoint(targetObject.transform.position);
                // Unlike EnemyDirectionUpdate, this places the marker without clamping.
                myRect.position = screenPos;
            }

            public void EnemyDirectionUpdate()
            {
                Vector3 screenPos = Camera.main.WorldToScreenPoint(targetObject.transform.position);

                if (screenPos.x > right)
                {
                    screenPos.x = right;
                }
             
                if (screenPos.x < left)
                {
                    screenPos.x = left;
                }
                
                if (screenPos.y > up)
                {
                    screenPos.y = up;
                }
                
                if (screenPos.y < down)
                {
                    screenPos.y = down;
                }
                myRect.position = screenPos;
            }
        }
    }
}
