/*
 * Keeps a stack of the scene names layered above the common scene and mirrors each push and pop
 * into SceneSequencer. It reports the top scene to Firebase Analytics as the current screen. Start
 * seeds the stack with the scenes already loaded. PushScene and PopScene add or remove one scene,
 * and SceneListStack replaces the whole stack with a SceneList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
namespace TelvaBex.CalnoTor
{
    public class SceneStacker : SingletonMonoBehaviour<SceneStacker>
    {
        /// <summary>
        /// The top of the stack is the most recently added scene, and Start pushes in load order,
        /// so the last loaded scene ends up on top.
        /// </summary>
        private Stack<string> sceneStack = new Stack<string>();

        protected override void Awake()
        {
            base.Awake();
        }

        private void Start()
        {
            var count = SceneManager.sceneCount;
            for (int i = 0; i < count; i++)
            {
                var sceneName = SceneManager.GetSceneAt(i).name;
                // The common scene and GameStart are left out so that pops from this stack do not
                // unload them.
                if (SceneSequencer.CommonSceneName != sceneName && sceneName != "GameStart")
                {
                    Debug.LogFormat("Add_SceneName:{0}", sceneName);
                    sceneStack.Push(sceneName);
                }
            }
        }

        public void PushScene(string scenePath)
        {
            Debug.LogFormat("AddScene-{0}", scenePath);
            sceneStack.Push(scenePath);
            SceneSequencer.AddScene(scenePath);

            FirebaseAnalyticsTracker.SetCurrentScreen(scenePath);
        }

        public void PopScene()
        {
            if (sceneStack.Count <= 0)
            {
                return;
            }
            string path = sceneStack.Pop();
            Debug.LogFormat("RemoveScene-{0}", path);
            SceneSequencer.RemoveScene(path);

            if (sceneStack.Count > 0)
            {
                FirebaseAnalyticsTracker.SetCurrentScreen(sceneStack.Peek());
            }
        }

        public void SceneListStack(SceneList sceneList)
        {
            // A request made while a load is running is dropped, not queued.
            if (SceneSequencer.Instance.IsLoading)
            {
                return;
            }
            StartCoroutine(PopSceneLoadWait(sceneList));
        }

        private IEnumerator PopSceneLoadWait(SceneList sceneList)
        {
            // Count is read first because each Pop shrinks it, and every stacked scene is removed,
            // each after the current load finishes.
            var sceneCount = sceneStack.Count;
            for (int i = 0; i < sceneCount; i++)
            {
                while (SceneSequencer.Instance.IsLoading)
                {
                    yield return null;
                }
                string path = sceneStack.Pop();
                Debug.LogFormat("RemoveScene-{0}", path);
                SceneSequencer.RemoveScene(path);
            }

            // Waits for the last removal to finish before stacking the new list.
            while (SceneSequencer.Instance.IsLoading)
            {
                yield return null;
            }

            var count = sceneList.ScenePaths.Count;

            for (int i = 0; i < count; ++i)
            {
                var path = sceneList.ScenePaths[i];
                sceneStack.Push(path);
                Debug.Log(path);
            }

            // Paths are pushed in list order, so the last path in the SceneList is reported before
            // the scene change starts.
            if (sceneStack.Count > 0)
            {
                FirebaseAnalyticsTracker.SetCurrentScreen(sceneStack.Peek());
            }

            SceneSequencer.instance.StartChangeScene(sceneList);
        }
    }
}
