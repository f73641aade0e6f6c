/*
 * Keeps the game state that outlives a single screen: labo level, total resource, level-up
 * storage, selected stage, tutorial flag, and run-only values such as in-game resource, score and
 * ad counters. On Start it gets SaveLoadManager from the GameManager object and copies that
 * SaveData into its fields, into the stage assets' flags and into each base's level data. Save
 * writes the same persistent parts back into that one SaveData instance. The run-only values are
 * never saved. The tutorial flag is stored inverted, stage flags are matched by list index, and
 * base entries are matched by the id that AssignId derives from the base type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelvaBex.CalnoTor
{
    /// <summary>
    /// 画面をまたいで共有するゲームの状態
    /// It sits on the GameManager object after SaveLoadManager, takes the save into its state on
    /// start and writes that state back in Save, which SaveData.ApplyData calls.
    /// </summary>
    public class GameData : SingletonMonoBehaviour<GameData>
    {
        /// <summary>
        /// Name of the object searched for when the SaveLoadManager reference is missing.
        /// </summary>
        private static readonly string GameManagerName = "GameManager";

        [SerializeField] private StageExcelDataList stageExcelDataList = default;
        [SerializeField] private BaseDataList baseDataList = default;
        [SerializeField] private LaboData laboData = default;
        /// <summary>
        /// インタースティシャル広告を再生する回数
        /// </summary>
        [SerializeField] private int interstitialAdPlayCount = 3;

        /// <summary>
        /// Level 1 holds only until Load overwrites it from the save.
        /// </summary>
        private int laboLevel = 1;
        private int allTotalResource = 0;
        private int levelUpStorage = 0;
        private int selectStageNumber = 0;
        private bool isTutorial = false;

        /// <summary>
        /// These five values are not written by Save, so they start over on every launch.
        /// </summary>
        private int gameHaveResouce = 0;
        private int gameHaveScore = 0;
        private int hpBonus = 0;
        private int interstitialAdCount = 0;
        private bool isPlayingAd = false;

        private SaveLoadManager saveLoadManager = null;

        public StageExcelDataList StageExcelDataList => stageExcelDataList;
        /// <summary>
        /// 選択中のステージ
        /// </summary>
        public StageExcelData StageExcelData => stageExcelDataList.list[selectStageNumber];
        public BaseDataList GameBaseDataList => baseDataList;
        public LaboData LaboData => laboData;
        public int InterstitialAdPlayCount => interstitialAdPlayCount;

        public int LaboLevel { get => laboLevel; set => laboLevel = value; }
        public int AllTotalResource { get => allTotalResource; set => allTotalResource = value; }
        public int LevelUpStorage { get => levelUpStorage; set => levelUpStorage = value; }
        /// <summary>
        /// No range check: StageExcelData indexes the stage list with this value, so it must be a
        /// valid index.
        /// </summary>
        public int SelectStageNumber { get => selectStageNumber; set => selectStageNumber = value; }
        public bool IsTutorial { get => isTutorial; set => isTutorial = value; }
        public int GameHaveResouce { get => gameHaveResouce; set => gameHaveResouce = value; }
        public int GameHaveScore { get => gameHaveScore; set => gameHaveScore = value; }
        public int HpBonus { get => hpBonus; set => hpBonus = value; }
        public int InterstitialAdCount { get => interstitialAdCount; set => interstitialAdCount = value; }
        public bool IsPlayingAd { get => isPlayingAd; set => isPlayingAd = value; }

        /// <summary>
        /// 所持リソースを選択中のステージの初期値にする
        /// </summary>
        public void SetInitialResouce()
        {
            // Call after choosing the stage, because the value comes from the currently selected
            // stage.
            gameHaveResouce = StageExcelData.initialResouce;
        }

        public SaveLoadManager GetSaveLoadManager()
        {
            // The Unity bool check also treats a destroyed component as missing, so the lookup
            // runs again after it is destroyed.
            if (!saveLoadManager)
            {
                // GameObject.Find only sees active objects, so an active GameManager with a
                // SaveLoadManager must exist.
                saveLoadManager = GameObject.Find(GameManagerName).GetComponent<SaveLoadManager>();
            }

            return saveLoadManager;
        }

        private void Start()
        {
            Load(GetSaveLoadManager().GetSaveData);
        }

        /// <summary>
        /// セーブデータを読み込む
        /// </summary>
        private void Load(SaveData saveData)
        {
            laboLevel = saveData.laboLevel;
            allTotalResource = saveData.allTotalResouce;
            levelUpStorage = saveData.levelUpStorage;
            selectStageNumber = saveData.selectStageNumber;
            // The save stores the opposite sense, so a save with tutorialClear false starts in
            // tutorial mode.
            isTutorial = !saveData.tutorialClear;

            // Flags are matched by index. A fresh save has empty lists, so the data's own flags
            // stay.
            List<StageExcelData> stageList = stageExcelDataList.list;
            // Example: with 5 stages and 3 saved flags, stages 0 to 2 take the saved values and
            // stages 3 and 4 keep their asset values.
            for (int i = 0; i < stageList.Count && i < saveData.stageReleaseFlag.Count; i++)
            {
                stageList[i].stageReleaseFlag = saveData.stageReleaseFlag[i];
            }
            for (int i = 0; i < stageList.Count && i < saveData.stageClearBatchFlag.Count; i++)
            {
                stageList[i].stageClearBatchFlag = saveData.stageClearBatchFlag[i];
            }

            // The id must be assigned before Load, which ignores an entry saved under another id.
            foreach (BaseData baseData in baseDataList.baseData)
            {
                baseData.baseLevelData.AssignId(baseData.baseType);
                // Every saved entry whose id matches is passed to Load.
                foreach (BaseSaveData baseSaveData in saveData.baseSaveDatas)
                {
                    if (baseSaveData.id == baseData.baseLevelData.Id)
                    {
                        baseData.baseLevelData.Load(baseSaveData);
                    }
                }
            }
        }

        /// <summary>
        /// 現在の状態をセーブデータに書き込む
        /// SaveLoadManager.Save calls this through SaveData.ApplyData, so it does not save by
        /// itself.
        /// </summary>
        public void Save()
        {
            // This fills the manager's own SaveData instance; writing it to storage is left to the
            // caller.
            SaveData saveData = GetSaveLoadManager().GetSaveData;

            saveData.laboLevel = laboLevel;
            saveData.allTotalResouce = allTotalResource;
            saveData.levelUpStorage = levelUpStorage;
            saveData.selectStageNumber = selectStageNumber;
            saveData.tutorialClear = !isTutorial;

            // The lists are rebuilt in stage-list order, so index i lines up with stage i on the
            // next Load.
            saveData.stageReleaseFlag = new List<bool>();
            saveData.stageClearBatchFlag = new List<bool>();
            foreach (StageExcelData stage in stageExcelDataList.list)
            {
                saveData.stageReleaseFlag.Add(stage.stageReleaseFlag);
                saveData.stageClearBatchFlag.Add(stage.stageClearBatchFlag);
            }

            // One entry per base in BaseDataList order, including bases that had no entry in the
            // loaded save.
            saveData.baseSaveDatas = new List<BaseSaveData>();
            foreach (BaseData baseData in baseDataList.baseData)
            {
                saveData.baseSaveDatas.Add(baseData.baseLevelData.Save());
            }
        }
    }
}
