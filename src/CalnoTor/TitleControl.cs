/*
 * Plays the title music and the return timeline on start, then keeps the start button inert until
 * that timeline's duration has passed. A start click plays the outgoing timeline and, after its
 * duration, pops the current scene and pushes ModeSelection through the scene stacker. The
 * sceneAnimation flag is raised before each wait coroutine and cleared at its end, and it is the
 * only guard against repeated clicks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Playables;

namespace TelvaBex.CalnoTor
{
    /// <summary>
    /// タイトル画面での操作を制御するクラス。ボタンクリック、シーン遷移、ストアページ表示などを処理
    /// </summary>
    public class TitleControl : MonoBehaviour
    {
        /// <summary>スタートボタン</summary>
        [SerializeField]
        private Button startButton = default;

        /// <summary>関連アプリのストアページを開くボタン</summary>
        [SerializeField]
        private Button gardadorButton = default;

        /// <summary>タイトルシーンから別のシーンへ遷移する時のアニメーション</summary>
        [SerializeField]
        private PlayableDirector transitionTo = default;
        /// <summary>別のシーンから帰ってきた後のアニメーション</summary>
        [SerializeField]
        private PlayableDirector transitionFrom = default;

        /// <summary>シーン遷移アニメーション中かどうかのフラグ</summary>
        private bool sceneAnimation;

        /// <summary>関連アプリのAndroid版ストアURL</summary>
        [SerializeField]
        private string gardadorAndroidURL = string.Empty;
        /// <summary>関連アプリのiOS版ストアURL</summary>
        [SerializeField]
        private string gardadorIOSURL = string.Empty;

        /// <summary>
        /// 初期化
        /// </summary>
        private void Start()
        {
            SingletonMonoBehaviour<BGMPlayer>.Instance.Play("BGMTittle");
            transitionFrom.Play();
            // Raised before the wait starts, so a start click during the intro animation is
            // ignored until TimeLineAnimationWait clears it after transitionFrom.duration seconds.
            sceneAnimation = true;
            StartCoroutine(TimeLineAnimationWait((float)transitionFrom.duration));
            startButton.onClick.AddListener(OnClickStartButton);
            gardadorButton.onClick.AddListener(OnClickGardadorButton);
        }

        /// <summary>
        /// 関連アプリボタンのクリック処理
        /// </summary>
        private void OnClickGardadorButton()
        {
            Application.OpenURL(gardadorAndroidURL);
        }

        /// <summary>
        /// スタートボタンのクリック処理
        /// </summary>
        private void OnClickStartButton()
        {
            // A second click while either timeline is running returns here, so only one transition
            // and one scene swap can be queued.
            if (sceneAnimation)
            {
                return;
            }
            // tap 音を鳴らす
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "ButtonTap");
            sceneAnimation = true;
            transitionTo.Play();
            StartCoroutine(TimeLineAnimationWait((float)transitionTo.duration, "ModeSelection"));
        }

        /// <summary>
        /// アニメーション待機中の処理を行う
        /// </summary>
        private IEnumerator TimeLineAnimationWait(float playTime, string scenePath = null)
        {
            // Waits for the timeline's duration in scaled time rather than for the director to
            // report that it stopped; with a duration of 1.5 the flag clears 1.5 seconds later.
            yield return new WaitForSeconds(playTime);

            if (scenePath != null)
            {
                // The current top scene is popped before the target is pushed; when no scenePath
                // is given, only the flag is reset.
                SingletonMonoBehaviour<SceneStacker>.Instance.PopScene();
                SingletonMonoBehaviour<SceneStacker>.Instance.PushScene(scenePath);
            }
            sceneAnimation = false;
        }
    }
}
