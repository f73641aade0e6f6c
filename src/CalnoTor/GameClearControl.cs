/*
 * Handles the stage-clear screen. On start it records the clear of the selected stage, sets its
 * clear flag, and unlocks the next stage if one exists; it sends a first-clear event only when
 * that stage was still locked. It then plays an entry timeline. After that, any press plays the
 * exit timeline. When that finishes, it pops this scene and asks the scene object named
 * WeaponUIControl to go to "Result". The sceneAnimation flag ignores presses while either timeline
 * runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

namespace TelvaBex.CalnoTor
{
    public class GameClearControl : MonoBehaviour
    {
        [SerializeField]
        private PlayableDirector playableDirectorFrom;
        [SerializeField]
        private PlayableDirector playableDirectorTo;

        private bool sceneAnimation;

        void Start()
        {
            int nextStageNum = SingletonMonoBehaviour<GameData>.Instance.SelectStageNumber + 1;
            List<StageExcelData> stageList = SingletonMonoBehaviour<GameData>.Instance.StageExcelDataList.list;
            AnalyticsTracker.SendClearStage(SingletonMonoBehaviour<GameData>.Instance.SelectStageNumber);
            // SelectStageNumber is used directly as an index into the stage list, so it must be in
            // the range 0 to Count-1.
            stageList[SingletonMonoBehaviour<GameData>.Instance.SelectStageNumber].stageClearBatchFlag = true;
            // Unlocking only happens when a next stage exists. For example, with 4 stages and
            // stage index 3 selected, nextStageNum is 4, so nothing is unlocked and no first-clear
            // event is sent.
            if (nextStageNum < stageList.Count)
            {
                if (!stageList[nextStageNum].stageReleaseFlag)
                {
                    // The event carries the cleared stage's number, not the number of the stage
                    // being unlocked.
                    AnalyticsTracker.SendFirstClearStage(SingletonMonoBehaviour<GameData>.Instance.SelectStageNumber);
                }
                stageList[nextStageNum].stageReleaseFlag = true;
            }
            playableDirectorFrom.Play();
            StartCoroutine(TimeLineAnimationWait((float)playableDirectorFrom.duration));
            // This flag is set after StartCoroutine, but the coroutine yields on its first step.
            // So the flag is already true before Update can handle any press.
            sceneAnimation = true;
        }

        void Update()
        {
            // GetMouseButtonDown(0) is checked every frame. The flag below turns every press into
            // a no-op until the entry timeline has finished.
            if (Input.GetMouseButtonDown(0))
            {
                if(sceneAnimation)
                {
                    return;
                }
                sceneAnimation = true;
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "ButtonTap");
                playableDirectorTo.Play();
                StartCoroutine(TimeLineAnimationWait((float)playableDirectorTo.duration,"Result"));
            }
        }

        private IEnumerator TimeLineAnimationWait(float playTime, string scenePath = null)
        {
            yield return new WaitForSeconds(playTime);
            if (scenePath != null)
            {
                // The object is looked up by name each time. If no object named WeaponUIControl
                // exists, GetComponent is called on null and throws.
                WeaponUIControl weaponUIControl = GameObject.Find("WeaponUIControl").GetComponent<WeaponUIControl>();
                SingletonMonoBehaviour<SceneStacker>.Instance.PopScene();
                weaponUIControl.GoToNextScene(scenePath);
            }
            sceneAnimation = false;
        }

    }
}
