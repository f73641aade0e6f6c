/*
 * Loads a volley of homing bullets, picks targets and fires, one volley per reload. When no
 * bullets are held and FireFlag is false, FireUpdate takes bullets from ObjectPool, parents them
 * to CannonPivot and tweens them to ShotPoint; the tween's completion sets FireFlag. While
 * FireFlag is true, each call rebuilds the target lists: enemies in range sorted nearest first,
 * then those inside an arc around PivotPoint. BulletFire gives each bullet a target and releases
 * it to the pool, and nulling Bullets starts the next reload.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace TelvaBex.CalnoTor
{
    /// <summary>
    /// 射程内の敵を追尾する弾を撃つタレット
    /// </summary>
    public class HomingTurret : Turret
    {
        /// <summary>
        /// One scan entry: enemyNumber is the index into the list scanned on that call, and
        /// tartgetLength is its squared distance, or -1 for a dead enemy while previewing.
        /// </summary>
        public class TargetEnemy
        {
            public int enemyNumber;
            public float tartgetLength;
        }

        /// <summary>
        /// Name of the scene object that is looked up once, while previewing, to reach its
        /// PreviewControl.
        /// </summary>
        private static readonly string PreviewGetName = "PreviewControl";

        private ObjectGenerator objectGenerator;
        private PreviewControl previewControl;

        /// <summary>
        /// Scratch lists rebuilt on every targeting pass: targetEnemies holds the scan entries, and
        /// gameObjects holds the in-range enemies, nearest first.
        /// </summary>
        private List<TargetEnemy> targetEnemies = new List<TargetEnemy>();
        private List<GameObject> gameObjects = new List<GameObject>();

        /// <summary>
        /// In-range enemies that also lie inside the firing arc, still nearest first; BulletFire
        /// reads from it and needs at least one entry.
        /// </summary>
        private List<GameObject> targetEnemyObject = new List<GameObject>();

        /// <summary>
        /// Half-width of the firing arc, measured each way from PivotPoint's local z rotation.
        /// </summary>
        [Header("有効角度（俯角）")]
        [SerializeField]
        private float effectiveAngle = 90f;

        protected override void FireUpdate()
        {
            // The generator is only fetched outside preview; the preview branch below reads
            // PreviewControl instead.
            if (objectGenerator == null && !PreviewRunning)
            {
                objectGenerator = GameControl.GetObjectGenerator;
            }

            // A null Bullets[0] marks an empty magazine, since BulletFire clears every slot after
            // a volley.
            if (Bullets[0] == null && !FireFlag)
            {
                for (int i = 0; i < Bullets.Length; i++)
                {
                    Bullets[i] = ObjectPool.BulletInstantiate(BulletType);
                    Bullets[i].SpriteColor = BaseData.baseColor;
                    Bullets[i].transform.rotation = Quaternion.identity;
                    Bullets[i].transform.parent = CannonPivot;
                    Bullets[i].gameObject.transform.localRotation = Quaternion.identity;
                    Bullets[i].gameObject.transform.localPosition = CreatePoint.localPosition;
                    
                }

                Sequence = DOTween.Sequence();
                Sequence.SetEase(Ease.Linear);
                // The first tween is appended and the rest are joined, so all bullets move
                // together and the sequence ends after a single ShotInterval; only then is the
                // turret marked ready.
                Sequence.Append(Bullets[0].transform.DOLocalMove(ShotPoint.localPosition, ShotInterval));
                    

                for (int i = 1; i < Bullets.Length; i++)
                {
                    Sequence.Join(Bullets[i].transform.DOLocalMove(ShotPoint.localPosition, ShotInterval));
                }

                Sequence.OnComplete(() =>
                {
                    FireFlag = true;
                    Sequence.Complete();
                });
            }


            //攻撃準備ができていなかったら処理を中止
            if (!FireFlag)
            {
                return;
            }

            // The lists are cleared on each pass. When no target is found, FireFlag stays true and
            // the whole scan repeats on the next call.
            gameObjects.Clear();
            targetEnemyObject.Clear();
            targetEnemies.Clear();

            if (PreviewRunning)
            {
                if (previewControl == null)
                {
                    previewControl = GameObject.Find(PreviewGetName).GetComponent<PreviewControl>();
                }
                
                //参照する敵リスト最大数分回す
                for (int i = 0; i < previewControl.Enemies.Length; i++)
                {
                    TargetEnemy targetEnemy = new TargetEnemy();
                    //添え字番号を登録
                    targetEnemy.enemyNumber = i;
                    //生存フラグがfalseだったらターゲットにしない
                    if (!previewControl.Enemies[i].Alive)
                    {
                        // Dead enemies get -1, which sorts before any real squared distance and is
                        // skipped below.
                        targetEnemy.tartgetLength = -1f;
                    }
                    else
                    {

                        //全体の生存中の敵数分回す
                        //「敵の座標ー砲台の座標」の二乗を求める
                        float length = (previewControl.Enemies[i].transform.position - transform.position).sqrMagnitude;
                        //距離を格納する
                        targetEnemy.tartgetLength = length;
                    }
                    //ターゲットリストに追加する
                    targetEnemies.Add(targetEnemy);
                }

                //値を入れ替えて距離が短い順に並べる
                targetEnemies.Sort((a, b) => a.tartgetLength.CompareTo(b.tartgetLength));

                //弾を撃てる数（弾の数）を反映させる
                for (int i = 0; i < targetEnemies.Count; i++)
                {
                    //生存していない時（-1のままだったら）は無視する
                    if (targetEnemies[i].tartgetLength == -1f)
                    {
                        continue;
                    }
                    //for文が回ったら弾を撃つ対象に入れる
                    //ゲームオブジェクトを指定した弾の数分格納する
                    //射程圏内だったらターゲットリストに入れる
                    if (targetEnemies[i].tartgetLength < ShotRange * ShotRange)
                    {
                        // Squared values are compared, so no square root is needed. With ShotRange
                        // 5 the bound is 25, and an enemy exactly 5 away, at offset (3, 4), scores
                        // 25 and is left out.
                        int enemyNumber = targetEnemies[i].enemyNumber;
                        gameObjects.Add(previewControl.Enemies[enemyNumber].gameObject);
                    }
                }
            }
            else
            {

                for (int i = 0; i < objectGenerator.AliveEnemyList.Count; i++)
                {
                    //全体の生存中の敵数分回す
                    TargetEnemy targetEnemy = new TargetEnemy();
                    //添え字番号を登録
                    targetEnemy.enemyNumber = i;
                    //「敵の座標ー砲台の座標」の二乗を求める
                    float length = (objectGenerator.AliveEnemyList[i].transform.position - transform.position).sqrMagnitude;
                    // Outside preview, the square of the enemy's x scale is subtracted from the
                    // squared distance, so larger enemies count as closer. The same enemy at (3,
                    // 4) with scale 1 scores 24 and is kept.
                    float scale = objectGenerator.AliveEnemyList[i].transform.localScale.x;
                    length -= scale * scale;
                    //距離を格納する
                    targetEnemy.tartgetLength = length;
                    //ターゲットリストに追加する
                    targetEnemies.Add(targetEnemy);
                }
                //値を入れ替えて距離が短い順に並べる
                targetEnemies.Sort((a, b) => a.tartgetLength.CompareTo(b.tartgetLength));

                //弾を撃てる数（弾の数）を反映させる
                for (int i = 0; i < targetEnemies.Count; i++)
                {
                    //for文が回ったら弾を撃つ対象に入れる

                    //ゲームオブジェクトを指定した弾の数分格納する
                    //射程圏内だったらターゲットリストに入れる
                    if (targetEnemies[i].tartgetLength < ShotRange * ShotRange)
                    {
                        int enemyNumber = targetEnemies[i].enemyNumber;
                        gameObjects.Add(objectGenerator.AliveEnemyList[enemyNumber].gameObject);
                    }
                }
            }

            //射程距離内の敵リストのみ回ってターゲットの座標から砲台の方向を計算する
            for (int i = 0; i < gameObjects.Count; i++)
            {
                //標的のxと砲台のxの差をdifferenceXに代入する
                float differenceX = gameObjects[i].transform.position.x - transform.position.x;

                //標的のyと砲台のyの差をdifferenceYに代入する
                float differenceY = gameObjects[i].transform.position.y - transform.position.y;

                //標的の座標から角度を計算する
                float enemyAngle = Mathf.Atan2(differenceY, differenceX);

                //ピポットの角度（度数法に変換）
                float pivotAngle = enemyAngle * Mathf.Rad2Deg - Const.OneQuarter;
                //-180~+180 を 0~360 に変換し、マイナスの角度をなくす
                if (pivotAngle < 0f) pivotAngle += Const.OneRevolution;

                // The arc runs from downLimit to upLimit around the pivot's current z angle, which
                // Unity's localEulerAngles reports within a single turn.
                float upLimit = PivotPoint.localEulerAngles.z + effectiveAngle;
                float downLimit = PivotPoint.localEulerAngles.z - effectiveAngle;
                // The angle is taken into the turn that starts at downLimit, so an arc that crosses
                // 0 degrees still holds the enemies inside it.
                if (pivotAngle <= downLimit) pivotAngle += Const.OneRevolution;
                if (pivotAngle >= downLimit + Const.OneRevolution) pivotAngle -= Const.OneRevolution;

                // Both bounds are strict, so an enemy lying exactly effectiveAngle from the
                // pivot's heading is not targeted.
                if (pivotAngle < upLimit && pivotAngle > downLimit)
                {
                    targetEnemyObject.Add(gameObjects[i]);
                }
            }
            //リストに入れた敵を標的に設定して弾を撃つ
            if (targetEnemyObject.Count > 0)
            {
                // Fires only when the arc holds an enemy. Clearing FireFlag, together with the
                // empty slots BulletFire leaves, sends the next call back into loading.
                FireFlag = false;
                //弾を装填
                BulletFire();
                //経過時間を戻す
                ShotTimer = 0f;
            }

        }

        /// <summary>
        /// Launches every loaded bullet along the cannon's direction and hands each one a target
        /// from targetEnemyObject; FireUpdate calls it only when that list is not empty.
        /// </summary>
        protected override void BulletFire()
        {
            base.BulletFire();
            // The cannon's world rotation applied to up gives the single launch direction shared
            // by all bullets.
            Vector3 moveVector = CannonPivot.rotation * Vector3.up;

            int number = 0;

            //Bulletsの数だけ
            for (int i = 0; i < Bullets.Length; i++)
            {
                //発射位置と射程などのデータを代入
                Bullets[i].BulletInitialSetting
                (
                    moveVector.normalized,
                    BulletDamage,
                    ShotRange,
                    BulletType,
                    BaseData.baseColor,
                    PreviewRunning
                );

                //射程圏内リストの中の敵の座標を取得
                GameObject target = null;
                // With 2 targets and 5 bullets, bullets 0 and 1 take targets 0 and 1. From bullet
                // 2 on, i is at least the count, so number resets each time and every remaining
                // bullet takes target 0, the nearest enemy in the arc.
                if (i >= targetEnemyObject.Count)
                {
                    number = 0;
                }
                target = targetEnemyObject[number];
                number++;

                //座標を取得
                Bullets[i].gameObject.GetComponent<HomingBullet>().TargetTransform = target.transform;


                //弾の親をぷーるのゲームオブジェクトに変更
                Bullets[i].transform.parent = ObjectPool.transform;
                
               
            }

            // The slots are emptied only after each bullet has been set up and moved under
            // ObjectPool, so the bullets no longer follow the cannon and the next FireUpdate
            // reloads.
            for (int i = 0; i < Bullets.Length; i++)
            {
                Bullets[i] = null;
            }
        }
    }
}
