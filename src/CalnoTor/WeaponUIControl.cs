using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace TelvaBex.CalnoTor
{
    /// <summary>
    /// ゲーム画面の兵器UI(タレット生成バー)とポーズボタン、シーン遷移を管理するクラス
    /// </summary>
    public class WeaponUIControl : MonoBehaviour
    {
        /// <summary>ゲームの進行を制御するクラス</summary>
        [SerializeField]
        private GameControl gameControl = default;

        /// <summary>タレット生成UIのプレハブ(CreateObjectNode付き)</summary>
        [SerializeField]
        private GameObject createNodeObject = default;

        /// <summary>タレット生成UIを並べる親(兵器バー)</summary>
        [SerializeField]
        private Transform nodeParent = default;

        /// <summary>1つ目のタレット生成UIのX座標</summary>
        [SerializeField]
        private float nodeStartPointX = -250f;

        /// <summary>タレット生成UIの間隔</summary>
        [SerializeField]
        private float nodeInterval = 100f;

        /// <summary>ポーズボタン</summary>
        [SerializeField]
        private Button pauseButton = default;

        /// <summary>チュートリアル用の指のUI</summary>
        [SerializeField]
        private RectTransform tutorialHandRect = default;

        /// <summary>生成したタレット生成UI</summary>
        private CreateObjectNode[] createObjectNodes = new CreateObjectNode[0];
        public CreateObjectNode[] CreateObjectNodes
        {
            get { return createObjectNodes; }
        }

        /// <summary>チュートリアル用の指の画像</summary>
        private Image tutorialHandImage = default;

        /// <summary>チュートリアル用の指のアニメーション</summary>
        private Sequence tutorialHandSequence = default;

        private void Start()
        {
            pauseButton.onClick.AddListener(OnClickPauseButton);

            tutorialHandImage = tutorialHandRect.GetComponent<Image>();
            // The hand stays hidden until GameControl asks for it in the tutorial.
            TutorialHandImage(false);
        }

        /// <summary>
        /// 所持しているベースの数だけタレット生成UIを作成する
        /// </summary>
        public void CreateNode()
        {
            BaseDataList baseDataList = SingletonMonoBehaviour<GameData>.Instance.GameBaseDataList;

            createObjectNodes = new CreateObjectNode[baseDataList.baseData.Length];
            for (int i = 0; i < baseDataList.baseData.Length; i++)
            {
                BaseData baseData = baseDataList.baseData[i];

                GameObject obj = Instantiate(createNodeObject, nodeParent);
                // Nodes line up from left to right in BaseDataList order; ResourceControl then
                // slides each one to its Y.
                obj.transform.localPosition = new Vector3(nodeStartPointX + i * nodeInterval, 0f, 0f);

                CreateObjectNode node = obj.GetComponent<CreateObjectNode>();
                node.BaseData = baseData;
                node.MainSprite = baseData.mainSprite;
                // The cost shown is the one charged at the base's current level.
                node.BuildingValue = baseData.baseLevelData.CalcBaseLevelDataInt(baseData, BaseData.StatusType.BuildingNecessaryValue);
                createObjectNodes[i] = node;
            }
        }

        /// <summary>
        /// ゲームシーンを閉じて次のシーンへ遷移する
        /// </summary>
        /// <param name="scenePath">次のシーン</param>
        public void GoToNextScene(string scenePath)
        {
            // The callers have already popped their own overlay scene, so the top is Game.
            SingletonMonoBehaviour<SceneStacker>.Instance.PopScene();
            SingletonMonoBehaviour<SceneStacker>.Instance.PushScene(scenePath);
        }

        /// <summary>
        /// ポーズボタン押下時処理
        /// </summary>
        private void OnClickPauseButton()
        {
            // Only accepted during play, so a second tap while paused does nothing.
            if (gameControl.GameStates != GameControl.GameState.Game)
            {
                return;
            }

            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "ButtonTap");

            // PauseControl sets the state back to Game and pops the Pause scene.
            gameControl.GameStates = GameControl.GameState.GamePause;
            SingletonMonoBehaviour<SceneStacker>.Instance.PushScene("Pause");
        }

        /// <summary>
        /// チュートリアル用の指をベースの位置に表示してアニメーションさせる
        /// </summary>
        /// <param name="localPosition">ベースの位置</param>
        public void TutorialBaseTapAnimation(Vector3 localPosition)
        {
            // The bases sit under WeaponInstallationControl at the world origin, so their local
            // position is a world point, shown on screen as MessageNode does.
            tutorialHandRect.position = Camera.main.WorldToScreenPoint(localPosition);
            TutorialHandImage(true);

            // Called again on later waves, so the previous pulse is stopped first.
            tutorialHandSequence.Kill();
            tutorialHandSequence = DOTween.Sequence();
            tutorialHandSequence.SetEase(Ease.Linear);
            tutorialHandSequence.SetLoops(-1);
            tutorialHandSequence.Append(tutorialHandRect.DOScale(0.5f, 0.3f));
            tutorialHandSequence.Append(tutorialHandRect.DOScale(1f, 0.3f));
        }

        /// <summary>
        /// チュートリアル用の指の表示切り替え
        /// </summary>
        /// <param name="isDisplay">表示するか</param>
        public void TutorialHandImage(bool isDisplay)
        {
            tutorialHandImage.enabled = isDisplay;
        }
    }
}
