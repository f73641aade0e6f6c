// The host's handle on the engine stand-in (no Unity counterpart): reset, scene builders ("build
// settings"), prefab templates, the frame loop and the lifecycle calls that Unity makes by name.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static int Generation;
        internal static GameObject ConstructingFor;

        private static readonly List<Object> toDestroy = new List<Object>();
        private static readonly List<string> errors = new List<string>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // Errors and exceptions logged since the last Reset, whether or not logging is enabled.
        public static int ErrorCount
        {
            get { return errors.Count; }
        }

        // Their messages, for a failing test to show.
        public static IReadOnlyList<string> Errors
        {
            get { return errors; }
        }

        // A fresh engine: no scenes or objects (earlier ones now compare equal to null), time 0 and
        // random seed 0, so a run repeats. Registered scene builders stay.
        public static void Reset(string persistentDataPath)
        {
            Generation++;
            toDestroy.Clear();
            errors.Clear();
            Coroutine.All.Clear();
            SceneManager.ResetState();
            Time.ResetState();
            Random.InitState(0);
            Screen.ResetState();
            Input.ResetState();
            LayerMask.ResetState();
            Debug.ResetState();
            Application.ResetState(persistentDataPath);
            Resources.ResetState();
            ScreenCapture.ResetState();
            PlayerPrefs.Load(persistentDataPath);
            Physics2D.ResetState();
            GUI.ResetState();
            EventSystem.ResetState();
            DG.Tweening.DOTween.ResetState();
            Firebase.Analytics.FirebaseAnalytics.ResetState();
        }

        public static void RegisterScene(string name, Action build)
        {
            SceneManager.Builders[name] = build;
        }

        // Loads the first scene of the build at once, as the player does at launch.
        public static void LoadFirstScene(string name)
        {
            var operation = SceneManager.LoadSceneAsync(name, LoadSceneMode.Single);
            if (operation != null)
            {
                SceneManager.Activate(operation);
            }
        }

        public static void SetLayer(int index, string name)
        {
            LayerMask.Names[index] = name;
        }

        // A template object: in no scene, never awakened, updated or found; children likewise.
        public static GameObject CreatePrefab(string name, Transform parent = null)
        {
            var go = new GameObject(typeof(Transform), name);
            if ((object)parent != null)
            {
                go.transformComponent.parentT = parent;
                parent.children.Add(go.transformComponent);
            }
            return go;
        }

        // One frame of dt seconds of game time.
        public static void Step(float dt)
        {
            Time.Advance(dt);
            Input.Advance();
            SceneManager.ProcessOperations();
            Resources.ProcessRequests();
            RunStarts();
            Hook(Physics2D.Step);
            // Update goes to behaviours in hierarchy order, scene by scene, a fixed order, while
            // Unity promises no order between objects beyond its script execution order settings,
            // which this loop does not read.
            foreach (var behaviour in Enabled(true))
            {
                if (IsLive(behaviour) && behaviour.enabledFlag)
                {
                    Call(behaviour, "Update", null);
                }
            }
            Coroutine.Pass(false);
            Hook(Camera.RenderStep);
            Hook(GUI.BeginPass);
            // OnGUI is called once per frame here, with no separate events, while Unity may call
            // it several times a frame, once for each GUI event such as layout and repaint.
            foreach (var behaviour in Enabled(true))
            {
                if (IsLive(behaviour) && behaviour.enabledFlag)
                {
                    Call(behaviour, "OnGUI", null);
                }
            }
            Hook(GUI.EndPass);
            Coroutine.Pass(true);
            ScreenCapture.WritePending();
            // Unity destroys objects after the Update loop and before rendering, but here objects
            // destroyed during Update are not flagged destroyed until this loop, so they still
            // exist for Camera.RenderStep and OnGUI in the same frame; destroys queued by
            // OnDisable or OnDestroy are taken as a further batch in this frame.
            while (toDestroy.Count > 0)
            {
                var batch = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (var obj in batch)
                {
                    DestroyNow(obj);
                }
            }
        }

        // Start for every enabled behaviour that has not started, again for any made meanwhile.
        private static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var pending = Enabled(false);
                if (pending.Count == 0)
                {
                    return;
                }
                foreach (var behaviour in pending)
                {
                    if (IsLive(behaviour) && behaviour.enabledFlag && !behaviour.startCalled)
                    {
                        behaviour.startCalled = true;
                        Call(behaviour, "Start", null);
                    }
                }
            }
        }

        // The enabled behaviours of live objects in hierarchy order, those started or not yet.
        private static List<Behaviour> Enabled(bool started)
        {
            var list = new List<Behaviour>();
            foreach (var go in ActiveObjects())
            {
                foreach (var component in go.components)
                {
                    if (component is Behaviour b && b.enabledFlag && b.enableCalled && b.startCalled == started)
                    {
                        list.Add(b);
                    }
                }
            }
            return list;
        }

        private static void Hook(Action hook)
        {
            try
            {
                hook();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // Active-in-hierarchy objects of the loaded scenes, then DontDestroyOnLoad, in hierarchy order.
        public static IEnumerable<GameObject> ActiveObjects()
        {
            var list = new List<GameObject>();
            foreach (var scene in SceneManager.AllScenes())
            {
                if (scene.loaded)
                {
                    foreach (var root in scene.roots)
                    {
                        CollectActive(root, list);
                    }
                }
            }
            return list;
        }

        private static void CollectActive(GameObject go, List<GameObject> list)
        {
            if (!go.activeSelfFlag)
            {
                return;
            }
            list.Add(go);
            foreach (var child in go.transformComponent.children)
            {
                CollectActive(child.go, list);
            }
        }

        internal static IEnumerable<T> Live<T>() where T : Component
        {
            var list = new List<T>();
            foreach (var go in ActiveObjects())
            {
                foreach (var component in go.components)
                {
                    if (component is T t)
                    {
                        list.Add(t);
                    }
                }
            }
            return list;
        }

        public static void SendToAll(string method, object arg)
        {
            foreach (var go in ActiveObjects())
            {
                if (!Object.IsNull(go))
                {
                    Send(go.transformComponent, method, arg);
                }
            }
        }

        // Calls the method by name on every behaviour of target's object.
        internal static void Send(Component target, string method, object arg = null)
        {
            foreach (var component in target.go.components.ToArray())
            {
                if (component is Behaviour behaviour && !Object.IsNull(behaviour))
                {
                    Call(behaviour, method, arg);
                }
            }
        }

        // The most-derived declaration, public or not, with 0 or 1 parameter; exceptions are logged.
        private static void Call(Behaviour target, string method, object arg)
        {
            var type = target.GetType();
            if (!methods.TryGetValue((type, method), out var info))
            {
                for (var t = type; t != null && info == null; t = t.BaseType)
                {
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == method && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters)
                        {
                            info = m;
                            break;
                        }
                    }
                }
                methods[(type, method)] = info;
            }
            if (info == null)
            {
                return;
            }
            try
            {
                var parameters = info.GetParameters();
                object[] args = null;
                if (parameters.Length == 1)
                {
                    var parameterType = parameters[0].ParameterType;
                    args = new[] { arg ?? (parameterType.IsValueType ? Activator.CreateInstance(parameterType) : null) };
                }
                info.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void RecordError(string message)
        {
            errors.Add(message);
        }

        // Live: active in a loaded scene (not a template, not in a scene still being built).
        internal static bool IsLive(GameObject go)
        {
            if (Object.IsNull(go) || !go.activeInHierarchy)
            {
                return false;
            }
            var scene = go.RootScene;
            return scene != null && scene.loaded;
        }

        private static bool IsLive(Behaviour behaviour)
        {
            return !Object.IsNull(behaviour) && IsLive(behaviour.go);
        }

        // Places a new run-time root in the scene being built, else the active scene.
        internal static void PlaceRoot(GameObject go)
        {
            var scene = SceneManager.SceneForNewObjects();
            go.sceneData = scene;
            scene.roots.Add(go);
        }

        internal static SceneData DontDestroyScene
        {
            get { return SceneManager.DontDestroy(); }
        }

        // Brings the behaviours of go and its children in line with their state: Awake on first
        // becoming live, OnEnable/OnDisable as they turn on and off; coroutines stop on deactivation.
        internal static void Sync(GameObject go)
        {
            if (Object.IsNull(go))
            {
                return;
            }
            foreach (var component in go.components.ToArray())
            {
                if (component is Behaviour behaviour)
                {
                    SyncBehaviour(behaviour);
                }
            }
            foreach (var child in go.transformComponent.children.ToArray())
            {
                Sync(child.go);
            }
        }

        internal static void SyncBehaviour(Behaviour behaviour)
        {
            if (Object.IsNull(behaviour))
            {
                return;
            }
            if (!behaviour.awakeCalled && IsLive(behaviour))
            {
                behaviour.awakeCalled = true;
                Call(behaviour, "Awake", null);
            }
            bool on = IsLive(behaviour) && behaviour.enabledFlag;
            if (on && !behaviour.enableCalled)
            {
                behaviour.enableCalled = true;
                Call(behaviour, "OnEnable", null);
            }
            else if (!on && behaviour.enableCalled)
            {
                behaviour.enableCalled = false;
                Call(behaviour, "OnDisable", null);
            }
            if (behaviour is MonoBehaviour mono && !Object.IsNull(mono.go) && !mono.go.activeInHierarchy)
            {
                Coroutine.StopAll(mono);
            }
        }

        internal static void MarkForDestroy(Object obj)
        {
            if (!Object.IsNull(obj) && !toDestroy.Contains(obj))
            {
                toDestroy.Add(obj);
            }
        }

        // OnDisable and OnDestroy, then the object (with its children) or component is gone.
        internal static void DestroyNow(Object obj)
        {
            // Destroying a Transform is silently ignored here, while Unity refuses it with a
            // logged error, so ErrorCount does not change.
            if (Object.IsNull(obj) || obj is Transform)
            {
                return;
            }
            if (obj is GameObject go)
            {
                Retire(go);
                go.transformComponent.Detach();
                MarkDestroyed(go);
            }
            else if (obj is Component component)
            {
                if (component is Behaviour behaviour)
                {
                    Retire(behaviour);
                }
                component.go.components.Remove(component);
                component.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void Retire(GameObject go)
        {
            foreach (var component in go.components.ToArray())
            {
                if (component is Behaviour behaviour)
                {
                    Retire(behaviour);
                }
            }
            foreach (var child in go.transformComponent.children.ToArray())
            {
                Retire(child.go);
            }
        }

        private static void Retire(Behaviour behaviour)
        {
            if (behaviour.enableCalled)
            {
                behaviour.enableCalled = false;
                Call(behaviour, "OnDisable", null);
            }
            if (behaviour.awakeCalled)
            {
                behaviour.awakeCalled = false;
                Call(behaviour, "OnDestroy", null);
            }
            if (behaviour is MonoBehaviour mono)
            {
                Coroutine.StopAll(mono);
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (var component in go.components)
            {
                component.destroyed = true;
            }
            foreach (var child in go.transformComponent.children)
            {
                MarkDestroyed(child.go);
            }
        }
    }
}
