/*
 * Slides a rewarded-video ad button onto the screen, plays the ad when it is clicked, and grants
 * resources afterwards. The button appears only when the shared return-time manager allows a
 * reward and the ad utility reports a prepared movie. Start subscribes to the ad utility's start,
 * close and fail events. The close and fail handlers clear isMovies, which releases the
 * MovieRewardWait coroutine, and they set isMoveieSuccess to choose the outcome. Either outcome
 * ends in RewardAddComplete, which slides the button back and restores its idle look.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

namespace TelvaBex.CalnoTor
{
    /// <summary>
    /// 動画広告の処理を行うクラス
    /// </summary>
    public class LaboRewardControl : MonoBehaviour
    {
        [SerializeField] private LaboratoryControl laboratoryControl;
        [SerializeField] private Button rewardButon = null;
        [SerializeField] private Image rewardImage = null;
        [SerializeField] private TextMeshProUGUI freeRewardText = null;
        [SerializeField] private TextMeshProUGUI rewardNumberText = null;
        [SerializeField] private TextMeshProUGUI rewardText = null;
        [SerializeField] private int rewardBonus = 5;
        //ボタンの移動
        [SerializeField] private float buttonMovePointToX = 0f;
        [SerializeField] private float buttonMovePointFromX = 256f;
        //ボタンのスピード
        [SerializeField] private float buttonMoveSpeed = 0.5f;
        [SerializeField] private Transform parent;
        //報酬の表示時間
        [SerializeField] private float rewardDelayTimeFrom = 1.5f;
        //報酬の表示時間
        [SerializeField] private float rewardDelayTimeTo = 1.0f;
        //リソースを増やす速さ
        [SerializeField] private float addResouceSpeed = 0.3f;
        /// <summary>
        /// After the delay has passed, the count sound fires when count goes past this value and
        /// then resets. With 3, that is every fourth tween update.
        /// </summary>
        private int playSeCount = 3;
        private int count = 0;
        /// <summary>
        /// Starts true. Update sets it to false when no movie is prepared, and only the IsReward
        /// setter can turn it back on. While it is false, both showing and clicking are blocked.
        /// </summary>
        private bool isReward = true;

        private RectTransform moveRewardRect;

        //動画再生中か
        private bool isMovies = false;

        //報酬が表示されているか
        private bool rewardDisp = false;

        private bool isMoveieSuccess = true;
        private AdfurikunMovieRewardUtility rewardUtility;

        public bool IsReward { set { isReward = value;} }

        void Start()
        {
            moveRewardRect = parent.GetComponent<RectTransform>();

            rewardButon.onClick.AddListener(OnclickRewardButton);
            rewardUtility = AdfurikunMovieRewardUtility.instance;

            // 報酬型動画に、再生が開始された時のイベント通知ハンドラを登録
            rewardUtility.onStartPlaying += ResultMovieRewardOnStartPlaying;
            rewardUtility.onCloseAd += ResultMovieRewardOnAdClose;
            rewardUtility.onFailedPlaying += ResultMovieRewardOnFailedPlaying;
        }

        /// <summary>
        /// Detaches from the shared ad utility so its events no longer call into this destroyed
        /// component.
        /// </summary>
        private void OnDestroy()
        {
            // 報酬型動画から、それぞれのイベント時のイベント通知ハンドラを解除
            rewardUtility.onPrepareSuccess -= ResultMovieRewardOnPrepareSuccess;
            rewardUtility.onStartPlaying -= ResultMovieRewardOnStartPlaying;
            rewardUtility.onFinishPlaying -= ResultMovieRewardOnFinishedPlaying;
            rewardUtility.onFailedPlaying -= ResultMovieRewardOnFailedPlaying;
            rewardUtility.onCloseAd -= ResultMovieRewardOnAdClose;
        }

        // Update is called once per frame
        void Update()
        {
            // Skips all checks while the button is already out or an ad cycle is running.
            if (rewardDisp)
            {
                return;
            }

            if (!SingletonMonoBehaviour<LaboMoveRewardReturnTimeManager>.Instance.IsReward)
            {
                return;
            }

            // Once the ad becomes unprepared this flag stays false, even if the ad later becomes
            // ready.
            if (!rewardUtility.isPreparedMovieReward())
            {
                isReward = false;
            }

            if (isReward)
            {

                // The flag is set before the tween starts, so the slide-in is started only once.
                rewardDisp = true;
                moveRewardRect.DOLocalMoveX(buttonMovePointToX, buttonMoveSpeed);
            }
        }

        private void OnclickRewardButton()
        {
            if (!isReward)
            {
                return;
            }

            // Ignores repeated clicks while an ad is still playing.
            if (isMovies)
            {
                return;
            }

            AnalyticsTracker.SendUseLaboAd(SingletonMonoBehaviour<GameData>.Instance.LaboLevel);
            StartCoroutine(MovieRewardWait());
        }

        private IEnumerator MovieRewardWait()
        {
            isMovies = true;
            // Starts the cycle as a failure, so only the close event marks it as a success. The
            // fail event keeps it false.
            isMoveieSuccess = false;
            rewardUtility.playMovieReward();

            //広告がほんとに再生終了したか
            yield return new WaitWhile(() => isMovies);
            isMovies = false;
            // Lets Update show the button again, but only after the manager's IsReward is set back
            // to true elsewhere.
            rewardDisp = false;
            SingletonMonoBehaviour<LaboMoveRewardReturnTimeManager>.Instance.IsReward = false;
            SingletonMonoBehaviour<GameData>.Instance.InterstitialAdCount = 0;

            if (isMoveieSuccess)
            {
                // The reward is the lab's next level-up cost multiplied by rewardBonus. For
                // example, a cost of 200 and a bonus of 5 give 1000.
                int addResouce = SingletonMonoBehaviour<GameData>.Instance.LaboData.CalcNecessaryLaboLevelUpResource(SingletonMonoBehaviour<GameData>.Instance.LaboLevel) * rewardBonus;

                rewardImage.enabled = false;
                freeRewardText.enabled = false;
                rewardNumberText.enabled = true;
                rewardText.enabled = true;

                // The whole amount is added to the total at once. The tween below only animates
                // the displayed number.
                SingletonMonoBehaviour<GameData>.Instance.AllTotalResource += addResouce;
                rewardNumberText.text = string.Format(@"+{0}", addResouce);

                // Waits the same delay as the sequence, then runs the lab's resource text refresh
                // over addResouceSpeed seconds, so both animations run together.
                StartCoroutine(WaitResouceTextSet(rewardDelayTimeFrom));

                float timer = 0;

                Sequence seq = DOTween.Sequence();
                seq.SetEase(Ease.Linear);
                seq.SetDelay(rewardDelayTimeFrom);
                // Tweens the captured local addResouce down to 0 over addResouceSpeed seconds. The
                // update callback then shows the amount still remaining.
                seq.Append(DOTween.To(() => addResouce, (int num) => addResouce = num, 0, addResouceSpeed));
                seq.OnUpdate(() =>
                {
                    // The timer counts from the start of the sequence, including its delay, so the
                    // sound plays only once the countdown is actually running.
                    timer += Time.deltaTime;

                    if (rewardDelayTimeFrom < timer)
                    {
                        count++;
                        if (playSeCount < count)
                        {
                            count = 0;
                            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "ResultCount");
                        }
                    }

                    rewardNumberText.text = string.Format(@"+{0}", addResouce);
                });
                seq.OnComplete(() =>
                {
                    seq.Complete();
                    RewardAddComplete();
                });
            }
            else
            {
                // On failure nothing is added. The text shows +0 and the button slides straight
                // back.
                rewardNumberText.text = string.Format(@"+{0}", 0);
                RewardAddComplete();
            }
        }

        /// <summary>
        /// 報酬の加算演出完了
        /// </summary>
        private void RewardAddComplete()
        {
            // Waits rewardDelayTimeTo seconds, then moves the button back to buttonMovePointFromX,
            // which is off to the side by default.
            Sequence seqEnd = DOTween.Sequence();
            seqEnd.SetDelay(rewardDelayTimeTo);
            seqEnd.SetEase(Ease.Linear);
            seqEnd.Append(moveRewardRect.DOLocalMoveX(buttonMovePointFromX, buttonMoveSpeed));
            seqEnd.OnComplete(() =>
            {
                RewardAnimationComplete(seqEnd);
            });
        }

        //終わったら変える
        private void RewardAnimationComplete(Sequence seq)
        {
            seq.Complete();
            // Restores the idle look of the button, showing the icon and the free-reward text in
            // place of the amount.
            rewardImage.enabled = true;
            freeRewardText.enabled = true;

            rewardNumberText.enabled = false;
            rewardText.enabled = false;
        }

        private IEnumerator WaitResouceTextSet(float delayTime)
        {
            yield return new WaitForSeconds(delayTime);

            laboratoryControl.ResouceTextSet(addResouceSpeed);
        }

        // 報酬型動画再生が開始された時に呼ばれる
        private void ResultMovieRewardOnStartPlaying(string appId, string adnetworkKey)
        {
            // Pauses the game and mutes both sound players while the ad is on screen. The close
            // and fail handlers undo this.
            SingletonMonoBehaviour<PauseManager>.Instance.Pause();
            SingletonMonoBehaviour<SEPlayer>.Instance.IsMute = true;
            SingletonMonoBehaviour<BGMPlayer>.Instance.IsMute = true;
            Debug.LogFormat(@"<MovieReward> OnStartPlaying: {0}, {1}", appId, adnetworkKey);
        }

        // 報酬型動画再生が閉じられた時に呼ばれる
        private void ResultMovieRewardOnAdClose(string appId, string adnetworkKey)
        {
            // Closing the ad counts as success. Both flags are set together, so the waiting
            // coroutine sees the result when it resumes.
            isMoveieSuccess = true;
            isMovies = false;
            SingletonMonoBehaviour<PauseManager>.Instance.UnPause(false);
            SingletonMonoBehaviour<SEPlayer>.Instance.IsMute = false;
            SingletonMonoBehaviour<BGMPlayer>.Instance.IsMute = false;
            Debug.LogFormat(@"<MovieReward> OnCloseAdResult: {0}, {1}", appId, adnetworkKey);
        }

        // 報酬型動画再生が準備できた時に呼ばれる
        private void ResultMovieRewardOnPrepareSuccess(string appId)
        {
            Debug.LogFormat(@"<MovieReward> OnPrepareSuccess: {0}", appId);
        }

        // 報酬型動画再生が終了した時に呼ばれる
        private void ResultMovieRewardOnFinishedPlaying(string appId, string adnetworkKey)
        {
            Debug.LogFormat(@"<MovieReward> OnFinishedPlaying: {0}, {1}", appId, adnetworkKey);
        }

        // 準備にした失敗すると呼ばれる コールバック
        private void ResultMovieRewardOnFailedPlaying(string appId, string adnetworkKey)
        {
            // Same restore as on close, but the result is marked as failed, and GameData's
            // ad-playing flag is also cleared.
            isMoveieSuccess = false;
            isMovies = false;
            SingletonMonoBehaviour<PauseManager>.Instance.UnPause(false);
            SingletonMonoBehaviour<SEPlayer>.Instance.IsMute = false;
            SingletonMonoBehaviour<BGMPlayer>.Instance.IsMute = false;
            SingletonMonoBehaviour<GameData>.Instance.IsPlayingAd = false;
            Debug.LogFormat(@"<MovieReward> OnFailedPlaying: {0}, {1}", appId, adnetworkKey);
        }
    }
}
