/*
 * Forwards sound, pause and time-scale requests to singleton managers and shows save data in UI
 * text. Start updates the login record in the save data of the SaveLoadManager found on the
 * GameManager object, saves it, then lists the sample strings. Update rewrites the elapsed-time
 * text every frame from that same save data.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TelvaBex
{
    /// <summary>
    /// だしんちき
    /// </summary>
    public class TestEvleraScene : MonoBehaviour
    {
        [SerializeField]
        private SampleExcelDataList sampleExcelDataList = null;

        [SerializeField]
        private Text text = null;

        [SerializeField]
        private Text elapsedTimeText = null;

        private bool isHightSpeed = false;

        private bool isLowSpeed = false;

        private SaveLoadManager saveLoadManager = null;

        /// <summary>
        /// Finds the object named GameManager on first use and caches its component. Unity's bool
        /// conversion of the field also repeats the lookup after the component is destroyed. If no
        /// such object exists, Find returns null and GetComponent throws.
        /// </summary>
        public SaveLoadManager GetSaveLoadManager()
        {
            if (!saveLoadManager)
            {
                saveLoadManager = GameObject.Find("GameManager").GetComponent<SaveLoadManager>();
            }

            return saveLoadManager;
        }

        // *****  SE Play  *****
        // カンマ区切りでFileNameを指定すると、Randomで再生してくれる
        public void PlaySE(string fileNames)
        {
            // Split keeps spaces and empty entries, so "a, b" yields "a" and " b". The int
            // overload of Random.Range excludes its maximum, so for three names the index is 0, 1
            // or 2.
            var arrayFileName = fileNames.Split(',');
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                0, arrayFileName[UnityEngine.Random.Range(0, arrayFileName.Length)]);
        }

        public void PlayLoopSE(string fileName)
        {
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayLoop(0, fileName, 1.0f, 1.0f);
        }

        public void StopLoopSE()
        {
            SingletonMonoBehaviour<SEPlayer>.Instance.StopLoopPlay(0, 1.0f);
        }

        public void PlayBGM(string fileName)
        {
            SingletonMonoBehaviour<BGMPlayer>.Instance.Play(fileName, 1.0f, 1.0f, 1.0f, true);
        }

        public void PlayBGMCross(string fileName)
        {
            // Same call as PlayBGM except that the fourth argument is 0.0f instead of 1.0f.
            SingletonMonoBehaviour<BGMPlayer>.Instance.Play(fileName, 1.0f, 1.0f, 0.0f, true);
        }

        public void StopBGM()
        {
            SingletonMonoBehaviour<BGMPlayer>.Instance.Stop(1.0f);
        }

        //BGMとSEをポーズさせるテスト関数
        public void Pause()
        {
            SingletonMonoBehaviour<PauseManager>.Instance.Pause();
        }

        public void UnPause()
        {
            SingletonMonoBehaviour<PauseManager>.Instance.UnPause(false);
        }

        public void HightSpeed()
        {
            // The flag pairs each call that adds 1.5f with the next call, which removes it, so
            // repeated presses alternate rather than stack the factor. LowSpeed does the same with
            // 0.7f.
            if (isHightSpeed)
            {
                SingletonMonoBehaviour<TimeScaleManager>.Instance.RemoveTimeScale(1.5f);
            }
            else
            {
                SingletonMonoBehaviour<TimeScaleManager>.Instance.AddTimeScale(1.5f);
            }

            isHightSpeed = !isHightSpeed;
        }

        public void LowSpeed()
        {
            if (isLowSpeed)
            {
                SingletonMonoBehaviour<TimeScaleManager>.Instance.RemoveTimeScale(0.7f);
            }
            else
            {
                SingletonMonoBehaviour<TimeScaleManager>.Instance.AddTimeScale(0.7f);
            }

            isLowSpeed = !isLowSpeed;
        }

        /// <summary>
        /// スタートはこの関数名で作成
        /// </summary>
        private void Start()
        {
            // Runs before the null checks, so the login record is updated and saved even when no
            // text field is assigned.
            LocalLoginCheck.UpdateLoginData(GetSaveLoadManager().GetSaveData, DateTime.Now);
            GetSaveLoadManager().Save();

            if (text == null)
            {
                return;
            }

            if (sampleExcelDataList == null)
            {
                return;
            }

            foreach (var sampleExcelData in sampleExcelDataList.list)
            {
                // Appends rather than replaces, so text set in the Inspector stays in front, and
                // each entry ends with a newline.
                text.text += sampleExcelData.stringValue;
                text.text += "\n";
            }
        }

        /// <summary>
        /// アプデはこの関数名で作成
        /// </summary>
        private void Update()
        {
            if (elapsedTimeText)
            {
                // The stored long is read as a tick count.
                var prevDateTime = new DateTime(GetSaveLoadManager().GetSaveData.prevLoginDateTime);

                // This assignment discards the previous frame's text before the lines below append
                // to it.
                elapsedTimeText.text = "今回の経過時間\n" + SingletonMonoBehaviour<ElapsedTimeManager>.Instance.GetTime();
                elapsedTimeText.text += "\n";

                elapsedTimeText.text += "保存された経過時間\n"+ GetSaveLoadManager().GetSaveData.playTime;

                elapsedTimeText.text += "\n";

                elapsedTimeText.text +=
                    "PrevLoginDateTime\n"
                    + prevDateTime
                    + "\nTotalLogin "+ GetSaveLoadManager().GetSaveData.totalLocalLoginCount
                    + "\nContinuityLogin "+ GetSaveLoadManager().GetSaveData.continuityLocalLoginCount;
            }
        }
    }
}
