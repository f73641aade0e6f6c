/*
 * Holds one chapter entry's label and button, so that ChapterControl can set the stage-range text
 * and attach a click listener after instantiating the prefab.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace TelvaBex.CalnoTor
{
    public class ChapterNode : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI stageChapterText = default;
        [SerializeField] Button chapterButton = default;

        /// <summary>
        /// チャプターのテキストの参照
        /// </summary>
        public TextMeshProUGUI StageChapterText
        {
            get { return stageChapterText; }
        }

        /// <summary>
        /// チャプターのボタンの参照を取得, 設定
        /// </summary>
        public Button ChapterButton
        {
            get { return chapterButton; }
            set { chapterButton = value; }
        }
    }
}
