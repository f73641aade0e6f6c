/*
 * Runs the post-stage result screen. After an intro timeline it counts up the score and crystals
 * earned, then fills the lab level gauge, levelling up as often as the crystals allow. A tap can
 * skip to the end, which works because the final values are worked out ahead of time. It can also
 * double up the earnings through a rewarded video, then move to another scene, sometimes after an
 * interstitial ad. The sceneAnimation flag blocks input while a timeline plays, and seq always
 * holds the running counting or gauge tween so a skip can kill it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Playables;
using DG.Tweening;
using TMPro;

namespace TelvaBex.CalnoTor
{
    /// <summary>
    /// MonoBehaviour for the result scene; Start wires events and kicks off the intro timeline, and
    /// OnDestroy removes every ad event handler that Start added.
    /// </summary>
    public class ResultControl : MonoBehaviour
    {
        /// <summary>
        /// Reward multipliers in percent, chosen by the lottery in Start; each entry is divided by
        /// 100 with integer division, so 300 becomes a multiplier of 3 and a value like 250 would
        /// become 2.
        /// </summary>
        [SerializeField]
        private int[] rewardIndex = { 300, 400, 500 };
        /// <summary>
        /// Weights for rewardIndex at the same index, compared against a roll in 0..99; with 60,
        /// 30, 10 the cumulative bounds are 60, 90 and 100.
        /// </summary>
        [SerializeField]
        private int[] appearanceRate = { 60, 30, 10 };
        /// <summary>
        /// Percent of crystal bonus per unit of GameData.HpBonus; an HpBonus of 3 gives +30%.
        /// </summary>
        [SerializeField]
        private float hoBounsRate = 10f;
        /// <summary>
        /// Local Y position the HP bonus panel slides to when it appears.
        /// </summary>
        [SerializeField]
        private float hpBounsRectMovePoint = 64f;
        [SerializeField]
        private ResultGoToLaboAnimation resultGoToLaboAnimation = default;
        [SerializeField]
        private GameObject selectMenu = default;
        [SerializeField]
        private RectTransform hpBounsRect = default;
        [SerializeField]
        private RectTransform specialBonusRect = default;
        [SerializeField]
        private RectTransform laboLevelTextRect = default;
        [SerializeField]
        private RectTransform tutorialHand = default;
        [SerializeField]
        private Button rewardButton = default;
        [SerializeField]
        private Button nextStageButton = default;
        [SerializeField]
        private Button againButton = default;
        [SerializeField]
        private Button selectButton = default;
        [SerializeField]
        private Button laboButton = default;
        [SerializeField]
        private PlayableDirector playableDirectorFrom = default;
        [SerializeField]
        private PlayableDirector playableDirectorButtonFrom = default;
        [SerializeField]
        private PlayableDirector playableDirectorTo = default;
        [SerializeField]
        private Image levelGauge = default;
        [SerializeField]
        private TextMeshProUGUI scoreText = default;
        [SerializeField]
        private TextMeshProUGUI hpBonusText = default;
        [SerializeField]
        private TextMeshProUGUI getResouceText = default;
        [SerializeField]
        private TextMeshProUGUI totalResouceText = default;
        [SerializeField]
        private TextMeshProUGUI laboLevelText = default;
        [SerializeField]
        private TextMeshProUGUI nowResouceText = default;
        [SerializeField]
        private TextMeshProUGUI nextLevelResouceText = default;
        [SerializeField]
        private TextMeshProUGUI moveRewardText = default;
        [SerializeField]
        private TextMeshProUGUI specoalBonusText = default;
        [SerializeField]
        private float bonusAnimationTime = 0.5f;
        [SerializeField]
        private float animationTime = 1f;
        [SerializeField]
        private float rewardAnimationTime = 2f;
        [SerializeField]
        private float specialBonusRectMovePoint = default;
        [SerializeField]
        private Ease easeType = Ease.OutSine;
        [SerializeField]
        private LevelUpTextAnimation levelUpTextAnimation = default;

        /// <summary>
        /// Settings for the level-up punch on the lab level text: it scales to scaleTo, then
        /// scaleFrom, then back to defultScale, each step taking animationSpeed seconds.
        /// </summary>
        [System.Serializable]
        public class LevelUpTextAnimation
        {
            public RectTransform animationRect = default;
            public Vector3 defultScale = new Vector3(1f, 1f, 1f);
            public Vector3 scaleTo = new Vector3(2.5f, 2.5f, 1f);
            public Vector3 scaleFrom = new Vector3(0.5f, 0.5f, 1f);
            public float animationSpeed = 0.1f;
        }
        /// <summary>
        /// Final values the screen would show once all animations finish, computed up front by
        /// SkipResultCalculation so that ResultSkip can jump straight to them.
        /// </summary>
        public class ResultSkipDataStorage
        {
            public int score;
            public float hpBonus;
            public int getResouce;
            public int getTotalResouce;
            public int laboLevel;
            /// <summary>
            /// Gauge fill left over inside the final lab level, written back to
            /// GameData.LevelUpStorage by ResultSkip.
            /// </summary>
            public int laboLevelStorage;
        }

        /// <summary>
        /// Created on the first StartResultAnimation and reused by the reward path, so ResultSkip
        /// must not run before it exists; isSkip guards that.
        /// </summary>
        private ResultSkipDataStorage resultSkip = default;
        /// <summary>
        /// Whether the reward button may be shown; false when no rewarded video was ready at Start,
        /// and after one reward attempt.
        /// </summary>
        private bool isReward = true;
        private int totalGetResouce;
        /// <summary>
        /// Crystals that overflow the current level's requirement. IncreaseAnimation sets it and
        /// AnimationEnd reads it, so nothing else may overwrite it between those two calls.
        /// </summary>
        private int surplusResouce;
        /// <summary>
        /// Crystals earned from the stage before any video bonus, kept as the base the reward
        /// multiplier is applied to.
        /// </summary>
        private int stockRewardResouce;
        private int animationNowResouce;
        private bool isUsedReward = false;
        public bool IsUsedReward => isUsedReward;
        /// <summary>
        /// Shared tick counter for the counting and gauge tweens; a sound plays on every
        /// (playSeCount + 1)th update, every fourth with the default of 3.
        /// </summary>
        private int count = 0;
        private int playSeCount = 3;
        /// <summary>
        /// Starts true so a tap does nothing until SkipResultCalculation has filled resultSkip and
        /// cleared it; ResultSkip sets it back to true so it applies only once per calculation.
        /// </summary>
        private bool isSkip = true;
        /// <summary>
        /// True while a rewarded video is playing; the ad close and failure callbacks clear it to
        /// release MovieRewardWait.
        /// </summary>
        private bool isMovies = false;
        private bool isInterstitial = false;
        /// <summary>
        /// Set by the reward callbacks: false on failure, true on close, and read once the video
        /// wait ends.
        /// </summary>
        private bool isMoveieSuccess = true;

        //動画報酬（アドフリ公式様）
        private AdfurikunMovieRewardUtility rewardUtility;
        /// <summary>
        /// Integer reward multiplier, rewardIndex / 100.
        /// </summary>
        private int rewardBonus;

        /// <summary>
        /// The tween currently counting numbers or filling the gauge; ResultSkip kills it without
        /// running OnComplete, so AnimationEnd is not reached after a skip.
        /// </summary>
        private Sequence seq;
        /// <summary>
        /// True while a timeline is playing; it blocks both the tap-to-skip and the navigation
        /// buttons.
        /// </summary>
        private bool sceneAnimation = false;

        private AdfurikunMovieInterstitialUtility interstitialUtility = default;

        void Start()
        {
            // 広告の初期設定
            interstitialUtility = AdfurikunMovieInterstitialUtility.instance;
            // 各イベントの処理をAdfurikunMovieに登録します
            interstitialUtility.onPrepareSuccess += MovieInterstitialOnPrepareSuccess;
            interstitialUtility.onStartPlaying += MovieInterstitialOnStartPlaying;
            interstitialUtility.onFinishPlaying += MovieInterstitialOnFinishedPlaying;
            interstitialUtility.onFailedPlaying += MovieInterstitialOnFailedPlaying;
            interstitialUtility.onCloseAd += MovieInterstitialOnCloseAd;

            //ボタン動作の設定
            nextStageButton.onClick.AddListener(OnClickNextStageButton);
            againButton.onClick.AddListener(OnClickAgainStageButton);
            selectButton.onClick.AddListener(OnClickStageSelectButton);
            laboButton.onClick.AddListener(OnClickLaboButton);
            rewardButton.onClick.AddListener(OnClickRewardButton);

            // 報酬抽選
            int rand = UnityEngine.Random.Range(0, 100);
            // Weighted draw: walks the cumulative sum of appearanceRate until the roll falls under
            // it. A roll of 75 fails 60 and passes 90, so index 1 is chosen. If the weights add up
            // to less than 100 and no bound is passed, index 0 is kept.
            int selectedReward = 0;

            for (int i = 0; i < appearanceRate.Length; i++)
            {
                float innerRate = 0;

                for (int j = 0; j <= i; j++)
                {
                    innerRate = innerRate + appearanceRate[j];
                }

                if (rand < innerRate)
                {
                    selectedReward = i;
                    break;
                }
            }

            rewardBonus = rewardIndex[selectedReward] / 100;
            specoalBonusText.text = $"+{rewardIndex[selectedReward]}%";
            moveRewardText.text = $"+{rewardIndex[selectedReward]}%";

            // 所持結晶設定
            totalResouceText.text = $"{GameData.Instance.AllTotalResource}";
            laboLevelText.text = $"{GameData.Instance.LaboLevel}";
            // 成長ゲージ設定
            nowResouceText.text = $"{GameData.Instance.LevelUpStorage}";
            // Both buttons start hidden: the reward button appears when the count-up ends, and
            // next stage appears only if the check below passes.
            rewardButton.gameObject.SetActive(false);
            nextStageButton.gameObject.SetActive(false);

            // At max level the gauge is shown full and both numbers show the current level's
            // requirement. Otherwise it shows storage / requirement for the next level; 40 of 160
            // gives a fill of 0.25.
            if (GameData.Instance.LaboLevel >= GameData.Instance.LaboData.maxLaboLevel)
            {
                levelGauge.fillAmount = 1;
                int transNextLevelStorage = GameData.Instance.LaboData.CalcNecessaryLaboLevelUpResource(GameData.Instance.LaboLevel);
                nextLevelResouceText.text = $"{transNextLevelStorage}";
                nowResouceText.text = $"{transNextLevelStorage}";
            }
            else
            {
                int transNextLevelStorage = GameData.Instance.LaboData.CalcNecessaryLaboLevelUpResource(GameData.Instance.LaboLevel + 1);
                nextLevelResouceText.text = $"{transNextLevelStorage}";
                float fillAmountGauge = 1f / transNextLevelStorage;
                levelGauge.fillAmount = fillAmountGauge * GameData.Instance.LevelUpStorage;
                nowResouceText.text = $"{GameData.Instance.LevelUpStorage}";
            }

            // 次のステージ解放チェック
            int trans = GameData.Instance.SelectStageNumber + 1;
            // Next stage is offered only if the following index exists in the stage list and that
            // stage is released.
            var list = GameData.Instance.StageExcelDataList.list;

            // 配列の要素数チェック & そのステージが開放されているかどうかチェック
            if (trans < list.Count && list[trans].stageReleaseFlag)
            {
                nextStageButton.gameObject.SetActive(true);
            }

            // チュートリアル進行中の場合はラボ以外のボタンを非表示にする
            if (GameData.Instance.IsTutorial)
            {
                // During the tutorial only the lab button stays usable, and the hand pulses
                // between half and full scale with no end (SetLoops(-1)).
                nextStageButton.gameObject.SetActive(false);
                againButton.gameObject.SetActive(false);
                selectButton.gameObject.SetActive(false);

                tutorialHand.GetComponent<Image>().enabled = true;
                Sequence sequence = DOTween.Sequence();
                sequence.SetEase(Ease.Linear)
                    .SetLoops(-1)
                    .Append(tutorialHand.DOScale(0.5f, 0.3f))
                    .Append(tutorialHand.DOScale(1f, 0.3f));
            }

            // アドフリ動画報酬
            rewardUtility = AdfurikunMovieRewardUtility.instance;
            // Subscribed here and removed in OnDestroy.
            rewardUtility.onPrepareSuccess += ResultMovieRewardOnPrepareSuccess;
            rewardUtility.onStartPlaying += ResultMovieRewardOnStartPlaying;
            rewardUtility.onFinishPlaying += ResultMovieRewardOnFinishedPlaying;
            rewardUtility.onFailedPlaying += ResultMovieRewardOnFailedPlaying;
            rewardUtility.onCloseAd += ResultMovieRewardOnAdClose;

            // If no rewarded video is loaded at this point, the reward button is never offered on
            // this screen.
            if (!rewardUtility.isPreparedMovieReward())
            {
                isReward = false;
            }

            // アニメーション開始
            playableDirectorFrom.Play();
            // The count-up starts only after the intro timeline's full duration; until then
            // sceneAnimation keeps taps and buttons inactive.
            StartCoroutine(TimeLineAnimationStartWait((float)playableDirectorFrom.duration));
            sceneAnimation = true;
            isUsedReward = false;
        }
        private IEnumerator TimeLineAnimationStartWait(float playTime)
        {
            yield return new WaitForSeconds(playTime);
            sceneAnimation = false;
            StartResultAnimation();
        }
        void Update()
        {
            if (sceneAnimation) { return; }

            // Any left click or tap after the intro tries to skip; ResultSkip itself ignores the
            // tap if there is nothing to skip.
            if (Input.GetMouseButtonDown(0))
            {
                ResultSkip();
            }
        }

        // 結果表示のアニメーションスキップ
        private void ResultSkip()
        {
            if (sceneAnimation) { return; }
            if (isSkip) { return; }

            // 演出スキップ
            isSkip = true;
            // Kill(false) stops the count-up or gauge tween without completing it, so its
            // OnComplete chain does not continue after the values are set here.
            seq.Kill(false);
            scoreText.text = $"{resultSkip.score}";
            hpBonusText.text = $"+{resultSkip.hpBonus}%";
            getResouceText.text = $"{resultSkip.getResouce}";
            totalResouceText.text = $"{resultSkip.getTotalResouce}";
            laboLevelText.text = $"{resultSkip.laboLevel}";

            // The gauge is full if either the stored level or the final level is the maximum.
            // Otherwise it shows the leftover storage against the next level's requirement, and
            // that leftover becomes the saved LevelUpStorage.
            if (GameData.Instance.LaboLevel >= GameData.Instance.LaboData.maxLaboLevel || resultSkip.laboLevel >= GameData.Instance.LaboData.maxLaboLevel)
            {
                levelGauge.fillAmount = 1;
                int transNextLevelStorage = GameData.Instance.LaboData.CalcNecessaryLaboLevelUpResource(resultSkip.laboLevel);
                nextLevelResouceText.text = $"{transNextLevelStorage}";
                nowResouceText.text = $"{transNextLevelStorage}";
            }
            else
            {
                int transNextLevelStorage = GameData.Instance.LaboData.CalcNecessaryLaboLevelUpResource(resultSkip.laboLevel + 1);
                nowResouceText.text = $"{resultSkip.laboLevelStorage}";
                nextLevelResouceText.text = $"{transNextLevelStorage}";
                float fillAmountGauge = 1f / transNextLevelStorage;
                levelGauge.fillAmount = fillAmountGauge * resultSkip.laboLevelStorage;

                GameData.Instance.LevelUpStorage = resultSkip.laboLevelStorage;
            }
            // This is where earned crystals are committed on the normal path; AnimationEnd also
            // ends here, so a finished animation and a tap both save the same totals.
            GameData.Instance.AllTotalResource = resultSkip.getTotalResouce;

            // GameData.LaboLevel has only been raised as far as the gauge animation got. A
            // mismatch means levels were skipped over, so the level-up sound and punch play once
            // here; after a full animation the two match and nothing replays.
            if (GameData.Instance.LaboLevel != resultSkip.laboLevel)
            {
                SEPlayer.Instance.PlayOneShot(0, "LevelUp");
                
                // テキスト上下と徐々に小さくして文字を強調
                Sequence seq = DOTween.Sequence();
                seq.SetEase(Ease.Linear)
                    .Append(laboLevelTextRect.DOScale(levelUpTextAnimation.scaleTo, levelUpTextAnimation.animationSpeed))
                    .Append(laboLevelTextRect.DOScale(levelUpTextAnimation.scaleFrom, levelUpTextAnimation.animationSpeed))
                    .Append(laboLevelTextRect.DOScale(levelUpTextAnimation.defultScale, levelUpTextAnimation.animationSpeed))
                    .OnComplete(() =>
                    {
                        seq.Complete();
                    });
            }

            GameData.Instance.LaboLevel = resultSkip.laboLevel;
            resultGoToLaboAnimation.AnimationStart();
            selectMenu.gameObject.SetActive(true);
            rewardButton.gameObject.SetActive(isReward);
            playableDirectorButtonFrom.Play();
            // Passing a null scene makes the wait only clear sceneAnimation after the button
            // timeline, re-enabling taps and buttons.
            StartCoroutine(TimeLineAnimationWait((float)playableDirectorButtonFrom.duration, null));
            sceneAnimation = true;
        }
        /// <summary>
        /// Removes every handler added in Start, so the ad utility instances stop calling into this
        /// component after it is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            // 登録した処理をAdfurikunMovieから解除します
            interstitialUtility.onPrepareSuccess -= MovieInterstitialOnPrepareSuccess;
            interstitialUtility.onStartPlaying -= MovieInterstitialOnStartPlaying;
            interstitialUtility.onFinishPlaying -= MovieInterstitialOnFinishedPlaying;
            interstitialUtility.onFailedPlaying -= MovieInterstitialOnFailedPlaying;
            interstitialUtility.onCloseAd -= MovieInterstitialOnCloseAd;

            rewardUtility.onPrepareSuccess -= ResultMovieRewardOnPrepareSuccess;
            rewardUtility.onStartPlaying -= ResultMovieRewardOnStartPlaying;
            rewardUtility.onFinishPlaying -= ResultMovieRewardOnFinishedPlaying;
            rewardUtility.onFailedPlaying -= ResultMovieRewardOnFailedPlaying;
            rewardUtility.onCloseAd -= ResultMovieRewardOnAdClose;
        }
        // Result画面開始直後に動く
        private void StartResultAnimation()
        {
            // スコア、結晶ボーナス
            hpBonusText.text = $"+{GameData.Instance.HpBonus * hoBounsRate}%";
            // The tweens below write into these locals through closures, and OnUpdate reads them
            // back to refresh the texts.
            int score = 0;
            int getResouce = 0;
            int totalResouce = GameData.Instance.AllTotalResource;
            CanvasGroup canvsGroup = hpBounsRect.gameObject.GetComponent<CanvasGroup>();

            // 結晶の追加（ボーナス）
            float transHpBonusRate = GameData.Instance.HpBonus * hoBounsRate;
            // Bonus crystals are the HP bonus percent of the stage score, rounded down. With
            // HpBonus 3 and rate 10 that is 30%, and a score of 200 yields 60, so 260 are earned.
            float addTransHpBonus = transHpBonusRate * GameData.Instance.GameHaveScore / 100f;
            totalGetResouce = GameData.Instance.GameHaveScore + Mathf.FloorToInt(addTransHpBonus);
            int addTotalResouce = totalResouce + totalGetResouce;

            // 結晶加算用の報酬計算用の一時保存データ
            stockRewardResouce = totalGetResouce;

            // 演出スキップ用に報酬データを保存
            if (resultSkip == null)
            {
                // Reused when it already exists, so the reward path overwrites the same record.
                resultSkip = new ResultSkipDataStorage();
            }
            resultSkip.hpBonus = transHpBonusRate;
            // Computes the skip targets before any animation starts, which also clears isSkip and
            // enables tap-to-skip.
            SkipResultCalculation(totalGetResouce, addTotalResouce);

            // 表示アニメーション処理
            hpBounsRect.DOLocalMoveY(hpBounsRectMovePoint, bonusAnimationTime);
            DOTween.To(() => canvsGroup.alpha, num => canvsGroup.alpha = num, 1, animationTime);

            // Counts the shown score, the earned crystals and the total crystals up one after
            // another, each over animationTime. The shown score rises to the bonus-inclusive
            // total, not the raw stage score.
            seq = DOTween.Sequence();
            seq.SetEase(Ease.Linear)
                .Append(DOTween.To(() => score, num => score = num, totalGetResouce, animationTime))
                .Append(DOTween.To(() => getResouce, num => getResouce = num, totalGetResouce, animationTime))
                .Append(DOTween.To(() => totalResouce, num => totalResouce = num, addTotalResouce, animationTime))
                .OnUpdate(() =>
                {
                    HaveResouceAddUpdate(score, getResouce, totalResouce);
                })
                .OnComplete(() =>
                {
                    HaveAddComplete(seq);
                });
        }

        /// <summary>
        /// 結果演出スキップ時に結晶量と所持結晶量を算出する
        /// </summary>
        /// <param name="getResouce"></param>
        /// <param name="getTotalResouce"></param>
        private void SkipResultCalculation(int getResouce, int getTotalResouce)
        {
            // The shown score and the earned crystals get the same value.
            resultSkip.score = getResouce;
            resultSkip.getResouce = getResouce;
            resultSkip.getTotalResouce = getTotalResouce;

            int transTotalGetResouce = getResouce;                      // 一時的な結晶データ
            int transLevelUpStorage = GameData.Instance.LevelUpStorage; // 一時的な成長過程のゲージ量
            int transLaboLevel = GameData.Instance.LaboLevel;           // 一時的なラボレベル

            // Replays the gauge logic without animation from the stored level and storage. Each
            // pass fills the next level's requirement as far as the crystals allow, carries any
            // overflow into the following pass, and stops when none remain or max level is
            // reached.
            while (true)
            {
                // Requirement for the next level, e.g. 100 to go from level 2 to level 3.
                int LaboLevelOfNecessaryResouce = GameData.Instance.LaboData.CalcNecessaryLaboLevelUpResource(transLaboLevel + 1);
                int transSurplusResource = LaboLevelOfNecessaryResouce - transLevelUpStorage - transTotalGetResouce;
                // Overflow is storage + crystals - requirement when positive, else 0. With storage
                // 50, 260 crystals and a requirement of 100, the overflow is 210.
                surplusResouce = transSurplusResource < 0 ? Mathf.Abs(transSurplusResource) : 0;

                // laboLevelStorage ends up as min(storage + crystals, requirement): 50 + (260 -
                // 210) = 100 in the example. That makes the level-up test below true exactly when
                // the requirement is met.
                int fromNowInterval = transTotalGetResouce - surplusResouce;
                int laboLevelStorage = transLevelUpStorage + fromNowInterval;

                // A pass that does not level up always has zero overflow. So every pass either
                // levels up or ends the loop, and it ends because the remaining crystals drop to
                // 0.
                if (laboLevelStorage >= GameData.Instance.LaboData.CalcNecessaryLaboLevelUpResource(transLaboLevel + 1))
                {
                    transLaboLevel++;
                    // The new level's gauge starts empty; a surplus refills it on the next pass.
                    laboLevelStorage = 0;
                }

                // At max level the remaining crystals are dropped, so any overflow beyond the cap
                // is lost and the loop ends.
                if (transLaboLevel >= GameData.Instance.LaboData.maxLaboLevel)
                {
                    transLaboLevel = GameData.Instance.LaboData.maxLaboLevel;
                    transTotalGetResouce = 0;
                }
                else
                {
                    // Continuing the example with requirements 150 and 200: 210 fills level 4 with
                    // 60 left over. Then 60 < 200 stops at level 4 with storage 60.
                    transLevelUpStorage = 0;
                    transTotalGetResouce = surplusResouce;
                }

                if (transTotalGetResouce <= 0)
                {
                    resultSkip.laboLevel = transLaboLevel;
                    resultSkip.laboLevelStorage = laboLevelStorage;
                    break;
                }
            }

            // Skipping is allowed from here until ResultSkip runs.
            isSkip = false;
        }

        // アニメーション全体の処理（加算時のアニメーション）
        private void HaveResouceAddUpdate(int scoreIndex, int getResouceIndex, int totalResouceIndex)
        {
            // Runs on every tween update, so the sound rate depends on frame rate, not on the
            // counted values.
            count++;
            if (playSeCount < count)
            {
                count = 0;
                SEPlayer.Instance.PlayOneShot(0, "ResultCount");
            }
            scoreText.text = $"{scoreIndex}";
            getResouceText.text = $"{getResouceIndex}";
            totalResouceText.text = $"{totalResouceIndex}";
        }
        private void HaveAddComplete(Sequence sequence)
        {
            // At max level the gauge is already full, so the total is kept and the menu is shown
            // without the gauge animation or ResultSkip.
            sequence.Complete();

            if (GameData.Instance.LaboLevel >= GameData.Instance.LaboData.maxLaboLevel)
            {
                GameData.Instance.AllTotalResource = resultSkip.getTotalResouce;
                selectMenu.gameObject.SetActive(true);
                rewardButton.gameObject.SetActive(isReward);
                playableDirectorButtonFrom.Play();
                StartCoroutine(TimeLineAnimationWait((float)playableDirectorButtonFrom.duration, null));
                sceneAnimation = true;
                return;
            }

            // Below max level the gauge animation follows, and its chain ends in ResultSkip.
            IncreaseAnimation();
        }
        /// <summary>
        /// ラボ結晶加算演出
        /// </summary>
        private void IncreaseAnimation()
        {
            // Animates one level's worth of gauge starting from the stored storage; AnimationEnd
            // calls it again for each overflow.
            animationNowResouce = GameData.Instance.LevelUpStorage;

            int transLab = GameData.Instance.LaboLevel;
            int necessary = GameData.Instance.LaboData.CalcNecessaryLaboLevelUpResource(transLab + 1);
            float fillAmountGauge = 1f / necessary;
            nowResouceText.text = $"{animationNowResouce}";
            levelGauge.fillAmount = fillAmountGauge * animationNowResouce;

            // Same overflow rule as SkipResultCalculation: the target is min(storage + crystals,
            // requirement). With 40 stored, 30 earned and 160 needed, the target is 70 with no
            // overflow.
            int transSurplusResource = necessary - animationNowResouce - totalGetResouce;
            surplusResouce = transSurplusResource < 0 ? Mathf.Abs(transSurplusResource) : 0;

            int fromNowInterval = totalGetResouce - surplusResouce;
            int resouceincrease = animationNowResouce + fromNowInterval;
            float fillAmount = fillAmountGauge * resouceincrease;

            // The gauge fill and the shown storage number tween together over animationTime with
            // the configured ease.
            seq = DOTween.Sequence();
            seq.SetEase(easeType);

            seq.Append(DOTween.To(() => levelGauge.fillAmount, num => levelGauge.fillAmount = num, fillAmount, animationTime));
            seq.Join(DOTween.To(() => animationNowResouce, num => animationNowResouce = num, resouceincrease, animationTime));
            seq.OnUpdate(() =>
            {
                count++;
                if (playSeCount < count)
                {
                    count = 0;
                    SEPlayer.Instance.PlayOneShot(0, "ResultGauge");
                }
                nowResouceText.text = $"{animationNowResouce}";
            });
            seq.OnComplete(() =>
            {
                // 次の処理（ラボLvを中途半端に超えていた場合の処理）
                AnimationEnd(seq, resouceincrease);
            });
        }

        /// <summary>
        /// Runs after one level's fill. If the requirement was met it raises GameData.LaboLevel,
        /// then either stops at max level or feeds the overflow into another IncreaseAnimation
        /// pass. When nothing is left it ends through ResultSkip.
        /// </summary>
        private void AnimationEnd(Sequence sequence, int resouceincrease)
        {
            sequence.Complete();

            // Either test counts as a level-up: a float fill that reached 1, or a target value
            // that meets the requirement.
            if (levelGauge.fillAmount >= 1f || resouceincrease >= GameData.Instance.LaboData.CalcNecessaryLaboLevelUpResource(GameData.Instance.LaboLevel + 1))
            {
                SEPlayer.Instance.PlayOneShot(0, "LevelUp");
                // 素材庫レベル&宇宙エネルギーの増量
                GameData.Instance.LaboLevel++;
                
                // テキスト上下と徐々に小さくして文字を強調
                Sequence seq = DOTween.Sequence();
                seq.SetEase(Ease.Linear)
                    .Append(laboLevelTextRect.DOScale(levelUpTextAnimation.scaleTo, levelUpTextAnimation.animationSpeed))
                    .Append(laboLevelTextRect.DOScale(levelUpTextAnimation.scaleFrom, levelUpTextAnimation.animationSpeed))
                    .Append(laboLevelTextRect.DOScale(levelUpTextAnimation.defultScale, levelUpTextAnimation.animationSpeed))
                    .OnComplete(() =>
                    {
                        seq.Complete();
                    });
            }

            if (GameData.Instance.LaboLevel >= GameData.Instance.LaboData.maxLaboLevel)
            {
                // ラボ最大レベル以降のレベルUP結晶の保存
                GameData.Instance.LaboLevel = GameData.Instance.LaboData.maxLaboLevel;
                // At max level the shown storage is pinned to the current level's requirement,
                // matching the full gauge, and the remaining crystals are dropped.
                int resource = GameData.Instance.LaboData.CalcNecessaryLaboLevelUpResource(GameData.Instance.LaboLevel);
                animationNowResouce = resource;
                totalGetResouce = 0;
                laboLevelText.text = $"{GameData.Instance.LaboLevel}";
            }
            else
            {
                // The next level starts from an empty gauge and the overflow becomes the crystals
                // still to add.
                animationNowResouce = 0;
                totalGetResouce = surplusResouce;

                int transNextLevelStorage = GameData.Instance.LaboData.CalcNecessaryLaboLevelUpResource(GameData.Instance.LaboLevel + 1);
                laboLevelText.text = $"{GameData.Instance.LaboLevel}";
                nextLevelResouceText.text = $"{transNextLevelStorage}";

                // LevelUpStorage is zeroed in GameData because IncreaseAnimation reads its
                // starting point from there; the return keeps ResultSkip from running before the
                // chain finishes.
                if (totalGetResouce > 0)
                {
                    GameData.Instance.LevelUpStorage = 0;
                    IncreaseAnimation();
                    return;
                }
            }

            // With nothing left, ResultSkip applies the precomputed final values, saves them and
            // shows the menu. isSkip is still false here, so it proceeds.
            if (totalGetResouce <= 0)
            {
                ResultSkip();
            }
        }

        // アドフリ動画報酬の表示
        private void OnClickRewardButton()
        {
            // Marks the reward as used so the navigation buttons skip their unused-ad analytics
            // call.
            AnalyticsTracker.SendUseResultAd(GameData.Instance.SelectStageNumber);
            isUsedReward = true;
            StartCoroutine(MovieRewardWait());
        }
        /// <summary>
        /// Plays the rewarded video with the game paused and sound muted, then waits until a close
        /// or failure callback clears isMovies. The reward can only be taken once.
        /// </summary>
        private IEnumerator MovieRewardWait()
        {
            isMovies = true;
            selectMenu.gameObject.SetActive(false);
            Debug.LogFormat("<moviereward> playmoviereward: {0}", isMovies);
            rewardUtility.playMovieReward();
            GameData.Instance.IsPlayingAd = true;
            PauseManager.Instance.Pause();
            SEPlayer.Instance.IsMute = true;
            BGMPlayer.Instance.IsMute = true;
            yield return new WaitWhile(() => isMovies);
            // Cleared whatever the outcome, so the button stays hidden from now on.
            isReward = false;
            PauseManager.Instance.UnPause();
            SEPlayer.Instance.IsMute = false;
            BGMPlayer.Instance.IsMute = false;
            GameData.Instance.IsPlayingAd = false;

            if (isMoveieSuccess)
            {
                // A watched reward resets the interstitial counter, which delays the next
                // interstitial in LoadInterstitial.
                GameData.Instance.InterstitialAdCount = 0;

                // ボーナスポイント加算
                int transReward = stockRewardResouce * rewardBonus;
                // The bonus is the base earnings times the multiplier. With 260 base and a
                // multiplier of 3, the score and earned-crystal counters tween from 260 up to 780,
                // and the total grows by 780.
                int resouce = stockRewardResouce;
                int score = stockRewardResouce;
                int storage = transReward;

                // The bonus becomes the crystals to add. The skip targets are recomputed from the
                // level and storage that ResultSkip already saved to GameData.
                totalGetResouce = transReward;
                int totalResouce = GameData.Instance.AllTotalResource;
                int addTotalResouce = totalGetResouce + totalResouce;

                // Also clears isSkip, so a tap during the reward count-up jumps to the new final
                // values.
                SkipResultCalculation(totalGetResouce, addTotalResouce);
                rewardButton.gameObject.SetActive(isReward);
                CanvasGroup canvsGroup = specialBonusRect.gameObject.GetComponent<CanvasGroup>();

                // 表示アニメーション処理
                specialBonusRect.DOLocalMoveY(specialBonusRectMovePoint, bonusAnimationTime);
                DOTween.To(() => canvsGroup.alpha, num => canvsGroup.alpha = num, 1, animationTime);

                // Same three-stage count-up as StartResultAnimation, each stage over
                // rewardAnimationTime.
                seq = DOTween.Sequence();
                seq.SetEase(easeType)
                    .Append(DOTween.To(() => score, num => score = num, storage, rewardAnimationTime))
                    .Append(DOTween.To(() => resouce, num => resouce = num, storage, rewardAnimationTime))
                    .Append(DOTween.To(() => totalResouce, num => totalResouce = num, addTotalResouce, rewardAnimationTime))
                    .OnUpdate(() =>
                    {
                        HaveResouceAddUpdate(score, resouce, totalResouce);
                    })
                    .OnComplete(() =>
                    {
                        HaveRewardResouceAddComplete(seq);
                    });
            }
            else
            {
                // On a failed video the menu comes back without the reward button and nothing is
                // added.
                selectMenu.gameObject.SetActive(true);
                rewardButton.gameObject.SetActive(isReward);
            }
        }
        /// <summary>
        /// Commits the bonus crystals to the saved total, then animates the gauge with the same
        /// amount, since totalGetResouce still holds the bonus.
        /// </summary>
        private void HaveRewardResouceAddComplete(Sequence sequence)
        {
            GameData.Instance.AllTotalResource += totalGetResouce;

            sequence.Complete();
            IncreaseAnimation();
        }
        private void ResultMovieRewardOnStartPlaying(string appId, string adnetworkKey)
        {
            Debug.LogFormat("<MovieReward> OnStartPlaying: {0}, {1}", appId, adnetworkKey);
        }
        private void ResultMovieRewardOnAdClose(string appId, string adnetworkKey)
        {
            // リワード動画の場合、動画再生完了時にだけ呼ばれます。
            // 中断した時には呼ばれません。
            isMoveieSuccess = true;
            isMovies = false;
            Debug.LogFormat("<MovieReward> OnCloseAdResult: {0}, {1}", appId, adnetworkKey);
        }
        private void ResultMovieRewardOnPrepareSuccess(string appId)
        {
            // MovieReward.prearationMovieReward();が正常終了した時に呼ばれます
            Debug.LogFormat("<MovieReward> OnPrepareSuccess: {0}", appId);
        }
        private void ResultMovieRewardOnFinishedPlaying(string appId, string adnetworkKey)
        {
            Debug.LogFormat("<MovieReward> OnFinishedPlaying: {0}, {1}", appId, adnetworkKey);
        }
        /// <summary>
        /// A failed video releases MovieRewardWait with isMoveieSuccess false, so no bonus is
        /// given.
        /// </summary>
        private void ResultMovieRewardOnFailedPlaying(string appId, string adnetworkKey)
        {
            isMoveieSuccess = false;
            isMovies = false;
            Debug.LogFormat("<MovieReward> OnFailedPlaying: {0}, {1}", appId, adnetworkKey);
        }

        // ボタン動作
        private void OnClickNextStageButton()
        {
            // All navigation buttons ignore clicks while a timeline is running.
            if (sceneAnimation) { return; }

            if (!isUsedReward)
            {
                AnalyticsTracker.SendUnUseResultAd(GameData.Instance.SelectStageNumber);
            }

            SEPlayer.Instance.PlayOneShot(0, "ButtonTap");
            // The stage number is advanced before loading, so the reloaded game scene uses the
            // next stage.
            GameData.Instance.SelectStageNumber++;
            LoadInterstitial("Game");
        }
        private void OnClickAgainStageButton()
        {
            if (sceneAnimation) { return; }

            if (!isUsedReward)
            {
                AnalyticsTracker.SendUnUseResultAd(GameData.Instance.SelectStageNumber);
            }

            SEPlayer.Instance.PlayOneShot(0, "ButtonTap");
            LoadInterstitial("Game");
        }
        private void OnClickStageSelectButton()
        {
            if (sceneAnimation) { return; }

            if (!isUsedReward)
            {
                AnalyticsTracker.SendUnUseResultAd(GameData.Instance.SelectStageNumber);
            }

            SEPlayer.Instance.PlayOneShot(0, "ButtonTap");
            LoadInterstitial("ModeSelection");
        }
        private void OnClickLaboButton()
        {
            if (sceneAnimation) { return; }

            if (!isUsedReward)
            {
                AnalyticsTracker.SendUnUseResultAd(GameData.Instance.SelectStageNumber);
            }
            
            SEPlayer.Instance.PlayOneShot(0, "ButtonTap");
            LoadInterstitial("Laboratory");
        }

        // インタースティシャル
        private void LoadInterstitial(string scenePath)
        {
            // Each navigation raises the counter. The interstitial plays only on the exact press
            // where the counter equals the configured play count and an ad is ready; on every
            // other press the exit timeline runs directly.
            GameData.Instance.InterstitialAdCount++;

            if (interstitialUtility.isPreparedMovieInterstitial() && GameData.Instance.InterstitialAdCount == GameData.Instance.InterstitialAdPlayCount)
            {
                StartCoroutine(MovieInterstitialWait(scenePath));
            }
            else
            {
                playableDirectorTo.Play();
                StartCoroutine(TimeLineAnimationWait((float)playableDirectorTo.duration, scenePath));
                sceneAnimation = true;
            }
        }
        /// <summary>
        /// Waits for a timeline's duration, then replaces the current scene on the stack when a
        /// path is given. In every case it clears sceneAnimation afterwards.
        /// </summary>
        private IEnumerator TimeLineAnimationWait(float playTime, string scenePath = null)
        {
            yield return new WaitForSeconds(playTime);
            // Pop then push swaps the result scene for the target scene rather than stacking on
            // top of it.
            if (scenePath != null)
            {
                SceneStacker.Instance.PopScene();
                SceneStacker.Instance.PushScene(scenePath);
            }

            sceneAnimation = false;
        }
        /// <summary>
        /// Pauses and mutes while the interstitial plays. It waits until the close or failure
        /// callback clears isInterstitial, then plays the exit timeline and changes scene, so
        /// navigation continues even when the ad fails.
        /// </summary>
        private IEnumerator MovieInterstitialWait(string scenePath)
        {
            interstitialUtility.playMovieInterstitial();
            GameData.Instance.IsPlayingAd = true;
            PauseManager.Instance.Pause();
            SEPlayer.Instance.IsMute = true;
            BGMPlayer.Instance.IsMute = true;
            isInterstitial = true;
            yield return new WaitWhile(() => isInterstitial);
            PauseManager.Instance.UnPause();
            SEPlayer.Instance.IsMute = false;
            BGMPlayer.Instance.IsMute = false;
            GameData.Instance.IsPlayingAd = false;

            playableDirectorTo.Play();
            StartCoroutine(TimeLineAnimationWait((float)playableDirectorTo.duration, scenePath));
            sceneAnimation = true;
        }

        private void MovieInterstitialOnPrepareSuccess(string appId)
        {
            Debug.LogFormat("<MovieInterstitial> OnPrepareSuccess: {0}", appId);
        }
        private void MovieInterstitialOnStartPlaying(string appId, string adnetworkKey)
        {
            // 再生開始時に呼ばれます。
            Debug.LogFormat("<MovieInterstitial> OnStartPlaying: {0}, {1}", appId, adnetworkKey);
        }
        private void MovieInterstitialOnFinishedPlaying(string appId, string adnetworkKey)
        {
            // 再生終了時に呼ばれます。
            Debug.LogFormat("<MovieInterstitial> OnFinishedPlaying: {0}, {1}", appId, adnetworkKey);
        }
        private void MovieInterstitialOnFailedPlaying(string appId, string adnetworkKey)
        {
            // インステ動画再生に失敗した際に呼ばれます。
            isInterstitial = false;
            Debug.LogFormat("<MovieInterstitial> OnFailedPlaying: {0}, {1}", appId, adnetworkKey);
        }
        private void MovieInterstitialOnCloseAd(string appId, string adnetworkKey)
        {
            isInterstitial = false;
            Debug.LogFormat("<MovieInterstitial> OnCloseAd: {0}, {1}", appId, adnetworkKey);
        }
    }
}
