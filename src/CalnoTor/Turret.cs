/*
 * Runs one turret. TurretSetting must run first: it links the game controllers, computes the stats
 * from the level data and sizes the bullet array. After that, each Update either counts down a
 * jamming pause or calls FireUpdate. FireUpdate takes bullets from the pool, tweens them from the
 * create point to the shot point over ShotInterval, and once the tween completes casts a ray along
 * the barrel, calling BulletFire when an enemy is hit. The public MainPivotMove turns the base
 * toward a target and clamps the barrel within lockAngleRange. A jamming hit pauses the tween and
 * recolors the turret and its bullets until ClearJamming restores them.
 */
using DG.Tweening;
using UnityEngine;

namespace TelvaBex.CalnoTor
{
    /// <summary>
    /// 砲台の制御を行うクラス。プレイヤーユニットとしての砲台の動作を管理してる
    /// 配置された砲台の照準、発射、ジャミング処理などを実行
    /// </summary>
    public class Turret : MonoBehaviour
    {
        /// <summary>弾丸発射位置</summary>
        [SerializeField]
        private Transform shotPoint = default;
        protected Transform ShotPoint
        {
            get { return shotPoint; }
        }

        /// <summary>砲台スプライトのピボット位置</summary>
        [SerializeField]
        private Transform pivotPoint = default;
        protected Transform PivotPoint
        {
            get { return pivotPoint; }
        }

        /// <summary>親オブジェクトの位置</summary>
        [SerializeField]
        private Transform mainTrans = default;

        /// <summary>砲塔のピボット</summary>
        [SerializeField]
        private Transform cannonPivot = default;
        protected Transform CannonPivot
        {
            get { return cannonPivot; }
        }

        /// <summary>弾丸生成位置</summary>
        [SerializeField]
        private Transform createPoint = default;
        protected Transform CreatePoint
        {
            get { return createPoint; }
        }

        /// <summary>砲台のスプライト</summary>
        [SerializeField]
        private SpriteRenderer mainSprite = default;

        /// <summary>発射する弾丸のタイプ</summary>
        [SerializeField]
        private ObjectPool.PoolObjectType bulletType = ObjectPool.PoolObjectType.NormalBullet;
        protected ObjectPool.PoolObjectType BulletType
        {
            get { return bulletType; }
        }

        /// <summary>ジャミング状態時の色</summary>
        [SerializeField]
        private Color jammingColor = Color.black;

        /// <summary>レンジに相手が入ってから発射するまでの時間</summary>
        private float shotInterval = 2f;
        /// <summary>
        /// The 2 second default is replaced in TurretSetting by the FireRate stat, and FireUpdate
        /// uses it as the duration of the bullet load tween.
        /// </summary>
        protected float ShotInterval
        {
            get { return shotInterval; }
        }

        /// <summary>敵を検知する範囲距離</summary>
        private float shotRange = 10f;
        /// <summary>
        /// Replaced by the AttacRange stat; it is the ray length used when looking for an enemy in
        /// front of the barrel.
        /// </summary>
        protected float ShotRange
        {
            get { return shotRange; }
        }

        /// <summary>敵をロックオンしたときに砲塔を動かすスピード</summary>
        private float lockSpeed = 10f;

        /// <summary>ジャミング状態からの復帰にかかる時間</summary>
        private float sleepTime = 1f;

        /// <summary>弾が持つことが出来る特殊効果の数値</summary>
        private float bulletSpecial = default;
        /// <summary>
        /// For turret types other than the five single-bullet ones listed in TurretSetting, the
        /// floor of this value is the number of bullets loaded per shot, so 2.5 gives two bullets
        /// that travel together.
        /// </summary>
        protected float BulletSpecial
        {
            get { return bulletSpecial; }
        }

        /// <summary>砲台の固有の初期設定データ</summary>
        private BaseData baseData = null;
        protected BaseData BaseData
        {
            get { return baseData; }
        }

        /// <summary>弾のダメージ力</summary>
        private int bulletDamage = 1;
        protected int BulletDamage
        {
            get { return bulletDamage; }
        }

        /// <summary>砲塔の方向転換の際に、中心から左右に振れられる角度</summary>
        [Range(1f, 179f)]
        [SerializeField]
        private float lockAngleRange = 30f;

        /// <summary>照準用のレイ</summary>
        private Ray ray = new Ray();
        protected Ray Ray
        {
            get { return ray; }
            set { ray = value; }
        }

        /// <summary>レイの当たり判定結果</summary>
        private RaycastHit2D hit2D = new RaycastHit2D();
        protected RaycastHit2D Hit2D
        {
            get { return hit2D; }
            set { hit2D = value; }
        }

