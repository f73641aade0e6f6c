/*
 * Drives the laboratory screen, where crystals buy base upgrades, through the Run player. Most
 * tests boot, set the lab level and crystal total on the shared GameData, open the lab, then tap,
 * drag and wait. They check page scrolling, icon lift, the upgrade rules, the tutorial path and
 * the timed reward ad. Pages are read from the Content rect's anchored x, one page every 1238
 * units.
 */
using System.Linq;
using Firebase.Analytics;
using Host;
using TelvaBex;
using TelvaBex.CalnoTor;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class LaboTests
    {
        /// <summary>Boot, stage select, the lab button, with the given lab level and crystals.</summary>
        private static Run Enter(int laboLevel, int crystals, float wait = 5)
        {
            var run = new Run();
            run.Do("wait " + wait);
            (GameData.Instance.LaboLevel, GameData.Instance.AllTotalResource) = (laboLevel, crystals);
            run.Do("tap StartButton", "wait 3", "tap LaboButton", "wait 2");
            return run;
        }

        /// <summary>
        /// The value is read fresh on each use. Page k sits at -(k - 1) × 1238, so page 2 is at
        /// -1238 and page 6 at -6190.
        /// </summary>
        private static float ContentX => ((RectTransform)Player.Find("Content").transform).anchoredPosition.x;

        [Fact]
        public void PagesMoveByArrowIconAndSwipeThePreviewFiresAndAnUpgradeSpends()
        {
            using var run = Enter(2, 100);
            var screen = run.Show();
            Assert.Contains("text LaboLevelText: Lv.2", screen);
            Assert.Contains("text ResouceText: 100", screen);
            Assert.Null(Player.Find("LeftButton"));

            run.Do("tap RightButton", "wait 1");
            // The right arrow moves one page. Tapping icon 6 then jumps to the last page, which
            // has no right arrow, and lifts icon 6 to 34.
            Assert.Equal(-1238f, ContentX);
            Assert.NotNull(Player.Find("LeftButton"));
            run.Do("tap BaseIcon#6", "wait 1");
            Assert.Equal(-6190f, ContentX);
            Assert.Null(Player.Find("RightButton"));
            Assert.Equal(34f, Player.Find("BaseIcon#6").transform.localPosition.y);
            // A 400-pixel swipe to the right goes back one page, to -4952 for page 5. Icon 5 lifts
            // to 34 and icon 6 drops to the resting -16.
            run.Do("down 400 360", "move 800 360", "up 800 360", "wait 1");
            Assert.Equal(-4952f, ContentX);
            Assert.Equal(34f, Player.Find("BaseIcon#5").transform.localPosition.y);
            Assert.Equal(-16f, Player.Find("BaseIcon#6").transform.localPosition.y);

            // The selected page shows the live preview, where its turret shoots the dummy enemies.
            var nodes = Object.FindObjectOfType<LaboratoryControl>().UpgradeNodes;
            // Adjacent nodes render their previews into different textures.
            Assert.NotSame(nodes[3].RawImage.texture, nodes[4].RawImage.texture);
            // Within 5 seconds the preview turret must bring at least one dummy below 5 HP.
            run.Until(() => Object.FindObjectOfType<PreviewControl>().Enemies.Any(enemy => enemy.Hp < 5), 5);

            // The first upgrade button raises base 0 to level 2 at a cost of 16, taking 100
            // crystals to 84.
            run.Do("tap UpgradeButton#1", "wait 1");
            Assert.Equal(2, GameData.Instance.GameBaseDataList.baseData[0].baseLevelData.BaseLevel);
            Assert.Equal(84, GameData.Instance.AllTotalResource);
            screen = run.Show();
            Assert.Contains("text ResouceText: 84", screen);
            Assert.Contains("text LevelText: Lv.2", screen);
            run.Do("tap BackButton", "wait 2");
            Assert.True(Stage.Loaded("ModeSelection"));
            Assert.False(Stage.Loaded("Laboratory"));
        }

        [Fact]
        public void AReleaseSnapsToTheNearestBaseAndSwipesStopAtTheEnds()
        {
            using var run = Enter(1, 0);
            // On the first page a right swipe has nowhere to go, so the content stays at 0.
            run.Do("down 400 360", "move 800 360", "up 800 360", "wait 1");
            Assert.Equal(0f, ContentX);

            // Left between pages (as a drag would), the two nearest icons lift by nearness; a release snaps.
            var content = (RectTransform)Player.Find("Content").transform;
            // -619 is half a page. Icons 1 and 2 are equally near and both sit at 9, halfway
            // between the lifted 34 and the resting -16, while icon 3 rests.
            content.anchoredPosition = new Vector2(-619, 0);
            run.Do("wait 0.1");
            Assert.Equal(new[] { 9f, 9f, -16f }, Enumerable.Range(1, 3).Select(k => Player.Find("BaseIcon#" + k).transform.localPosition.y));
            // From -1500 the nearest page is page 2 at -1238, 262 away, against 976 to page 3 at
            // -2476, so the release snaps there.
            content.anchoredPosition = new Vector2(-1500, 0);
            run.Do("down 640 360", "up 640 360", "wait 1");
            Assert.Equal(-1238f, ContentX);

            // On the last page a left swipe stays at -6190.
            run.Do("tap BaseIcon#6", "wait 1", "down 800 360", "move 400 360", "up 400 360", "wait 1");
            Assert.Equal(-6190f, ContentX);
        }

        [Fact]
        public void UpgradeNeedsALevelBelowTheLabsAndTheMaxAndMoreCrystalsThanTheCostAndLeadsTheTutorialBack()
        {
            // Reached in the tutorial from its result: lab level 3, 18 crystals; base 0 at the lab level.
            using var run = Result.Open(18, 0, 3, tutorial: true);
            var bases = GameData.Instance.GameBaseDataList.baseData;
            // Base 0 is set to the lab level of 3, so its button cannot upgrade it.
            bases[0].baseLevelData.BaseLevel = 3;
            run.Do("down 640 360", "up 640 360", "wait 1", "tap LaboButton", "wait 2");
            // In the tutorial the back button stays hidden until an upgrade is made.
            Assert.Null(Player.Find("BackButton"));
            Assert.True(Player.Find("TutorialHandUpgrade").GetComponent<UnityEngine.UI.Image>().enabled);

            // Base 1 costs 18: not less than 18 crystals.
            run.Do("tap UpgradeButton#1", "tap UpgradeButton#2", "wait 0.5");
            Assert.Equal((3, 1, 18), (bases[0].baseLevelData.BaseLevel, bases[1].baseLevelData.BaseLevel, GameData.Instance.AllTotalResource));
            Assert.Null(Player.Find("BackButton"));
            // With 19 crystals the same tap upgrades base 1 to level 2 and leaves 1 crystal. The
            // back button and the hand pointing at it then appear.
            GameData.Instance.AllTotalResource = 19;
            run.Do("tap UpgradeButton#2", "wait 0.5");
            Assert.Equal((2, 1), (bases[1].baseLevelData.BaseLevel, GameData.Instance.AllTotalResource));
            Assert.NotNull(Player.Find("BackButton"));
            Assert.NotNull(Player.Find("TutorialHandBack"));

            // At its max level (10) a base stays, however high the lab and the crystals.
            (GameData.Instance.LaboLevel, GameData.Instance.AllTotalResource) = (20, 1000);
            bases[0].baseLevelData.BaseLevel = 10;
            run.Do("tap UpgradeButton#1", "wait 0.5");
            Assert.Equal((10, 1000), (bases[0].baseLevelData.BaseLevel, GameData.Instance.AllTotalResource));

            // Back ends the tutorial, logs clear_tutorial with no parameters and returns to
            // ModeSelection.
            run.Do("tap BackButton", "wait 2");
            Assert.False(GameData.Instance.IsTutorial);
            Assert.Contains("event clear_tutorial()", FirebaseAnalytics.Logged);
            Assert.True(Stage.Loaded("ModeSelection"));
        }

        [Fact]
        public void AfterTheReturnTimeTheRewardSlidesInAndAddsTheLevelsCostFiveTimes()
        {
            // The return timer runs from the start (180 s).
            using var run = Enter(1, 0, 170);
            var panel = Player.Find("RewardPanel").transform;
            Assert.Equal(256f, panel.localPosition.x);
            run.Do("wait 12");
            Assert.Equal(0f, panel.localPosition.x);

            // The game is paused while the reward ad plays.
            run.Do("tap RewardButton", "wait 0.5");
            Assert.True(PauseManager.Instance.IsPause());
            run.Do("wait 1");
            // Level 1 costs 10: +50, counted down on the button while the lab's total counts up.
            Assert.Equal(50, GameData.Instance.AllTotalResource);
            Assert.Contains("text RewardNumberText: +50", run.Show());
            // Four seconds later the lab total has counted up to 50, the panel is back out at 256,
            // the reward flag is cleared and the ad use is logged with the lab level.
            run.Do("wait 4");
            Assert.Contains("text ResouceText: 50", run.Show());
            Assert.Equal(256f, panel.localPosition.x);
            Assert.False(LaboMoveRewardReturnTimeManager.Instance.IsReward);
            Assert.Contains("event use_labo_ad(labo_level=1)", FirebaseAnalytics.Logged);
        }

        [Fact]
        public void AFailedRewardAdGivesNothingAndTheReturnTimerStartsAgainFromZero()
        {
            using var run = Enter(1, 0, 170);
            var timer = LaboMoveRewardReturnTimeManager.Instance;
            var panel = Player.Find("RewardPanel").transform;
            Assert.False(timer.IsReward);
            // At about 182 seconds from start, the reward is on offer.
            run.Do("wait 12");
            Assert.True(timer.IsReward);

            // The ad is gone by the time the button is pressed (the timer holds meanwhile).
            AdfurikunMovieRewardUtility.instance.noAdAvailable = true;
            // The offer waits 100 seconds before the button is pressed. The failed ad then gives
            // no crystals and no pause, the panel slides back out and the offer ends.
            run.Do("wait 100", "tap RewardButton", "wait 3");
            Assert.Equal(0, GameData.Instance.AllTotalResource);
            Assert.False(PauseManager.Instance.IsPause());
            Assert.Equal(256f, panel.localPosition.x);
            Assert.False(timer.IsReward);

            AdfurikunMovieRewardUtility.instance.noAdAvailable = false;
            // The timer restarts at the failed ad. It is still off 175 seconds later and on again
            // by 182, past the 180-second mark.
            run.Do("wait 175");
            Assert.False(timer.IsReward);
            run.Do("wait 7");
            Assert.True(timer.IsReward);
            Assert.Equal(0f, panel.localPosition.x);
        }
    }
}
