/*
 * Runs the result screen's four navigation buttons. On start it hides the buttons that do not
 * apply: next stage when the following stage is missing or not released, and next, again and
 * select during the tutorial. Each click is ignored while a timeline plays; otherwise it logs an
 * analytics event when no reward ad was used, plays a tap sound and calls LoadInterstitial with a
 * target scene. LoadInterstitial raises a shared ad counter in GameData and either shows a movie
 * interstitial first or starts the transition timeline at once. While the ad shows, the game is
 * paused and muted, and the isInterstitial flag, cleared by the close or failure callback, holds
 * the coroutine until the ad ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Playables;

namespace TelvaBex.CalnoTor
{
    public class ResultUIControl : MonoBehaviour
    {
        [SerializeField]
        private ResultControl resultControl;
        [SerializeField]
        private Button nextStageButton;
        [SerializeField]
        private Button againButton;
        [SerializeField]
        private Button selectButton;
        [SerializeField]
        private Button laboButton;

        [SerializeField]
        private PlayableDirector playableDirectorTo;

        /// <summary>
        /// Set true once playback is requested and cleared by the close or failure callback;
        /// MovieInterstitialWait checks it every frame.
        /// </summary>
        private bool isInterstitial;
        private AdfurikunMovieInterstitialUtility interstitialUtility;

        private void Start()
        {
            nextStageButton.onClick.AddListener(OnClickNextStageButton);
            againButton.onClick.AddListener(OnClickAgainStageButton);
            selectButton.onClick.AddListener(OnClickStageSelectButton);
            laboButton.onClick.AddListener(OnClickLaboButton);

            // The instance is cached so that OnDestroy unsubscribes from the same object this
            // method subscribed to.
            interstitialUtility = AdfurikunMovieInterstitialUtility.instance;
            interstitialUtility.onPrepareSuccess += MovieInterstitialOnPrepareSuccess;
            interstitialUtility.onStartPlaying += MovieInterstitialOnStartPlaying;
            interstitialUtility.onFinishPlaying += MovieInterstitialOnFinishedPlaying;
            interstitialUtility.onFailedPlaying += MovieInterstitialOnFailedPlaying;
            interstitialUtility.onCloseAd += MovieInterstitialOnCloseAd;

            // Example: with stage index 2 selected and three stages in the list, nextStageNum is
            // 3, which fails the bound check and hides the button; with index 1 selected, stage
            // 2's release flag decides.
            int nextStageNum = SingletonMonoBehaviour<GameData>.Instance.SelectStageNumber + 1;
            List<StageExcelData> list = SingletonMonoBehaviour<GameData>.Instance.StageExcelDataList.list;
            if (nextStageNum < list.Count)
            {
                bool nextStageReleaseFlag = list[nextStageNum].stageReleaseFlag;
                nextStageButton.gameObject.SetActive(nextStageReleaseFlag);
            }
            else
            {
                // 次のステージへ行くボタンを非表示にする
                nextStageButton.gameObject.SetActive(false);
            }
            // チュートリアルの場合、ボタンを非表示にする
            if (SingletonMonoBehaviour<GameData>.Instance.IsTutorial)
            {
                // 次のステージへ行くボタンを非表示にする
                nextStageButton.gameObject.SetActive(false);
                // もう一度遊ぶボタンを非表示にする
                againButton.gameObject.SetActive(false);
                // ステージの選択へボタンを非表示にする
                selectButton.gameObject.SetActive(false);
            }
        }

        private void OnDestroy()
        {
            interstitialUtility.onPrepareSuccess -= MovieInterstitialOnPrepareSuccess;
            interstitialUtility.onStartPlaying -= MovieInterstitialOnStartPlaying;
            interstitialUtility.onFinishPlaying -= MovieInterstitialOnFinishedPlaying;
            interstitialUtility.onFailedPlaying -= MovieInterstitialOnFailedPlaying;
            interstitialUtility.onCloseAd -= MovieInterstitialOnCloseAd;
        }

        private void OnClickNextStageButton()
        {
            // 再生中は押下できない様にする
            if (SingletonMonoBehaviour<TimeLineManager>.Instance.IsTimeLinePlay) return;

            // 広告を見ずにリザルト画面を閉じた場合のみ記録する
            if (!resultControl.IsUsedReward)
            {
                // GA4用に記録するのはステージを記録する前に記録する
                AnalyticsTracker.SendUnUseResultAd(SingletonMonoBehaviour<GameData>.Instance.SelectStageNumber);
            }

            // The stage number is raised after the analytics call, so the event reports the stage
            // just played, and before LoadInterstitial, so the new value is already set when the
            // transition begins.
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "ButtonTap");
            // 次のステージの番号を登録しておく
            SingletonMonoBehaviour<GameData>.Instance.SelectStageNumber++;

            LoadInterstitial(SceneName.Game);
        }

        private void OnClickAgainStageButton()
        {
            // 再生中は押下できない様にする
            if (SingletonMonoBehaviour<TimeLineManager>.Instance.IsTimeLinePlay) return;

            // 広告を見ずにリザルト画面を閉じた場合のみ記録する
            if (!resultControl.IsUsedReward)
            {
                // GA4用に記録するのはステージを記録する前に記録する
                AnalyticsTracker.SendUnUseResultAd(SingletonMonoBehaviour<GameData>.Instance.SelectStageNumber);
            }

            // Unlike the next-stage handler, this one leaves SelectStageNumber unchanged before
            // loading the Game scene.
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "ButtonTap");

            LoadInterstitial(SceneName.Game);
        }

        private void OnClickStageSelectButton()
        {
            // 再生中は押下できない様にする
            if (SingletonMonoBehaviour<TimeLineManager>.Instance.IsTimeLinePlay) return;

            // 広告を見ずにリザルト画面を閉じた場合のみ記録する
            if (!resultControl.IsUsedReward)
            {
                // GA4用に記録するのはステージを記録する前に記録する
                AnalyticsTracker.SendUnUseResultAd(SingletonMonoBehaviour<GameData>.Instance.SelectStageNumber);
            }

            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "ButtonTap");

            LoadInterstitial(SceneName.ModeSelection);
        }

        private void OnClickLaboButton()
        {
            // 再生中は押下できない様にする
            if (SingletonMonoBehaviour<TimeLineManager>.Instance.IsTimeLinePlay) return;

            // 広告を見ずにリザルト画面を閉じた場合のみ記録する
            if (!resultControl.IsUsedReward)
            {
                // GA4用に記録するのはステージを記録する前に記録する
                AnalyticsTracker.SendUnUseResultAd(SingletonMonoBehaviour<GameData>.Instance.SelectStageNumber);
            }

            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "ButtonTap");

            // Same flow as the other three handlers; only the target scene differs.
            LoadInterstitial(SceneName.Laboratory);
        }

        /// <summary>
        /// インタースティシャルをロードする処理
        /// </summary>
        /// <param name="scenePath"></param>
        private void LoadInterstitial(string scenePath)
        {
            // The counter rises on every exit from this screen, whether or not an ad plays, and is
            // reset only in MovieInterstitialWait. Example: with InterstitialAdPlayCount at 3, the
            // third exit shows an ad if one is prepared; if none is prepared, the count keeps
            // rising and the next exit that finds a prepared ad shows it.
            SingletonMonoBehaviour<GameData>.Instance.InterstitialAdCount++;

            if (interstitialUtility.isPreparedMovieInterstitial() &&
                SingletonMonoBehaviour<GameData>.Instance.InterstitialAdCount >= SingletonMonoBehaviour<GameData>.Instance.InterstitialAdPlayCount)
            {
                // On this path the transition timeline starts only after the coroutine resumes,
                // not here.
                StartCoroutine(MovieInterstitialWait(scenePath));
            }
            else
            {
                SingletonMonoBehaviour<TimeLineManager>.Instance.TimeLinePlay(playableDirectorTo, scenePath);
            }
        }

        private IEnumerator MovieInterstitialWait(string scenePath)
        {
            // Playback is requested first, then the game is paused and both audio players are
            // muted for the length of the ad.
            interstitialUtility.playMovieInterstitial();

            // ポーズにしてSE、BGMを止める（ミュートする）
            SingletonMonoBehaviour<PauseManager>.Instance.Pause();
            SingletonMonoBehaviour<SEPlayer>.Instance.IsMute = true;
            SingletonMonoBehaviour<BGMPlayer>.Instance.IsMute = true;

            // ポーズボタン押下中に動画が再生された場合は、閉じて遷移するときにポーズを解除してしまうので記録して考慮する
            SingletonMonoBehaviour<GameData>.Instance.IsPlayingAd = true;
            isInterstitial = true;

            // Resumes only after MovieInterstitialOnCloseAd or MovieInterstitialOnFailedPlaying
            // sets the flag back to false.
            yield return new WaitWhile(() =>
            {
                return isInterstitial;
            });

            // インタースティシャルを再生したため、カウントを0に戻す
            SingletonMonoBehaviour<GameData>.Instance.InterstitialAdCount = 0;

            // ポーズを解除する
            SingletonMonoBehaviour<PauseManager>.Instance.UnPause(false);
            // Unmuting follows UnPause(false), and IsPlayingAd is cleared last, so the whole
            // pause, mute and flag state set before the wait is reversed.
            SingletonMonoBehaviour<SEPlayer>.Instance.IsMute = false;
            SingletonMonoBehaviour<BGMPlayer>.Instance.IsMute = false;
            // フラグを元に戻す
            SingletonMonoBehaviour<GameData>.Instance.IsPlayingAd = false;

            // Reached after a close and after a failure alike, so a failed ad also resets the
            // counter and ends in the same transition as the path with no ad.
            SingletonMonoBehaviour<TimeLineManager>.Instance.TimeLinePlay(playableDirectorTo, scenePath);
        }

        /// <summary>
        /// The prepare, start and finish handlers only log; only the failure and close handlers
        /// change the flow.
        /// </summary>
        private void MovieInterstitialOnPrepareSuccess(string appId)
        {
            Debug.LogFormat("<MovieInterstitial> OnPrepareSuccess: {0}", appId);
        }

        private void MovieInterstitialOnStartPlaying(string appId, string adnetworkKey)
        {
            Debug.LogFormat("<MovieInterstitial> OnStartPlaying: {0}, {1}", appId, adnetworkKey);
        }

        private void MovieInterstitialOnFinishedPlaying(string appId, string adnetworkKey)
        {
            Debug.LogFormat("<MovieInterstitial> OnFinishedPlaying: {0}, {1}", appId, adnetworkKey);
        }

        private void MovieInterstitialOnFailedPlaying(string appId, string adnetworkKey)
        {
            // Clearing the flag releases MovieInterstitialWait even though no ad finished.
            isInterstitial = false;

            Debug.LogFormat("<MovieInterstitial> OnFailedPlaying: {0}, {1}", appId, adnetworkKey);
        }

        private void MovieInterstitialOnCloseAd(string appId, string adnetworkKey)
        {
            // The normal way the wait ends: the user closes the ad and the coroutine resumes on
            // its next check.
            isInterstitial = false;

            Debug.LogFormat("<MovieInterstitial> OnCloseAd: {0}, {1}", appId, adnetworkKey);
        }
    }
}
