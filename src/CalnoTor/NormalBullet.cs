/*
 * Pooled bullet that flies in a straight line. Its box collider is on only between BulletSetting
 * and DestroyBullet, and it moves only while alive and while a preview runs or the game state is
 * Game.
 */
using UnityEngine;
using DG.Tweening;

namespace TelvaBex.CalnoTor
{
    public class NormalBullet : Bullet
    {
        private BoxCollider2D boxCollider2D = default;

        void Start()
        {
            // The collider is disabled at Start, so a freshly pooled copy detects nothing before
            // BulletSetting enables it.
            boxCollider2D = GetComponent<BoxCollider2D>();
            boxCollider2D.enabled = false;
        }

        /// <summary>
        /// bulletの見た目や、設定を変える
        /// </summary>
        protected override void BulletSetting()
        {
            boxCollider2D.enabled = true;
        }


        /// <summary>
        /// 弾の移動処理
        /// </summary>
        protected override void Update()
        {
            if (!Alive)
            {
                return;
            }
            if (!PreviewRunning && GameControl.GameStates != GameControl.GameState.Game)
            {
                return;
            }
            // base.Update runs before the move, and only after both guards above have passed.
            base.Update();
            transform.position += MoveVec * speed * Time.deltaTime;
        }

        protected override void OnTriggerEnter2D(Collider2D collision)
        {
            base.OnTriggerEnter2D(collision);
        }

        /// <summary>
        /// 弾の消去
        /// </summary>
        protected override void DestroyBullet()
        {
            base.DestroyBullet();
            boxCollider2D.enabled = false;
        }
    }
}
