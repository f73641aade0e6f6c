/*
 * Enemy that moves along MoveVec at Speed units per second. After each hit it gains one point of
 * Speed and scales itself to its current Hp.
 */
using UnityEngine;
using DG.Tweening;

namespace TelvaBex.CalnoTor
{
    /// <summary>
    /// ダメージを受けるたびにスピードがアップする
    /// </summary>
    public class ArmorEnemy : Enemy
    {
        /// <summary>
        /// 敵の動き用
        /// </summary>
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
            // This runs after base.Damage, so the new scale uses the Hp that base.Damage left. For
            // example, Hp 3 gives a scale of (3, 3, 1).
            Speed++;
            transform.localScale = new Vector3(Hp, Hp, 1);
        }
    }
}
