/*
 * Runs a laboratory screen that shows one UpgradeNode per base data entry in a horizontally
 * scrolling content, with a matching row of base icons from CreateBaseIcon. Each frame, Update
 * compares the content's anchored x with nodePositions to raise the two nearest icons. On mouse
 * release it chooses a target node from the drag direction. Drags, arrow buttons and icon taps all
 * set selectBaseNumber and call MoveAnimation, which tweens the content to that node while
 * animationFlag blocks other input; MoveComplete then resumes render texture writing and refreshes
 * the arrows. Intro and outro timelines gate the back button, and tutorial mode walks the player
 * from the upgrade step to the back button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using TMPro;
using UnityEngine.Playables;

namespace TelvaBex.CalnoTor
{
    public class LaboratoryControl : MonoBehaviour
    {
        [SerializeField] Button backButton;
        [SerializeField] Button rightButton;
        [SerializeField] Button leftButton;

        [SerializeField] RectTransform tutorialHandUpgrageRect;
        [SerializeField] RectTransform tutorialHandBackButtonRect;

        [SerializeField] GameObject upgradeNode;

        [SerializeField] Transform content;

        [SerializeField] CreateBaseIcon createBaseIcon;
        [SerializeField] RenderTextureControl renderTextureControl;
        [SerializeField] TextMeshProUGUI labolebelText;
        [SerializeField] TextMeshProUGUI resouceText;
        [SerializeField] ScrollRect scrollRect;

        [SerializeField] RectTransform leftScrollRect;
        [SerializeField] RectTransform rightScrollRect;

        [SerializeField] PlayableDirector playableDirectorTo;
        [SerializeField] PlayableDirector playableDirectorFrom;

        private BaseDataList baseDataList;

        /// <summary>
        /// Holds the anchored x that the content is tweened to when node i is selected: i * -1238,
        /// so node 2 is at -2476.
        /// </summary>
        private float[] nodePositions;
        private static readonly float NodeInterval = -1238f;

        private RectTransform rect;

        /// <summary>
        /// Duration in seconds of the snap tween in MoveAnimation.
        /// </summary>
        [SerializeField] float scrollSpeed = 0.5f;

        /// <summary>
        /// A release must move the mouse more than this many screen pixels horizontally to step to
        /// a neighbouring node; a shorter drag snaps back to the nearest node.
        /// </summary>
        private static readonly float StartScrollLength = 200f;

        /// <summary>
        /// True while the snap tween runs; drag handling, arrow buttons and icon taps ignore input
        /// until MoveComplete clears it.
        /// </summary>
        private bool animationFlag;
        public bool AnimationFlag => animationFlag;


        /// <summary>
        /// Maximum upward offset applied to an icon when the content sits exactly on that icon's
        /// node position.
        /// </summary>
        [SerializeField] float baseIconUpLength = 50f;

        /// <summary>
        /// Resting local positions of the icons, captured in Start after CreateLaboNode has placed
        /// them; Update offsets from these values.
        /// </summary>
        private Vector3[] baseIconStartPosition;

        private Vector3 startPos = Vector3.zero;
        private Vector3 endPos = Vector3.zero;

        private UpgradeNode[] upgradeNodes;
        public UpgradeNode[] UpgradeNodes => upgradeNodes;

        /// <summary>
        /// True while the intro or outro timeline plays; OnClickBackButton does nothing while it is
        /// set.
        /// </summary>
        bool sceneAnimation;

        /// <summary>
        /// Resource count currently shown in resouceText; ResouceTextSet tweens it toward the
        /// GameData total.
        /// </summary>
        int animationResouceCount;
        /// <summary>
        /// Index of the target node. It starts at 0, so the first EndArrowSet hides the left arrow.
        /// </summary>
        int selectBaseNumber;

        Image tutorialHandImage;

        /// <summary>
        /// The two x values that the looping arrow tweens move between, used as (x, y) of this
        /// vector.
        /// </summary>
        [SerializeField] Vector2 leftScrolMovePoint = new Vector2(32f, 42f);
        [SerializeField] Vector2 rightScrolMovePoint = new Vector2(-32f, -42f);
        [SerializeField] float scrollArrowSpeed = 0.5f;


        private void Start()
        {
            // Set before the intro plays; the coroutine clears it once the timeline's duration has
            // elapsed.
            sceneAnimation = true;
            playableDirectorFrom.Play();
            StartCoroutine(TimeLineAnimationWait((float)playableDirectorFrom.duration));

            // The tutorial locks manual scrolling and hides the back button until
            // ClickTutorialUpGradeButton reveals it.
            if (SingletonMonoBehaviour<GameData>.Instance.IsTutorial)
            {
                scrollRect.horizontal = false;
                backButton.gameObject.SetActive(false);
            }

            baseDataList = SingletonMonoBehaviour<GameData>.Instance.GameBaseDataList;
            labolebelText.text = string.Format("Lv.{0}", SingletonMonoBehaviour<GameData>.Instance.LaboLevel);
            resouceText.text = string.Format("{0}", SingletonMonoBehaviour<GameData>.Instance.AllTotalResource);
            animationResouceCount = SingletonMonoBehaviour<GameData>.Instance.AllTotalResource;
            backButton.onClick.AddListener(OnClickBackButton);
            leftButton.onClick.AddListener(OnClickLeftButton);
            rightButton.onClick.AddListener(OnClickRightButton);

            rect = content.gameObject.GetComponent<RectTransform>();

            nodePositions = new float[baseDataList.baseData.Length];
            for (int i = 0; i < nodePositions.Length; i++)
            {
                nodePositions[i] = i * NodeInterval;
            }

            upgradeNodes = new UpgradeNode[baseDataList.baseData.Length];
            for (int i = 0; i < baseDataList.baseData.Length; i++)
            {
                // Nodes are created in data order, so index i here matches nodePositions[i] and
                // icon i.
                var node = Instantiate(upgradeNode, content).GetComponent<UpgradeNode>();
                node.NodeCreate(baseDataList.baseData[i], this);
                upgradeNodes[i] = node;
            }
            // This must run before the loop below reads CreateLaboObjectNodes and the icon
            // positions.
            createBaseIcon.CreateLaboNode();

            baseIconStartPosition = new Vector3[createBaseIcon.CreateLaboObjectNodes.Length];

            for (int i = 0; i < createBaseIcon.CreateLaboObjectNodes.Length; i++)
            {
                var baseIconClick = new UnityEngine.EventSystems.EventTrigger.Entry();
                baseIconClick.eventID = UnityEngine.EventSystems.EventTriggerType.PointerDown;
                // Copying i gives each listener its own index; a lambda that captured the for-loop
                // variable directly would see its final value.
                int x = i;
                baseIconClick.callback.AddListener((data) => { ClickBaseIconDown(x); });
                createBaseIcon.CreateLaboObjectNodes[i].EventTrigger.triggers.Add(baseIconClick);

                baseIconStartPosition[i] = createBaseIcon.CreateLaboObjectNodes[i].transform.localPosition;
            }

            // Each arrow bobs between its two x values forever, because SetLoops(-1) repeats the
            // sequence without end.
            var seq = DOTween.Sequence();
            seq.SetEase(Ease.Linear);
            seq.Append(leftScrollRect.DOLocalMoveX(leftScrolMovePoint.x, scrollArrowSpeed));
            seq.Append(leftScrollRect.DOLocalMoveX(leftScrolMovePoint.y, scrollArrowSpeed));
            seq.SetLoops(-1);

            var seq2 = DOTween.Sequence();
            seq2.SetEase(Ease.Linear);
            seq2.Append(rightScrollRect.DOLocalMoveX(rightScrolMovePoint.x, scrollArrowSpeed));
            seq2.Append(rightScrollRect.DOLocalMoveX(rightScrolMovePoint.y, scrollArrowSpeed));
            seq2.SetLoops(-1);

            tutorialHandImage = tutorialHandUpgrageRect.GetComponent<Image>();

            // selectBaseNumber is still 0 here, so the left arrow starts hidden.
            EndArrowSet();
            if (SingletonMonoBehaviour<GameData>.Instance.IsTutorial)
            {
                tutorialHandImage.enabled = true;
                leftScrollRect.gameObject.SetActive(false);
                rightScrollRect.gameObject.SetActive(false);
                // The tutorial hand on the upgrade button pulses its scale from 1 to 0.5 and back
                // over 0.6 seconds, indefinitely.
                var tutorialHandSeq = DOTween.Sequence();
                tutorialHandSeq.SetEase(Ease.Linear);
                tutorialHandSeq.SetLoops(-1);
                tutorialHandSeq.Append(tutorialHandUpgrageRect.DOScale(0.5f, 0.3f));
                tutorialHandSeq.Append(tutorialHandUpgrageRect.DOScale(1f, 0.3f));
            }
        }

        private void Update()
        {
            float x = rect.anchoredPosition.x;
            // Collects the indices of the two nodes nearest the current x; -1 means no node has
            // been chosen yet.
            int[] choice = new int[2] { -1, -1 };

            bool flag = false;

            // 何番目がFocus状態か判定
            for (int i = 0; i < choice.Length; i++)
            {
                // A value of -1 marks that no distance has been seen yet. Each outer pass picks
                // the nearest node not already chosen, so the second pass finds the second
                // nearest.
                float min = -1;
                for (int j = 0; j < nodePositions.Length; j++)
                {
                    flag = false;
                    for (int k = 0; k < choice.Length; k++)
                    {
                        if (j == choice[k])
                        {
                            flag = true;
                            break;
                        }
                    }
                    if (flag)
                        continue;

                    // Compares magnitudes. For example, at x = -500 node 0 is 500 away and node 1
                    // is |1238 - 500| = 738 away, so choice becomes {0, 1}.
                    float dist = Mathf.Abs(Mathf.Abs(nodePositions[j]) - Mathf.Abs(x));

                    if (min == -1 || dist < min)
                    {
                        min = dist;
                        choice[i] = j;
                    }
                }
            }


            for (int i = 0; i < choice.Length; i++)
            {
                // 0 ~ 精製距離
                float dist = Mathf.Abs(Mathf.Abs(nodePositions[choice[i]]) - Mathf.Abs(x));

                // Distance as a fraction of one node spacing. A distance of 500 gives ratio 0.404
                // and invRatio 0.596, which raises the icon by about 29.8 when baseIconUpLength is
                // 50.
                float ratio = Mathf.Clamp01(dist / (NodeInterval * -1));

                float invRatio = 1f - ratio;

                var nextUp = new Vector3(baseIconStartPosition[choice[i]].x, invRatio * baseIconUpLength + baseIconStartPosition[choice[i]].y, baseIconStartPosition[choice[i]].z);

                createBaseIcon.CreateLaboObjectNodes[choice[i]].transform.localPosition = nextUp;


            }

            // Every icon outside the two nearest is put back to its resting position, so only the
            // two nearest are ever raised.
            for (int i = 0; i < createBaseIcon.CreateLaboObjectNodes.Length; i++)
            {
                flag = false;
                for (int j = 0; j < choice.Length; j++)
                {
                    if (i == choice[j])
                    {
                        flag = true;
                        break;
                    }
                }
                if (flag)
                    continue;

                createBaseIcon.CreateLaboObjectNodes[i].transform.localPosition = baseIconStartPosition[i];
            }

            // Icon raising above runs every frame, even during a tween or the tutorial; only the
            // input handling below is skipped.
            if (animationFlag)
                return;

            if (SingletonMonoBehaviour<GameData>.Instance.IsTutorial)
            {
                return;
            }

            // ドラッグ中止
            if (Input.GetMouseButtonDown(0))
            {
                renderTextureControl.StopTextureWriting();
                // Both ends are reset to the press point, so a release with no movement gives a
                // vector of 0.
                startPos = endPos = Input.mousePosition;
            }

            if (Input.GetMouseButtonUp(0))
            {
                endPos = Input.mousePosition;

                // Starts from the nearest node, so short drags snap back to it.
                selectBaseNumber = choice[0];

                float vector = endPos.x - startPos.x;

                if (Mathf.Abs(vector) > StartScrollLength)
                {
                    // A leftward drag (negative vector) selects the next node, which has a more
                    // negative content x; a rightward drag selects the previous one. For example,
                    // a drag from 800 to 500 gives -300, whose magnitude exceeds 200, so the index
                    // increases by one before being clamped to the valid range.
                    selectBaseNumber = vector < 0 ? selectBaseNumber += 1 : selectBaseNumber -= 1;

                    if (selectBaseNumber < 0)
                    {
                        selectBaseNumber = 0;
                    }
                    if (selectBaseNumber >= createBaseIcon.CreateLaboObjectNodes.Length)
                    {
                        selectBaseNumber = createBaseIcon.CreateLaboObjectNodes.Length - 1;
                    }
                }

                // Called on every release, so even a plain tap snaps the content onto a node.
                MoveAnimation();
            }
        }

        private void MoveAnimation()
        {
            animationFlag = true;
            // Disabling the ScrollRect stops user dragging from fighting the tween.
            scrollRect.enabled = false;
            var seq = DOTween.Sequence();
            seq.Append(rect.DOAnchorPosX(nodePositions[selectBaseNumber], scrollSpeed));
            seq.OnComplete(() => { MoveComplete(seq); });
        }

        private void MoveComplete(Sequence seq)
        {
            // Completes the sequence, which has already finished, then restores input and restarts
            // render texture writing for the newly selected node.
            seq.Complete();
            renderTextureControl.StartTextureWriting(selectBaseNumber);
            EndArrowSet();
            animationFlag = false;
            scrollRect.enabled = true;
        }

        private void EndArrowSet()
        {
            bool leftArrowFrag = false;
            bool rightaArrowFrag = false;

            // The left arrow is hidden at the first node and the right arrow at the last.
            leftArrowFrag = selectBaseNumber == 0 ? false : true;
            rightaArrowFrag = selectBaseNumber == createBaseIcon.CreateLaboObjectNodes.Length - 1 ? false : true;

            leftScrollRect.gameObject.SetActive(leftArrowFrag);
            rightScrollRect.gameObject.SetActive(rightaArrowFrag);
        }


        /// <summary>
        /// The index comes from the listener's closure. Writing is stopped here, and MoveComplete
        /// restarts it for the new node.
        /// </summary>
        private void ClickBaseIconDown(int index)
        {
            if (animationFlag)
                return;

            if (SingletonMonoBehaviour<GameData>.Instance.IsTutorial)
            {
                return;
            }

            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "ButtonTap");

            selectBaseNumber = index;
            renderTextureControl.StopTextureWriting();
            MoveAnimation();
        }


        /// <summary>
        /// Tweens the displayed count from its current value to the GameData total over the given
        /// number of seconds, rewriting the text on each update. Because animationResouceCount
        /// persists, a later call starts from wherever the last one reached.
        /// </summary>
        public void ResouceTextSet(float reaouceAnimationSpeed)
        {
            var seq = DOTween.Sequence();
            seq.SetEase(Ease.Linear);
            seq.Append(DOTween.To(() => animationResouceCount, (num) => animationResouceCount = num, SingletonMonoBehaviour<GameData>.Instance.AllTotalResource, reaouceAnimationSpeed));
            seq.OnUpdate(() => { resouceText.text = string.Format("{0}", animationResouceCount); });
            seq.OnComplete(() => { seq.Complete(); });
        }


        /// <summary>
        /// Second tutorial step: shows the back button and moves the pulsing hand from the upgrade
        /// button to the back button.
        /// </summary>
        public void ClickTutorialUpGradeButton()
        {
            backButton.gameObject.SetActive(true);
            tutorialHandImage.enabled = false;
            tutorialHandBackButtonRect.gameObject.SetActive(true);
            var seq = DOTween.Sequence();
            seq.SetEase(Ease.Linear);
            seq.SetLoops(-1);
            seq.Append(tutorialHandBackButtonRect.DOScale(0.5f, 0.3f));
            seq.Append(tutorialHandBackButtonRect.DOScale(1f, 0.3f));
        }

        private void OnClickBackButton()
        {
            if (sceneAnimation)
            {
                return;
            }

            // Pressing back during the tutorial ends it, clears the guide hands and sends the
            // tutorial-clear analytics event.
            if (SingletonMonoBehaviour<GameData>.Instance.IsTutorial)
            {
                tutorialHandBackButtonRect.gameObject.SetActive(false);
                tutorialHandImage.enabled = false;
                SingletonMonoBehaviour<GameData>.Instance.IsTutorial = false;
                AnalyticsTracker.SendClearTutorial();
            }

            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "ButtonTap");
            // Blocks repeated presses while the outro plays; the coroutine then switches the
            // scene.
            sceneAnimation = true;
            playableDirectorTo.Play();
            StartCoroutine(TimeLineAnimationWait((float)playableDirectorTo.duration, "ModeSelection"));
        }

        private void OnClickRightButton()
        {
            if (animationFlag)
                return;
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "ButtonTap");
            selectBaseNumber++;
            // Clamped against the data length, which equals the icon count because both come from
            // the same list.
            if (selectBaseNumber >= baseDataList.baseData.Length)
            {
                selectBaseNumber = baseDataList.baseData.Length - 1;
            }

            MoveAnimation();
        }

        private void OnClickLeftButton()
        {
            if (animationFlag)
                return;
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "ButtonTap");
            selectBaseNumber--;
            if (selectBaseNumber < 0)
            {
                selectBaseNumber = 0;
            }

            MoveAnimation();
        }

        private IEnumerator TimeLineAnimationWait(float playTime, string scenePath = null)
        {
            // WaitForSeconds uses scaled time. With a scene path, the current scene is popped off
            // the stack and the named one is pushed; the call from Start passes no path, so it
            // only clears sceneAnimation.
            yield return new WaitForSeconds(playTime);
            if (scenePath != null)
            {
                SingletonMonoBehaviour<SceneStacker>.Instance.PopScene();
                SingletonMonoBehaviour<SceneStacker>.Instance.PushScene(scenePath);
            }
            sceneAnimation = false;
        }
    }
}
