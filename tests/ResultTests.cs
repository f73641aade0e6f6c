/*
 * Drives the result screen end to end through the host. A helper boots the game, seeds the shared
 * GameData with a score, HP bonus and lab level, and swaps the current scene for Result on the
 * scene stack. Each test then taps, waits and reads the TMP texts and GameData back. The cases
 * cover crystals earned with the HP bonus, the lab-level gauge counted up or skipped, the reward
 * ad that multiplies or fails, the last lab level, and the leave buttons that advance the
 * interstitial counter.
 */
using System.IO;
using Firebase.Analytics;
using Host;
using TelvaBex;
using TelvaBex.CalnoTor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The result screen reached through the scene stack, as a game's end would push it.</summary>
    internal static class Result
    {
        /// <summary>
        /// laboLevel defaults to 1 and tutorial to false, so most callers give only the score and
        /// the HP bonus. The returned Run must be disposed, which also fails the test if any error
        /// was logged.
        /// </summary>
        public static Run Open(int score, int hpBonus, int laboLevel = 1, bool tutorial = false)
        {
            var run = new Run();
            // Reaching the menu first gives PopScene a scene to take off the stack before Result
            // is pushed in its place.
            run.Do("wait 5", "tap StartButton", "wait 3");
            var data = GameData.Instance;
            (data.GameHaveScore, data.HpBonus, data.LaboLevel, data.IsTutorial) = (score, hpBonus, laboLevel, tutorial);
            SceneStacker.Instance.PopScene();
            SceneStacker.Instance.PushScene("Result");
            run.Do("wait 2");
            return run;
        }

        public static string Text(string name)
        {
            // Finds the object by name in the running player and reads the text of its TextMeshPro
            // component.
            return Player.Find(name).GetComponent<TMP_Text>().text;
        }
    }

    public class ResultTests
    {
        [Fact]
        public void AClearedStageCountsUpSkipsSharesAndOpensThePulsingLab()
        {
            using var run = Stage.Enter();
            run.Build(1, 0, 2);
            run.Until(() => Stage.Loaded("GameClear"), 120);
            var data = GameData.Instance;
            int hp = data.HpBonus;
            // Uses the game's integer arithmetic: with a score of 250 and an HP bonus of 3, 250 *
            // 3 * 10 / 100 = 75, so 250 + 75 = 325. Any remainder from the division is dropped.
            int crystals = data.GameHaveScore + data.GameHaveScore * hp * 10 / 100;
            run.Do("wait 1.5", "down 640 360", "up 640 360");
            run.Until(() => Stage.Loaded("Result"));
            // The first tap left the clear screen; this tap on Result skips the count-up, so the
            // final texts are in place one second later.
            run.Do("wait 1.5", "down 640 360", "up 640 360", "wait 1");
            // The HP bonus is shown as ten percent per point, and the earned crystals match the
            // value computed above.
            Assert.Equal(("+" + hp * 10 + "%", crystals.ToString()), (Result.Text("HpBonusText"), Result.Text("GetResouceText")));
            // The total equals the crystals from this stage alone because the run starts from the
            // empty save in its fresh data folder.
            Assert.Equal((3, crystals), (data.LaboLevel, data.AllTotalResource));
            Assert.NotNull(Player.Find("NextStageButton"));

            // A base can be upgraded with these crystals: the lab button pulses.
            var labo = Player.Find("LaboButton").GetComponent<Image>();
            // Two colour reads 0.05 seconds apart are enough to see the pulse move.
            var color = labo.color;
            run.Do("wait 0.05");
            Assert.NotEqual(color, labo.color);

            run.Do("tap ShareButton", "wait 0.1");
            // Share leaves exactly one screenshot file in the run's data folder.
            Assert.Single(Directory.GetFiles(run.DataDir, "screenshot*.png"));
            run.Do("tap LaboButton", "wait 1");
            Assert.True(Stage.Loaded("Laboratory"));
            Assert.False(Stage.Loaded("Result"));
            // Because no reward ad was watched, leaving logs unuse_result_ad for stage 0.
            Assert.Contains("event unuse_result_ad(stage=0)", FirebaseAnalytics.Logged);
        }

        [Fact]
        public void HpBonusCrystalsFillTheGaugeAlikeAnimatedOrSkippedAndTheRewardMultipliesOrFailsBackToTheMenu()
        {
            using (var run = Result.Open(250, 3))
            {
                // The tap skips the count-up; the values checked here match those of the animated
                // run below.
                run.Do("down 640 360", "up 640 360");
                // 250 + 30 % = 325 crystals: levels 2..8 cost 16+23+31+39+49+59+72 = 289, 36 left of 86.
                Assert.Equal(("+30%", "325", "325", "8", "36", "86"), (Result.Text("HpBonusText"), Result.Text("GetResouceText"),
                    Result.Text("TotalResouceText"), Result.Text("LaboLevelText"), Result.Text("NowResouceText"), Result.Text("NextLevelResouceText")));
                Assert.Equal((8, 36, 325), (GameData.Instance.LaboLevel, GameData.Instance.LevelUpStorage, GameData.Instance.AllTotalResource));

                // An ad that fails to play brings the menu back, without the reward button.
                AdfurikunMovieRewardUtility.instance.noAdAvailable = true;
                run.Do("wait 2", "tap RewardButton", "wait 1");
                Assert.Null(Player.Find("RewardButton"));
                // A failed ad adds nothing, so the total stays at 325.
                Assert.Equal(325, GameData.Instance.AllTotalResource);
                run.Do("tap SelectButton", "wait 4");
                Assert.True(Stage.Loaded("ModeSelection"));
            }
            using (var run = Result.Open(16, 0))
            {
                // 16 crystals exactly pay level 2: its gauge starts empty.
                run.Do("wait 12");
                // Twelve seconds let the count-up finish without a tap. Level 2 is reached with 0
                // stored toward level 3, and the text shows 0.
                Assert.Equal((2, 0, "0"), (GameData.Instance.LaboLevel, GameData.Instance.LevelUpStorage, Result.Text("NowResouceText")));
            }
            using (var run = Result.Open(250, 3))
            {
                // Waiting instead of tapping lets the animated count-up run out. It must land on
                // the same level, storage and total as the skipped run.
                run.Do("wait 12");
                Assert.Equal((8, 36, 325), (GameData.Instance.LaboLevel, GameData.Instance.LevelUpStorage, GameData.Instance.AllTotalResource));
                Assert.Equal(("325", "8", "36"), (Result.Text("TotalResouceText"), Result.Text("LaboLevelText"), Result.Text("NowResouceText")));

                // The drawn bonus (+300/400/500 %) multiplies the 325 crystals once more, counted up again.
                int multiplier = int.Parse(Result.Text("SpecialBonusText").Trim('+', '%')) / 100;
                // The long wait covers both the ad and the second count-up.
                run.Do("tap RewardButton", "wait 30");
                // For example, "+300%" trims to 300, and 300 / 100 gives 3, so the total is 325 +
                // 325 * 3 = 1300.
                int total = 325 + 325 * multiplier;
                Assert.Equal(total, GameData.Instance.AllTotalResource);
                Assert.Equal(total.ToString(), Result.Text("TotalResouceText"));
                // The button is gone after one use, whether the ad played or failed.
                Assert.Null(Player.Find("RewardButton"));
                Assert.Contains("event use_result_ad(stage=0)", FirebaseAnalytics.Logged);
            }
        }

        [Fact]
        public void MaxLabLevelStopsTheGaugeFullAndKeepsTheTotal()
        {
            // Starting at level 19 leaves only the last level to buy.
            using (var run = Result.Open(1000, 0, 19))
            {
                // Level 20 (the last) costs 843: 1000 crystals reach it, and the gauge stays full at its cost.
                run.Do("down 640 360", "up 640 360", "wait 1");
                Assert.Equal(20, GameData.Instance.LaboLevel);
                Assert.Equal(("20", "843", "843"), (Result.Text("LaboLevelText"), Result.Text("NowResouceText"), Result.Text("NextLevelResouceText")));
                // A fillAmount of 1 means the gauge image is drawn full.
                Assert.Equal(1f, Player.Find("LevelGauge").GetComponent<Image>().fillAmount);
                // Reaching the last level leaves the total untouched at 1000.
                Assert.Equal(("1000", 1000), (Result.Text("TotalResouceText"), GameData.Instance.AllTotalResource));
            }
            using (var run = Result.Open(100, 0, 20))
            {
                // Already at the last level, the count-up ends at the menu and keeps its total too.
                run.Do("wait 12");
                // Already at level 20, no level can be bought, yet the 100 crystals still reach
                // the total.
                Assert.Equal(("100", 100), (Result.Text("TotalResouceText"), GameData.Instance.AllTotalResource));
            }
        }

        [Fact]
        public void ResultUIControlLeavesThroughTheTimelineWithAnInterstitialAtTheCount()
        {
            // Each case pairs a button with the scene it must lead to. The loop index also seeds
            // the interstitial counter, so the four cases run with counts 0 to 3.
            var cases = new[] { ("NextStageButton", "Game"), ("AgainButton", "Game"), ("SelectButton", "ModeSelection"), ("LaboButton", "Laboratory") };
            for (int count = 0; count < cases.Length; count++)
            {
                var (button, scene) = cases[count];
                // A fresh Run per case restarts the counter, the scenes and the analytics log.
                using var run = new Run();
                run.Do("wait 5");
                var data = GameData.Instance;
                // Unlocking stage index 1 gives the next-stage button a stage to move to, which is
                // why only NextStageButton leaves SelectStageNumber at 1.
                data.StageExcelDataList.list[1].stageReleaseFlag = true;
                data.InterstitialAdCount = count;

                // Its own objects on the title screen; the result control it asks is never started.
                var canvas = Build.Ui("ResultUI", null, 640, 360, 1280, 720).transform;
                var result = Build.Obj("ResultControl");
                // The object is deactivated before the component is added, so the ResultControl
                // never starts; the UI control only needs the reference.
                result.SetActive(false);
                // Build.Add takes name and value pairs, and each name is a field of the new
                // ResultUIControl set to the value that follows it.
                Build.Add<ResultUIControl>(Build.Obj("ResultUIControl"),
                    "resultControl", result.AddComponent<ResultControl>(),
                    "nextStageButton", Build.Button("NextStageButton", canvas, 200, 100),
                    "againButton", Build.Button("AgainButton", canvas, 450, 100),
                    "selectButton", Build.Button("SelectButton", canvas, 700, 100),
                    "laboButton", Build.Button("LaboButton", canvas, 950, 100),
                    "playableDirectorTo", Build.Director("ToTimeline", null, 0.5));
                // The second tap must be ignored, so the counter moves by one, not two.
                run.Do("wait 0.1", "tap " + button, "tap " + button, "wait 0.3");

                // The third press plays the interstitial (paused meanwhile); a second press is ignored.
                bool ad = count + 1 >= data.InterstitialAdPlayCount;
                // While the interstitial plays, the shared flag is set and the game is paused.
                // Without an ad, both checks must be false.
                Assert.Equal(ad, data.IsPlayingAd && PauseManager.Instance.IsPause());
                run.Do("wait 2");
                // The scene change through the timeline happens whether the ad played or not.
                Assert.True(Stage.Loaded(scene));
                Assert.False(Stage.Loaded("Title"));
                // After an ad the counter resets to 0; otherwise it keeps the one increment.
                Assert.Equal(ad ? 0 : count + 1, data.InterstitialAdCount);
                Assert.Equal(button == "NextStageButton" ? 1 : 0, data.SelectStageNumber);
                Assert.Contains("event unuse_result_ad(stage=0)", FirebaseAnalytics.Logged);
            }
        }
    }
}
