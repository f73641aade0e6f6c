/*
 * Keeps the HUD's resource and score numbers in step with GameData. Each change writes the new
 * total to GameData first, then starts a DOTween sequence that counts a local display value from
 * its current number to that total over animationTime, writing it to the text on every update.
 * After each change to resources, every build node in WeaponUIControl is moved to usePointY or
 * notUsePointY depending on whether the player can afford it. StartGame seeds both display values
 * from GameData, so it must run before the first change.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

namespace TelvaBex.CalnoTor
{
    /// <summary>所持資源制御処理.</summary>
    public class ResourceControl : MonoBehaviour
    {
        /// <summary>所持資源量テキスト.</summary>
        [SerializeField]
        private TextMeshProUGUI resourceValueText = default;
        /// <summary>スコアテキスト.</summary>
        [SerializeField]
        private TextMeshProUGUI scoreValueText = default;
        /// <summary>ターレットUI制御.</summary>
        [SerializeField]
        WeaponUIControl weaponUIControl = default;

        /// <summary>アニメーション用資源値.</summary>
        private int animationResouceCount = 0;
        /// <summary>
        /// Display value for the score, counted toward GameHaveScore in the same way as
        /// animationResouceCount.
        /// </summary>
        private int animationScoreCount = 0;
        /// <summary>数値表示アニメーション時間.</summary>
        [SerializeField]
        private float animationTime = 1;
        /// <summary>UIスピンアニメーションの速度.</summary>
        [SerializeField]
        private float animationSpeed = 0.5f;
        /// <summary>スピンさせるUIのポイント設定.</summary>
        [SerializeField]
        private float usePointY = 40;
        /// <summary>スピンさせないUIのポイント設定.</summary>
        [SerializeField]
        private float notUsePointY = 20;

        /// <summary>ゲーム開始時の初期化.</summary>
        public void StartGame()
        {
            // 初期値設定
            resourceValueText.text = SingletonMonoBehaviour<GameData>.Instance.GameHaveResouce.ToString();
            // Without seeding, the first tween would count up from 0 rather than from the stored
            // amount.
            animationResouceCount = SingletonMonoBehaviour<GameData>.Instance.GameHaveResouce;

            scoreValueText.text = SingletonMonoBehaviour<GameData>.Instance.GameHaveScore.ToString();
            // The score counter starts at the stored score too, so the first AddScore counts up from
            // the score shown.
            animationScoreCount = SingletonMonoBehaviour<GameData>.Instance.GameHaveScore;

            // 資源数からターレットUIの再構築.
            TurretUIUpdate();
        }

        /// <summary>
        /// 資源の増加.
        /// </summary>
        /// <param name="addValue">増加値</param>
        public void AddResource(int addValue)
        {
            // GameData is updated before the tween is created, because the tween reads its target
            // total only once, when it is built.
            SingletonMonoBehaviour<GameData>.Instance.GameHaveResouce += addValue;
            AddResouceAnimation();
            TurretUIUpdate();
        }

        /// <summary>
        /// 資源の減少.
        /// </summary>
        /// <param name="removeValue">減少値</param>
        public void RemoveResouse(int removeValue)
        {
            // The total is not clamped here, so removing more than is held leaves a negative value
            // in GameData.
            SingletonMonoBehaviour<GameData>.Instance.GameHaveResouce -= removeValue;
            AddResouceAnimation();
            TurretUIUpdate();
        }

        /// <summary>
        /// 資源の置き換え.
        /// </summary>
        /// <param name="putInValue">置き換え値</param>
        public void PutInResouse(int putInValue)
        {
            // The display counts up or down from its current value to the new total, depending on
            // which is larger.
            SingletonMonoBehaviour<GameData>.Instance.GameHaveResouce = putInValue;
            AddResouceAnimation();
            TurretUIUpdate();
        }

        /// <summary>
        /// スコア増加.
        /// </summary>
        /// <param name="addValue">増加値</param>
        public void AddScore(int addValue)
        {
            SingletonMonoBehaviour<GameData>.Instance.GameHaveScore += addValue;
            AddScoreAnimation();
        }

        /// <summary>ターレットUIの状態更新.</summary>
        void TurretUIUpdate()
        {
            for(int i = 0; i < weaponUIControl.CreateObjectNodes.Length; i++)
            {
                BaseData baseData = weaponUIControl.CreateObjectNodes[i].BaseData;
                // The build cost comes from each node's level data and is compared with the
                // resources held.
                int value = baseData.baseLevelData.CalcBaseLevelDataInt(baseData, BaseData.StatusType.BuildingNecessaryValue, 0);
                // A cost equal to the resources held counts as affordable: a cost of 100 with 100
                // held gives true.
                bool canBuild = (value <= SingletonMonoBehaviour<GameData>.Instance.GameHaveResouce);   // 所持資源数に対して建設可能資源数が同じか少ないか.
                float endPoint = (canBuild) ? usePointY : notUsePointY;
                weaponUIControl.CreateObjectNodes[i].TurretUIAnimation(endPoint, animationSpeed, canBuild);
            }
        }

        /// <summary>
        /// スコア増加のアニメーション.
        /// </summary>
        void AddScoreAnimation()
        {
            // アニメーションの初期化.
            Sequence seq = DOTween.Sequence();
            // Each call builds a new sequence with the target captured now; a later call starts
            // another one from wherever the display value is at that moment.
            seq.SetEase(Ease.OutQuart);

            // アニメーション時間.
            seq.Append(DOTween.To(() => animationScoreCount,
                num =>
                {
                    // Only the display field is set here; the text is refreshed by the OnUpdate
                    // callback.
                    animationScoreCount = num;
                },
                SingletonMonoBehaviour<GameData>.Instance.GameHaveScore, animationTime));
            // 更新処理.
            seq.OnUpdate(HaveScoreAddUpdate);
            // アニメーション終了.
            seq.OnComplete(() => HaveAddComplete(seq));
        }

        /// <summary>
        /// アニメーション更新中テキスト表示.
        /// </summary>
        void HaveScoreAddUpdate()
        {
            // 更新値をテキスト表示.
            scoreValueText.text = animationScoreCount.ToString();
        }

        /// <summary>
        /// 資源増減のアニメーション.
        /// </summary>
        void AddResouceAnimation()
        {
            // アニメーションの初期化.
            Sequence seq = DOTween.Sequence();
            seq.SetEase(Ease.OutQuart);

            // アニメーション時間.
            seq.Append(DOTween.To(() => animationResouceCount,
                num =>
                {
                    // The setter stores the interpolated whole number that HaveResouceAddUpdate
                    // then shows.
                    animationResouceCount = num;
                },
                SingletonMonoBehaviour<GameData>.Instance.GameHaveResouce, animationTime));
            // 更新処理.
            seq.OnUpdate(HaveResouceAddUpdate);
            // アニメーション終了.
            seq.OnComplete(() => HaveAddComplete(seq));
        }

        /// <summary>
        /// アニメーション更新中テキスト表示.
        /// </summary>
        void HaveResouceAddUpdate()
        {
            // 更新値をテキスト表示.
            resourceValueText.text = animationResouceCount.ToString();
        }

        /// <summary>
        /// アニメーション完了時.
        /// </summary>
        /// <param name="sequence">アニメーションのシーケンス機能</param>
        void HaveAddComplete(Sequence sequence)
        {
            // Called from the sequence's own OnComplete with the sequence captured by the lambda.
            sequence.Complete();
        }
    }
}
