/*
 * Pooled bullet that flies in a straight line. Its box collider is off from Start until
 * BulletSetting turns it on, and DestroyBullet turns it off again, so an idle pooled copy has no
 * trigger contacts. Each frame it moves only while it is alive and while either a preview runs or
 * the game state is Game.
 */
using UnityEngine;
using DG.Tweening;

namespace TelvaBex.CalnoTor
{
    public class DelayBullet : Bullet
    {
        /// <summary>
        /// 弾発射までの時間
        /// </summary>
        private float delayTime = 0;

        private BoxCollider2D boxCollider2D = default;

        void Start()
        {
            boxCollider2D = GetComponent<BoxCollider2D>();
            boxCollider2D.enabled = false;
        }

        public float DelayTime { set => delayTime = value; get => delayTime; }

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
            base.Update();
            // The bullet moves MoveVec times speed per second. With speed 4 and MoveVec (1, 0, 0)
            // it advances 4 units along x each second.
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
