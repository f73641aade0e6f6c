/*
 * Fades a full-screen Image in and out. A coroutine animates fadeAlpha while Update copies
 * fadeColor with that alpha onto the image each frame. A fade-out raises alpha to 1 to cover the
 * screen; a fade-in lowers it to 0 and then hides the image. The finished flag is false while a
 * fade runs, and GameStarter polls it after StartLoadingAnimation, which here is a single fade-out
 * to black.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace TelvaBex
{
    /// <summary>
    /// 遷移処理の表示を受け持つクラス
    /// 過去に作成したものをベースに作成
    /// </summary>
    public class TransitionScreen : SingletonMonoBehaviour<TransitionScreen>
    {
        [SerializeField] GameObject canvasObject = default;

        [SerializeField] Image image = default;

        [SerializeField] float defaultDuration = 1.0f;

        /// <summary>
        /// Awake sets this to true so that waits made before any fade pass at once;
        /// StartFadeInternal clears it, and FadeInternal sets it again when the fade ends.
        /// </summary>
        public bool finished { get; private set; }

        /// <summary>
        /// Only the RGB of this colour is used; the alpha on screen always comes from fadeAlpha.
        /// </summary>
        public Color fadeColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);

        /// <summary>
        /// A value of 0 leaves the screen clear and 1 covers it; the value carries over from one
        /// fade to the next.
        /// </summary>
        public float fadeAlpha;

        public FadeMode fadeMode { get; set; }

        private Coroutine fadeCoroutine;


        /// <summary>
        /// 背景色を指定する
        /// </summary>
        public void SetColor(Color color)
        {
            fadeColor = color;
        }

        /// <summary>
        /// フェードイン開始
        /// </summary>
        public void StartFadeIn(float duration = 0, Action finishedCallback = null)
        {
            // A duration of 0 selects defaultDuration, so StartFadeIn() lasts 1 second with the
            // default field. A negative duration passes through, and the timed loop then ends at
            // once.
            float fadeDuration = duration != 0 ? duration : defaultDuration;

            StartFadeInternal(FadeMode.FadeIn, fadeDuration, finishedCallback);
        }

        /// <summary>
        /// フェードアウト開始
        /// </summary>
        public void StartFadeOut(float duration = 0, Action finishedCallback = null)
        {
            float fadeDuration = duration != 0 ? duration : defaultDuration;

            StartFadeInternal(FadeMode.FadeOut, fadeDuration, finishedCallback);
        }

        /// <summary>
        /// フェードイン・フェードアウト開始
        /// </summary>
        public void StartFade(FadeMode fadeMode, float duration, Action finishedCallback = null)
        {
            // The same rule applies: a duration of 0 falls back to defaultDuration.
            float fadeDuration = duration != 0 ? duration : defaultDuration;

            StartFadeInternal(fadeMode, fadeDuration, finishedCallback);
        }

        void StartFadeInternal(FadeMode fadeMode, float fadeDuration, Action finishedCallback)
        {
            finished = false;

            this.fadeMode = fadeMode;

            // A fade-in ends fully transparent, revealing the scene; a fade-out ends opaque.
            float targetAlpha = (fadeMode == FadeMode.FadeIn) ? 0.0f : 1.0f;

            if (image != null)
            {
                // The image must be active for the colour written in Update to show.
                image.gameObject.SetActive(true);
            }

            // Starting another fade stops a running one, which then neither finishes nor hides the
            // image; the new fade goes on from the current alpha.
            if (fadeCoroutine != null)
            {
                StopCoroutine(fadeCoroutine);
            }
            fadeCoroutine = StartCoroutine(FadeInternal(fadeMode, targetAlpha, fadeDuration, finishedCallback));
        }

        /// <summary>
        /// フェード内部処理
        /// フェードを継承で上書きしたいなら virtual で上書きしてください.
        /// </summary>
        public virtual IEnumerator FadeInternal(FadeMode fadeMode, float targetAlpha, float fadeDuration, Action finishedCallback)
        {
            var startAlpha = fadeAlpha;

            // When alpha is already at the target, this waits one extra frame, and the timed loop
            // still runs for the full duration.
            if (startAlpha == targetAlpha)
            {
                yield return null;
            }

            var timer = 0.0f;
            while (timer < fadeDuration)
            {
                // t is taken before the timer advances, so the first frame uses 0. With 1 s and
                // 0.25 s frames, alpha goes 0, 0.25, 0.5, 0.75, and then becomes 1 after the loop.
                var t = timer / fadeDuration;
                timer += Time.deltaTime;
                t = Mathf.Clamp01(t);
                fadeAlpha = Mathf.Lerp(startAlpha, targetAlpha, t);

                yield return null;
            }

            //最終的な値を書き込んでおく
            fadeAlpha = targetAlpha;

            // Set before the callback runs, so both the callback and any poller see the fade as
            // done.
            finished = true;

            if (finishedCallback != null)
            {
                finishedCallback();
            }

            // Only a completed fade-in hides the image; after a fade-out the image stays active
            // and opaque.
            if (image != null && fadeMode == FadeMode.FadeIn)
            {
                image.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Stops StartLoadingAnimation from acting twice until StopLoadingAnimation clears the
        /// flag.
        /// </summary>
        private bool playAnimation = false;

        /// <summary>
        /// ローディング時のアニメーションを開始する
        /// </summary>
        public void StartLoadingAnimation()
        {
            if (playAnimation)
            {
                return;
            }

            playAnimation = true;

            // A fade runs only while the colour is not yet black. Once it is black, later calls
            // start no fade, and finished keeps its previous value.
            if (fadeColor != Color.black)
            {
                fadeColor = Color.black;
                StartFadeOut();
            }
        }

        /// <summary>
        /// ローディング時のアニメーションを終了する
        /// </summary>
        public void StopLoadingAnimation()
        {
            if (!playAnimation)
            {
                return;
            }

            // Clearing the flag does not fade back in; that needs a separate StartFadeIn.
            playAnimation = false;
        }

        /// <summary>
        /// ローディングの進捗度ゲージを更新する
        /// </summary>
        public void UpdateProgress(float progress)
        {
        }

        /// <summary>
        /// Awake
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // Marks the screen as idle before any fade has run.
            finished = true;

            if (image != null)
            {
                image.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Update
        /// </summary>
        protected void Update()
        {
            if (image != null)
            {
                // Written every frame, so changes from SetColor or a running fade show on the next
                // Update.
                image.color = new Color(fadeColor.r, fadeColor.g, fadeColor.b, fadeAlpha);
            }
        }

        /// <summary>
        /// フェードの状態
        /// </summary>
        public enum FadeMode
        {
            FadeIn,
            FadeOut,
        }
    }
}
