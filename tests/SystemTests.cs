/*
 * Boots the host to check whole systems through its shared singletons and test screens. The tests
 * cover saving on quit and loading on the next start, the PlayerPrefs save keys, BGM and SE
 * playback, the counted pause with speed changes, and the debug panel and overlay. They also cover
 * queued analytics, ad callbacks and small setup components. Debug runs open on a screen of test
 * buttons such as TestEvlera, and tapping ゲーム開始 there continues into the game.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Firebase.Analytics;
using TelvaBex;
using TelvaBex.CalnoTor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class SystemTests
    {
        /// <summary>
        /// Returns the AudioSource of each direct child of the player in child order, so a test can
        /// watch one channel by its index.
        /// </summary>
        private static AudioSource[] Channels(Component player)
        {
            return player.transform.Cast<Transform>().Select(t => t.GetComponent<AudioSource>()).ToArray();
        }

        private static string Text(string name)
        {
            // Reads legacy UI Text, unlike the TMP lookup used for the result screen.
            return GameObject.Find(name).GetComponent<Text>().text;
        }

        [Fact]
        public void QuittingSavesAndTheNextStartLoadsIt()
        {
            // The folder is made here and passed to both runs, so they share it and neither Run
            // deletes it; the finally block removes it.
            var dir = Path.Combine(Path.GetTempPath(), "host-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (var run = new Run(debug: true, dataDir: dir))
                {
                    // SoundButton turns the sound off, which the second run reads back as a master
                    // volume of 0.
                    run.Do("tap ゲーム開始", "wait 5", "tap Debug", "tap StageAllRelease", "tap StartButton", "wait 3", "tap SoundButton");
                    GameData.Instance.LaboLevel = 4;
                    GameData.Instance.AllTotalResource = 321;
                    // Quit returns 0 and saves the state that the second run loads.
                    Assert.Equal(0, run.Player.Quit());
                }
                using (var run = new Run(dataDir: dir))
                {
                    run.Do("wait 5");
                    Assert.Equal(4, GameData.Instance.LaboLevel);
                    Assert.Equal(321, GameData.Instance.AllTotalResource);
                    Assert.Equal(0f, BGMPlayer.Instance.MasterVolume);
                    run.Do("tap StartButton", "wait 3");
                    var screen = run.Show();
                    // All twenty released stages and their clear badges survive the restart.
                    Assert.Contains("text StageNumber: 20", screen);
                    Assert.Equal(20, Engine.ActiveObjects().Count(go => go.name == "ClearBadge"));
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void SaveLoadManagerReadsEncryptedThenPlainThenDefaultsAndDeletes()
        {
            using var run = new Run();
            run.Do("wait 5");
            Assert.Equal(1, GameData.Instance.GetSaveLoadManager().GetSaveData.laboLevel);
            // "PASD" is given a plain save at level 7, while level 5 is then saved through the
            // manager.
            PlayerPrefs.SetString("PASD", SaveData.ToString(new SaveData { laboLevel = 7 }));
            GameData.Instance.LaboLevel = 5;
            GameData.Instance.GetSaveLoadManager().Save();
            // Each call adds a fresh manager on a new object, and its data can be read at once.
            SaveLoadManager Load() => new GameObject("Loader").AddComponent<SaveLoadManager>();

            var loader = Load();
            // A new manager prefers the encrypted entry, which holds level 5.
            Assert.Equal(5, loader.GetSaveData.laboLevel);
            PlayerPrefs.DeleteKey("PASDE");
            // Without "PASDE", it falls back to the plain "PASD" entry at level 7.
            Assert.Equal(7, Load().GetSaveData.laboLevel);
            loader.Delete();
            // Delete resets the data to the defaults and empties the "PASDEP" key, and a later
            // load also gets the defaults.
            Assert.Equal(1, loader.GetSaveData.laboLevel);
            Assert.Equal(string.Empty, PlayerPrefs.GetString("PASDEP"));
            Assert.Equal(1, Load().GetSaveData.laboLevel);
        }

        [Fact]
        public void BgmFadesCrossFadesStopsAndMutes()
        {
            using var run = new Run(debug: true);
            run.Do("tap TestEvlera", "wait 4");
            var bgm = BGMPlayer.Instance;
            var channels = Channels(bgm);
            bgm.LoadAudioClip("BGMGameMain");
            run.Do("wait 0.1");
            // Unloading right after the preload drops the unused BGMGameMain clip but keeps
            // BGMTittle, which the title is playing.
            bgm.UnloadUnusedAudioClip();
            Assert.False(bgm.IsLoadedAudioClip("BGMGameMain"));
            Assert.True(bgm.IsLoadedAudioClip("BGMTittle"));

            // A clip still preloading is played, then another track at once: only the last one plays.
            bgm.LoadAudioClip("BGMGameMain");
            bgm.Play("BGMGameMain");
            run.Player.Frames(1);
            run.Do("tap PlayBGM", "wait 1.5");
            // Only one channel is playing, at full volume.
            var title = channels.Single(c => c.isPlaying);
            Assert.Equal("BGMTittle", title.clip.name);
            Assert.Equal(1f, title.volume);
            bgm.Play("BGMTittle");
            // At 0.4 seconds into the crossfade, both channels play at partial volume.
            run.Do("tap PlayBGMCross", "wait 0.4");
            var main = channels.Single(c => c != title);
            Assert.True(title.isPlaying && main.isPlaying);
            Assert.InRange(title.volume, 0.01f, 0.99f);
            Assert.InRange(main.volume, 0.01f, 0.99f);
            run.Do("wait 1");
            // Once the fade ends, the old channel is stopped and the new one is at full volume.
            Assert.False(title.isPlaying);
            Assert.Equal(1f, main.volume);
            Assert.Equal("BGMGameMain", bgm.CurrentClipName);
            bgm.UnloadUnusedAudioClip();
            // The playing clip is no longer unused, so unloading keeps it.
            Assert.True(bgm.IsLoadedAudioClip("BGMGameMain"));

            bgm.IsMute = true;
            run.Do("wait 0.1");
            // Mute brings the channel volume to 0 within 0.1 seconds.
            Assert.Equal(0f, main.volume);
            bgm.IsMute = false;
            run.Do("tap StopBGM", "wait 1");
            Assert.False(bgm.IsPlaying());
            // Stopping empties the current clip name.
            Assert.Equal(string.Empty, bgm.CurrentClipName);
        }

        [Fact]
        public void SePlaysOneShotsAndFadedLoops()
        {
            using var run = new Run(debug: true);
            run.Do("tap TestEvlera", "wait 4", "tap PlaySE");
            var se = SEPlayer.Instance;
            Assert.True(se.IsPlaying(0));
            // A missing clip makes LoadAudioClip return false, and PlayOneShot then throws
            // KeyNotFoundException.
            Assert.False(se.LoadAudioClip("Missing"));
            Assert.Throws<KeyNotFoundException>(() => se.PlayOneShot(1, "Missing"));

            // The looped sound is watched on the child channel at index 10.
            var loop = Channels(se)[10];
            se.SEMasterVolume = 0.5f;
            run.Do("tap PlayLoopSE", "wait 0.4");
            Assert.True(se.IsLoopPlaying(0) && loop.loop);
            Assert.Equal("ShootBullet", loop.clip.name);
            // Mid fade-in the volume sits between 0 and the master volume of 0.5. A second later
            // it reaches 0.5, the master volume capping it.
            Assert.InRange(loop.volume, 0.01f, 0.49f);
            run.Do("wait 1");
            Assert.Equal(0.5f, loop.volume);
            se.IsMute = true;
            run.Do("wait 0.1");
            Assert.Equal(0f, loop.volume);
            se.IsMute = false;
            run.Do("tap StopLoopSE", "wait 1");
            Assert.False(se.IsLoopPlaying(0));

            se.StopAndUnloadAudioClip();
            // The clip cache is private and is read through reflection; after
            // StopAndUnloadAudioClip only ButtonTap is left.
            var clips = (Dictionary<string, AudioClip>)typeof(SEPlayer).GetField("audioClips", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(se);
            Assert.Equal(new[] { "ButtonTap" }, clips.Keys);
        }

        [Fact]
        public void PauseIsCountedAndTheSlowestSpeedWins()
        {
            using var run = new Run(debug: true);
            // Two Pause taps need two UnPause taps, so after one UnPause the time scale is still
            // 0.
            run.Do("tap TestEvlera", "wait 4", "tap Pause", "tap Pause", "tap HightSpeed", "tap UnPause");
            Assert.Equal(0f, Time.timeScale);
            run.Do("tap UnPause");
            // A speed chosen while paused applies after the last UnPause, giving 1.5.
            Assert.Equal(1.5f, Time.timeScale);
            run.Do("tap LowSpeed");
            // With both high and low set, the slower 0.7 wins.
            Assert.Equal(0.7f, Time.timeScale);
            run.Do("tap HightSpeed", "tap LowSpeed");
            // A second tap of each brings the scale back to 1.
            Assert.Equal(1f, Time.timeScale);

            var pause = PauseManager.Instance;
            pause.Pause();
            pause.Pause();
            // UnPause(true) clears the pause even with two Pause calls outstanding.
            pause.UnPause(true);
            Assert.False(pause.IsPause());
            pause.UnPause();
            pause.Pause();
            pause.UnPause();
            run.Do("wait 0.1");
            // After the balanced Pause and UnPause calls, the scale is back at 1 within 0.1
            // seconds.
            Assert.False(pause.IsPause());
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void DebugPanelTogglesPauseAndCheats()
        {
            using var run = new Run(debug: true);
            run.Do("tap ゲーム開始", "wait 5");
            // GUI.LastLabels holds the labels of the last GUI pass; while the panel is closed,
            // only the Debug label is drawn.
            Assert.Equal(new[] { "Debug" }, GUI.LastLabels);
            run.Do("tap Debug", "tap Pause", "wait 0.1");
            Assert.True(PauseManager.Instance.IsPause());
            Assert.Contains("TimeScale: 0.0", GUI.LastLabels);
            run.Do("tap Pause", "tap AddResourse", "wait 0.1");
            Assert.False(PauseManager.Instance.IsPause());
            Assert.Contains("TimeScale: 1.0", GUI.LastLabels);
            // AddResourse leaves the game resource at 1000.
            Assert.Equal(1000, GameData.Instance.GameHaveResouce);

            var stages = GameData.Instance.StageExcelDataList.list;
            run.Do("tap StageAllRelease");
            Assert.All(stages, s => Assert.True(s.stageReleaseFlag && s.stageClearBatchFlag));
            run.Do("tap StageAllReset");
            // Reset keeps the first stage released and clears the release and badge flags of all
            // others.
            Assert.True(stages[0].stageReleaseFlag);
            Assert.All(stages.Skip(1), s => Assert.False(s.stageReleaseFlag || s.stageClearBatchFlag));

            // The game-level buttons need the game scene, so the run goes through the menu to a
            // stage first.
            run.Do("tap StartButton", "wait 3", "tap StageButton", "wait 3", "tap GameLevelUP");
            var game = GameObject.Find("Gamecontoroller").GetComponent<GameControl>();
            Assert.Equal(1, game.GameLevel);
            run.Do("tap GameLevelDown");
            Assert.Equal(0, game.GameLevel);
            run.Do("tap Debug", "wait 0.1");
            // Tapping Debug again closes the panel.
            Assert.Equal(new[] { "Debug" }, GUI.LastLabels);
        }

        [Fact]
        public void DebugOverlayShowsFiguresOnlyInDebugBuilds()
        {
            using (var run = new Run(debug: true))
            {
                run.Do("tap ゲーム開始", "wait 5");
                var overlay = Text("BuildInformation");
                // The overlay shows two memory lines in MB with percentages, a frame rate line,
                // and a final "BuildInformation not find" line.
                Assert.Matches(@"^mono: .* MB \(.*%\)\ntotal: .* MB \(.*%\)\n\d+ FPS\nBuildInformation not find$", overlay);
                Assert.Contains("60 FPS", overlay);
            }
            using (var run = new Run())
            {
                run.Do("wait 5");
                // A release run has no overlay object at all.
                Assert.Null(GameObject.Find("BuildInformation"));
            }
        }

        [Fact]
        public void AnalyticsQueueUntilReadyAndReportEachScreen()
        {
            using var run = new Run(debug: true);
            // Events logged before analytics is ready are held back, so nothing reaches the log
            // after one second.
            FirebaseAnalyticsTracker.LogEvent("probe");
            run.Do("wait 1");
            Assert.Empty(FirebaseAnalytics.Logged);
            run.Do("tap ゲーム開始", "wait 5");
            // Once the game has booted into the title, the queued event is sent.
            Assert.Contains("event probe()", FirebaseAnalytics.Logged);

            FirebaseAnalyticsTracker.LogEvent("first");
            FirebaseAnalyticsTracker.LogEvent("second");
            // Each short wait lets one more event through, in the order logged.
            run.Do("wait 0.01");
            Assert.Equal("event first()", FirebaseAnalytics.Logged.Last());
            run.Do("wait 0.01");
            Assert.Equal("event second()", FirebaseAnalytics.Logged.Last());

            run.Do("tap StartButton", "wait 3", "tap InformationButton", "wait 3", "tap BackButton", "wait 3");
            // In debug runs, screens are reported with a [Dev] prefix: the title by its asset
            // path, the others by scene name. Substring drops the leading "screen " (7 characters)
            // and everything from " (".
            Assert.Equal(new[] { "[Dev] Assets/TelvaBex/Scenes/Title.unity", "[Dev] ModeSelection", "[Dev] Credit", "[Dev] ModeSelection" },
                FirebaseAnalytics.Logged.Where(l => l.StartsWith("screen ")).Select(l => l.Substring(7, l.IndexOf(" (") - 7)));
        }

        [Fact]
        public void TestScreensPlayAdsSoundsAndShowTheSave()
        {
            var log = new StringWriter();
            var console = Console.Out;
            // Console output is captured to check the ad callback lines, and the finally block
            // restores the original writer.
            Console.SetOut(log);
            try
            {
                using (var run = new Run(debug: true))
                {
                    run.Do("tap TestAd", "wait 4");
                    AdfurikunMovieRewardUtility.instance.noAdAvailable = true;
                    run.Do("wait 0.1", "tap PlayRewardButton", "wait 2");
                    // While no ad is available, the reward button stays disabled.
                    Assert.False(GameObject.Find("PlayRewardButton").GetComponent<Button>().interactable);
                    AdfurikunMovieRewardUtility.instance.noAdAvailable = false;
                    run.Do("wait 0.1", "tap PlayRewardButton", "tap PlayInterstitialButton", "wait 2");
                }
            }
            finally
            {
                Console.SetOut(console);
            }
            var lines = log.ToString();
            // "Play" appears exactly once, so the attempt made while no ad was available logged no
            // Play.
            Assert.Single(lines.Split('\n'), l => l == "<MovieReward> Play");
            foreach (var callback in new[] { "OnStartPlaying", "OnFinishedPlaying", "OnCloseAd" })
            {
                // The reward ad and the interstitial both report start, finish and close.
                Assert.Contains("<MovieReward> " + callback, lines);
                Assert.Contains("<MovieInterstitial> " + callback, lines);
            }

            using (var run = new Run(debug: true))
            {
                run.Do("tap TestEvlera", "wait 4");
                Assert.Equal("Apple\nBanana\nCherry\n", Text("SampleText"));
                Assert.EndsWith("TotalLogin 1\nContinuityLogin 1", Text("ElapsedTimeText"));
                Assert.StartsWith("今回の経過時間\n" + ElapsedTimeManager.Instance.GetTime(), Text("ElapsedTimeText"));
                // Running the test screen leaves an encrypted save under "PASDE".
                Assert.NotEqual(string.Empty, PlayerPrefs.GetString("PASDE"));
            }
            using (var run = new Run(debug: true))
            {
                // Recording while the BGM plays leaves the track playing.
                run.Do("tap TestEveryplay", "wait 4", "tap Record", "tap PlayBGM", "wait 2");
                Assert.Equal("BGMGameMain", BGMPlayer.Instance.CurrentClipName);
                Assert.True(BGMPlayer.Instance.IsPlaying());
                run.Do("tap StopRecord", "tap StopBGM", "wait 1");
                Assert.False(BGMPlayer.Instance.IsPlaying());
            }
        }

        [Fact]
        public void SmallPartsDoTheirWorkOnTheirScreens()
        {
            using var run = new Run(debug: true);
            run.Do("wait 0.1");
            // The frame rate is set to 60 and the SetTargetFrameRate component is gone afterwards.
            Assert.Equal(60, Application.targetFrameRate);
            Assert.Null(GameObject.Find("SetTargetFrameRate").GetComponent<SetTargetFrameRate>());
            var bounds = (RectTransform)GameObject.Find("DebugOverlay").transform;
            // The overlay is anchored to stretch over the whole screen.
            Assert.True(bounds.anchorMin == Vector2.zero && bounds.anchorMax == Vector2.one);

            Screen.SetResolution(2340, 1080, false);
            run.Do("tap ゲーム開始");
            // Frames are stepped one at a time, up to 600, so the checks run right after Title
            // loads.
            for (int frame = 0; frame < 600 && !SceneManager.GetSceneByName("Title").isLoaded; frame++)
            {
                run.Player.Frames(1);
            }
            run.Do("wait 0.05");
            Assert.True(SEPlayer.Instance.IsPlaying(0));
            // On the wide 2340 by 1080 screen, the canvas scaler matches height (1).
            Assert.Equal(1f, GameObject.Find("Canvas").GetComponent<CanvasScaler>().matchWidthOrHeight);

            Assert.Equal("Ver. 1.0.0", Utility.FindComponent<Text>("VersionText").text);
            Assert.NotNull(Utility.FindComponent<SceneStacker>());
            // FindDeepChild finds VersionText beneath the Canvas.
            Assert.Equal("VersionText", Utility.FindDeepChild(GameObject.Find("Canvas").transform, "VersionText", false).name);

            float before = ElapsedTimeManager.Instance.GetTime();
            PauseManager.Instance.Pause();
            run.Do("wait 1");
            // Elapsed time keeps counting during the pause: a one-second wait adds one second, to
            // two decimals.
            Assert.Equal(before + 1f, ElapsedTimeManager.Instance.GetTime(), 2);
        }
    }
}
