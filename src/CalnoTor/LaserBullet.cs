/*
 * A bullet that can pass through several enemies: each contact with an enemy-tagged collider takes
 * one from laserHp, and the bullet is destroyed when that reaches zero. Its box collider is off
 * from Start until BulletSetting turns it on, and DestroyBullet turns it off again. Update moves
 * it only while it is alive and either a preview is running or the game is in the Game state.
 */
using UnityEngine;

namespace TelvaBex.CalnoTor
{
    /// <summary>レーザー弾.</summary>
    public class LaserBullet : Bullet
    {
        /// <summary> レーザーの体力.</summary>
        public int LaserHp { set => laserHp = value; }

        /// <summary>ボックスコライダー.</summary>
        private BoxCollider2D boxCollider2D = default;
        /// <summary>レーザー体力.</summary>
        [SerializeField]
        private int laserHp = 1;

        /// <summary>開始時処理.</summary>
        private void Start()
        {
            // コライダーの初期状態.
            boxCollider2D = GetComponent<BoxCollider2D>();
            // BulletSetting and DestroyBullet use the collider fetched here, so Start must have
            // run before either is called.
            boxCollider2D.enabled = false;
        }

        /// <summary>弾設定.</summary>
        protected override void BulletSetting()
        {
            // 当たり判定有効化.
            boxCollider2D.enabled = true;
        }

        /// <summary>更新.</summary>
        protected override void Update()
        {
            if (!Alive)
            {   // 無効状態は処理しない.
                return;
            }

            // PreviewRunning lets the bullet keep moving outside the Game state.
            if (!PreviewRunning && GameControl.GameStates != GameControl.GameState.Game)
            {   // ゲーム中以外は処理しない.
                return;
            }
            base.Update();

            // The step is scaled by deltaTime, so the distance covered per second does not depend
            // on the frame rate.
            transform.position += MoveVec * speed * Time.deltaTime;
        }

        /// <summary>当たり判定通知.</summary>
        /// <param name="collision">接触してきたオブジェクトのデータ</param>
        protected override void OnTriggerEnter2D(Collider2D collision)
        {
            if (!Alive)
            {   // 無効状態は処理しない.
                return;
            }

            if (collision.gameObject.tag == Const.TagEnemy)
            {
                // With the default laserHp of 1 the first enemy destroys the bullet; set to 3
                // through LaserHp, it passes through two enemies and is destroyed on the third.
                laserHp--;
                if (laserHp <= 0)
                {
                    DestroyBullet();
                }
            }
        }
        
        /// <summary>弾破棄.</summary>
        protected override void DestroyBullet()
        {
            // プール登録.
            base.DestroyBullet();
            // The collider is switched off after the base class returns the bullet to the pool, so
            // a pooled bullet registers no hits until BulletSetting runs again.
            boxCollider2D.enabled = false;
        }
    }
}
