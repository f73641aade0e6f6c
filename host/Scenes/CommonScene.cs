using TelvaBex;
using TelvaBex.CalnoTor;
using UnityEngine;
using UnityEngine.EventSystems;
using static Host.Build;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The scene kept under every screen: the managers, the ad and analytics services, the camera.</summary>
        public static void Common()
        {
            Add<SceneSequencer>(Obj("SceneSequencer"), "titleScene", SceneList("Title"));
            Add<SceneStacker>(Obj("SceneStacker"));

            var gameManager = Obj("GameManager");
            gameManager.AddComponent<SaveLoadManager>();
            Add<GameData>(gameManager,
                "stageExcelDataList", Resources.Load<StageExcelDataList>("Data/StageExcelDataList"),
                "baseDataList", Resources.Load<BaseDataList>("Data/BaseDataList"),
                "laboData", Resources.Load<LaboData>("Data/LaboData"),
                "interstitialAdPlayCount", 3);

            Add<SEPlayer>(Obj("SEPlayer"), "preLoadClipFileName", new[] { "ButtonTap" });
            Add<BGMPlayer>(Obj("BGMPlayer"), "preLoadClipFileName", new[] { "BGMTittle" });
            Add<PauseManager>(Obj("PauseManager"));
            Add<TimeScaleManager>(Obj("TimeScaleManager"));
            Add<ElapsedTimeManager>(Obj("ElapsedTimeManager"));
            Add<TimeLineManager>(Obj("TimeLineManager"));
            Add<LaboMoveRewardReturnTimeManager>(Obj("LaboMoveRewardReturnTimeManager"));
            Add<IMGUIWindowOwner>(Obj("IMGUIWindowOwner"));
            Add<GameTimeScaleMonitor>(Obj("GameTimeScaleMonitor"));
            Add<FirebaseAnalyticsTracker>(Obj("FirebaseAnalyticsTracker"));
            Add<AdfurikunMovieRewardUtility>(Obj("AdfurikunMovieReward"));
            Add<AdfurikunMovieInterstitialUtility>(Obj("AdfurikunMovieInterstitial"));
            Add<AppLovinUtility>(Obj("AppLovinUtility"));
            Add<EveryPlayController>(Obj("EveryPlayController"));
            Add<GoogleAnalyticsTracker>(Obj("GoogleAnalyticsTracker"));
            Add<EventSystem>(Obj("EventSystem"));

            var camera = Obj("Main Camera", null, 0, 0);
            camera.transform.localPosition = new Vector3(0, 0, -10);
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>().orthographicSize = 5;
            camera.AddComponent<AudioListener>();
        }
    }
}
