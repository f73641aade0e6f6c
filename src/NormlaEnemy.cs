/*
 * Enemy that moves in a straight line along MoveVec at Speed, scaled by frame time. Collision and
 * damage are passed unchanged to the Enemy base class.
 */
using UnityEngine;

namespace TelvaBex
{
    namespace CalnoTor
    {
        /// <summary>
        /// 普通の敵
        /// </summary>
        public class NormlaEnemy : Enemy
        {
            protected override void MoveUpdate()
            {
                transform.position += MoveVec * Speed * Time.deltaTime;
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
}
