/*
 * Pooled bullet that starts with a random velocity and then steers toward a target point. It
 * follows the target's position while the target is active and its last seen point after that.
 * BulletSetting enables the collider, randomizes MoveVec and sets homing, a countdown in seconds.
 * Update then recomputes the needed acceleration each frame and destroys the bullet once the
 * countdown drops below zero.
 */
using UnityEngine;
using DG.Tweening;

namespace TelvaBex.CalnoTor
{
    public class HomingBullet : Bullet
    {
        /// <summary>
        /// 追尾対象
        /// </summary>
        private Transform targetTransform;

        /// <summary>
        /// 誘導開始
        /// </summary>
        private float homing = 0;

        [SerializeField]
        private Vector2 initialVelocityRange = new Vector2(-5f, 5f);

        [SerializeField]
        private Vector2 initialSpeedRange = new Vector2(0f, 0.5f);

        [SerializeField]
        private float maxAccel = 25f;

        private CircleCollider2D circleCollider2D = default;

        /// <summary>
        /// The offset from the bullet to the target's last seen position.
        /// </summary>
        private Vector3 diff = Vector3.zero;

        /// <summary>
        /// The target's last seen position, so the bullet keeps steering toward that point after
        /// the target goes inactive.
        /// </summary>
        private Vector3 targetPoint = Vector3.zero;

        public Transform TargetTransform { set => targetTransform = value; }

        void Start()
        {
            circleCollider2D = GetComponent<CircleCollider2D>();
            circleCollider2D.enabled = false;
        }

        /// <summary>
        /// bulletの見た目や、設定を変える
        /// </summary>
        protected override void BulletSetting()
        {
            circleCollider2D.enabled = true;
            MoveVec = new Vector3(
                    UnityEngine.Random.Range(initialVelocityRange.x, initialVelocityRange.y),
                    UnityEngine.Random.Range(initialVelocityRange.x, initialVelocityRange.y),
                    0);
            // homing is the time budget for reaching the target. With speed 3 and the default
            // range it falls between 2.5 and 3 seconds.
            homing = speed - UnityEngine.Random.Range(initialSpeedRange.x, initialSpeedRange.y);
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
            // targetTransform must be assigned before Update runs, or this line throws.
            if (targetTransform.gameObject.activeSelf)
            {
                targetPoint = targetTransform.position;
            }
            diff = targetPoint - transform.position;

            // This solves diff = MoveVec*t + a*t²/2 for a, with t = homing, so the path would
            // reach the point just as the time runs out. For example, diff (4, 0, 0), MoveVec zero
            // and homing 2 give an acceleration of (2, 0, 0).
            var acceleration = (diff - MoveVec * homing) * 2 / (homing * homing);

            // As homing shrinks toward zero the formula grows sharply, so the acceleration's
            // length is clamped to maxAccel, which is 25 by default.
            if (acceleration.sqrMagnitude > maxAccel * maxAccel)
            {
                acceleration = acceleration.normalized * maxAccel;
            }

            homing -= Time.deltaTime;

            // The check comes after the decrement, so in the frame where the countdown passes zero
            // the bullet is removed without moving.
            if (homing < 0)
            {
                DestroyBullet();
                return;
            }

            MoveVec += acceleration * Time.deltaTime;
            transform.position = transform.position + MoveVec * speed * Time.deltaTime;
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
            circleCollider2D.enabled = false;
        }
    }
}
