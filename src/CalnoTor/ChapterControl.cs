/*
 * Builds a row of chapter buttons and keeps a marker on that row in step with a horizontally
 * scrolled content panel. Start creates one node for every ten entries of GameData's stage list,
 * labels each node with its stage range and wires its button. A click tweens the content to that
 * chapter's page with DOTween. Each frame, Update reads the content's scroll offset and places the
 * marker on the current chapter's node, sliding it toward the next node during the last part of
 * each chapter's width.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

namespace TelvaBex.CalnoTor
{
    public class ChapterControl : MonoBehaviour
    {
        [SerializeField] GameObject chapterMoveObject = default;
        [SerializeField] GameObject chapterNodeObject = default;
        [SerializeField] RectTransform contentRect = default;
        [SerializeField] Transform chapterNodeParrent = default;

        /// <summary>
        /// The current scroll tween; each click pauses it before building a new one.
        /// </summary>
        Sequence seq;

        //スクロールポイントを管理
        [SerializeField] float chapterLength = 2500f; //チャプターの重み,三つに増やせばなおまし.
        [SerializeField] float chapterMoveLength = 1500f;　//チャプターポイントが移動を開始する距離
        [SerializeField] float chapterCreatePoint = -256f; //チャプターポイントの最初の位置,1節の間 1+ (0 なら + 128)
        [SerializeField] float chapterPointLength = 128f; //チャプターポイントとチャプターポイント同士の間
        [SerializeField] int chapterSeparation = 10; //区切る数.
        [SerializeField] float moveAnimationSpeed = 0.5f;

        /// <summary>
        /// Replaced in Start; the initial value of 5 applies only before Start runs.
        /// </summary>
        int chapterMax = 5;

        // Start is called before the first frame update
        void Start()
        {
            // Integer division drops a partial chapter: 53 stages give 5 chapters, and 9 give 0,
            // so no nodes are made. Chapter i is labelled with stages 1+10i to 10+10i, so i=2
            // shows "21-30" with the default separation.
            chapterMax = SingletonMonoBehaviour<GameData>.Instance.StageExcelDataList.list.Count / 10;
            chapterMoveObject.SetActive(true);

            //チャプターを生成し、ボタンイベントを割り当てる.
            for (int i = 0; i < chapterMax; i++)
            {
                //生成
                var node = Instantiate(chapterNodeObject, chapterNodeParrent).GetComponent<ChapterNode>();
                //移動
                node.transform.localPosition = new Vector3(chapterCreatePoint + (chapterPointLength * i), 0, 0);
                //ボタンイベント
                int cnt = i;
                // A for loop has a single variable shared by every lambda, so copying it to cnt
                // gives each button its own chapter number; without the copy, every button would
                // pass chapterMax.
                node.ChapterButton.onClick.AddListener(() => { OnClickChapterButton(cnt); });
                //データ
                node.StageChapterText.text = string.Format("{0}-{1}", 1 + i * chapterSeparation, chapterSeparation + i * chapterSeparation);
            }
        }

        void OnClickChapterButton(int chapterNumber)
        {
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "ButtonTap");

            // Pausing stops a scroll still in progress, so two tweens do not drive the anchor at
            // the same time.
            seq.Pause();

            seq = DOTween.Sequence();
            seq.SetEase(Ease.Linear);

            // The target x is -chapterLength × chapterNumber, so with the defaults chapter 2
            // scrolls to -5000 over 0.5 seconds.
            seq.Append(contentRect.DOAnchorPosX(chapterLength * chapterNumber * -1f, moveAnimationSpeed, false));

            // The lambda reads the seq field when it fires, so it passes whichever sequence the
            // field holds at that moment.
            seq.OnComplete(() => AnimationComplete(seq));
        }

        void AnimationComplete(Sequence seq)
        {
            seq.Complete();
        }

        // Update is called once per frame
        void Update()
        {
            //チャプターの移動量を取得
            float move = contentRect.anchoredPosition.x * -1f;
            //保持用
            float cal = 0f, chapter = 0f;

            // For chapter i, max is where the marker starts sliding and next is where chapter i+1
            // begins. With the defaults, move 2000 at i=0 gives max 1500 and next 2500, so cal is
            // 0.5, the slide is 64 and x is -192. Move 1000 snaps to -256. Move 2600 fails both
            // tests at i=0 and snaps to node 1 at -128. Past the last chapter no branch matches,
            // and the marker keeps its last position.
            for (int i = 0; i < chapterMax; i++)
            {
                //比較用
                float max = chapterMoveLength + chapterLength * (i);
                float next = chapterLength + chapterLength * (i);

                //移動中かの確認
                if (move > max && move < next)
                {
                    //移動する文が何パーセントになってるか確認
                    cal = (move - max) / (next - max);
                    //それを距離に変換
                    chapter = cal * chapterPointLength;

                    //移動処理
                    chapterMoveObject.transform.localPosition = new Vector3(chapterCreatePoint + chapter + (chapterPointLength * i), 0, 0);
                    // Stops at the first chapter that matches, so only one position is written per
                    // frame.
                    break;
                }
                else if (move < next)
                {
                    //移動処理
                    chapterMoveObject.transform.localPosition = new Vector3(chapterCreatePoint + (chapterPointLength * i), 0, 0);
                    break;
                }
            }
        }
    }
}
