/*
 * Runs the pause screen. Start subscribes to the shared interstitial-ad utility, plays the entry
 * timeline, and blocks both buttons until the timeline's duration has passed. Resume plays the
 * exit timeline, then sets the game back to the Game state, levels up if the wave has no enemies
 * left, and pops the scene. Stage select counts one ad opportunity, then either plays an ad and
 * waits for IsPlayingAd to clear, or goes straight to the exit timeline; after that it pops the
 * scene and loads ModeSelection. The sceneAnimation flag is shared by every path; each button
 * returns early while it is set, and only the wait coroutines clear it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Playables;

namespace TelvaBex.CalnoTor
{
    /// <summary>ゲームポーズ画面呼び出し.</summary>
    public class PauseControl : MonoBehaviour
    {
        /// <summary>ゲームステージ選択へ戻るボタン.</summary>
        [SerializeField]
        private Button stageSelectButton = default;
        /// <summary>ゲーム再開ボタン.</summary>
        [SerializeField]
        private Button resumeButton = default;
        /// <summary>リザルト遷移アニメーション.</summary>
        [SerializeField]
        PlayableDirector playableDirectorTo = default;
        /// <summary>リザルト継続アニメーション.</summary>
        [SerializeField]
        PlayableDirector playableDirectorFrom = default;
        
        /// <summary>シーン遷移アニメーション中フラグ.</summary>
        private bool sceneAnimation;

        /// <summary>アドファクシーンアド呼び出し.</summary>
        private AdfurikunMovieInterstitialUtility interstitialUtility;

        private void Start()
        {
            // 動画広告準備.
            interstitialUtility = AdfurikunMovieInterstitialUtility.instance;
            // The utility is a shared instance, so the handlers added here are removed in
            // OnDestroy; otherwise it would keep calling into this destroyed screen.
            interstitialUtility.onPrepareSuccess += MovieInterstitialOnPrepareSuccess;	
		    interstitialUtility.onStartPlaying += MovieInterstitialOnStartPlaying;		
		    interstitialUtility.onFinishPlaying += MovieInterstitialOnFinishedPlaying;		
		    interstitialUtility.onFailedPlaying += MovieInterstitialOnFailedPlaying;		
		    interstitialUtility.onCloseAd += MovieInterstitialOnCloseAd;

            // フラグ初期化とアニメーション再生.
            sceneAnimation = true;
            playableDirectorFrom.Play();
            // The director's duration is a double and is cast to float for the wait.
            StartCoroutine(TimeLineAnimationWait((float)playableDirectorFrom.duration));

            // ボタンイベント登録.
            stageSelectButton.onClick.AddListener(OnClickStageSelectButton);
            resumeButton.onClick.AddListener(OnClickResumeButton);
        }

        private void OnDestroy()
        {
            // 動画広告イベント破棄.
            interstitialUtility.onPrepareSuccess -= MovieInterstitialOnPrepareSuccess;
            interstitialUtility.onStartPlaying -= MovieInterstitialOnStartPlaying;
            interstitialUtility.onFinishPlaying -= MovieInterstitialOnFinishedPlaying;
            interstitialUtility.onFailedPlaying -= MovieInterstitialOnFailedPlaying;
            interstitialUtility.onCloseAd -= MovieInterstitialOnCloseAd;
        }

        /// <summary>
        /// 指定時間待機コルーチン.
        /// </summary>
        /// <param name="playTime">指定時間</param>
        /// <returns>コルーチン</returns>
        private System.Collections.IEnumerator TimeLineAnimationWait(float playTime)
        {
            // アニメーション再生.
            yield return new WaitForSeconds(playTime);
            // Clearing the flag is what lets the two buttons respond once the entry timeline has
            // played.
            sceneAnimation = false;
        }
        
        /// <summary>
        /// 指定時間待機コルーチン(条件付き遷移).
        /// </summary>
        /// <param name="playTime">指定時間</param>
        /// <param name="backCheck">ゲームへ戻るか.</param>
        /// <returns>コルーチン</returns>
        private System.Collections.IEnumerator TimeLineAnimationWait(float playTime, bool backCheck)
        {
            // WaitForSeconds counts scaled time, so how long this wait lasts depends on
            // Time.timeScale while it runs.
            yield return new WaitForSeconds(playTime);
            if (backCheck)
            {
                // ゲームスタート.
                GameControl gameControl = GameObject.Find("Gamecontoroller").GetComponent<GameControl>();
                // GameObject.Find matches the object name exactly, so the scene object must carry
                // this name as written.
                gameControl.GameStates = GameControl.GameState.Game;
                // A wave whose last enemy died as the pause began was refused its level-up then.
                if (gameControl.WaveEnemyCount <= 0)
                {
                    gameControl.LevelUp();
                }
                // シーン戻り.
                SingletonMonoBehaviour<SceneStacker>.Instance.PopScene();
            }
            else
            {
                // ゲーム終了.
                WeaponUIControl weaponUIControl = GameObject.Find("WeaponUIControl").GetComponent<WeaponUIControl>();
                // The WeaponUIControl is looked up before the scene is popped, and is then asked
                // to load ModeSelection.
                SingletonMonoBehaviour<SceneStacker>.Instance.PopScene();
                weaponUIControl.GoToNextScene("ModeSelection");
            }
            // The flag is cleared on both paths only after the transition has been requested.
            sceneAnimation = false;
        }

        /// <summary>
        /// 「しらべゆうえんちへ戻る」ボタン押下時処理.
        /// </summary>
        private void OnClickStageSelectButton()
        {
            if (sceneAnimation)
            {   // シーン遷移が再生中は何もしない.
                return;
            }
            // SE再生
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "ButtonTap");
            
            // フラグリセット.
            sceneAnimation = true;

            // The flag is already set here, so a second tap is ignored while the ad or the exit
            // timeline is running.
            LoadInterstitial();
        }

        /// <summary>
        /// 「つづける」ボタン押下時処理.
        /// </summary>
        private void OnClickResumeButton()
        {
            if (sceneAnimation)
            {   // シーン遷移が再生中は何もしない.
                return;
            }
            // SE再生.
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "ButtonTap");

            // フラグリセット.
            sceneAnimation = true;

            // アニメーション再生.
            playableDirectorTo.Play();
            // Passing true takes the resume branch of the wait coroutine.
            StartCoroutine(TimeLineAnimationWait((float)playableDirectorTo.duration, true));
        }

        /// <summary>動画広告の再生準備.</summary>
        private void LoadInterstitial()
        {
            // 動画広告呼び出しチェック.
            SingletonMonoBehaviour<GameData>.Instance.InterstitialAdCount++;

            // The counter rises on every call, but the ad plays only when the counter equals
            // InterstitialAdPlayCount exactly and an ad is prepared. With a play count of 3, the
            // first and second calls take the else branch and the third plays the ad if one is
            // ready; if none is ready on that call, the counts no longer match on later calls.
            if (interstitialUtility.isPreparedMovieInterstitial() && SingletonMonoBehaviour<GameData>.Instance.InterstitialAdCount == SingletonMonoBehaviour<GameData>.Instance.InterstitialAdPlayCount)
            {   // 再生準備ができている場合、かつ、広告の再生タイミングにあっている場合は再生開始.
                StartCoroutine(MovieInterstitialWait());
            }
            else
            {
                // 再生ファイルが用意できていない場合は、次のシーン呼び出し.
                playableDirectorTo.Play();
                // Passing false takes the branch that ends the game and loads ModeSelection.
                StartCoroutine(TimeLineAnimationWait((float)playableDirectorTo.duration, false));

                // フラグリセット.
                sceneAnimation = true;
            }
        }

        /// <summary>動画広告待機処理.</summary>
        /// <returns>コルーチン</returns>
        private System.Collections.IEnumerator MovieInterstitialWait()
        {
            // 動画広告再生開始.
            interstitialUtility.playMovieInterstitial();
            // IsPlayingAd is set right after playback is requested, and only the failure and close
            // callbacks clear it.
            SingletonMonoBehaviour<GameData>.Instance.IsPlayingAd = true;
            // WaitWhile checks the flag once per frame, so the exit timeline starts on the first
            // frame after the ad has failed or closed.
            yield return new WaitWhile(() => SingletonMonoBehaviour<GameData>.Instance.IsPlayingAd);

            // アニメーション再生.
            playableDirectorTo.Play();
            // After the ad the same exit runs as in the no-ad branch of LoadInterstitial.
            StartCoroutine(TimeLineAnimationWait((float)playableDirectorTo.duration, false));

            // フラグリセット.
            sceneAnimation = true;
        }

        /// <summary>
        /// 広告用のイベントの登録.
        /// </summary>
        /// <param name="appId">アプリ ID</param>
        private void MovieInterstitialOnPrepareSuccess(string appId)
        {
            Debug.LogFormat("<MovieInterstitial> OnPrepareSuccess: {0}", appId);
        }
        private void MovieInterstitialOnStartPlaying(string appId, string adnetworkKey)
        {
            Debug.LogFormat("<MovieInterstitial> OnStartPlaying: {0}, {1}", appId, adnetworkKey);
            // While an ad plays, the game is paused and both sound effects and music are muted.
            SingletonMonoBehaviour<PauseManager>.Instance.Pause();
            SingletonMonoBehaviour<SEPlayer>.Instance.IsMute = true;
            SingletonMonoBehaviour<BGMPlayer>.Instance.IsMute = true;
        }
        private void MovieInterstitialOnFinishedPlaying(string appId, string adnetworkKey)
        {
            // Finishing only logs; the game is unpaused and unmuted when the ad is closed or
            // fails.
            Debug.LogFormat("<MovieInterstitial> OnFinishedPlaying: {0}, {1}", appId, adnetworkKey);
        }
        private void MovieInterstitialOnFailedPlaying(string appId, string adnetworkKey)
        {
            Debug.LogFormat("<MovieInterstitial> OnFailedPlaying: {0}, {1}", appId, adnetworkKey);
            // Failure undoes the pause and mutes just as closing does, and clearing IsPlayingAd
            // releases MovieInterstitialWait.
            SingletonMonoBehaviour<PauseManager>.Instance.UnPause(false);
            SingletonMonoBehaviour<SEPlayer>.Instance.IsMute = false;
            SingletonMonoBehaviour<BGMPlayer>.Instance.IsMute = false;
            SingletonMonoBehaviour<GameData>.Instance.IsPlayingAd = false;
        }
        private void MovieInterstitialOnCloseAd(string appId, string adnetworkKey)
        {
            Debug.LogFormat("<MovieInterstitial> OnCloseAd: {0}, {1}", appId, adnetworkKey);
            SingletonMonoBehaviour<PauseManager>.Instance.UnPause(false);
            SingletonMonoBehaviour<SEPlayer>.Instance.IsMute = false;
            SingletonMonoBehaviour<BGMPlayer>.Instance.IsMute = false;
            SingletonMonoBehaviour<GameData>.Instance.IsPlayingAd = false;
        }
   }
}
