/*
 * Moves an enemy in a zigzag: every changeTime seconds its step is rotated about z by backAngle,
 * then by forthAngle, in turn. MoveVec itself is never changed.
 */
using UnityEngine;

namespace TelvaBex.CalnoTor
{
    public class TrickyEnemy : Enemy
    {
        /// <summary>切り替えフラグ</summary>
        private bool chaneFlag = false;
        /// <summary>変動する時間</summary>
        [SerializeField]
        private float changeTime = 3f;
        /// <summary>変動する角度（トリッキーの角度）</summary>
        [SerializeField]
        private float backAngle = 60f;
        [SerializeField]
        private float forthAngle = -60f;

        private Quaternion rotate = Quaternion.identity;

        /// <summary>
        /// Starting at 1 makes the first turn come early; with changeTime 3 it happens after 2
        /// seconds, and the enemy moves straight along MoveVec until then.
        /// </summary>
        private float changeTimer = 1f;

        protected override void MoveUpdate()
        {
            changeTimer += Time.deltaTime;
            if (changeTimer > changeTime)
            {
                changeTimer = 0f;
                chaneFlag = !chaneFlag;
                // The first toggle sets the flag to true, so backAngle, 60 degrees by default, is
                // applied first.
                rotate = (chaneFlag) ? Quaternion.AngleAxis(backAngle, Vector3.forward) : Quaternion.AngleAxis(forthAngle, Vector3.forward);
            }
            transform.position += rotate * MoveVec * Speed * Time.deltaTime;
        }

        protected override void OnTriggerEnter2D(Collider2D collision)
        {
            base.OnTriggerEnter2D(collision);
        }

        protected override void Damage(int damage)
        {
            base.Damage(damage);
        }

    }
}
