/*
 * Moves an enemy in a straight line and replaces Enemy's trigger handling with its own. Touching
 * the main base deals its full current Hp to itself, bullets and base effects apply their damage,
 * and delay bullets also slow it.
 */
using UnityEngine;

namespace TelvaBex.CalnoTor
{
    public class ThroughEnemy : Enemy
    {
        protected override void MoveUpdate()
        {
            transform.position += MoveVec * Speed * Time.deltaTime;
        }

        protected override void OnTriggerEnter2D(Collider2D collision)
        {
            string tag = collision.gameObject.tag;
            // Tags other than these four are ignored, since base handling is not called.
            if (tag == Const.TagMainBase)
            {
                Damage(Hp);
            }
            //弾が当たったら弾のダメージが通る
            else if (tag == Const.TagBullet)
            {
                int damage = collision.gameObject.GetComponent<Bullet>().AttackPower;
                Damage(damage);
            }
            else if (tag == Const.TagBaseEffect)
            {
                int damage = collision.gameObject.GetComponent<CreateBaseAnimation>().Damage;
                Damage(damage);
            }
            else if (tag == Const.TagDelayBullet)
            {
                int damage = collision.gameObject.GetComponent<Bullet>().AttackPower;
                DelayTime = collision.gameObject.GetComponent<DelayBullet>().DelayTime;
                DelayTimer = 0f;
                // Speed and the delay state are set around the damage call: speed drops to
                // MaxSpeed divided by Enemy.SlowSpeedRate, and DelayTimer restarts so the slow
                // lasts DelayTime from this hit.
                Speed = MaxSpeed / Enemy.SlowSpeedRate;
                Damage(damage);
                IsDelay = true;
            }
        }

        protected override void Damage(int damage)
        {
            base.Damage(damage);
        }
    }
}
