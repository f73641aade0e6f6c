/*
 * Times scene loads and tracks their progress for logging. StartLoad starts a stopwatch for one
 * scene, BeforeActivation and AfterActivation measure a span between them in milliseconds and
 * frames, and StopLoad writes a one-line log and records the total time under the scene name.
 * Progress values are kept per scene name and averaged by GetTotalProgress. The stopwatches,
 * builders and currentSceneName are shared, so one load is timed at a time and StartLoad must come
 * first.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace TelvaBex
{
    public class SceneLoadTracker
    {
        //====================================================
        //  private、protected
        //====================================================

        private string currentSceneName = string.Empty;
        /// <summary>
        /// Times the whole load from StartLoad to StopLoad.
        /// </summary>
        private Stopwatch stopwatch = new Stopwatch();

        /// <summary>
        /// Times only the span between BeforeActivation and AfterActivation.
        /// </summary>
        private Stopwatch stopwatchActivation = new Stopwatch();
        private int beforeActivationFrame;
        private StringBuilder stringBuilder = new StringBuilder();
        private StringBuilder stringBuilderActivation = new StringBuilder();

        private Dictionary<string, long> loadTimes = new Dictionary<string, long>();
        private Dictionary<string, float> progresses = new Dictionary<string, float>();


        //====================================================
        //  external、public
        //====================================================

        //====================================================
        //  ロード計測
        //====================================================
        public void StartLoad(string sceneName)
        {
            currentSceneName = sceneName;

            // Both logs are cleared here, so GetLog returns only the most recent load.
            stringBuilder.Length = 0;
            stringBuilderActivation.Length = 0;

            stopwatch.Reset();
            stopwatch.Start();
        }

        public void BeforeActivation()
        {
            //  フレーム数を確認するために格納
            beforeActivationFrame = UnityEngine.Time.frameCount;

            stopwatchActivation.Reset();
            stopwatchActivation.Start();            
        }

        public void AfterActivation()
        {
            stopwatchActivation.Stop();
            var afterActivationFrame = UnityEngine.Time.frameCount;

            // For example, frameCount 100 before and 103 after gives "3 frame"; this text is
            // appended to the main log by StopLoad.
            stringBuilderActivation.AppendFormat("(BeforeActivation: {0} ms, {1} frame)", stopwatchActivation.ElapsedMilliseconds, afterActivationFrame - beforeActivationFrame);
        }

        public void StopLoad()
        {
            stopwatch.Stop();

            stringBuilder.AppendFormat("LoadScene: '{0}', {1} ms {2}", 
                currentSceneName, stopwatch.ElapsedMilliseconds, stringBuilderActivation.ToString());

            // Replaces any earlier time recorded for the same scene name.
            UpdateLoadTime(currentSceneName, stopwatch.ElapsedMilliseconds);
        }

        public string GetLog()
        {
            return stringBuilder.ToString();
        }

        public void UpdateLoadTime(string sceneName, long time)
        {
            if(!loadTimes.ContainsKey(sceneName))
            {
                // The add-then-assign always ends with time stored, so the effect is a plain set.
                loadTimes.Add(sceneName, 0);
            }
            loadTimes[sceneName] = time;
        }

        public long GetLoadTime(string sceneName)
        {
            if(loadTimes.ContainsKey(sceneName))
            {
                return loadTimes[sceneName];
            }
            //  見つからない
            return -1;
        }

        public void ClearLoadTimes()
        {
            loadTimes.Clear();
        }


        //====================================================
        //  ロード進行状況
        //====================================================
        public void InitProgress(string sceneName)
        {
            // An existing entry keeps its value; only a new name starts at 0.
            if(!progresses.ContainsKey(sceneName))
            {
                progresses.Add(sceneName, 0.0f);
            }
        }

        public void UpdateProgress(float progress)
        {
            // Writes under the name set by the last StartLoad; before any StartLoad that is the
            // empty string.
            if(!progresses.ContainsKey(currentSceneName))
            {
                progresses.Add(currentSceneName, 0.0f);
            }
            progresses[currentSceneName] = progress;
        }

        public float GetProgress(string sceneName)
        {
            if(progresses.ContainsKey(sceneName))
            {
                return progresses[sceneName];
            }

            return 0.0f;
        }

        public float GetTotalProgress()
        {
            // Returns 0 on an empty map instead of dividing by zero.
            if(progresses.Count == 0)
            {
                return 0.0f;
            }

            float totalProgress = 0.0f;

            foreach(var value in progresses.Values)
            {
                totalProgress += value;
            }

            // For example, two scenes at 0.9 and 0.0 give 0.45.
            return (totalProgress / progresses.Count);
        }

        public void ClearProgresses()
        {
            progresses.Clear();
        }

    }
}
