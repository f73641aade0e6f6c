/*
 * Drives the menus outside play through the Run player: the debug launcher, the scene stack and
 * its fades, the title, stage select, chapter scrolling and credits. Tests tap and wait, then
 * check which scenes are loaded, what the UI shows and the shared singletons, such as GameData,
 * the sound players and the pause manager. The two helpers report whether a scene is loaded and
 * which active objects carry an exact name.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using TelvaBex;
using TelvaBex.CalnoTor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        private static bool Loaded(string scene)
        {
            return SceneManager.GetSceneByName(scene).isLoaded;
        }

        private static GameObject[] Named(string name)
        {
            // Only active objects are searched and names must match exactly, so prefab copies are
            // found by their "(Clone)" suffix.
            return Engine.ActiveObjects().Where(go => go.name == name).ToArray();
        }

        [Fact]
        public void DebugStartShowsTheLauncherAndOpensTheChoice()
        {
            // Each debug Run starts at the launcher; the two runs follow its two paths.
            using (var run = new Run(debug: true))
            {
                run.Do("wait 1");
                // The launcher's four labels are compared in order. Once the first label is
                // tapped, it is no longer among them.
                Assert.Equal(new[] { "ゲーム開始", "TestAd", "TestEvlera", "TestEveryplay" }, GUI.LastLabels);
                run.Do("tap ゲーム開始", "wait 0.1");
                Assert.DoesNotContain("ゲーム開始", GUI.LastLabels);
                run.Do("wait 4");
                Assert.Equal("Title", SceneManager.GetActiveScene().name);
                // A debug start leaves the Unity logger enabled.
                Assert.True(Debug.unityLogger.logEnabled);
            }
            using (var run = new Run(debug: true))
            {
                // Tapping a test entry loads that scene directly, without GameStart.
                run.Do("tap TestEveryplay", "wait 4");
                Assert.Equal("TestEveryplay", SceneManager.GetActiveScene().name);
                Assert.False(Loaded("GameStart"));
            }
        }

        [Fact]
        public void SceneStackPushesPopsAndReplacesBehindTheFade()
        {
            using var run = new Run();
            // At 1.5 seconds the boot is still loading and the screen is fading out. A stack
            // request made then has no effect: once loading ends, Title is active, neither Credit
            // nor GameStart is loaded, and the fade-in has finished at alpha 0.
            run.Do("wait 1.5");
            Assert.True(SceneSequencer.Instance.IsLoading);
            Assert.Equal(TransitionScreen.FadeMode.FadeOut, TransitionScreen.Instance.fadeMode);
            var stacker = SceneStacker.Instance;
            stacker.SceneListStack(Build.SceneList("Credit"));
            run.Do("wait 3.5");
            Assert.Equal("Title", SceneManager.GetActiveScene().name);
            Assert.False(Loaded("Credit") || Loaded("GameStart"));
            Assert.Equal(TransitionScreen.FadeMode.FadeIn, TransitionScreen.Instance.fadeMode);
            Assert.True(TransitionScreen.Instance.finished);
            Assert.Equal(0f, TransitionScreen.Instance.fadeAlpha);

            // A change asked for during the fade-in covers the screen again before the old scene goes.
            var fade = TransitionScreen.Instance.GetComponentInChildren<Image>(true);
            SceneSequencer.Instance.StartTitle();
            // Waiting only until loading ends, and not for the fade, puts the second request
            // inside the fade-in.
            run.Until(() => !SceneSequencer.Instance.IsLoading);
            SceneSequencer.Instance.StartTitle();
            run.Until(() => !Loaded("Title"));
            Assert.True(fade.gameObject.activeSelf && TransitionScreen.Instance.fadeAlpha == 1f);
            run.Do("wait 3");
            Assert.True(Loaded("Title") && TransitionScreen.Instance.finished);

            // Pushing adds Credit over Title and popping removes it. Two more pops leave only
            // Common loaded, and popping past Title does not throw.
            stacker.PushScene("Credit");
            run.Do("wait 0.5");
            Assert.True(Loaded("Title") && Loaded("Credit"));
            stacker.PopScene();
            run.Do("wait 0.5");
            Assert.True(Loaded("Title") && !Loaded("Credit"));
            stacker.PopScene();
            stacker.PopScene();
            run.Do("wait 0.5");
            Assert.Equal(new[] { "Common" }, Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name));
        }

        [Fact]
        public void TitleStartsAfterItsIntroAndOpensTheRelatedApp()
        {
            using var run = new Run();
            // The StartButton tap at 2.5 seconds comes before the intro ends and is ignored, so
            // Title is still loaded 2 seconds later.
            run.Do("wait 2.5", "tap StartButton", "wait 2");
            Assert.True(Loaded("Title"));
            // The related-app tap opens its URL. The start tap that follows leaves Title for
            // ModeSelection about 1.5 seconds later.
            run.Do("tap RelatedAppButton", "tap StartButton", "wait 0.5");
            Assert.Contains(Scenes.RelatedAppUrl, Application.OpenedURLs);
            Assert.True(Loaded("Title"));
            run.Do("wait 1");
            Assert.False(Loaded("Title"));
            Assert.True(Loaded("ModeSelection"));
        }

        [Fact]
        public void StageSelectLaddersTheStagesAndStartsAnOpenOne()
        {
            using var run = new Run();
            // The flags and the selected stage are set before StartButton, so stage select opens
            // with them in place.
            run.Do("wait 5");
            var data = GameData.Instance;
            data.StageExcelDataList.list[0].stageClearBatchFlag = true;
            data.StageExcelDataList.list[1].stageReleaseFlag = true;
            data.SelectStageNumber = 12;
            run.Do("tap StartButton", "wait 3");

            var nodes = Named("StageNode(Clone)").Select(go => go.GetComponent<StageSelectButtonNode>()).ToArray();
            Assert.Equal(data.StageExcelDataList.list.Count, nodes.Length);
            Assert.Equal(2, Named("Space(Clone)").Length);
            // The first two stage buttons sit on opposite sides of the line, at 64 and -64.
            Assert.Equal(new[] { 64f, -64f }, nodes.Take(2).Select(n => n.StageButton.transform.localPosition.y));
            Assert.True(nodes[0].ClearBatchObject.activeSelf);
            Assert.False(nodes[1].ClearBatchObject.activeSelf);
            Assert.True(nodes[1].StageButton.enabled);
            Assert.False(nodes[2].StageButton.enabled);
            // Selected stage 12 scrolls the content to 12 × -220 - 340 = -2980.
            Assert.Equal(12 * -220f - 340f, ((RectTransform)GameObject.Find("Content").transform).anchoredPosition.x);

            // The sound button mutes both effects and music and swaps its sprite to SoundOff. The
            // option button brings the information button to x -200.
            run.Do("tap SoundButton", "tap OptionButton", "wait 1.2");
            Assert.Equal(0f, SEPlayer.Instance.SEMasterVolume);
            Assert.Equal(0f, BGMPlayer.Instance.MasterVolume);
            Assert.Equal("SoundOff", GameObject.Find("SoundButton").GetComponent<Image>().sprite.name);
            Assert.Equal(-200f, GameObject.Find("InformationButton").transform.localPosition.x);

            // The ad counter starts one short of its threshold. Tapping locked stage 3 changes
            // nothing, while stage 2 raises the counter to the threshold. An interstitial then
            // pauses and mutes the game until Game loads about 2.5 seconds later.
            data.InterstitialAdCount = data.InterstitialAdPlayCount - 1;
            run.Do("tap StageButton#3", "tap StageButton#2", "wait 0.5");
            Assert.Equal(data.InterstitialAdPlayCount, data.InterstitialAdCount);
            Assert.True(PauseManager.Instance.IsPause());
            Assert.True(BGMPlayer.Instance.IsMute && SEPlayer.Instance.IsMute);
            run.Do("wait 2.5");
            Assert.False(PauseManager.Instance.IsPause());
            Assert.True(Loaded("Game"));
            Assert.False(Loaded("ModeSelection"));
            // Stage button 2 stores 1, replacing the 12 set above.
            Assert.Equal(1, data.SelectStageNumber);
        }

        [Fact]
        public void ChapterButtonsScrollTheStagesAndTheMarkerFollows()
        {
            using var run = new Run();
            run.Do("wait 5", "tap StartButton", "wait 3");
            // The select opens on the 11-20 chapter with the marker at -256. Chapter button 2
            // scrolls the content to -2500 and moves the marker to -128.
            Assert.Contains("text ChapterText: 11-20", run.Show());
            var marker = GameObject.Find("ChapterMarker").transform;
            Assert.Equal(-256f, marker.localPosition.x);
            run.Do("tap ChapterButton#2", "wait 1");
            Assert.Equal(-2500f, ((RectTransform)GameObject.Find("Content").transform).anchoredPosition.x);
            Assert.Equal(-128f, marker.localPosition.x);
        }

        [Fact]
        public void CreditsShowTheLicenceAndGoBack()
        {
            using var run = new Run();
            run.Do("wait 5", "tap StartButton", "wait 3", "tap InformationButton", "wait 0.8");
            Assert.True(Loaded("Credit"));
            // The licence is read from the Resources folder beside the test binaries and must
            // match the on-screen text exactly.
            var licence = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "License.txt"));
            Assert.Equal(licence, GameObject.Find("LicenseText").GetComponent<TMPro.TextMeshProUGUI>().text);
            // Credit is still loaded after the back tap and the link tap, and the link opens the
            // credit URL. A later back returns to ModeSelection.
            run.Do("tap BackButton", "wait 1.5", "tap LinkButton");
            Assert.True(Loaded("Credit"));
            Assert.Contains(Scenes.CreditLinkUrl, Application.OpenedURLs);
            run.Do("tap BackButton", "wait 1");
            Assert.False(Loaded("Credit"));
            Assert.True(Loaded("ModeSelection"));
        }
    }
}
