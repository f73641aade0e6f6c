/*
 * An enemy that splits when a hit would bring its hit points to zero or below: before the base
 * damage handling runs, it spawns divisionNumber smaller pooled normal enemies around itself and
 * registers each one with GameControl. Each frame it moves in a straight line along MoveVec at
 * Speed.
 */
using UnityEngine;

namespace TelvaBex.CalnoTor
{
    /// <summary>分裂敵.</summary>
    public class DivisionEnemy : Enemy
    {
        /// <summary>分裂させる数.</summary>
        private int divisionNumber = 2;

        /// <summary>移動更新.</summary>
        protected override void MoveUpdate()
        {
            // 敵の移動.
            transform.position += MoveVec * Speed * Time.deltaTime;
        }

        /// <summary>当たり判定通知.</summary>
        /// <param name="collision">接触してきたオブジェクトのデータ</param>
        protected override void OnTriggerEnter2D(Collider2D collision)
        {
            base.OnTriggerEnter2D(collision);
        }

        /// <summary>ダメージ処理.</summary>
        /// <param name="damage">受けたダメージ.</param>
        protected override void Damage(int damage)
        {
            // The hit points after this hit are worked out here only to decide whether to split;
            // the actual reduction is left to base.Damage at the end.
            int calcHp = Hp - damage;
            if (calcHp <= 0)
            {
                // Only the x scale is read, so the spawn distance and the child size both follow
                // the parent's width.
                float parentScale = transform.localScale.x;
                for (int i = 0; i < divisionNumber; i++)
                {
                    Enemy enemy = ObjectPool.EnemyInstantiate(ObjectPool.PoolObjectType.NormalEnemy);
                    // A random angle from 0 to 180 degrees, in the radians that Mathf.Cos and
                    // Mathf.Sin take.
                    float rand = Random.Range(0.0f, Const.HalfRevolution) * Mathf.Deg2Rad;
                    // Each child is placed one parent-scale unit from the parent's centre on the
                    // upper half circle, because the sine of 0 to π is never negative; with scale
                    // 1 and a 90° angle the offset is (0, 1, 0).
                    Vector3 vec = transform.position + new Vector3(Mathf.Cos(rand) * parentScale, Mathf.Sin(rand) * parentScale, 0.0f);
                    enemy.transform.position = vec;
                    // With divisionNumber 2 and a parent scale of 1.0, each child is 0.5 in x and
                    // y.
                    enemy.transform.localScale = new Vector3(parentScale / divisionNumber, parentScale / divisionNumber, 1.0f);
                    // Each child heads toward the world origin from its spawn point, not along the
                    // parent's direction.
                    Vector3 dirVec = Vector3.zero - vec;
                    // Child hit points are rounded up, so a MaxHp of 5 split two ways gives 3
                    // each.
                    enemy.EnemyInitialSetting(dirVec.normalized, Mathf.CeilToInt((float)MaxHp / divisionNumber), MaxSpeed, AddResouce / divisionNumber, false);

                    GameControl.CreateEnemy(enemy);
                }
            }

            // The children are spawned before the base damage handling runs on this enemy.
            base.Damage(damage);
        }
    }
}
