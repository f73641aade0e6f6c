/*
 * Importable asset describing a stage set: two flags, the base HP, the starting resources, and a
 * list of stages, each holding its own wave list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelvaBex.CalnoTor
{
    [CreateAssetMenu(menuName = "CalnoTor/Data/WaveExcelData")]
    public class StageExcelData : ImportableObjectBase
    {
        [System.Serializable]
        public class WaveData
        {
            [Header("体力")]public int enemyHp;

            [Header("出現時間")] public float spawnInterval;

            [Header("大きさ")] public float scale;

            [Header("出現場所(角度)")] public int spawnAngle;

            [Header("スピード")] public float speed;

            [Header("取得リソースの数")] public int getResouce;

            /// <summary>
            /// Picks which pooled object type this wave spawns.
            /// </summary>
            [Header("Enemyの種類")] public ObjectPool.PoolObjectType objectType;
        }

        [System.Serializable]
        public class StageData
        {
            public string id = string.Empty;
            /// <summary>
            /// Bonus and camera zoom apply to the whole stage, while HP, speed, scale, angle and
            /// resources are set per wave.
            /// </summary>
            public int waveClearBonus;
            public float cameraZoomSize;

            public List<WaveData> waveDatas = new List<WaveData>();
        }

        public bool stageReleaseFlag;
        public bool stageClearBatchFlag;

        public int stageBaseHp;
        public int initialResouce;

        public List<StageData> stageDatas = new List<StageData>();
    }
}
