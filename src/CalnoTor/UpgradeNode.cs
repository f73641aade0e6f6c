/*
 * Shows one base on the laboratory screen and upgrades it. NodeCreate stores the base data and the
 * laboratory control, hooks the upgrade button and draws the page. NodeUpdate then fills in the
 * level, the upgrade cost from CalcNecessaryResource, and each listed status at the current and
 * next level. A button press checks the lab level, the max level and the crystals held, takes the
 * cost from GameData, raises the level and redraws, then plays a sound and hands the resource
 * display to the laboratory control. NodeCreate has to run first, since every other step reads the
 * fields it sets.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace TelvaBex.CalnoTor
{
    /// <summary>
    /// 実験室のベース兵器1つ分のページ
    /// レベル、ステータス(現在と次のレベル)、強化に必要な資源を表示し、強化ボタンでレベルを上げる
    /// </summary>
    public class UpgradeNode : MonoBehaviour
    {
        /// <summary>ステータス1つ分の表示</summary>
        [System.Serializable]
        public class StatusText
        {
            /// <summary>
            /// Picks which status this row shows, and also decides in NodeUpdate whether it is
            /// formatted as an integer or a decimal.
            /// </summary>
            public BaseData.StatusType statusType;
            public TextMeshProUGUI nowText = default;
            public TextMeshProUGUI nextText = default;
        }

        /// <summary>砲台のプレビュー(レンダーテクスチャ)を表示する画像</summary>
        [SerializeField] private RawImage rawImage = default;
        public RawImage RawImage => rawImage;

        /// <summary>強化ボタン</summary>
        [SerializeField] private Button upgradeButton = default;

        /// <summary>レベル表示</summary>
        [SerializeField] private TextMeshProUGUI levelText = default;

        /// <summary>強化に必要な資源の表示</summary>
        [SerializeField] private TextMeshProUGUI necessaryResourceText = default;

        /// <summary>ステータスの表示</summary>
        [SerializeField] private StatusText[] statusTexts = default;

        /// <summary>所持資源の表示を更新する時間</summary>
        [SerializeField] private float resouceAnimationSpeed = 0.3f;

        private BaseData baseData;

        private LaboratoryControl laboratoryControl;

        /// <summary>
        /// ページの作成
        /// </summary>
        /// <param name="basedata">表示するベース兵器</param>
        /// <param name="control">実験室のコントロール</param>
        public void NodeCreate(BaseData basedata, LaboratoryControl control)
        {
            baseData = basedata;
            laboratoryControl = control;

            upgradeButton.onClick.AddListener(OnClickUpgradeButton);

            NodeUpdate();
        }

        /// <summary>
        /// 現在のレベルで表示を更新する
        /// </summary>
        private void NodeUpdate()
        {
            BaseLevelData baseLevelData = baseData.baseLevelData;

            levelText.text = string.Format("Lv.{0}", baseLevelData.BaseLevel);
            necessaryResourceText.text = string.Format("{0}", NecessaryResource());

            for (int i = 0; i < statusTexts.Length; i++)
            {
                BaseData.StatusType statusType = statusTexts[i].statusType;
                // nextLevel 1 is clamped at maxLevelData, so a base at its max shows the same
                // value twice.
                if (statusType == BaseData.StatusType.BuildingNecessaryValue ||
                    statusType == BaseData.StatusType.BulletDamage)
                {
                    // 整数のステータス
                    statusTexts[i].nowText.text = string.Format("{0}", baseLevelData.CalcBaseLevelDataInt(baseData, statusType, 0));
                    statusTexts[i].nextText.text = string.Format("{0}", baseLevelData.CalcBaseLevelDataInt(baseData, statusType, 1));
                }
                else
                {
                    // The 0.## format keeps at most two decimals and drops trailing zeros, so 1.50
                    // shows as 1.5 and 2.0 shows as 2.
                    statusTexts[i].nowText.text = string.Format("{0:0.##}", baseLevelData.CalcBaseLevelDataFloat(baseData, statusType, 0));
                    statusTexts[i].nextText.text = string.Format("{0:0.##}", baseLevelData.CalcBaseLevelDataFloat(baseData, statusType, 1));
                }
            }
        }

        /// <summary>
        /// 現在のレベルから強化するのに必要な資源
        /// </summary>
        private int NecessaryResource()
        {
            return baseData.baseLevelData.CalcNecessaryResource(
                baseData.proportionalityConstantA,
                baseData.proportionalityConstantB);
        }

        /// <summary>
        /// 強化ボタン押下時処理
        /// </summary>
        private void OnClickUpgradeButton()
        {
            BaseLevelData baseLevelData = baseData.baseLevelData;
            // Read once and reused below, so the amount deducted is the same one the checks
            // compared.
            int necessaryResource = NecessaryResource();

            // The same rule as the result screen's lab button: below the lab level, below the
            // max level, and a cost strictly less than the crystals held. Otherwise nothing
            // happens.
            if (baseLevelData.BaseLevel >= SingletonMonoBehaviour<GameData>.Instance.LaboLevel) return;
            if (baseLevelData.BaseLevel >= baseData.maxLevelData) return;
            // For example, a cost of 10 with 10 crystals held returns here, so 11 crystals are
            // needed.
            if (necessaryResource >= SingletonMonoBehaviour<GameData>.Instance.AllTotalResource) return;

            SingletonMonoBehaviour<GameData>.Instance.AllTotalResource -= necessaryResource;
            baseLevelData.BaseLevel += 1;

            // Drawn after the level rise, so the page now shows the new level, its upgrade cost
            // and the following stats.
            NodeUpdate();

            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "LevelUp");
            // Runs after the deduction, so the laboratory's resource display picks up the reduced
            // total, with resouceAnimationSpeed passed as its update time.
            laboratoryControl.ResouceTextSet(resouceAnimationSpeed);

            if (SingletonMonoBehaviour<GameData>.Instance.IsTutorial)
            {
                // Reached only by an upgrade that passed every check, so a refused press never
                // advances the tutorial.
                laboratoryControl.ClickTutorialUpGradeButton();
            }
        }
    }
}
