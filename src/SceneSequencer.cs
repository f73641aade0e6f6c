/*
 * Runs a scene change as one coroutine: it fades the screen out, unloads the previous scenes
 * except those on the keep list (Common by default), loads each scene of the target SceneList
 * additively, makes the first one active and fades back in. Static events and the
 * OnDestroyedScenes and OnStartedScenes actions let other code hook each stage, and IsLoading
 * rejects a second change while one runs. Timing and progress go through a SceneLoadTracker, and
 * debug-build log lines collect in a static builder until OutputLog flushes them. AddScene and
 * RemoveScene load or unload a single scene outside this sequence.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Text;
using System;
using System.Diagnostics;

namespace TelvaBex
{
    public class SceneSequencer : SingletonMonoBehaviour<SceneSequencer>
    {
        public delegate void OnBeforeLoadSceneCallback();
        public delegate void OnAfterLoadSceneCallback(Scene scene);

        public static event OnBeforeLoadSceneCallback OnBeforeLoadScene;
        public static event OnAfterLoadSceneCallback OnAfterLoadScene;
        /// <summary>
        /// Forwards subscriptions straight to SceneManager.sceneUnloaded, so it fires for every
        /// unload, including those made through RemoveScene.
        /// </summary>
        public static event UnityEngine.Events.UnityAction<Scene> OnSceneUnloaded
        {
            add { SceneManager.sceneUnloaded += value; }
            remove { SceneManager.sceneUnloaded -= value; }
        }

        //  コモンを定義
        public static readonly string CommonSceneName = "Common";
        public static readonly string CommonScenePath = "Assets/TelvaBex/Scenes/Common/Common.unity";

        //  外部に公開する引数
        public SceneList titleScene;                                // OpeningからTitleに移動するときに利用する
        [SerializeField]
        private Camera loadingCamera;
        public System.Action OnDestroyedScenes;
        public System.Action OnStartedScenes;
        public static event System.Action OnFadeInFinished;

        //  LoadScene用変数
        private List<string> nextSceneNames;                        //  現在ロード中のシーン名(ターゲット)
        /// <summary>
        /// Scenes named here are skipped by both the unload and the load loops and count as already
        /// present.
        /// </summary>
        private List<string> dontDestroySceneList;                  //  リストにあるシーンは破棄しない
        private SceneList targetSceneList;
        /// <summary>
        /// Between changes, the names of the scenes from the last target list; during a load they
        /// are replaced before the new scenes finish loading.
        /// </summary>
        public List<string> CurrentSceneNames {get; private set;}   //  現在のシーン名
        public List<string> PrevSceneNames {get; private set;}      //  直前ロードしていたシーン名
        public bool IsLoading {get; private set;}

        public SceneList CurrenSceneList {get; private set;}        //  現在のシーンリスト
        public SceneList PrevTargetSceneList {get; private set;}    //  ひとつ前のシーンリスト


        //  計測処理
        private Stopwatch stopwatch;
        private SceneLoadTracker sceneLoadTracker = new SceneLoadTracker();
        private StringBuilder stringBuilder = new StringBuilder();

        //======================================================================
        //  外部から利用する処理
        //======================================================================

        static public string ToSceneFullName(string scenePath)
        {
            // Replace removes every match in the string, e.g.
            // "Assets/TelvaBex/Scenes/Common/Common.unity" becomes
            // "TelvaBex/Scenes/Common/Common".
            var str = scenePath.Replace("Assets/", string.Empty);
            return str.Replace(".unity", string.Empty);
        }

        static public string ToSceneName(string scenePath)
        {
            var fullName = ToSceneFullName(scenePath);
            // Keeps the text after the last '/', e.g. "Common"; with no slash, LastIndexOf returns
            // -1 and the whole string is kept.
            return fullName.Substring(fullName.LastIndexOf('/') + 1);
        }

        static public void AddScene(string scenePath)
        {
            var sequencer = SingletonMonoBehaviour<SceneSequencer>.Instance;
            // Loads with held activation and flushes the log; it does not set IsLoading or change
            // CurrentSceneNames.
            sequencer.StartLoadAddScene(ToSceneName(scenePath));
        }

        static public void RemoveScene(string scenePath)
        {
            var sceneName = ToSceneName(scenePath); 

            LogFormat("UnloadScene:  '{0}'", sceneName);
            OutputLog();

            // The unload is started but not awaited, and CurrentSceneNames is not updated.
            SceneManager.UnloadSceneAsync(sceneName);
        }


        static public bool IsBelongActiveScene(GameObject obj)
        {
            // Compares scene names only.
            return (SceneManager.GetActiveScene().name == obj.scene.name);
        }

        // マルチAudioListener解消
        static public void ResolveMultipleAudioListener()
        {
            // Camera.allCameras lists enabled cameras; listeners are disabled on every one outside
            // the active scene and left alone in it.
            foreach (var cam in Camera.allCameras)
            {
                if (!IsBelongActiveScene(cam.gameObject))
                {
                    var listener = cam.GetComponent<AudioListener>();
                    if (listener)
                    {
                        listener.enabled = false;
                    }
                }
            }
        }

        static private readonly string LogPrefix = "<Scene> ";
        static StringBuilder logStackBuilder = new StringBuilder();
        static public void LogFormat(string format, params object[] args)
        {
            // In non-debug builds, log lines are dropped rather than batched.
            if(!UnityEngine.Debug.isDebugBuild)
            {
                return;
            }

            // The text is parsed as a format string, so literal braces must be doubled. GameStarter
            // and LoadAddScene pass GetLog output this way.
            logStackBuilder.AppendFormat(LogPrefix + format + "\n", args);
        }

        static public void OutputLog()
        {
            if(logStackBuilder.Length > 0)
            {
                UnityEngine.Debug.Log(logStackBuilder.ToString());
                // The builder is cleared after each flush, so each line is printed once.
                logStackBuilder.Length = 0;
            }
        }

        static public void LogErrorFormat(string format, params object[] args)
        {
            // Errors are logged immediately and in every build, bypassing the batch.
            UnityEngine.Debug.LogErrorFormat(LogPrefix + format, args);
        }

        public bool IsDontDestroyScene(string sceneName)
        {
            // Matches whole names exactly.
            return dontDestroySceneList.Exists(name => name == sceneName);
        }

        public void AddDontDestroyScene(string sceneName)
        {
            // The Exists check keeps the list free of duplicates.
            if(!dontDestroySceneList.Exists(name => name == sceneName))
            {
                dontDestroySceneList.Add(sceneName);
            }
        }

        public void RemoveDontDestroyScene(string sceneName)
        {
            var index = dontDestroySceneList.FindIndex(name => name == sceneName);
            if(index >= 0)
            {
                dontDestroySceneList.RemoveAt(index);
            }
        }


        //－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－
        //  シーン改変ツール用
        public SceneList TargetSceneList 
        {
            get
            {
                return targetSceneList;
            }
        }


        //－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－
        //  ロード計測用

        // 現在のロード総合進捗度（各シーンの平均進捗）(0 - 1)
        public float TotalProgress
        {
            get 
            {
                return sceneLoadTracker.GetTotalProgress();
            }
        }

        protected override void Awake()
        {
            base.Awake();

            CurrentSceneNames = new List<string>();
            // Stays null until the first scene change copies CurrentSceneNames into it.
            PrevSceneNames = null;
            IsLoading = false;

            dontDestroySceneList = new List<string>();
            // Common is on the keep list from the start, so it is never unloaded or reloaded by a
            // change.
            dontDestroySceneList.Add(CommonSceneName);
            
            stopwatch = new Stopwatch();

        }


        //
        //      内部・外部から読む関数
        //
        public void StartChangeScene(SceneList sceneList)
        {
            // StartChangeScene and StartTitle differ only in which list they set before starting
            // the change.
            targetSceneList = sceneList;
            
            StartChangeSceneInner();
        }


        public void StartTitle()
        {
            targetSceneList = this.titleScene;

            StartChangeSceneInner();
        }


    
        //
        //      内部用メソッド
        //
        private void StartChangeSceneInner()
        {
            // LoadScene sets IsLoading before its first yield, and StartCoroutine runs it that far
            // at once, so a second call in the same frame is already rejected.
            if (IsLoading)
            {
                LogErrorFormat("SceneSequencer::StartChangeScene Now loading");
                return;
            }

            var loader = LoadScene();
            StartCoroutine(loader);
        }




        private void UpdateNextSceneNames(SceneList sceneList)
        {
            // A null list leaves nextSceneNames empty, so the change unloads the old scenes and
            // loads nothing.
            if(sceneList == null)
            {
                UnityEngine.Debug.LogError("SceneList is Null");
                nextSceneNames = new List<string>();
                return;
            }

            nextSceneNames = new List<string>();
            for (var i = 0; i < sceneList.ScenePaths.Count; ++i)
            {
                var name = ToSceneName(sceneList.ScenePaths[i]);
                nextSceneNames.Add(name);
            }
        }


        private IEnumerator LoadScene()
        {
            // Cleared only after the new scenes are loaded and the OnStartedScenes actions have
            // run.
            IsLoading = true;

            // シーンの変更が開始された
            if (OnBeforeLoadScene != null)
            {
                OnBeforeLoadScene();
            }

            // フェードアウトをし終わるまで待つ
            TransitionScreen.Instance.StartFadeOut();
            // Polls at each frame end until TransitionScreen reports the fade-out finished.
            while (!TransitionScreen.Instance.finished)
            {
                yield return new WaitForEndOfFrame();
            }

            // ローディングアニメーション開始
            TransitionScreen.Instance.StartLoadingAnimation();

            if(loadingCamera)
            {
                loadingCamera.enabled = true;
            }

            Stopwatch totalStopwatch = new Stopwatch();
            totalStopwatch.Start();


            // ロード状態に入る前のSceneをリストアップする
            // ※現在のSceneが不明な時（最初に起動するScene時は全てのSceneを削除）
            if(CurrentSceneNames.Count == 0)
            {
                // On the first change CurrentSceneNames is empty, so every loaded scene outside
                // the keep list, such as the scene the game started in, is collected for
                // unloading.
                for (var i = 0; i < SceneManager.sceneCount; ++i)
                {
                    var scene = SceneManager.GetSceneAt(i);

                    // ロードされていないなら飛ばす。
                    if(scene.isLoaded == false)
                    {
                        continue;
                    }

                    // Common（最後まで残すScene）なら飛ばす
                    if (IsDontDestroyScene(scene.name))
                    {
                        continue;
                    }

                    CurrentSceneNames.Add(scene.name);
                }
            }
            
            //  永続データを使ってる場合は保存しておくメソッドを呼び出す
            if(OnDestroyedScenes != null)
            {
                OnDestroyedScenes();
            }

            // Sceneを捨てる前に"Before"のSceneリストにコピーする。
            PrevSceneNames = new List<string>(CurrentSceneNames);

            if(PrevSceneNames != null)
            {
                for (var i = 0; i < PrevSceneNames.Count; ++i)
                {
                    var sceneName = PrevSceneNames[i];

                    // Common（最後まで残すScene）なら飛ばす
                    if (IsDontDestroyScene(sceneName))
                    {
                        continue;
                    }

                    LogFormat("UnloadScene: '{0}'", sceneName);
                    // Waits for each unload before starting the next one.
                    yield return SceneManager.UnloadSceneAsync(sceneName);
                }

                yield return new WaitForEndOfFrame();
            }


            if(UnityEngine.Debug.isDebugBuild)
            {
                //  プロファイル情報
                stringBuilder.Length = 0; 
                // Memory figures are shown in MB with percentages, e.g. 50 MB used of a 100 MB
                // heap reads "50.0%".
                var profMonoUsed = (float)UnityEngine.Profiling.Profiler.GetMonoUsedSizeLong();
                var profMonoHeap = (float)UnityEngine.Profiling.Profiler.GetMonoHeapSizeLong();
                var profAllocated = (float)UnityEngine.Profiling.Profiler.GetTotalAllocatedMemoryLong();
                var profReserverd = (float)UnityEngine.Profiling.Profiler.GetTotalReservedMemoryLong();
                stringBuilder.AppendFormat(  "mono: {0:f1} / {1:f1} MB ({2:f1}%)\ntotal: {3:f1} / {4:f1} MB ({5:f1}%)\n", 
                                            profMonoUsed / (1024f * 1024f), profMonoHeap / (1024f * 1024f), (profMonoUsed / profMonoHeap) * 100f,
                                            profAllocated / (1024f * 1024f), profReserverd / (1024f * 1024f), (profAllocated / profReserverd) * 100f);

                UnityEngine.Debug.Log(stringBuilder.ToString());
            }


            // 次に開くシーンの設定
            UpdateNextSceneNames(this.targetSceneList);
            // Replaced with the target names before loading, so during the load CurrentSceneNames
            // names the scenes being loaded.
            CurrentSceneNames = new List<string>(nextSceneNames);

            // 直前に開いていたシーンのリストを保存しておく
            PrevTargetSceneList = this.CurrenSceneList;
            CurrenSceneList = this.targetSceneList;
            


            for (var i = 0; i < CurrentSceneNames.Count; ++i)
            {
                var sceneName = CurrentSceneNames[i];

                // Common（最後まで残すScene）なら飛ばす
                if (IsDontDestroyScene(sceneName))
                {
                    continue;
                }

                // Progress entries exist only for scenes that will actually load, so TotalProgress
                // averages over those alone.
                sceneLoadTracker.InitProgress(sceneName);
            }


            // 新しいSceneをロードする
            for (var i = 0; i < CurrentSceneNames.Count; ++i)
            {
                var sceneName = CurrentSceneNames[i];

                // Common（最後まで残すScene）なら飛ばす
                if (IsDontDestroyScene(sceneName))
                {
                    // A kept scene is recorded with a load time of 0 and is not reloaded.
                    sceneLoadTracker.UpdateLoadTime(sceneName, 0);
                    continue;
                }


                // Each scene finishes loading before the next one starts.
                yield return StartCoroutine(LoadAddScene(sceneName));

                var scene = SceneManager.GetSceneByName(sceneName);

                // アクティブSceneの入れ替え
                if (i == 0 && scene != SceneManager.GetActiveScene())
                {
                    // Only the first entry of the list can become active, e.g. a list [Main, UI]
                    // makes Main the active scene.
                    SceneManager.SetActiveScene(scene);
                }

                // Sceneのロードが完了した
                if (OnAfterLoadScene != null)
                {
                    // Fires once per loaded scene, in list order, after any change of active
                    // scene.
                    OnAfterLoadScene(scene);
                }
            }


            // 少し待つ
            yield return new WaitForSecondsRealtime(0.1f);

            // ローディングアニメーション終了
            TransitionScreen.Instance.StopLoadingAnimation();


            if (loadingCamera)
            {
                loadingCamera.enabled = false;
            }
            

            // Sceneの開始
            if(OnStartedScenes != null)
            {
                // Measures only how long the OnStartedScenes handlers take.
                stopwatch.Reset();
                stopwatch.Start();

                OnStartedScenes();

                stopwatch.Stop();
                LogFormat("OnStartedScenes = {0} ms", stopwatch.ElapsedMilliseconds);
            }

            totalStopwatch.Stop();
            LogFormat("TotalLoadTime = {0} ms", totalStopwatch.ElapsedMilliseconds);
            // Flushes every batched line from this change, including those of each LoadAddScene.
            OutputLog();

            // Progress is reset, so TotalProgress reads 0 after the change; recorded load times
            // are kept.
            sceneLoadTracker.ClearProgresses();

            // フェードインの開始
            IsLoading = false;

            // IsLoading is already false, so a new change can start during this fade-in; the
            // event's current handlers are passed as one delegate, which is null when nothing is
            // subscribed.
            TransitionScreen.Instance.StartFadeIn(0, OnFadeInFinished);
        }


        public void StartLoadAddScene(string sceneName)
        {
            // Uses held activation, like a full change, but flushes its log immediately.
            var loadSceneCoroutine = LoadAddScene(sceneName, false, true);
            StartCoroutine(loadSceneCoroutine);
        }


        private IEnumerator LoadAddScene(string sceneName, bool allowSceneActivation = false, bool outputLog = false)
        {
            System.Action beforeActivation = () => 
            {
                sceneLoadTracker.BeforeActivation();
            };

            System.Action afterActivation = () => 
            {
                sceneLoadTracker.AfterActivation();
            };

            System.Action<float> onProgress = (progress) => 
            {
                sceneLoadTracker.UpdateProgress(progress);
            };


            // Resets the shared tracker for this scene, so its progress and timing replace those
            // of any earlier load.
            sceneLoadTracker.StartLoad(sceneName);

            AsyncOperation loadAsync = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

            if(allowSceneActivation)
            {
                // This path reports no progress and no activation timing, so the log line ends
                // without the activation part.
                yield return loadAsync;
            }
            else
            {
                // allowSceneActivation = falseの状態でロードが終わった時（アクティブ化が行われる直前）
                if(beforeActivation != null)
                {
                    beforeActivation();
                }

                // With activation held, Unity stops the load at progress 0.9, so the loop below
                // waits for that value and reports progress below 0.9.
                loadAsync.allowSceneActivation = false;

                while(loadAsync.progress < 0.9f)
                {
                    // ロード進捗率（アクティブ化が行われる前）
                    if(onProgress != null)
                    {
                        onProgress(loadAsync.progress);
                    }

                    yield return null;
                }

                // The span timed since BeforeActivation covers loading up to 0.9, not the
                // activation itself.
                loadAsync.allowSceneActivation = true;

                // アクティブ化が行われた後
                if(afterActivation != null)
                {
                    afterActivation();
                }

                // Activation can take several frames, so this waits for the whole operation to
                // finish.
                yield return new WaitUntil(() => loadAsync.isDone);

                // ロード進捗率（アクティブ化した後）
                if(onProgress != null)
                {
                    // After isDone, progress is set to exactly 1, since the loop above stopped
                    // before reaching it.
                    onProgress(1.0f);
                }
            }

            sceneLoadTracker.StopLoad();

            // The tracker's line joins the batch; when outputLog is false it is printed by
            // LoadScene's later flush.
            LogFormat(sceneLoadTracker.GetLog());
            if(outputLog)
            {
                OutputLog();
            }

        }


    }
}
