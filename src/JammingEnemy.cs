/*
 * Enemy that travels in a straight line. Once a hit leaves it no longer alive, it spawns a jamming
 * effect at its position, with a length that scales with its own width.
 */
using UnityEngine;

namespace TelvaBex
{
    namespace CalnoTor
    {
        /// <summary>
        /// 妨害タイプの敵を操作するクラス
        /// 得点アイテムの収集を妨害する
        /// </summary>
        public class JammingEnemy : Enemy
        {
            [SerializeField,Tooltip("妨害エフェクト")]
            private GameObject jammingObject = null;

            /// <summary>
            /// Multiplier on the enemy's x scale: with scale 0.5 and the default 6, the effect
            /// length is 3.
            /// </summary>
            [SerializeField,Tooltip("妨害の長さ倍率")]
            private float scaleLecgth = 6.0f;

            [SerializeField, Tooltip("妨害の消え始める時間")]
            private float jamminganimationTime = 0.5f;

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

                // A surviving enemy spawns nothing, so only the hit that kills it creates the
                // effect.
                if (Alive)
                {
                    return;
                }

                var jammingObj = Instantiate(jammingObject, ObjectPool.transform).GetComponent<JammingEnemyAnimation>();
                jammingObj.transform.position = transform.position;
                jammingObj.CreateAnimation(transform.localScale.x * scaleLecgth, jamminganimationTime);
            }
        }
    }
}
