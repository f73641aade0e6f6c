/*
 * Starts the game. Release builds start the default scene list at once, while debug builds show an
 * IMGUI menu with a start button and one button for each extra scene list. Starting waits for the
 * splash screen, fades the TransitionScreen out, and loads the common scene additively while
 * SceneLoadTracker times it. It then hands the chosen list to SceneStacker, or starts the title
 * through SceneSequencer when the list is null. On desktop players the window is resized to 16:9
 * at the current height.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;

namespace TelvaBex
{
    public class GameStarter : MonoBehaviour
    {
        private static readonly float Aspect = 16f / 9f;

        [SerializeField]
        SceneList[] scenes = default;

        [SerializeField]
        SceneList gameScenes = default;

        bool gameStarted = false;

        [SerializeField]
        Vector2 guiScreenSize = new Vector2(1600f, 900f);
        [SerializeField]
        Vector2 screenSize = Vector2.zero;
        [SerializeField]
        Vector2 screenScale = Vector2.one;

        private void Awake()
        {
            // From here on, release builds silence all Debug logging.
            Debug.unityLogger.logEnabled = Debug.isDebugBuild;
        }

        void Start()
        {
            if (!Debug.isDebugBuild)
            {
                StartCoroutine(GameStart(gameScenes));
            }

            // The width is derived from the height, so a height of 900 gives a 1600x900 window,
            // not full screen.
            if (Application.platform == RuntimePlatform.WindowsPlayer
                || Application.platform == RuntimePlatform.OSXPlayer
                || Application.platform == RuntimePlatform.LinuxPlayer
                )
            {
                Screen.SetResolution((int)(Screen.height * Aspect), Screen.height, false);
            }
        }

        private void OnGUI()
        {
            if (!Debug.isDebugBuild)
            {
                return;
            }

            // Once a choice is made, the menu is no longer drawn, so a second start cannot be
            // launched.
            if (gameStarted)
            {
                return;
            }

            screenSize = new Vector2(Screen.width, Screen.height);
            // The menu is laid out in 1600x900 units and scaled to the screen, so 1920x1080 gives
            // a scale of 1.2 on both axes.
            screenScale = new Vector2(screenSize.x / guiScreenSize.x, screenSize.y / guiScreenSize.y);

            GUIUtility.ScaleAroundPivot(screenScale, Vector2.zero);


            IMGUIWindowOwner.EnableCustomGUISkin();

            GUILayoutOption[] buttonOptions = new GUILayoutOption[]
            {
                GUILayout.MaxWidth(480.0f),
                GUILayout.MaxHeight(96.0f)
            };

            var listSize = new Vector2(480f, 320f);

            // Centres the 480x320 area at x = (1600 - 480) / 2 = 560 and y = (900 - 320) / 2 =
            // 290.
            GUILayout.BeginArea(new Rect((guiScreenSize.x - listSize.x) / 2f, (guiScreenSize.y - listSize.y) / 2f, listSize.x, listSize.y));

            if (GUILayout.Button("ゲーム開始", buttonOptions))
            {
                StartCoroutine(GameStart(gameScenes));
                gameStarted = true;
            }

            foreach (var i in scenes)
            {
                GUILayout.FlexibleSpace();

                // Each button is named after the first scene path of its list, so every list needs
                // at least one path.
                if (GUILayout.Button(SceneSequencer.ToSceneName(i.ScenePaths[0]), buttonOptions))
                {
                    StartCoroutine(GameStart(i));
                    gameStarted = true;
                }
            }

            GUILayout.EndArea();

            // Resets the scale so that later IMGUI drawing in this frame is not scaled.
            GUI.matrix = Matrix4x4.identity;
        }

        IEnumerator GameStart(SceneList sceneList)
        {
            yield return new WaitUntil(() => SplashScreen.isFinished);

            TransitionScreen.Instance.StartLoadingAnimation();

            // This wait passes at once if finished is already true, for example when
            // StartLoadingAnimation started no fade.
            yield return new WaitUntil(() => TransitionScreen.Instance.finished);

            var sceneName = SceneSequencer.CommonSceneName;

            var sceneLoadTracker = new SceneLoadTracker();
            
            sceneLoadTracker.StartLoad(sceneName);    

            // Additive mode keeps the scenes already loaded.
            var loadAsync = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

            yield return loadAsync;

            sceneLoadTracker.StopLoad();

            SceneSequencer.LogFormat(sceneLoadTracker.GetLog());

            TransitionScreen.Instance.StopLoadingAnimation();

            // An unassigned gameScenes reaches here as null and leads to the title.
            if (sceneList != null)
            {
                CalnoTor.SceneStacker.Instance.SceneListStack(sceneList);
            }
            else
            {
                SingletonMonoBehaviour<SceneSequencer>.Instance.StartTitle();
            }
        }
    }
}
