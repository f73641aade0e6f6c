/*
 * Exercises the game's rule code directly, without starting a Run. The tests cover the blended
 * level formulas, lab level costs, the daily login count, save data serialization and encryption,
 * the name dictionary built from imported rows, scene-load progress and scene-name parsing. Each
 * test builds its own inputs and checks exact outputs.
 */
using System;
using Host;
using TelvaBex;
using TelvaBex.CalnoTor;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class RuleTests
    {
        [Fact]
        public void BaseLevelFormulasBlendBetweenFlooredEnds()
        {
            var level = new BaseLevelData();
            // At the default level the result is the lower end, floored from 10.7 to 10.
            Assert.Equal(10f, level.CalcBaseLevelDataFloat(10.7f, 110.5f, 10));
            level.BaseLevel = 3;
            Assert.Equal(34.5f, level.CalcBaseLevelDataFloat(10f, 120.25f, 10));
            Assert.Equal(34, level.CalcBaseLevelDataInt(10f, 120.25f, 10));
            // The last argument adds levels: one more level raises the int result from 34 to 46.
            Assert.Equal(46, level.CalcBaseLevelDataInt(10f, 120.25f, 10, 1));
            // Offsets that reach or pass the top give the floored upper end, 110.5 becoming 110;
            // an offset of 50 goes no higher.
            Assert.Equal(110f, level.CalcBaseLevelDataFloat(10f, 110.5f, 10, 7));
            Assert.Equal(110, level.CalcBaseLevelDataInt(10f, 110.5f, 10, 50));

            level.BaseLevel = 1;
            // With the same constants, level 1 needs 27 and level 2 needs 41.
            Assert.Equal(27, level.CalcNecessaryResource(1.5f, 20f));
            level.BaseLevel = 2;
            Assert.Equal(41, level.CalcNecessaryResource(1.5f, 20f));
        }

        [Fact]
        public void LaboLevelCostRoundsHalvesUpThenHalvesDown()
        {
            // The two proportionality constants are passed by field name, and the costs are
            // checked at levels 1 and 3.
            var labo = Build.Asset<LaboData>("proportionalityConstantA", 1.5f, "proportionalityConstantB", 2f);
            Assert.Equal(6, labo.CalcNecessaryLaboLevelUpResource(1));
            Assert.Equal(14, labo.CalcNecessaryLaboLevelUpResource(3));
        }

        [Fact]
        public void LoginCountsDaysThatChangeAtFive()
        {
            var save = new SaveData();
            var day = new DateTime(2024, 1, 1);
            // Each call logs in some hours after the base day's midnight, then checks both
            // counters and that the exact login time was stored in ticks.
            void Login(double hours, int total, int streak)
            {
                LocalLoginCheck.UpdateLoginData(save, day.AddHours(hours));
                Assert.Equal((total, streak), (save.totalLocalLoginCount, save.continuityLocalLoginCount));
                Assert.Equal(day.AddHours(hours).Ticks, save.prevLoginDateTime);
            }
            Login(4, 1, 1);     // first login, still Dec 31's day
            Login(6, 2, 2);     // Jan 1 after 05:00: the next day
            Login(23, 2, 2);    // same day
            Login(28.9, 2, 2);  // Jan 2, 04:54: still Jan 1's day
            Login(29, 3, 3);    // Jan 2, 05:00
            Login(80, 4, 1);    // Jan 4: a day missed
        }

        [Fact]
        public void SaveDataRoundTripsThroughJsonBytesAndEncryption()
        {
            // The mix of field types, plus list entries and a nested base record, makes the round
            // trip cover nested data.
            var save = new SaveData { laboLevel = 3, allTotalResouce = 99, playTime = 12.5, tutorialClear = false };
            save.stageReleaseFlag.AddRange(new[] { true, false });
            save.baseSaveDatas.Add(new BaseSaveData { id = "Base", baseLevel = 4 });
            var json = save.ToString();

            // Comparing the JSON text checks that every field survives each path.
            Assert.Equal(json, SaveData.FromString(json).ToString());
            Assert.Equal(json, SaveData.FromBytes(save.ToBytes()).ToString());
            var encrypted = save.ToEncryptString(out var password);
            // The encrypted text must not show field names in clear.
            Assert.DoesNotContain("laboLevel", encrypted);
            // ToEncryptString returns through its out parameter the 16-character password needed
            // to decrypt.
            Assert.Equal(16, password.Length);
            Assert.Equal(json, SaveData.FromEncryptString(encrypted, password).ToString());
        }

        [Fact]
        public void ImportableDictionarySkipsNullsAndBlanksAndKeepsTheLastDuplicate()
        {
            SampleExcelData Row(string name) => Build.Asset<SampleExcelData>("importName", name);
            var list = ScriptableObject.CreateInstance<SampleExcelDataList>();
            var second = Row("A");
            // The null row and the row with a blank name are left out. Of the two "A" rows, the
            // later one is kept.
            list.list.AddRange(new[] { null, Row(""), Row("A"), second, Row("B") });
            var dictionary = list.MakeDictionary();
            // Assert.Same checks identity, so only the later "A" row passes.
            Assert.Same(second, dictionary.Find("A"));
            Assert.Null(dictionary.Find(""));
            Assert.Null(dictionary.Find("C"));

            var data = Build.Asset<ImportDataDictionary>("sampleExcelDataList", list);
            Assert.Equal("B", data.FindSampleExcelData("B").importName);
            list.list.Add(Row("C"));
            // The dictionary is built once and cached, so a row added afterwards is not found
            // until ResetDictionary rebuilds it.
            Assert.Null(data.FindSampleExcelData("C"));
            data.ResetDictionary();
            Assert.NotNull(data.FindSampleExcelData("C"));
        }

        [Fact]
        public void SceneLoadTrackerAveragesProgressAndKeepsLoadTimes()
        {
            var tracker = new SceneLoadTracker();
            // With no scenes registered, the total is 0.
            Assert.Equal(0f, tracker.GetTotalProgress());
            foreach (var scene in new[] { "A", "B", "C" })
            {
                tracker.InitProgress(scene);
            }
            tracker.StartLoad("A");
            tracker.UpdateProgress(1f);
            tracker.StopLoad();
            Assert.StartsWith("LoadScene: 'A', ", tracker.GetLog());
            tracker.StartLoad("B");
            tracker.UpdateProgress(0.45f);
            // The total is the mean over the three registered scenes: (1 + 0.45 + 0) / 3 ≈ 0.4833,
            // checked to five places.
            Assert.Equal(1.45f / 3f, tracker.GetTotalProgress(), 5);

            tracker.UpdateLoadTime("Common", 0);
            // A second update for the same name replaces the first: 0 then 5 leaves 5.
            tracker.UpdateLoadTime("Common", 5);
            Assert.Equal(5, tracker.GetLoadTime("Common"));
            Assert.InRange(tracker.GetLoadTime("A"), 0, 1000);
            // B was started but never stopped, so it has no load time and reports -1. A, which was
            // stopped, holds a time between 0 and 1000.
            Assert.Equal(-1, tracker.GetLoadTime("B"));
            tracker.ClearProgresses();
            Assert.Equal(0f, tracker.GetTotalProgress());
        }

        [Fact]
        public void ScenePathsGiveTheirSceneNames()
        {
            // The folders and the ".unity" extension are stripped, and a bare name passes through
            // unchanged.
            Assert.Equal("Title", SceneSequencer.ToSceneName("Assets/TelvaBex/Scenes/Title.unity"));
            Assert.Equal("Title", SceneSequencer.ToSceneName("Title"));
            // The full name keeps the folders but drops the leading "Assets/" and the extension.
            Assert.Equal("Game/Scenes/Title", SceneSequencer.ToSceneFullName("Assets/Game/Scenes/Title.unity"));
        }
    }
}
