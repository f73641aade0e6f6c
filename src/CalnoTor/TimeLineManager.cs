using System.Collections;
using UnityEngine;
using UnityEngine.Playables;

namespace TelvaBex.CalnoTor
{
    /// <summary>
    /// Plays a screen's exit timeline and then swaps the top scene. It lives in Common, so the
    /// wait goes on after the screen that asked for it is unloaded.
    /// </summary>
    public class TimeLineManager : SingletonMonoBehaviour<TimeLineManager>
    {
        private bool isTimeLinePlay = false;

        public bool IsTimeLinePlay
        {
            get { return isTimeLinePlay; }
        }

        /// <summary>
        /// タイムラインを再生し、再生後にシーンを切り替える
        /// </summary>
        /// <param name="director">再生するタイムライン</param>
        /// <param name="scenePath">次のシーン</param>
        public void TimeLinePlay(PlayableDirector director, string scenePath)
        {
            // 再生中は受け付けない
            if (isTimeLinePlay)
            {
                return;
            }
            isTimeLinePlay = true;
            director.Play();
            StartCoroutine(TimeLineAnimationWait((float)director.duration, scenePath));
        }

        /// <summary>
        /// アニメーション待機後にシーンを切り替える
        /// </summary>
        private IEnumerator TimeLineAnimationWait(float playTime, string scenePath)
        {
            yield return new WaitForSeconds(playTime);
            SingletonMonoBehaviour<SceneStacker>.Instance.PopScene();
            SingletonMonoBehaviour<SceneStacker>.Instance.PushScene(scenePath);
            isTimeLinePlay = false;
        }
    }
}
