/*
 * Recycles enemies, bullets and resource objects, so a new one is instantiated only when no idle
 * instance of the requested type is waiting. Enemies and bullets each keep a list of per-type
 * queues, and resources keep a single queue. The Instantiate methods dequeue an idle object and
 * call OnAwake on it, building one from the prefab in poolObjectData when the queue is empty. The
 * PoolUsed methods call OnSleep and enqueue the object again. Newly built objects receive this
 * pool and the shared controllers through OnCreate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace TelvaBex.CalnoTor
{
    public class ObjectPool : MonoBehaviour
    {
        /// <summary>
        /// ゲームの進行を制御するスクリプトControl
        /// </summary>
        [SerializeField] private GameControl gameControl = default;
        /// <summary>
        /// リソースを制御するスクリプトControl
        /// </summary>
        [SerializeField] private ResourceControl resourceControl = default;
        /// <summary>
        /// エフェクトを制御するスクリプトControl
        /// </summary>
        [SerializeField] private EffectControl effectControl = default;
        /// <summary>
        /// オブジェクトを生成するスクリプトControl
        /// </summary>
        [SerializeField] private ObjectGenerator objectGenerator = default;
        [Header("Enemy")]
        [SerializeField] private Transform enemyDirectionParent = default;
        [SerializeField] private GameObject enemyDirectionPrefab = default;
        [Header("UI")]
        [SerializeField] private Transform resouceParent = default;
        [SerializeField] private RectTransform resouceTargetRect = default;
        [SerializeField] private ObjectPoolPrefebData poolObjectData = default;
        /// <summary>
        /// フィールドに存在するリソース数
        /// </summary>
        private int resouceCount = 0;
        //固定リソース表示数
        private static readonly int MaxFieldResouce = 100;

        /// <summary>敵のオブジェクトプール用</summary>
        public List<EnemyPool> enemyPoolsList = new List<EnemyPool>();
        /// <summary>弾のオブジェクトプール用</summary>
        public List<BulletPool> bulletPoolsList = new List<BulletPool>();
        /// <summary>リソースオブジェクトプール用</summary>
        private Queue<UseResouceAnimation> resoucequeue = new Queue<UseResouceAnimation>();
        /// <summary>
        /// Enemy values are used by EnemyInstantiate, bullet values by BulletInstantiate, and only
        /// Resouce by the resource methods. CreateEnemyObjectType maps every value except Resouce
        /// to a prefab.
        /// </summary>
        public enum PoolObjectType
        {
            NormalEnemy,
            TrickyEnemy,
            DivisionEnemy,
            ThroughEnemy,
            RepairEnemy,
            JammingEnemy,
            NestEnemy,
            ArmorEnemy,

            NormalBullet,
            RapidBullet,
            HomingBullet,
            DelayBullet,
            LaserBullet,
            WideShotBullet,
            Resouce,
        }

        /// <summary>
        /// Holds the idle enemies of one type. Unity does not serialize Queue, so each entry's
        /// queue starts empty.
        /// </summary>
        [System.Serializable]
        public class EnemyPool
        {
            public ObjectPool.PoolObjectType objectType = default;
            public Queue<Enemy> enemyQueue = new Queue<Enemy>();
        }

        /// <summary>
        /// Bullet counterpart of EnemyPool, holding the idle bullets of one type in buletQueue.
        /// </summary>
        [System.Serializable]
        public class BulletPool
        {
            public ObjectPool.PoolObjectType objectType = ObjectPool.PoolObjectType.NormalBullet;
            public Queue<Bullet> buletQueue = new Queue<Bullet>();
        }


        /// <summary>
        /// 敵のインスタンス作成
        /// </summary>
        /// <param name="objectType"></param>
        /// <returns></returns>
        public Enemy EnemyInstantiate(PoolObjectType objectType)
        {
            // i counts the passes that found no matching pool entry. After more than 100 such
            // passes the loop stops, logs an error and returns null.
            int i = 0;
            Enemy enemy = null;
            while (true)
            {
                enemy = null;

                // Every entry whose type matches is visited, so the returned enemy comes from the
                // last matching entry in the list.
                foreach (var poolList in enemyPoolsList)
                {
                    if (poolList.objectType == objectType)
                    {
                        // When no idle enemy is waiting, one is built, given its controllers and a
                        // direction point from enemyDirectionPrefab, and enqueued. The dequeue
                        // below then always has an item, and the new enemy takes the same OnAwake
                        // path as a reused one.
                        if (poolList.enemyQueue.Count <= 0)
                        {
                            var createObject = CreateEnemyObjectType(objectType);
                            enemy = Instantiate(createObject, this.transform).GetComponent<Enemy>();
                            enemy.OnCreate(this, gameControl, resourceControl, effectControl, objectGenerator);
                            enemy.CreateEnemyDirectionPoint(enemyDirectionPrefab, enemyDirectionParent);
                            poolList.enemyQueue.Enqueue(enemy);
                        }
                        enemy = poolList.enemyQueue.Dequeue();
                        enemy.OnAwake();
                    }
                }
                if (enemy != null)
                {
                    break;
                }

                // No entry exists for this type yet, so one is added and the loop runs again. The
                // next pass finds that entry empty and builds the first enemy.
                var newPoolEntry = new EnemyPool();
                newPoolEntry.objectType = objectType;
                enemyPoolsList.Add(newPoolEntry);
                i++;
                if (i > 100)
                {
                    enemy = null;
                    Debug.LogError("無限ループ");
                    break;
                }
            }
            return enemy;
        }


        /// <summary>
        /// 生成するオブジェクトの選択
        /// </summary>
        /// <param name="objectType"></param>
        /// <returns></returns>
        private GameObject CreateEnemyObjectType(PoolObjectType objectType)
        {
            // Serves both enemy and bullet creation. Resouce and any value not listed log an error
            // and return null.
            switch (objectType)
            {
                case PoolObjectType.NormalEnemy:
                    return poolObjectData.normalEnemyPrefab;
                case PoolObjectType.TrickyEnemy:
                    return poolObjectData.trickyEnemyPrefab;
                case PoolObjectType.DivisionEnemy:
                    return poolObjectData.divisionEnemyPrefab;
                case PoolObjectType.ThroughEnemy:
                    return poolObjectData.throughEnemyPrefab;
                case PoolObjectType.JammingEnemy:
                    return poolObjectData.jammingEnemyPrefab;
                case PoolObjectType.RepairEnemy:
                    return poolObjectData.repairEnemyPrefab;
                case PoolObjectType.NestEnemy:
                    return poolObjectData.nestEnemyPrefab;
                case PoolObjectType.ArmorEnemy:
                    return poolObjectData.armorEnemyPrefab;

                case PoolObjectType.NormalBullet:
                    return poolObjectData.normalBulletPrefab;
                case PoolObjectType.RapidBullet:
                    return poolObjectData.rapidBulletPrefab;
                case PoolObjectType.HomingBullet:
                    return poolObjectData.homingBulletPrefab;
                case PoolObjectType.DelayBullet:
                    return poolObjectData.delayBulletPrefab;
                case PoolObjectType.WideShotBullet:
                    return poolObjectData.wideShotBulletPrefab;
                case PoolObjectType.LaserBullet:
                    return poolObjectData.laserBulletPrefab;
                default:
                    Debug.LogErrorFormat("Objectが存在しない{0}", objectType);
                    return null;
            }
        }


        /// <summary>
        /// 敵のプールに戻す
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="enemy"></param>
        public void EnemyPoolUsed(PoolObjectType objectType, Enemy enemy)
        {
            // The enemy is put to sleep and queued once for each matching entry. If no entry has
            // this type, the enemy is neither put to sleep nor returned to any queue.
            foreach (var poolList in enemyPoolsList)
            {
                if (poolList.objectType == objectType)
                {
                    enemy.OnSleep();
                    poolList.enemyQueue.Enqueue(enemy);
                }
            }
        }


        /// <summary>
        /// 弾のインスタンス作成
        /// </summary>
        /// <param name="objectType"></param>
        /// <returns></returns>
        public Bullet BulletInstantiate(PoolObjectType objectType)
        {
            // Same scheme as EnemyInstantiate: a missing entry is added and the loop retried, with
            // at most 100 retries before it logs an error and returns null.
            int i = 0;
            Bullet bullet = null;

            while (true)
            {
                bullet = null;

                foreach (var poolList in bulletPoolsList)
                {
                    if (poolList.objectType == objectType)
                    {
                        // A new bullet receives only the pool and GameControl at creation and,
                        // unlike an enemy, gets no direction point.
                        if (poolList.buletQueue.Count <= 0)
                        {
                            var createObject = CreateEnemyObjectType(objectType);
                            bullet = Instantiate(createObject, this.transform).GetComponent<Bullet>();
                            bullet.OnCreate(this, gameControl);
                            poolList.buletQueue.Enqueue(bullet);
                        }
                        bullet = poolList.buletQueue.Dequeue();
                        bullet.OnAwake();
                    }
                }
                if (bullet != null)
                {
                    break;
                }

                var newPoolEntry = new BulletPool();
                newPoolEntry.objectType = objectType;
                bulletPoolsList.Add(newPoolEntry);
                i++;
                if (i > 100)
                {
                    bullet = null;
                    Debug.LogError("無限ループ");
                    break;
                }
            }
            return bullet;
        }


        /// <summary>
        /// 弾のプールに戻す
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="bullet"></param>
        public void BulletPoolUsed(PoolObjectType objectType, Bullet bullet)
        {
            // As with enemies, a type without an entry leaves the bullet not put to sleep and
            // outside every queue.
            foreach (var poolList in bulletPoolsList)
            {
                if (poolList.objectType == objectType)
                {
                    bullet.OnSleep();
                    poolList.buletQueue.Enqueue(bullet);
                }
            }
        }


        /// <summary>
        /// リソースのインスタンス作成
        /// </summary>
        /// <param name="objectType"></param>
        /// <returns></returns>
        public UseResouceAnimation ResouceInstantiate(PoolObjectType objectType)
        {
            if (objectType == PoolObjectType.Resouce)
            {
                // An empty queue means every resource object built so far is in use. A new one is
                // made only below the cap, so with 100 already built and none returned, the caller
                // gets null.
                if (resoucequeue.Count <= 0)
                {
                    if (resouceCount >= MaxFieldResouce)
                    {
                        return null;
                    }
                    var resouce = Instantiate(
                        poolObjectData.resoucePrefab, resouceParent).GetComponent<UseResouceAnimation>();
                    // The target position is read from resouceTargetRect once, when the object is
                    // created, and passed to OnCreate.
                    resouce.OnCreate(this, resouceTargetRect.localPosition, resourceControl);
                    resoucequeue.Enqueue(resouce);
                    resouceCount++;
                }
                var useResouce = resoucequeue.Dequeue();
                useResouce.OnAwake();
                return useResouce;
            }
            else
            {
                Debug.LogErrorFormat("Objectが存在しない{0}", objectType);
                return null;
            }
        }

        /// <summary>
        /// リソースのプールに戻す
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="resouce"></param>
        public void ResoucePoolUsed(PoolObjectType objectType, UseResouceAnimation resouce)
        {
            // Any other type is ignored, so the object is neither put to sleep nor queued.
            if (objectType == PoolObjectType.Resouce)
            {
                resouce.OnSleep();
                resoucequeue.Enqueue(resouce);
            }
        }
    }
}