        /// <summary>照準対象のレイヤーマスク</summary>
        private int layerMask = 0;
        /// <summary>
        /// A bit mask holding only the Enemies layer, built in TurretSetting; it stays 0 until
        /// then, and a raycast with mask 0 hits nothing.
        /// </summary>
        protected int GetLayerMask
        {
            get { return layerMask; }
        }

        /// <summary>ゲームを制御するクラス</summary>
        private GameControl gameControl;
        protected GameControl GameControl
        {
            get { return gameControl; }
        }

        /// <summary>オブジェクト生成とキャッシュを担当するクラス</summary>
        private ObjectPool objectPool;
        protected ObjectPool ObjectPool
        {
            get { return objectPool; }
        }

        /// <summary>エフェクト生成管理クラス</summary>
        private EffectControl effectControl = default;
        protected EffectControl EffectControl
        {
            get { return effectControl; }
        }

        /// <summary>発射するタイミング</summary>
        private float shotTimer = 0f;
        /// <summary>
        /// Set to shotInterval in TurretSetting and to 0 after each shot.
        /// </summary>
        protected float ShotTimer
        {
            get { return shotTimer; }
            set { shotTimer = value; }
        }

        /// <summary>プレビュー実行フラグ</summary>
        private bool previewRunning;
        protected bool PreviewRunning
        {
            get { return previewRunning; }
            set { previewRunning = value; }
        }

        /// <summary>弾丸の移動アニメーション</summary>
        private Sequence seq = default;
        /// <summary>
        /// The tween carrying the loaded bullets; jamming pauses it and ClearJamming restarts it,
        /// so it must exist before either runs.
        /// </summary>
        protected Sequence Sequence
        {
            get { return seq; }
            set { seq = value; }
        }

        /// <summary>弾丸の情報</summary>
        private Bullet[] bullets = default;
        protected Bullet[] Bullets
        {
            get { return bullets; }
            set { bullets = value; }
        }

        /// <summary>弾の発射フラグ</summary>
        private bool fireFlag;
        /// <summary>
        /// Becomes true when the load tween completes, meaning a shot is ready; while it is false
        /// and Bullets[0] is null, FireUpdate loads a new set.
        /// </summary>
        protected bool FireFlag
        {
            get { return fireFlag; }
            set { fireFlag = value; }
        }

        /// <summary>砲台の色</summary>
        public Color TurretColor
        {
            // Reads baseData, so it is valid only after TurretSetting has run.
            get { return baseData.baseColor; }
        }

        /// <summary>敵のレイヤー名</summary>
        private static readonly string EnemiesLayer = "Enemies";

        /// <summary>
        /// 砲台の初期化
        /// </summary>
        public void TurretSetting(Transform pivot, Vector3 rotation, GameControl gamecontrol, ObjectPool objectpool, EffectControl effectcontrol , BaseData basedata, bool onbase, bool isPreview = false)
        {
            // If Enemies is layer 9, the mask is 1 << 9 = 512, so the raycast in FireUpdate sees
            // only that layer.
            int layer = LayerMask.NameToLayer(EnemiesLayer);
            layerMask = (1 << layer);

            // When a pivot is given, pivotPoint moves to it and the turret body is reparented
            // under pivotPoint so that rotating the pivot turns the whole turret; the extra
            // rotation below is applied in both cases.
            if (pivot != null)
            {
                pivotPoint.position = pivot.position;
                mainTrans.parent = pivotPoint;
            }
            pivotPoint.Rotate(rotation);

            gameControl = gamecontrol;
            objectPool = objectpool;
            effectControl = effectcontrol;
            baseData = basedata;
            onBase = onbase;
            // Preview turrets run Update without being placed or the game being in the Game state,
            // and they skip the spawn effect and jamming hits.
            previewRunning = isPreview;

            // Each stat is computed from this base's level data and overwrites the field defaults
            // above.
            shotInterval = baseData.baseLevelData.CalcBaseLevelDataFloat(baseData, BaseData.StatusType.FireRate);
            shotRange = baseData.baseLevelData.CalcBaseLevelDataFloat(baseData, BaseData.StatusType.AttacRange);
            lockSpeed = baseData.baseLevelData.CalcBaseLevelDataFloat(baseData, BaseData.StatusType.AimSpeed);
            sleepTime = baseData.baseLevelData.CalcBaseLevelDataFloat(baseData, BaseData.StatusType.ReturnJammingTime);
            bulletDamage = baseData.baseLevelData.CalcBaseLevelDataInt(baseData, BaseData.StatusType.BulletDamage);
            bulletSpecial = baseData.baseLevelData.CalcBaseLevelDataFloat(baseData, BaseData.StatusType.BulletEffect);

            // These five types hold a single bullet; every other type holds floor(BulletSpecial)
            // bullets, all fired together.
            if (this.BaseData.baseType == BaseData.BaseType.DelayBase ||
                this.BaseData.baseType == BaseData.BaseType.LaserBase ||
                this.BaseData.baseType == BaseData.BaseType.Sub ||
                this.BaseData.baseType == BaseData.BaseType.Base ||
                this.BaseData.baseType == BaseData.BaseType.Main
                )
            {
                Bullets = new Bullet[1];
            }
            else
            {
                Bullets = new Bullet[Mathf.FloorToInt(BulletSpecial)];
            }

            // The timer starts full at the computed interval.
            shotTimer = shotInterval;

            mainSprite.color = baseData.baseColor;

            if (!isPreview)
            {
                // Plays a spawn effect at the turret in its base color, scaled by the turret's
                // local x scale.
                effectControl.PlayParticle(baseData.effectType, mainTrans.position, pivotPoint.rotation, baseData.baseColor, transform.localScale.x);
            }

            if (gameControl != null)
            {
                // Lets the game fade this sprite; OnDestroy removes the handler again.
                gameControl.TransparentAction += SpriteTransparent;
            }
        }

