/*
 * Asset holding one WaveLevelData per game level, each pairing a stage data list with camera size
 * limits, an ID string and a starting resource count defaulting to 15.
 */
using UnityEngine;

namespace TelvaBex.CalnoTor
{
    [CreateAssetMenu(menuName = "CalnoTor/Data/WaveLevelData")]
    public class GameLevelData : ScriptableObject
    {
        [System.Serializable]
        public class WaveLevelData
        {
            public StageExcelDataList waveExcelDataList;
            public float[] cameraMaxSize;
            public string name_ID = string.Empty;
            public int defultResouce = 15;
        }

        public WaveLevelData[] waveLevelDatas;
    }
}
