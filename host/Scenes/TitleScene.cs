/*
 * Builds the title screen. A canvas gets a CanvasScaler and a CanvasScalerControl, plus a start
 * button, a related app button and a version label. TitleControl receives the buttons, an intro
 * timeline that carries a sound effect object, an outro timeline and the related app address.
 * AppVersionSetter fills the version label.
 */
using TelvaBex;
using TelvaBex.CalnoTor;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The related app's store page (a placeholder address: the real one is not part of these scripts).</summary>
        public const string RelatedAppUrl = "https://example.com/related-app";

        public static void Title()
        {
            var canvas = Ui("Canvas", null, 640, 360, 1280, 720);
            canvas.AddComponent<CanvasScaler>();
            canvas.AddComponent<CanvasScalerControl>();
            var start = Button("StartButton", canvas.transform, 640, 200, 400, 120);
            var related = Button("RelatedAppButton", canvas.transform, 1150, 80);
            var version = Text("VersionText", canvas.transform, 1150, 30);

            // The sound effect object plays the ButtonTap file, and its GameObject is passed to
            // the intro director.
            var introSE = Add<TimelinePlayablePlaySE>(Obj("IntroSE"), "fileName", "ButtonTap");
            // The same address goes into both the Android and the iOS URL fields.
            Add<TitleControl>(Obj("TitleControl"),
                "startButton", start,
                "gardadorButton", related,
                "transitionFrom", Director("IntroTimeline", null, 1.5, introSE.gameObject),
                "transitionTo", Director("OutroTimeline", null, 1.0),
                "gardadorAndroidURL", RelatedAppUrl,
                "gardadorIOSURL", RelatedAppUrl);
            Add<AppVersionSetter>(Obj("AppVersionSetter"), "text", version);
        }
    }
}