        /// <summary>
        /// 砲台を対象方向に向ける
        /// </summary>
        public void MainPivotMove(Vector3 enemyPosition, float turretangle)
        {
            // A jammed turret does not turn at all.
            if (onJamming)
            {
                return;
            }
            var direction = (enemyPosition - pivotPoint.position).normalized;

            // Atan2 gives the target's angle from the +x axis in degrees; a target straight above
            // gives 90 before Const.OneQuarter is subtracted.
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - Const.OneQuarter;
            // The base aims at angle plus turretangle, while the barrel below aims at angle alone.
            Quaternion pivotQuaternion = Quaternion.Euler(0f, 0f, angle + turretangle);

            // RotateTowards moves at most lockSpeed * deltaTime degrees per frame, so with
            // lockSpeed 10 at 60 frames per second the turn is about 0.17 degrees per frame.
            pivotPoint.rotation = Quaternion.RotateTowards(pivotPoint.rotation, pivotQuaternion, lockSpeed * Time.deltaTime);

            Quaternion rot = Quaternion.Euler(0f, 0f, angle);

            cannonPivot.rotation = Quaternion.RotateTowards(cannonPivot.rotation, rot, lockSpeed * Time.deltaTime);

            // Unity reports localEulerAngles.z in the range 0 to 360, so a swing to one side reads
            // just under a full turn. The first check clamps the near side to lockAngleRange, and
            // the second clamps the far side to a full revolution minus lockAngleRange, keeping
            // the barrel within lockAngleRange of the base's facing.
            var eulerAngle = cannonPivot.localEulerAngles;

            if (eulerAngle.z > lockAngleRange && eulerAngle.z < Const.HalfRevolution)
            {
                cannonPivot.localEulerAngles = new Vector3(0f, 0f, lockAngleRange);
            }
            if (eulerAngle.z < Const.OneRevolution - lockAngleRange && eulerAngle.z > Const.HalfRevolution)
            {
                cannonPivot.localEulerAngles = new Vector3(0f, 0f, Const.OneRevolution - lockAngleRange);
            }
        }

        /// <summary>
        /// 破棄時の「ゲームの透明化処理」の登録を解除する
        /// </summary>
        private void OnDestroy()
        {
            // Unsubscribing stops GameControl's event from calling SpriteTransparent on a
            // destroyed turret.
            if (gameControl != null)
            {
                gameControl.TransparentAction -= SpriteTransparent;
            }
        }

        /// <summary>
        /// プレビューやゲームが止まっているときはなにもしない
        /// 砲台がジャムってる時は、行動するアップデートを止めて sleepTime 後に解除する
        /// 解除処理が行われたときはジャムから通常状態に戻る
        /// </summary>
        private void Update()
        {
            // Preview turrets skip both checks below; any other turret acts only once it is placed
            // on a base and while the game state is Game.
            if (!previewRunning)
            {
                if (!onBase)
                {
                    return;
                }

                if (gameControl.GameStates != GameControl.GameState.Game)
                {
                    return;
                }
            }

            if (onJamming)
            {
                // The recovery timer advances only when the checks above let Update through, so a
                // pause outside the Game state freezes it too; with sleepTime 1, the jam clears on
                // the first frame after more than 1 second.
                sleepTimer += Time.deltaTime;

                if (sleepTime < sleepTimer)
                {
                    ClearJamming();
                }

                // A jammed turret neither loads nor fires this frame.
                return;
            }

            FireUpdate();
        }

