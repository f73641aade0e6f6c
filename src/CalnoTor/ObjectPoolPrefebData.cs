/*
 * Asset holding the prefab references for each enemy type, each bullet type and the resource
 * pickup, one field per kind, all assigned in the Inspector on a single asset.
 */
using UnityEngine;

namespace TelvaBex.CalnoTor
{
    [CreateAssetMenu(menuName = "CalnoTor/Data/ObjectPoolPrefebData")]
    public class ObjectPoolPrefebData : ScriptableObject
    {
        //エネミーオブジェクト
        public GameObject normalEnemyPrefab;
        public GameObject trickyEnemyPrefab;
        public GameObject divisionEnemyPrefab;
        public GameObject throughEnemyPrefab;
        public GameObject jammingEnemyPrefab;
        public GameObject repairEnemyPrefab;
        public GameObject nestEnemyPrefab;
        public GameObject armorEnemyPrefab;

        //弾オブジェクト
        public GameObject normalBulletPrefab;
        public GameObject rapidBulletPrefab;
        public GameObject homingBulletPrefab;
        public GameObject delayBulletPrefab;
        public GameObject laserBulletPrefab;
        public GameObject wideShotBulletPrefab;

        /// <summary>
        /// The resource pickup prefab sits on its own, outside the enemy and bullet groups.
        /// </summary>
        public GameObject resoucePrefab;
    }
}
