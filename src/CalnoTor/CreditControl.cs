/*
 * Shows the credits scene. On start it plays an entry timeline, and a back-button tap plays an
 * exit timeline and then swaps this scene for "ModeSelection". The sceneAnimation flag makes the
 * button ignore taps while either timeline is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Playables;

namespace TelvaBex.CalnoTor
{
    public class CreditControl : MonoBehaviour
    {
        [SerializeField]
        private Button backButton;
        [SerializeField]
        private PlayableDirector playableDirectorTo;
        [SerializeField]
        private PlayableDirector playableDirectorFrom;

        /// <summary>
        /// True while a timeline is playing. It is set before each Play and cleared only at the end
        /// of TimeLineAnimationWait, so the back button does nothing during the entry and exit
        /// animations.
        /// </summary>
        private bool sceneAnimation;

        void Start()
        {
            backButton.onClick.AddListener(BackButtonClick);
            sceneAnimation = true;
            playableDirectorFrom.Play();
            StartCoroutine(TimeLineAnimationWait((float)playableDirectorFrom.duration));
        }

        private void BackButtonClick()
        {
            if(sceneAnimation)
            {
                return;
            }
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "ButtonTap");
            sceneAnimation = true;
            playableDirectorTo.Play();
            StartCoroutine(TimeLineAnimationWait((float)playableDirectorTo.duration, "ModeSelection"));
        }

        /// <summary>
        /// Waits the timeline's duration in scaled time. With a scene path it pops the current
        /// scene and pushes the new one, so the stack depth stays the same. Without a path it only
        /// re-enables input.
        /// </summary>
        private IEnumerator TimeLineAnimationWait(float playTime, string scenePath = null)
        {
            yield return new WaitForSeconds(playTime);
            if (scenePath!=null)
            {
                SingletonMonoBehaviour<SceneStacker>.Instance.PopScene();
                SingletonMonoBehaviour<SceneStacker>.Instance.PushScene(scenePath);
            }
            sceneAnimation = false;
        }
    }
}
