/*
 * Sets up one stage button on the stage select screen from the values passed to
 * CreateStageButtonNode. The clear badge is switched on or off by its own flag, whether or not the
 * stage is cleared. A cleared stage shows its number counted from 1, its wave count, the given
 * colour and the clear ring. An uncleared stage hides both texts, disables the button component,
 * and shows the lock image tinted with the unLock colour fields. The two properties let other code
 * reach the button and the badge object directly.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace TelvaBex.CalnoTor
{
    /// <summary>ステージボタンノード.</summary>
    public class StageSelectButtonNode : MonoBehaviour
    {
        /// <summary>クリア時のバッチオブジェクト.</summary>
        [SerializeField]
        private GameObject clearBatchObject = default;
        /// <summary>ステージボタン.</summary>
        [SerializeField]
        private Button button = default;
        /// <summary>ステージ番号テキスト.</summary>
        [SerializeField]
        private TextMeshProUGUI numberText = default;
        /// <summary>ウェーブ数テキスト.</summary>
        [SerializeField]
        private TextMeshProUGUI waveText = default;
        /// <summary>クリアリング画像.</summary>
        [SerializeField]
        private Image clearRing = default;
        /// <summary>ボタン画像.</summary>
        [SerializeField]
        private Image buttonImage = default;
        /// <summary>ボタンロック画像.</summary>
        [SerializeField]
        private Image lockImage = default;
        /// <summary>ボタンカラー/アンロック.</summary>
        [SerializeField]
        private Color unLockColorButton = Color.white;
        /// <summary>ボタン鍵カラー/アンロック.</summary>
        [SerializeField]
        private Color unLockColorLockIcon = Color.white;

        /// <summary> ステージのボタン.</summary>
        public Button StageButton { get => button; set => button = value; }
        /// <summary> クリアバッチ表示オブジェクト.</summary>
        public GameObject ClearBatchObject { get => clearBatchObject; set => clearBatchObject = value; }

        /// <summary>
        /// ステージセレクトのボタンノード設定.
        /// </summary>
        /// <param name="stageNum">ステージナンバー</param>
        /// <param name="waveNumber">ステージ数</param>
        /// <param name="color">カラー番号</param>
        /// <param name="clearFlag">クリアフラグ</param>
        /// <param name="clearBatchFlag">クリアバッチのオン/オフ</param>
        public void CreateStageButtonNode(int stageNum, int waveNumber, Color color, bool clearFlag, bool clearBatchFlag)
        {
            // The badge follows clearBatchFlag alone, so a cleared stage can be shown without it.
            clearBatchObject.SetActive(clearBatchFlag);
            
            if (clearFlag)
            {   // クリア済みの場合
                // stageNum is counted from 0, so 0 is shown as "1".
                numberText.text = string.Format("{0}", stageNum + 1);
                // A waveNumber of 12 is shown as "Wave 12".
                waveText.text = string.Format("Wave {0}", waveNumber);
                buttonImage.color = color;
                clearRing.enabled = true;
            }
            else
            {   // 未クリアの場合
                waveText.enabled = false;
                numberText.enabled = false;
                // Disabling the Button component stops it from firing onClick, while its image
                // stays visible to carry the lock look.
                button.enabled = false;
                lockImage.enabled = true;
                // Both locked colours come from the unLock fields, which default to white.
                buttonImage.color = unLockColorButton;
                lockImage.color = unLockColorLockIcon;
            }
        }
    }
}
