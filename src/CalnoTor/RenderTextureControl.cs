/*
 * Shows a turret preview through a camera rendering into render textures for the lab screen.
 * Start's coroutine lets the camera render one frame into renderTextures[1], then starts the
 * preview for index 0 and spawns a preview enemy. While writing is on, Update detaches the camera
 * target every frame and reattaches renderTextures[0] only every skipFrameRate frames. This limits
 * how often the preview image updates. StopTextureWriting tears the preview down and points every
 * upgrade node at renderTextures[1].
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TelvaBex.CalnoTor
{
    /// <summary>
    /// 設計図(タレットなど)をレンダーテクスチャで作成して
    /// それを表示するためのクラス
    /// </summary>
    public class RenderTextureControl : MonoBehaviour
    {
        [SerializeField] private EffectControl effectControl = null;
        [SerializeField] private ObjectPool objectPool = null;
        [SerializeField] private LaboratoryControl laboratoryControl = null;
        [SerializeField] private BaseDataList baseDataList = null;
        [SerializeField] private SpriteRenderer spriteRenderer = null;
        [SerializeField] private Transform createPosition = null;
        [SerializeField] private Camera renderCameras = null;
        [SerializeField] private RenderTexture[] renderTextures;
        [SerializeField] private PreviewControl previewControl;
        [SerializeField] private GameObject enmeyObjectWall;
        [SerializeField] private int skipFrameRate = 1;

        /// <summary>
        /// The single turret currently being previewed. Each start replaces it, and stop destroys
        /// it.
        /// </summary>
        private Turret turretObject = null;

        private int frameStack = 0;
        private bool isWriting = false;

        void Awake()
        {
            renderCameras.enabled = true;
        }

        private void Start()
        {
            StartCoroutine(WritingOneTexture());
        }

        private IEnumerator WritingOneTexture()
        {
            //1回撮影するので表示されないテクスチャに示す
            renderCameras.targetTexture = renderTextures[1];
            //最後のフレームが終わるまで待つ
            yield return null;
            renderCameras.targetTexture = null;
            //上だけだと出ないので二回
            renderCameras.targetTexture = null;
            StartTextureWriting(0);
            previewControl.SpawnEnemy();
        }

        private void Update()
        {
            if (!isWriting)
            {
                return;
            }

            // With skipFrameRate 3, frames one and two leave the target null, and frame three
            // attaches renderTextures[0] and resets the counter. With 1, the target is attached
            // every frame.
            frameStack++;

            if (renderCameras.targetTexture != null)
            {
                renderCameras.targetTexture = null;
            }

            //スキップフレーム
            if (frameStack < skipFrameRate) { return; }

            frameStack = 0;

            renderCameras.targetTexture = renderTextures[0];
        }

        /// <summary>
        /// カメラの設計図を映し出すのを開始する
        /// </summary>
        /// <param name="index"></param>
        public void StartTextureWriting(int index)
        {
            isWriting = true;

            // Hides the wall while a preview runs. StopTextureWriting shows it again.
            enmeyObjectWall.SetActive(false);

            // The prefab comes from the serialized baseDataList, but the settings come from
            // GameData's list at the same index, so the two lists must stay aligned.
            var obj = baseDataList.baseData[index].turretData.TurretPrefab(baseDataList.baseData[index].turretType);

            //設計図(タレット)をセット
            var spawnTurretObj = Instantiate(obj, createPosition.position, Quaternion.identity, createPosition);

            // The old turret is destroyed only after the new one exists, which keeps one live
            // preview at a time.
            if (turretObject != null)
            {
                Destroy(turretObject.gameObject);
            }

            turretObject = spawnTurretObj.GetComponent<Turret>();
            turretObject.TurretSetting(null,
                        Vector3.zero, null, objectPool,
                        effectControl, SingletonMonoBehaviour<GameData>.Instance.GameBaseDataList.baseData[index],true,true);
            spriteRenderer.enabled = true;
            spriteRenderer.color = turretObject.TurretColor;
            renderCameras.gameObject.SetActive(true);
            renderCameras.targetTexture = renderTextures[0];

            //ラボのラインに表示しているテクスチャもセットする
            laboratoryControl.UpgradeNodes[index].RawImage.texture = renderTextures[0];
        }

        public void StopTextureWriting()
        {
            isWriting = false;
            if (turretObject != null) { Destroy(turretObject.gameObject); }
            renderCameras.targetTexture = null;
            spriteRenderer.enabled = false;
            renderCameras.gameObject.SetActive(false);
            enmeyObjectWall.SetActive(true);
            for (int i = 0; i < laboratoryControl.UpgradeNodes.Length; i++)
            {
                // Every node shows renderTextures[1], which is written only during the first frame
                // of Start's coroutine.
                laboratoryControl.UpgradeNodes[i].RawImage.texture = renderTextures[1];
            }
            previewControl.TimeReset();
        }
    }
}
