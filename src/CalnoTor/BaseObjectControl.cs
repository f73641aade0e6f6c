/*
 * Controls a base placed on the field. BaseInitialSetting stores the scene's controllers, spawns
 * the turret from BaseData under the pivot, plays the placing ring and creates a message node.
 * Once OnField is set from outside and a turret exists, Update runs every frame in the Game state.
 * It aims the turret at the nearest live enemy in ObjectGenerator's list. ClearJamming passes
 * through to the turret, and touching a Jamming tagged trigger shows a second message.
 */
using UnityEngine;

namespace TelvaBex.CalnoTor
{
    /// <summary>
    /// フィールドに配置されたベース兵器を制御するクラス
    /// 砲台を1つ載せ、一番近い敵に砲台を向ける
    /// </summary>
    public class BaseObjectControl : MonoBehaviour
    {
        /// <summary>ベース兵器のデータ</summary>
        [SerializeField]
        private BaseData baseData = default;

        /// <summary>砲台を載せる位置</summary>
        [SerializeField]
        private Transform pivot = default;

        /// <summary>配置時に広がる輪のアニメーション</summary>
        [SerializeField]
        private CreateBaseAnimation createBaseAnimation = default;

        /// <summary>メッセージ表示のプレハブ(MessageNode付き)</summary>
        [SerializeField]
        private GameObject messageNodeObject = default;

        /// <summary>敵がベースに衝突した時に敵が受けるダメージ</summary>
        [SerializeField]
        private int damageStorage = 1;
        /// <summary>
        /// Read by other code; the base itself never uses it.
        /// </summary>
        public int DamageStorage
        {
            get { return damageStorage; }
        }

        /// <summary>フィールドに配置済みかどうか</summary>
        private bool onField = false;
        /// <summary>
        /// BaseInitialSetting does not set this; until other code sets it to true, Update returns
        /// early and the turret is never aimed.
        /// </summary>
        public bool OnField
        {
            get { return onField; }
            set { onField = value; }
        }

        /// <summary>
        /// These stay null until BaseInitialSetting, so Update's turret check also guards
        /// gameControl and objectGenerator.
        /// </summary>
        private ResourceControl resourceControl = null;
        private GameControl gameControl = null;
        private ObjectPool objectPool = null;
        private EffectControl effectControl = null;
        private WeaponInstallationControl weaponInstallationControl = null;
        private ObjectGenerator objectGenerator = null;

        /// <summary>載せている砲台</summary>
        private Turret turret = null;

        /// <summary>ベースのメッセージ</summary>
        private MessageNode messageNode = null;

        /// <summary>
        /// ベース兵器の初期設定。砲台を生成して載せ、配置アニメーションとメッセージを表示する
        /// </summary>
        public void BaseInitialSetting(
            ResourceControl resourcecontrol,
            GameControl gamecontrol,
            ObjectPool objectpool,
            EffectControl effectcontrol,
            WeaponInstallationControl weaponinstallationcontrol,
            ObjectGenerator objectgenerator,
            Transform messageParent
            )
        {
            resourceControl = resourcecontrol;
            gameControl = gamecontrol;
            objectPool = objectpool;
            effectControl = effectcontrol;
            weaponInstallationControl = weaponinstallationcontrol;
            objectGenerator = objectgenerator;

            // 砲台を生成してピボットに載せる
            GameObject turretPrefab = baseData.turretData.TurretPrefab(baseData.turretType);
            // The turret is parented to the pivot at the pivot's position, so it moves with the
            // pivot.
            GameObject turretObject = Instantiate(turretPrefab, pivot.position, Quaternion.identity, pivot);
            turret = turretObject.GetComponent<Turret>();
            // Turret takes an offset of Vector3.zero and the base's own data.
            turret.TurretSetting(pivot, Vector3.zero, gameControl, objectPool, effectControl, baseData, true);

            // The ring hurts enemies by the turret's bullet damage at the base's level.
            createBaseAnimation.CreateAnimation(
                baseData.baseLevelData.CalcBaseLevelDataInt(baseData, BaseData.StatusType.BulletDamage),
                baseData.baseColor);

            // メッセージ表示
            messageNode = Instantiate(messageNodeObject, messageParent).GetComponent<MessageNode>();
            // The message node is parented under messageParent but placed at the base's world
            // position.
            messageNode.DisplayPoint = transform.position;
            // Message 0 is shown on placement; the jamming trigger below shows message 1.
            messageNode.CreateMessageText(0);
        }

        private void Update()
        {
            // Bases put in the scene beforehand are on the field without BaseInitialSetting, so
            // they carry no turret to aim.
            if (!onField || turret == null)
            {
                return;
            }

            if (gameControl.GameStates != GameControl.GameState.Game)
            {
                return;
            }

            // 一番近い敵を探す
            Enemy target = null;
            // minLength is read only after target is set, so its 0 start value is never compared.
            float minLength = 0f;
            // Linear scan: with live enemies at distances 5, 3 and 3, the first 3 wins, because
            // only a strictly shorter length replaces the target.
            foreach (Enemy enemy in objectGenerator.AliveEnemyList)
            {
                // Null entries and enemies with Alive false are skipped, so dead enemies still in
                // the list are never aimed at.
                if (enemy == null || !enemy.Alive)
                {
                    continue;
                }

                float length = (enemy.transform.position - transform.position).magnitude;
                if (target == null || length < minLength)
                {
                    target = enemy;
                    minLength = length;
                }
            }

            // With no enemy the turret keeps its direction; it decides itself when to fire.
            if (target != null)
            {
                // Only the aim is set here, with 0 as its second argument.
                turret.MainPivotMove(target.transform.position, 0f);
            }
        }

        /// <summary>
        /// 砲台のジャミング状態を解除する
        /// </summary>
        public void ClearJamming()
        {
            // A base never given BaseInitialSetting has no turret, so the call does nothing.
            if (turret != null)
            {
                turret.ClearJamming();
            }
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            // 妨害エリアに触れたらメッセージを表示
            if (collision.gameObject.tag == Const.TagJamming && messageNode != null)
            {
                messageNode.CreateMessageText(1);
            }
        }
    }
}
