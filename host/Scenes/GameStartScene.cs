using TelvaBex;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The first scene of the build: the launcher, the fade screen and the debug overlay.</summary>
        public static void GameStart()
        {
            Add<GameStarter>(Obj("GameStarter"),
                "scenes", new[] { SceneList("TestAd"), SceneList("TestEvlera"), SceneList("TestEveryplay") },
                "gameScenes", SceneList("Title"));

            var transition = Ui("TransitionScreen", null, 640, 360, 1280, 720);
            var fade = Ui("FadeImage", transition.transform, 640, 360, 1280, 720).AddComponent<Image>();
            Add<TransitionScreen>(transition, "canvasObject", transition, "image", fade);

            Add<SetTargetFrameRate>(Obj("SetTargetFrameRate"));

            var overlay = Ui("DebugOverlay", null, 640, 360, 1280, 720);
            overlay.AddComponent<SetCanvasBounds>();
            var text = Text("BuildInformation", overlay.transform, 200, 650);
            text.raycastTarget = false;
            overlay.AddComponent<CalculateFPS>();
            Add<BuildInformationDrawer>(overlay, "text", text);
        }
    }
}
