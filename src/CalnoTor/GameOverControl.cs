/*
 * Runs the game-over overlay on top of the game scene. It stops the music, finds the GameControl
 * by object name, and offers either a rewarded-video continue or the result screen. If no ad is
 * prepared or a continue was already used, the buttons are replaced by a text, and a tap anywhere
 * goes to the result once the entry timeline ends. Continue plays the ad and waits for its close
 * callback to clear isMovies. It then pops this overlay and calls GameRestert. The ad callbacks
 * pause and mute the game while the ad plays, undo this on close, and are unsubscribed in
 * OnDestroy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Playables;

namespace TelvaBex.CalnoTor
{
    public class GameOverControl : MonoBehaviour
    {
        [SerializeField]
        private GameObject goResultTextObjec;
        [SerializeField]
        private Button continueButton;
        [SerializeField]
        private Button resultButton;
        [SerializeField]
        private PlayableDirector playableDirectorFrom;
        [SerializeField]
        private PlayableDirector playableDirectorTo;

        private GameControl gameControl;
        private AdfurikunMovieRewardUtility rewardUtility;
        /// <summary>
        /// True from the ad request until onCloseAd fires; ContinueRewardWait polls it every frame.
        /// </summary>
        private bool isMovies;
        /// <summary>
        /// Blocks the result action while the entry or exit timeline runs.
        /// </summary>
        private bool sceneAnimation;

        void Start()
        {
            SingletonMonoBehaviour<BGMPlayer>.Instance.Stop(1.0f);
            // The name must match exactly; if no such object exists, GetComponent is called on
            // null and throws.
            gameControl = GameObject.Find("Gamecontoroller").GetComponent<GameControl>();
            continueButton.onClick.AddListener(OnClickContinueButton);
            resultButton.onClick.AddListener(OnClickResultButton);
            rewardUtility = AdfurikunMovieRewardUtility.instance;
            rewardUtility.onStartPlaying += ContinueMovieRewardOnStartPlaying;
            rewardUtility.onCloseAd += ContinueMovieRewardOnAdClose;

            /*
             * ・動画広告のロード状態で表示を切り替える
             * ・コンティニューを行っていた場合は動画広告のロードが終わっていても広告を非表示
             * 　（コンティニューを行うとそのステージ中はコンティニューを行えないので）
             */

            if (!rewardUtility.isPreparedMovieReward() || gameControl.ContinueFlag)
            {
                continueButton.gameObject.SetActive(false);
                resultButton.gameObject.SetActive(false);
                goResultTextObjec.SetActive(true);
            }
            playableDirectorFrom.Play();
            sceneAnimation = true;
            StartCoroutine(TimeLineAnimationWait((float)playableDirectorFrom.duration));
        }

        void Update()
        {
            // The tap-anywhere path repeats Start's no-continue condition, re-evaluated on each
            // press; otherwise only the buttons act.
            if (Input.GetMouseButtonDown(0))
            {
                if (gameControl.ContinueFlag || !rewardUtility.isPreparedMovieReward())
                {
                    if(sceneAnimation)
                    {
                        return;
                    }
                    OnClickResultButton();
                }
            }
        }

        /// <summary>
        /// Removes the handlers added in Start, so the ad utility no longer calls into this
        /// destroyed component.
        /// </summary>
        void OnDestroy()
        {
            rewardUtility.onStartPlaying -= ContinueMovieRewardOnStartPlaying;
            rewardUtility.onCloseAd -= ContinueMovieRewardOnAdClose;
        }

        private void OnClickContinueButton()
        {
            // A second tap while the ad is requested or playing is ignored.
            if (isMovies)
            {
                return;
            }
            AnalyticsTracker.SendUseContinueAd(SingletonMonoBehaviour<GameData>.Instance.SelectStageNumber);
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "ButtonTap");
            StartCoroutine(ContinueRewardWait());
        }

        /// <summary>
        /// WaitWhile re-checks isMovies once per frame, so the coroutine resumes only after
        /// ContinueMovieRewardOnAdClose has run. It then resets InterstitialAdCount, pops this
        /// overlay and restarts the game. GameRestert does nothing unless GameControl is in
        /// GameFinishi.
        /// </summary>
        private IEnumerator ContinueRewardWait()
        {
            isMovies = true;
            Debug.LogFormat("<MovieReward> playMovieReward: {0}", isMovies);
            rewardUtility.playMovieReward();
            SingletonMonoBehaviour<GameData>.Instance.IsPlayingAd = true;
            yield return new WaitWhile(() => isMovies);
            SingletonMonoBehaviour<GameData>.Instance.InterstitialAdCount=0;
            SingletonMonoBehaviour<SceneStacker>.Instance.PopScene();
            gameControl.GameRestert();
        }

        /// <summary>
        /// The exit timeline is played before the scene change, and the analytics event records
        /// that the continue was not taken.
        /// </summary>
        private void OnClickResultButton()
        {
            if( sceneAnimation)
            {
                return;
            }
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0,"ButtonTap");
            AnalyticsTracker.SendUnUseContinueAd(SingletonMonoBehaviour<GameData>.Instance.SelectStageNumber);
            sceneAnimation = true;
            playableDirectorTo.Play();
            StartCoroutine(TimeLineAnimationWait((float)playableDirectorTo.duration, "Result"));
        }

        /// <summary>
        /// Here sceneAnimation is cleared before the scene change. WeaponUIControl is found by
        /// name, and this overlay is popped before it moves to the given scene.
        /// </summary>
        private IEnumerator TimeLineAnimationWait(float playTime, string scenePath = null)
        {
            yield return new WaitForSeconds(playTime);
            sceneAnimation = false;
            if (scenePath != null)
            {
                WeaponUIControl weaponUIControl = GameObject.Find("WeaponUIControl").GetComponent<WeaponUIControl>();
                SingletonMonoBehaviour<SceneStacker>.Instance.PopScene();
                weaponUIControl.GoToNextScene(scenePath);
            }
        }

        /// <summary>
        /// Pauses through PauseManager and mutes sound effects and music while the ad plays.
        /// </summary>
        private void ContinueMovieRewardOnStartPlaying(string appId, string adnetworkKey)
        {
            SingletonMonoBehaviour<PauseManager>.Instance.Pause();
            SingletonMonoBehaviour<SEPlayer>.Instance.IsMute = true;
            SingletonMonoBehaviour<BGMPlayer>.Instance.IsMute = true;
            Debug.LogFormat("<MovieReward> OnStartPlaying: {0}, {1}", appId, adnetworkKey);
        }
        private void ContinueMovieRewardOnAdClose(string appId, string adnetworkKey)
        {
            // Clearing this flag releases the WaitWhile in ContinueRewardWait on its next check.
            isMovies = false;
            SingletonMonoBehaviour<PauseManager>.Instance.UnPause(false);
            SingletonMonoBehaviour<SEPlayer>.Instance.IsMute = false;
            SingletonMonoBehaviour<BGMPlayer>.Instance.IsMute = false;
            SingletonMonoBehaviour<GameData>.Instance.IsPlayingAd = false;
            Debug.LogFormat("<MovieReward> OnCloseAdContinue: {0}, {1}", appId, adnetworkKey);
        }
    }
}
