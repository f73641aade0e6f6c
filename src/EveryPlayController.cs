using UnityEngine;

namespace TelvaBex
{
    /// <summary>
    /// The recording and sharing API is present, but every method body is empty.
    /// </summary>
    public class EveryPlayController : SingletonMonoBehaviour<EveryPlayController>
    {
        /// <summary>
        ///レコーディングを開始する
        /// </summary>
        public void Record()
        {
        }

        /// <summary>
        /// レコーディングを終了する
        /// </summary>
        public void StopRecord()
        {
        }

        /// <summary>
        ///シェアリングモーダルを表示する
        /// </summary>
        public void ShowSharingModal()
        {
        }

        /// <summary>
        /// 前回録画したビデオの再生を開始する
        /// </summary>
        public void PlayLastRecording()
        {
        }

        /// <summary>
        ///レコーディング可能かどうかを取得できるコールバック
        /// </summary>
        public void OnReadyForRecording(bool enabled)
        {
        }
    }
}
