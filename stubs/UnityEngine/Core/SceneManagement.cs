// Stand-in for UnityEngine.SceneManagement (Unity engine): SceneManager, Scene and LoadSceneMode.
// A scene's content comes from the builder the host registered under its name (Engine.RegisterScene).
// Loading: progress reaches 0.9 after at least one frame and holds there while allowSceneActivation
// is false; activation runs the builder, then Awake/OnEnable for the new objects, then isDone.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    // One loaded scene: its root objects in order.
    internal sealed class SceneData
    {
        internal readonly string name;
        internal readonly List<GameObject> roots = new List<GameObject>();
        internal bool loaded;

        internal SceneData(string name)
        {
            this.name = name;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    /// <summary>
    /// Offers only name and isLoaded; Unity's Scene also has IsValid, buildIndex, path and
    /// GetRootGameObjects.
    /// </summary>
    public struct Scene
    {
        internal readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name
        {
            get { return data?.name; }
        }

        public bool isLoaded
        {
            get { return data != null && data.loaded; }
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return ReferenceEquals(a.data, b.data);
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return !ReferenceEquals(a.data, b.data);
        }

        public override bool Equals(object other)
        {
            return other is Scene s && s == this;
        }

        public override int GetHashCode()
        {
            return data == null ? 0 : data.GetHashCode();
        }
    }

    /// <summary>
    /// Scenes load only through LoadSceneAsync here; Unity's SceneManager also has the synchronous
    /// LoadScene.
    /// </summary>
    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        private static readonly List<SceneData> scenes = new List<SceneData>();
        private static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        private static SceneData active;
        private static SceneData building;
        private static SceneData dontDestroy;

        /// <summary>
        /// Only sceneUnloaded is raised here; Unity's SceneManager also raises sceneLoaded and
        /// activeSceneChanged.
        /// </summary>
        public static event UnityAction<Scene> sceneUnloaded;

        // Loaded scenes only: the hidden DontDestroyOnLoad scene is left out.
        public static int sceneCount
        {
            get { return scenes.Count; }
        }

        public static Scene GetActiveScene()
        {
            return new Scene(active);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || !scenes.Contains(scene.data))
            {
                return false;
            }
            active = scene.data;
            return true;
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(scenes[index]);
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(scenes.Find(s => s.name == name));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!Builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var operation = new AsyncOperation { sceneName = sceneName, mode = mode };
            operations.Add(operation);
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            // Unity refuses to unload the last loaded scene, but here the only scene can be
            // unloaded, which leaves no active scene.
            if (scenes.Find(s => s.name == sceneName) == null)
            {
                Debug.LogError("Scene to unload is invalid: " + sceneName);
                return null;
            }
            var operation = new AsyncOperation { sceneName = sceneName, unload = true };
            operations.Add(operation);
            return operation;
        }

        internal static void ResetState()
        {
            scenes.Clear();
            operations.Clear();
            active = null;
            building = null;
            dontDestroy = null;
            sceneUnloaded = null;
        }

        internal static IEnumerable<SceneData> AllScenes()
        {
            foreach (var scene in scenes.ToArray())
            {
                yield return scene;
            }
            if (dontDestroy != null)
            {
                yield return dontDestroy;
            }
        }

        internal static SceneData DontDestroy()
        {
            return dontDestroy ?? (dontDestroy = new SceneData("DontDestroyOnLoad") { loaded = true });
        }

        internal static SceneData SceneForNewObjects()
        {
            if (building != null)
            {
                return building;
            }
            if (active == null)
            {
                active = new SceneData("Untitled") { loaded = true };
                scenes.Add(active);
            }
            return active;
        }

        // Once per frame, in request order; a load held at 0.9 holds back the later requests.
        internal static void ProcessOperations()
        {
            while (operations.Count > 0)
            {
                var operation = operations[0];
                if (operation.startFrame >= Time.frameCount)
                {
                    return;
                }
                if (operation.unload)
                {
                    operations.RemoveAt(0);
                    Unload(scenes.Find(s => s.name == operation.sceneName));
                    operation.progress = 1f;
                    operation.isDone = true;
                    continue;
                }
                operation.progress = 0.9f;
                if (!operation.allowSceneActivation)
                {
                    return;
                }
                operations.RemoveAt(0);
                Activate(operation);
            }
        }

        // Runs the builder inside the new scene, then wakes its objects.
        internal static void Activate(AsyncOperation operation)
        {
            operations.Remove(operation);
            if (operation.mode == LoadSceneMode.Single)
            {
                foreach (var old in scenes.ToArray())
                {
                    Unload(old);
                }
            }
            var scene = new SceneData(operation.sceneName);
            scenes.Add(scene);
            var outer = building;
            building = scene;
            try
            {
                Builders[operation.sceneName]();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                building = outer;
            }
            scene.loaded = true;
            if (active == null || operation.mode == LoadSceneMode.Single)
            {
                active = scene;
            }
            foreach (var root in scene.roots.ToArray())
            {
                Engine.Sync(root);
            }
            operation.progress = 1f;
            operation.isDone = true;
        }

        // Destroys the scene's objects and raises sceneUnloaded; another scene becomes active.
        private static void Unload(SceneData scene)
        {
            if (scene == null || !scenes.Contains(scene))
            {
                return;
            }
            foreach (var root in scene.roots.ToArray())
            {
                Engine.DestroyNow(root);
            }
            scene.loaded = false;
            scenes.Remove(scene);
            if (active == scene)
            {
                active = scenes.Count > 0 ? scenes[0] : null;
            }
            if (sceneUnloaded != null)
            {
                foreach (UnityAction<Scene> handler in sceneUnloaded.GetInvocationList())
                {
                    try
                    {
                        handler(new Scene(scene));
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }
}
