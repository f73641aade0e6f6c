/*
 * Keeps one pooled enemy at each enemyStorage position and replaces the whole set on a timer. Each
 * time respawnTime is exceeded, Update returns the living enemies to objectPool and spawns fresh
 * ones. The timer pauses while laboratoryControl reports an animation.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelvaBex.CalnoTor
{
    /// <summary>
    /// プレビューと実験室のコントロールクラス
    /// </summary>
    public class PreviewControl : MonoBehaviour
    {
        [SerializeField] float respawnTime = 5;     //リスポーン間隔
        [SerializeField] GameObject[] enemyStorage; //敵の初期配置の位置
        [SerializeField] ObjectPool objectPool;     //敵のオブジェクトプール
        [SerializeField] LaboratoryControl laboratoryControl;   //実験室のコントロール
        [SerializeField] Enemy[] enemys;    //敵のストレージ
        float respawnTimer;     //リスポーン用のタイマー
        public Enemy[] Enemies
        {
            get { return enemys; }
        }

        private void Start()
        {
            enemys = new Enemy[enemyStorage.Length];
        }

        private void Update()
        {
            // Returning before adding deltaTime freezes the timer rather than resetting it.
            if (laboratoryControl.AnimationFlag) return;
            respawnTimer += Time.deltaTime;
            // The test is strict, so with respawnTime 5 the set is replaced on the first frame the
            // timer passes 5.
            if (respawnTimer > respawnTime)
            {
                EnemyReset();
                SpawnEnemy();
                respawnTimer = 0;
            }
        }

        /// <summary>
        /// 敵の生成
        /// </summary>
        public void SpawnEnemy()
        {
            for (int i = 0; i < enemyStorage.Length; i++)
            {
                Enemy _enemyClone = objectPool.EnemyInstantiate(ObjectPool.PoolObjectType.NormalEnemy);
                _enemyClone.EnemyInitialSetting(Vector3.zero, 5, 0, 0, true);
                enemys[i] = _enemyClone;
                // Slot i of enemys always pairs with enemyStorage[i].
                enemys[i].transform.position = enemyStorage[i].transform.position;
            }
        }

        /// <summary>
        /// 敵を未使用扱いにする
        /// </summary>
        private void EnemyReset()
        {
            for (int i = 0; i < enemyStorage.Length; i++)
            {
                // Only living enemies go back to the pool, but every slot is cleared.
                if (enemys[i].Alive)
                {
                    enemys[i].Alive = false;
                    objectPool.EnemyPoolUsed(ObjectPool.PoolObjectType.NormalEnemy, enemys[i]);
                }
                enemys[i] = null;
            }
        }

        public void TimeReset()
        {
            // Setting the timer to respawnTime makes the next unpaused frame with positive
            // deltaTime replace the enemies.
            respawnTimer = respawnTime;
        }
    }
}
