/*
 * Places base weapons by touch. GameStart registers the bases already under this object and hooks
 * a PointerDown entry onto each UI node; that entry calls SetBaseObject, which instantiates a
 * preview of the node's type at the pointer and shows the allowed area. Each Update then moves the
 * preview with the touch. When the touch ends outside the UI, the build cost is paid and the
 * object is initialized and registered through the public CreateBaseObject; ending over UI, or
 * running short of resources, discards it. Only one preview exists at a time, held in
 * setbaseObject, with haveObject tracking it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace TelvaBex.CalnoTor
{
    /// <summary>
    /// ゲーム内兵器のドラッグ&ドロップ配置システムを管理するクラス
    /// プレイヤーが兵器UIから兵器を配置する処理とベース兵器の管理を担当
    /// </summary>
    public class WeaponInstallationControl : MonoBehaviour
    {
        /// <summary>ドラッグ中のベース兵器の存在確認フラグ</summary>
        private bool haveObject = default;
        /// <summary>
        /// True while a preview is being dragged; it is set together with setbaseObject and cleared
        /// when the preview is placed or discarded.
        /// </summary>
        public bool HaveObject
        {
            get { return haveObject; }
            set { haveObject = value; }
        }

        /// <summary>配置済みベース兵器のリスト</summary>
        [SerializeField]
        private List<BaseObjectControl> baseObjectControls = new List<BaseObjectControl>();
        /// <summary>
        /// Holds the bases found at GameStart as well as those placed later; ClearJamming walks
        /// this list.
        /// </summary>
        public List<BaseObjectControl> BaseObjectControlList
        {
            get { return baseObjectControls; }
        }

        /// <summary>オブジェクト生成、初期化</summary>
        [SerializeField]
        private ObjectPool objectPool = default;

        /// <summary>エフェクト生成、管理</summary>
        [SerializeField]
        private EffectControl effectControl = default;

        /// <summary>兵器UIコントロール</summary>
        [SerializeField]
        private WeaponUIControl weaponUIControl = default;
        public WeaponUIControl WeaponUIControl
        {
            get { return weaponUIControl; }
        }

        /// <summary>
        /// Its game state decides whether placing is allowed and whether a placement ends the
        /// tutorial.
        /// </summary>
        [SerializeField]
        private GameControl gameControl = default;

        /// <summary>リソースの管理</summary>
        [SerializeField]
        private ResourceControl resourceControl = default;

        /// <summary>ゲーム内オブジェクトの生成、管理</summary>
        [SerializeField]
        private ObjectGenerator objectGenerator = default;

        /// <summary>ゲーム内メッセージの親Transform</summary>
        [SerializeField]
        private Transform messageTransfom = default;

        /// <summary>設置エリアのカバー(全体)</summary>
        [SerializeField]
        private Image cover = default;

        /// <summary>設置制限エリアのカバー(複数)</summary>
        [SerializeField]
        private Image[] baseSetLimitCover = default;

        /// <summary>設置制限エリアのカバー(チュートリアル用、複数)</summary>
        [SerializeField]
        private Image[] tutorialBaseSetLimitCover = default;

        /// <summary>カバー用スプライト</summary>
        [SerializeField]
        private Sprite[] tutorialSprites = default;


        /// <summary>ドラッグ中のベース兵器のゲームオブジェクト</summary>
        private GameObject setbaseObject = default;

        /// <summary>配置に使用するリソース値</summary>
        private int useBuildingValue = 0;

        /// <summary>
        /// ドラッグ中の兵器オブジェクトを破棄し、設置エリアの表示を非表示にする。
        /// </summary>
        public void ResetWepons()
        {
            // Destroy takes effect at the end of the frame, so the reference is cleared now to
            // stop Update from moving the preview again.
            if (setbaseObject != null)
            {
                Destroy(setbaseObject);
                setbaseObject = null;
            }
            HideBuildPoint();
            haveObject = false;
        }

        /// <summary>
        /// ジャミング状態を解除する処理。全てのベース兵器のジャミング状態を解除し、通常状態に戻す。
        /// </summary>
        public void ClearJamming()
        {
            foreach (BaseObjectControl bj in baseObjectControls)
            {
                bj.ClearJamming();
            }
        }

        /// <summary>
        /// ゲーム開始時の初期設定を行う。フィールド上のベース兵器を取得し、イベントトリガーを設定してドラッグ操作を有効化。
        /// </summary>
        public void GameStart()
        {
            // Only direct children that carry a BaseObjectControl are registered; the list is not
            // checked for duplicates, so running GameStart twice would add them again.
            foreach (Transform child in transform)
            {
                BaseObjectControl baseSet = child.GetComponent<BaseObjectControl>();
                if (baseSet == null)
                {
                    continue;
                }
                baseSet.OnField = true;
                baseObjectControls.Add(baseSet);
            }

            weaponUIControl.CreateNode();

            for (int i = 0; i < weaponUIControl.CreateObjectNodes.Length; i++)
            {
                EventTrigger.Entry entry1 = new EventTrigger.Entry();
                entry1.eventID = EventTriggerType.PointerDown;

                // The type is copied into a local inside the loop, so each listener captures its
                // own node's type rather than the shared loop index.
                var basetype = weaponUIControl.CreateObjectNodes[i].BaseData.baseType;

                entry1.callback.AddListener((data) =>
                {
                    SetBaseObject(basetype);
                });

                weaponUIControl.CreateObjectNodes[i].EventTrigger.triggers.Add(entry1);
            }
        }

        /// <summary>
        /// ドラッグ配置用のベース兵器を生成する。指定されたタイプのベース兵器をカーソル位置に仮配置し、
        /// 必要なリソース値を取得して設置可能エリアを表示する。
        /// </summary>
        /// <param name="type">生成するベース兵器のタイプ</param>
        private void SetBaseObject(BaseData.BaseType type)
        {
            // A new preview is refused outside the play states, and also while another preview is
            // still being dragged.
            if (!GameStateCheck())
            {
                return;
            }

            if (setbaseObject != null)
            {
                return;
            }
            // The first node whose type matches is used; if none matches, no preview is created,
            // but the build area is still shown below.
            for (int i = 0; i < weaponUIControl.CreateObjectNodes.Length; i++)
            {
                BaseData basedata = weaponUIControl.CreateObjectNodes[i].BaseData;

                if (type == basedata.baseType)
                {
                    setbaseObject = Instantiate(basedata.basePrefab, gameObject.transform);

                    // The collider stays off while dragging and is turned on only when the object
                    // is placed.
                    setbaseObject.GetComponent<Collider2D>().enabled = false;

                    // Only the x and y of the world point are kept and written as the local
                    // position, with z set to 0.
                    Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                    setbaseObject.transform.localPosition = new Vector3(pos.x, pos.y, 0f);

                    // The cost is read once here, and CreateBaseObject compares it with the held
                    // resources every frame.
                    useBuildingValue = basedata.baseLevelData.CalcBaseLevelDataInt(basedata, BaseData.StatusType.BuildingNecessaryValue);

                    HaveObject = true;

                    break;
                }
            }
            DisplayBuildPoint();
        }

        /// <summary>
        /// ゲーム状態チェック。ゲーム可能な状態かどうかを判定する。
        /// </summary>
        /// <returns>ゲーム可能な場合はtrue、そうでなければfalse</returns>
        private bool GameStateCheck()
        {
            // Placing is allowed in the Game, CameraAnimation and GameTutorial states; any other
            // state stops both starting and moving a drag.
            if (gameControl.GameStates == GameControl.GameState.Game ||
                gameControl.GameStates == GameControl.GameState.CameraAnimation ||
                gameControl.GameStates == GameControl.GameState.GameTutorial
                )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// ドラッグ配置中のベース兵器オブジェクトがあれば、その配置処理を行う
        /// </summary>
        private void Update()
        {
            if (!GameStateCheck())
            {
                return;
            }

            if (setbaseObject != null)
            {
                CreateBaseObject();
            }
        }

        /// <summary>
        /// ドラッグ中のベース兵器オブジェクトをタッチ位置に追従させ、リソース状態と設置可能状態を判定して正式オブジェクトの生成を行う
        /// </summary>
        private void CreateBaseObject()
        {
            // If resources drop below the cost while dragging, for example 40 held against a cost
            // of 50, the preview is discarded at once and nothing is charged.
            if (SingletonMonoBehaviour<GameData>.Instance.GameHaveResouce < useBuildingValue)
            {
                Destroy(setbaseObject);
                setbaseObject = null;
                haveObject = false;
                HideBuildPoint();
                return;
            }

            // Only the first touch is followed; with no touch, the preview stays where it is.
            if (Input.touchCount > 0)
            {
                Touch touch = Input.touches[0];
                if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                {
                    Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    setbaseObject.transform.localPosition = new Vector3(pos.x, pos.y, 0f);
                    setbaseObject.transform.rotation = Quaternion.identity;
                }
                // On release, the preview is placed unless a UI raycast target that is not tagged
                // as jamming lies under the point.
                if (touch.phase == TouchPhase.Ended)
                {
                    if (!UIObjectCheck(Input.mousePosition))
                    {
                        HaveObject = false;

                        // The cost is charged before the object is initialized, and setbaseObject
                        // is cleared only after placement, so Update stops moving the placed
                        // object.
                        resourceControl.RemoveResouse(useBuildingValue);

                        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                        // Calls the public overload, which initializes this same GameObject in
                        // place rather than creating a new one.
                        CreateBaseObject(setbaseObject, pos);

                        // The first placement during the tutorial switches the state to Game and
                        // hides the hand hint.
                        if (gameControl.GameStates == GameControl.GameState.GameTutorial)
                        {
                            gameControl.GameStates = GameControl.GameState.Game;
                            weaponUIControl.TutorialHandImage(false);
                            // A wave that emptied during the tutorial advances now.
                            if (gameControl.WaveEnemyCount <= 0)
                            {
                                gameControl.LevelUp();
                            }
                        }
                        setbaseObject = null;
                    }
                    else
                    {
                        // Releasing over UI destroys the preview, and no resources are taken.
                        ResetWepons();
                    }
                    // ResetWepons has already hidden the area on the UI path, so there this call
                    // only repeats it.
                    HideBuildPoint();
                }
            }
        }

        /// <summary>
        /// ベース兵器の設置可能エリアを表示する。チュートリアル状態に応じて適切なカバー画像とエリア表示を有効化。
        /// </summary>
        private void DisplayBuildPoint()
        {
            // tutorialSprites[0] is shown as the cover in the tutorial and tutorialSprites[1]
            // otherwise, so the array needs at least two entries.
            if( SingletonMonoBehaviour<GameData>.Instance.IsTutorial)
            {
                cover.sprite = tutorialSprites[0];
                for (int i = 0; i < tutorialBaseSetLimitCover.Length; i++)
                {
                    tutorialBaseSetLimitCover[i].enabled = true;
                }
            }
            else
            {
                cover.sprite = tutorialSprites[1];
                for (int i = 0; i < baseSetLimitCover.Length; i++)
                {
                    baseSetLimitCover[i].enabled = true;
                }
            }
            cover.enabled = true;
        }

        /// <summary>
        /// ベース兵器の設置可能エリアを非表示にする。全てのカバー画像と設置制限エリアの表示を無効化する。
        /// </summary>
        private void HideBuildPoint()
        {
            // Both sets of limit covers are turned off, whichever set was shown.
            cover.enabled = false;
            for (int i = 0; i < baseSetLimitCover.Length; i++)
            {
                baseSetLimitCover[i].enabled = false;
            }
            for (int i = 0; i < tutorialBaseSetLimitCover.Length; i++)
            {
                tutorialBaseSetLimitCover[i].enabled = false;
            }
        }

        /// <summary>
        /// UIオブジェクトとの重複判定処理。指定位置にベース兵器を配置できない場所かどうかをレイキャストで判定する
        /// </summary>
        /// <param name="pos">判定対象の画面座標</param>
        /// <returns>配置不可能な場合はtrue、配置可能な場合はfalse</returns>
        private bool UIObjectCheck(Vector3 pos)
        {
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            eventData.position = pos;

            List<RaycastResult> results = new List<RaycastResult>();

            EventSystem.current.RaycastAll(eventData, results);

            // Results tagged Const.TagJamming are not counted, so a drop onto a jamming area is
            // still allowed; if the results are one button and one jamming object, the count is 1
            // and the drop is blocked.
            int blockingCount = 0;

            for (int i = 0; i < results.Count; i++)
            {
                if (results[i].gameObject.tag == Const.TagJamming)
                {
                    continue;
                }
                blockingCount++;
            }

            return blockingCount > 0;
        }

        /// <summary>
        /// ベース兵器オブジェクトの配置処理。指定オブジェクトを配置位置に設置し、初期化してフィールド上の兵器として登録する
        /// </summary>
        /// <param name="baseobject">配置するベース兵器オブジェクト</param>
        /// <param name="pos">配置予定位置</param>
        /// <param name="isContinue">継続配置かどうかのフラグ</param>
        public void CreateBaseObject(GameObject baseobject, Vector3 pos, bool isContinue = false)
        {
            // The base is initialized with the shared controllers and added to the list before its
            // collider is enabled and it is marked as on the field.
            baseobject.transform.localPosition = new Vector3(pos.x, pos.y, 0f);
            BaseObjectControl bj = baseobject.GetComponent<BaseObjectControl>();
            bj.BaseInitialSetting(resourceControl, gameControl, objectPool, effectControl, this, objectGenerator, messageTransfom);
            baseObjectControls.Add(bj);
            baseobject.GetComponent<Collider2D>().enabled = true;
            bj.OnField = true;
        }
    }
}
