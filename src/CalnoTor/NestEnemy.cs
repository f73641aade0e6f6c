/*
 * Drives an enemy that drifts along MoveVec and periodically spawns smaller enemies. Every
 * spawnTime seconds, MoveUpdate starts a shrink tween; its completion calls EnemySpawn, which
 * scales back up and starts CreateDelay. After createDelayTime, if the nest still lives,
 * CreateDelay takes a NormalEnemy from the pool, pushes it out to a point on a circle around the
 * nest and registers it with GameControl. The spawned enemy's stats are the nest's divided or
 * multiplied by lengthRate.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

namespace TelvaBex.CalnoTor
{
    public class NestEnemy : Enemy
    {

        [System.Serializable]
        public class NestSpawnAnimation
        {
            /// <summary>いつまでに縮むか</summary>
            public float spawnTime = 1f;
            /// <summary>移動する敵の縮小率</summary>
            public float lengthRate = 2f;
            /// <summary>基準の大きさを取得する</summary>
            public Vector3 defaultScale = Vector3.zero;
            /// <summary>縮む大きさを変える</summary>
            public float shrinkingLength = 0.2f;
            /// <summary>アニメーションの速さを変える</summary>
            public float animationSpeed = 0.3f;
            /// <summary>
            /// Wait between the start of regrowing and the appearance of the spawned enemy.
            /// </summary>
            public float createDelayTime = 0.1f;
        }

        /// <summary>生成までの経過時間を作成する</summary>
        private float spawnTimer = 0f;

        /// <summary>スポーンする時のアニメーション</summary>
        [SerializeField]
        private NestSpawnAnimation nestSpawnAnimation = new NestSpawnAnimation();

        protected override void InitialSetting()
        {
            // The serialized defaultScale is overwritten with the scale at setup, so shrink and
            // regrow always return to that size.
            nestSpawnAnimation.defaultScale = transform.localScale;
        }

        protected override void MoveUpdate()
        {
            if (!Alive)
            {
                return;
            }
            spawnTimer += Time.deltaTime;
            // The timer resets when the tween starts, not when it ends, so pulses begin every
            // spawnTime seconds regardless of animation length.
            if (spawnTimer > nestSpawnAnimation.spawnTime)
            {
                spawnTimer = 0f;
                Sequence seq = DOTween.Sequence();

                // Only x and y shrink. For example, with default scale 1 and shrinkingLength 0.2,
                // the nest tweens to 0.8 over animationSpeed seconds.
                seq.Append(
                    transform.DOScale(new Vector3(nestSpawnAnimation.defaultScale.x- nestSpawnAnimation.shrinkingLength, nestSpawnAnimation.defaultScale.y-nestSpawnAnimation.shrinkingLength, nestSpawnAnimation.defaultScale.z), nestSpawnAnimation.animationSpeed));
                seq.OnComplete(() => 
                { 
                    EnemySpawn(seq); 
                });
            }
            transform.position += MoveVec * Speed * Time.deltaTime;
        }

        private void EnemySpawn(Sequence sequence)
        {
            sequence.Complete();
            transform.DOScale(new Vector3(nestSpawnAnimation.defaultScale.x, nestSpawnAnimation.defaultScale.y, nestSpawnAnimation.defaultScale.z), nestSpawnAnimation.animationSpeed);
            // The coroutine runs while the regrow tween is still playing.
            StartCoroutine(CreateDelay());
        }

        private IEnumerator CreateDelay()
        {
            yield return new WaitForSeconds(nestSpawnAnimation.createDelayTime);
            if (Alive)
            {
                Enemy enemy = ObjectPool.EnemyInstantiate(ObjectPool.PoolObjectType.NormalEnemy);
                // The spawn point uses a random angle between 0 and Const.HalfRevolution degrees,
                // at a distance equal to the nest's current x scale, which may still be mid-tween.
                float angle = Random.Range(0f, Const.HalfRevolution) * Mathf.Deg2Rad;
                float length = transform.localScale.x;
                Vector3 point = transform.position + new Vector3(Mathf.Cos(angle) * length, Mathf.Sin(angle) * length);
                enemy.transform.position = transform.position;
                enemy.transform.DOMove(point, 1f, false);
                enemy.transform.localScale = new Vector3(length / nestSpawnAnimation.lengthRate, length / nestSpawnAnimation.lengthRate, 1f);
                
                Vector3 targetVector = Vector3.zero - point;
                // The child heads toward the world origin. With lengthRate 2, MaxHp 7 gives
                // ceil(3.5) = 4 HP, the speed doubles, and AddResouce 5 gives floor(2.5) = 2.
                enemy.EnemyInitialSetting(targetVector.normalized, Mathf.CeilToInt(MaxHp / nestSpawnAnimation.lengthRate), MaxSpeed * nestSpawnAnimation.lengthRate, Mathf.FloorToInt(AddResouce / nestSpawnAnimation.lengthRate), false);
                GameControl.CreateEnemy(enemy);
            }
        }

        /// <summary>
        /// Collision and damage handling are left to Enemy unchanged.
        /// </summary>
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
