/*
 * Boots a release (non-debug) host and checks the start path. Common stays loaded and Title
 * becomes active without the GameStart scene. The version and start button show, the title BGM
 * plays on one channel, and Unity logging is off.
 */
using System.Linq;
using TelvaBex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void ReleaseStartGoesThroughCommonToTitle()
        {
            using var run = new Run();
            run.Do("wait 5");
            Assert.Equal("Title", SceneManager.GetActiveScene().name);
            Assert.True(SceneManager.GetSceneByName("Common").isLoaded);
            Assert.False(SceneManager.GetSceneByName("GameStart").isLoaded);
            var screen = run.Show();
            Assert.Contains("Ver. 1.0.0", screen);
            Assert.Contains("StartButton", screen);
            Assert.True(BGMPlayer.Instance.IsPlaying());
            // At least one child channel of the BGM player must be playing the clip named
            // BGMTittle.
            Assert.Contains(BGMPlayer.Instance.transform.Cast<Transform>(), channel =>
                channel.GetComponent<AudioSource>().isPlaying && channel.GetComponent<AudioSource>().clip.name == "BGMTittle");
            Assert.False(Debug.unityLogger.logEnabled);
        }
    }
}