        /// <summary>
        /// ジャム状態の解除と砲台の色をベースの色に
        /// </summary>
        public void ClearJamming()
        {
            // Checking only the first slot is enough because FireUpdate fills every slot in one
            // pass; null means nothing has been loaded yet.
            if (Bullets[0] != null)
            {
                for (int i = 0; i < Bullets.Length; i++)
                {
                    Bullets[i].SpriteColor = this.BaseData.baseColor;
                }
            }
            mainSprite.color = baseData.baseColor;

            onJamming = false;
            // Restart replays the load tween from its start, so the bullets go back to the create
            // point and the load time begins again.
            Sequence.Restart();
        }

        /// <summary>
        /// 敵のジャミング当たり判定に当たったら色を変えて止める処理
        /// </summary>
        public void HitTurretCollider(string tagName)
        {
            // Previews and states other than Game ignore jamming hits.
            if (previewRunning)
            {
                return;
            }

            if (gameControl.GameStates != GameControl.GameState.Game)
            {
                return;
            }

            if (tagName == Const.TagJamming)
            {
                // Each jamming hit resets the timer, so repeated hits extend the pause.
                sleepTimer = 0f;
                // Pausing freezes the bullets mid-tween, and because FireFlag is set only in the
                // tween's OnComplete, a jammed turret cannot become ready to fire.
                Sequence.Pause();
                if (Bullets[0] != null)
                {
                    for (int i = 0; i < Bullets.Length; i++)
                    {
                        Bullets[i].SpriteColor = jammingColor;
                    }
                }
                mainSprite.color = jammingColor;
                onJamming = true;
            }
        }

        #region 弾丸

        /// <summary>ジャミング状態フラグ</summary>
        private bool onJamming;

        /// <summary>ジャミング解除までのタイマー</summary>
        private float sleepTimer = 0f;

        /// <summary>ベースに配置済みかどうか</summary>
        private bool onBase;

        /// <summary>
        /// 砲台の弾丸生成初期化と弾発射の初期化 (弾が生成して撃ち出されるまでの管理)
        /// </summary>
        protected virtual void FireUpdate()
        {
            // A new set is loaded only when no bullet is held and no shot is pending; because
            // FireFlag is false again after a shot, Bullets[0] must be emptied before the next
            // load can happen.
            if (Bullets[0] == null && !FireFlag)
            {
                for (int i = 0; i < Bullets.Length; i++)
                {
                    // Each bullet comes from the pool, takes the base color, and is parented to
                    // the barrel pivot at the create point with no local rotation, so it turns
                    // with the barrel.
                    Bullets[i] = ObjectPool.BulletInstantiate(bulletType);

                    Bullets[i].SpriteColor = this.BaseData.baseColor;

                    Bullets[i].transform.rotation = Quaternion.identity;
                    Bullets[i].transform.parent = CannonPivot;
                    Bullets[i].gameObject.transform.localRotation = Quaternion.identity;
                    Bullets[i].gameObject.transform.localPosition = CreatePoint.localPosition;
                }

                // Append starts the first bullet's move and Join runs every other bullet's move at
                // the same time, so all of them reach ShotPoint together after ShotInterval
                // seconds.
                Sequence = DOTween.Sequence();
                Sequence.SetEase(Ease.Linear);
                Sequence.Append(Bullets[0].transform.DOLocalMove(ShotPoint.localPosition, ShotInterval));

                for (int i = 1; i < Bullets.Length; i++)
                {
                    Sequence.Join(Bullets[i].transform.DOLocalMove(ShotPoint.localPosition, ShotInterval));
                }
                // Completion of the tween marks the turret ready to fire.
                Sequence.OnComplete(() =>
                {
                    FireFlag = true;
                    Sequence.Complete();
                });
            }

            if (!FireFlag)
            {
                return;
            }

            // The ray starts at the muzzle and points along the barrel's local up, the same facing
            // that MainPivotMove steers.
            Ray = new Ray(ShotPoint.position, CannonPivot.rotation * Vector3.up);

            Hit2D = Physics2D.Raycast(Ray.origin, Ray.direction, ShotRange, GetLayerMask);

            // Firing waits for an enemy collider within ShotRange on that line; without a hit, the
            // loaded bullets stay at ShotPoint and the check repeats every frame.
            if (Hit2D.collider)
            {
                FireFlag = false;
                BulletFire();
                ShotTimer = 0f;
            }
        }

        /// <summary>
        /// 弾発射処理 (音声のみ)
        /// </summary>
        protected virtual void BulletFire()
        {
            // 発射音
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "ShootBullet");
        }
        #endregion

        /// <summary>
        /// スプライトの透明化処理
        /// </summary>
        private void SpriteTransparent(float time)
        {
            // Fades only the alpha to 0 over the given time, leaving the color channels as they
            // are.
            DOTween.ToAlpha(() => mainSprite.color, num => mainSprite.color = num,
            0, time);
        }
    }
}
