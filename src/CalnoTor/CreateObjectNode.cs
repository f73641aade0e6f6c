/*
 * Drives one entry in a slide-out creation menu. Callers set its BaseData, sprites, back colour
 * and cost text through the setters, then call TurretUIAnimation to slide it vertically and tint
 * it by whether the item can be built. The background tint reads BaseData.baseColor, so BaseData
 * must be assigned before that call when the item is buildable. EventTrigger is exposed so callers
 * can attach pointer handlers to the entry.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using DG.Tweening;

namespace TelvaBex.CalnoTor
{
    public class CreateObjectNode : MonoBehaviour
    {
        [SerializeField] private BaseData baseData;
        [SerializeField] private EventTrigger eventTrigger;
        [SerializeField] private RectTransform rectTransform;

        [SerializeField] private Image mainImage;
        [SerializeField] private Image mainBack;

        [SerializeField] private TextMeshProUGUI buildingValueText;
        /// <summary>
        /// Holds the last value from TurretUIAnimation or the UseBuilding setter, but the colours
        /// only change when TurretUIAnimation runs.
        /// </summary>
        [SerializeField] private bool useBuilding;

        [SerializeField] private Color iconColorTrue = Color.white;
        [SerializeField] private Color iconColorFalse = Color.white;
        [SerializeField] private Color textColorTrue = Color.white;
        [SerializeField] private Color textColorFalse = Color.white;
        [SerializeField] private Color backGroundColorFalse = Color.white;

        public EventTrigger EventTrigger { get { return eventTrigger; } }
        public BaseData BaseData { get { return baseData; } set { baseData = value; } }

        public Sprite MainSprite { set { mainImage.sprite = value; } }
        public Sprite BackSprite { set { mainBack.sprite = value; } }

        public Color BackSpriteColor { set { mainBack.color = value; } }

        public int BuildingValue { set { buildingValueText.text = value.ToString(); } }
        public bool UseBuilding { get { return useBuilding; } set { useBuilding = value; } }

        /// <summary>
        /// タレット生成UIが引き出される処理
        /// </summary>
        /// <param name="movePointY">引き出す座標</param>
        /// <param name="animationSpeed">引き出される速度</param>
        /// <param name="isBuilding">選択したタレットを生成できたかどうかの判定</param>
        public void TurretUIAnimation(float movePointY, float animationSpeed, bool isBuilding)
        {
            useBuilding = isBuilding;

            // DOTween moves to this absolute local Y over animationSpeed seconds, so larger values
            // slide more slowly.
            rectTransform.DOLocalMoveY(movePointY, animationSpeed);

            //建設可能ならtrueなら普通
            mainImage.color = useBuilding ? iconColorTrue : iconColorFalse;
            buildingValueText.color = useBuilding ? textColorTrue : textColorFalse;

            //建設可能ならtrueなら普通
            mainBack.color = useBuilding ? BaseData.baseColor : backGroundColorFalse;
        }
    }
}
