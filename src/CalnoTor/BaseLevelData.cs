/*
 * Holds a base's level, upgrade time and upgrade flag, and converts them to and from the plain
 * BaseSaveData record. Save copies every field into a new record. Load applies a record only when
 * its id equals this one, so AssignId has to set the id before loading. The public Calc overloads
 * all pass through the private CalcBaseLevelData, which interpolates a status value between a
 * minimum and a maximum by level. The Int forms floor the result. CalcNecessaryResource derives an
 * integer cost from the level.
 */
using UnityEngine;

namespace TelvaBex.CalnoTor
{
    [System.Serializable]
    public class BaseSaveData
    {
        public string id = string.Empty;
        public int baseLevel = 1;
        public float timeRequired = 0f;
        public bool isUpgrade = false;
    }

    [System.Serializable]
    public class BaseLevelData
    {
        [SerializeField]
        private float timeRequired = 0f;
        [SerializeField]
        private bool isUpgrade = false;
        [SerializeField]
        private int initialValue = 10;

        [SerializeField]
        private string id = string.Empty;
        [SerializeField]
        private int baseLevel = 1;

        public string Id => id;
        public int BaseLevel { get => baseLevel; set => baseLevel = value; }

        public float TimeRequired { get => timeRequired; set => timeRequired = value; }
        public bool IsUpgrade { get => isUpgrade; set => isUpgrade = value; }

        public BaseSaveData Save()
        {
            var saveData = new BaseSaveData();
            saveData.id = id;
            saveData.baseLevel = baseLevel;
            saveData.timeRequired = TimeRequired;
            saveData.isUpgrade = IsUpgrade;

            return saveData;
        }

        public void Load(BaseSaveData saveData)
        {
            // A record carrying another base type's id is ignored, and this object keeps its
            // current values.
            if(id != saveData.id) { return; }

            baseLevel = saveData.baseLevel;
            timeRequired = saveData.timeRequired;
            isUpgrade = saveData.isUpgrade;
        }

        /// <summary>
        /// Restores the starting level, time and flag, but keeps id and initialValue.
        /// </summary>
        public void Reset()
        {
            baseLevel = 1;
            timeRequired = 0f;
            isUpgrade = false;
        }

        public void AssignId(BaseData.BaseType baseType)
        {
            // The id becomes the enum member's name, which is the string that Save writes and Load
            // compares.
            this.id = System.Enum.GetName(typeof(BaseData.BaseType), baseType);
        }

        /// <summary>
        /// Fetches the bounds from baseData with SearchStatus, using index 0 for the minimum and
        /// index 1 for the maximum, and uses its maxLevelData. nextLevel previews a level that many
        /// steps above the current one.
        /// </summary>
        public int CalcBaseLevelDataInt(
            BaseData baseData,
            BaseData.StatusType statusType,
            int nextLevel = 0
            )
        {
            var minData = baseData.SearchStatus(0, statusType);
            var maxData = baseData.SearchStatus(1, statusType);
            var value = CalcBaseLevelData(
                minData,
                maxData,
                baseData.maxLevelData,
                nextLevel
                );

            return Mathf.FloorToInt(value);
        }

        public float CalcBaseLevelDataFloat(
            BaseData baseData,
            BaseData.StatusType statusType,
            int nextLevel = 0
            )
        {
            var minData = baseData.SearchStatus(0, statusType);
            var maxData = baseData.SearchStatus(1, statusType);
            var value = CalcBaseLevelData(
                minData,
                maxData,
                baseData.maxLevelData,
                nextLevel
                );

            return value;
        }

        /// <summary>
        /// Does the same as the BaseData overload, but the caller supplies the bounds and the level
        /// cap directly.
        /// </summary>
        public int CalcBaseLevelDataInt(
            float minData,
            float maxData,
            int maxLevelData,
            int nextLevel = 0
            )
        {
            var value = CalcBaseLevelData(
                minData,
                maxData,
                maxLevelData,
                nextLevel
                );

            return Mathf.FloorToInt(value);
        }

        public float CalcBaseLevelDataFloat
        (
            float minData,
            float maxData,
            int maxLevelData,
            int nextLevel = 0
            )
        {
            var value = CalcBaseLevelData(
                minData,
                maxData,
                maxLevelData,
                nextLevel
                );

            return value;
        }

        /// <summary>
        /// 数値を補正する
        /// </summary>
        /// <param name="minData">最小値</param>
        /// <param name="maxData">最大値</param>
        /// <param name="maxLevelData">最大レベル</param>
        /// <param name="nextLevel">次のレベル</param>
        private float CalcBaseLevelData(
            float minData,
            float maxData,
            int maxLevelData,
            int nextLevel = 0
            )
        {
            // For example, BaseLevel 3 with nextLevel 1 evaluates level 4.
            var level = BaseLevel + nextLevel;
            // Both ends return floored whole values, even through the float overloads. Any level
            // at or past maxLevelData is clamped to maxData.
            if (level == 1) { return Mathf.FloorToInt(minData); }
            if (level >= maxLevelData) { return Mathf.FloorToInt(maxData); }

            // Each level step adds one (maxLevelData - 1)-th of the range, so level L gives minData
            // + (max - min) * (L - 1) / (maxLevelData - 1). For example, min 10, max 100 and max
            // level 10 give 20 at level 2 and 40 at level 4.
            var adjustment = (maxData - minData) / (maxLevelData - 1);
            var value = minData + adjustment * (level - 1);

            return value;
        }

        /// <summary>
        /// Starts from initialValue and multiplies by A once per level, rounding after each step.
        /// The added 0.01 pushes exact halves upward, since RoundToInt rounds .5 to the even
        /// neighbour. For example, with initialValue 10, A 1.5 and level 2, the steps are 15.01
        /// rounding to 15, then 22.51 rounding to 23.
        /// </summary>
        public int CalcNecessaryResource(float proportionalityConstantA, float proportionalityConstantB)
        {
            var buf = initialValue;
            for(int i = 0; i < BaseLevel; ++i)
            {
                buf = Mathf.RoundToInt(buf * proportionalityConstantA + 0.01f);
            }
            // This is a linear term on the next level. With B 10 and level 2, it gives 3 * 10 =
            // 30, and the result is (23 + 30) / 2 = 26.
            var buf2 = Mathf.RoundToInt((BaseLevel + 1) * proportionalityConstantB);

            // (buf + buf2) / 2 is integer division, so the half is truncated.
            return (buf + buf2) / 2;
        }
    }
}
