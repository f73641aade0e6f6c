/*
 * Builds the debug launcher's test screens: an ad screen with two buttons, an audio screen, and a
 * recording and sharing screen. The latter two get a column of buttons from TestButtons. Each
 * button is bound to a method of the screen's test component, with fixed string arguments captured
 * in lambdas where the method takes one.
 */
using TelvaBex;
using UnityEngine;
using UnityEngine.Events;
using static Host.Build;

namespace Host
{
    /// <summary>The debug launcher's test screens.</summary>
    public static partial class Scenes
    {
        public static void TestAd()
        {
            var canvas = Ui("Canvas", null, 640, 360, 1280, 720);
            // TelvaBex.TestAd is fully qualified because inside Scenes the bare name TestAd refers
            // to this method.
            Add<TelvaBex.TestAd>(Obj("TestAd"),
                "playRewardButton", Button("PlayRewardButton", canvas.transform, 640, 450),
                "playInterstitialButton", Button("PlayInterstitialButton", canvas.transform, 640, 270));
        }

        public static void TestEvlera()
        {
            var canvas = Ui("Canvas", null, 640, 360, 1280, 720);
            // Resources.Load returns null when no SampleExcelDataList asset is at
            // Data/SampleExcelDataList.
            var test = Add<TestEvleraScene>(Obj("TestEvleraScene"),
                "sampleExcelDataList", Resources.Load<SampleExcelDataList>("Data/SampleExcelDataList"),
                "text", Text("SampleText", canvas.transform, 300, 500),
                "elapsedTimeText", Text("ElapsedTimeText", canvas.transform, 300, 200));
            // The buttons' persistent calls, with the arguments set in the inspector.
            TestButtons(canvas.transform,
                ("PlaySE", () => test.PlaySE("ButtonTap,Hit,Bomb")),
                ("PlayLoopSE", () => test.PlayLoopSE("ShootBullet")),
                ("StopLoopSE", test.StopLoopSE),
                ("PlayBGM", () => test.PlayBGM("BGMTittle")),
                ("PlayBGMCross", () => test.PlayBGMCross("BGMGameMain")),
                ("StopBGM", test.StopBGM),
                ("Pause", test.Pause),
                ("UnPause", test.UnPause),
                ("HightSpeed", test.HightSpeed),
                ("LowSpeed", test.LowSpeed));
        }

        public static void TestEveryplay()
        {
            var canvas = Ui("Canvas", null, 640, 360, 1280, 720);
            // Qualified for the same reason as TelvaBex.TestAd: TestEveryplay here names this
            // method.
            var test = Add<TelvaBex.TestEveryplay>(Obj("TestEveryplay"));
            TestButtons(canvas.transform,
                ("PlayBGM", () => test.PlayBGM("BGMGameMain")),
                ("StopBGM", test.StopBGM),
                ("Record", test.Record),
                ("StopRecord", test.StopRecord),
                ("ShowSharingModal", test.ShowSharingModal));
        }

        /// <summary>A column of buttons, each named after the method its click calls.</summary>
        private static void TestButtons(Transform parent, params (string name, UnityAction call)[] buttons)
        {
            // Buttons stack downward 64 units apart from 680; the ten audio buttons run from 680
            // down to 680 - 9 * 64 = 104, the five recording ones down to 424.
            for (int i = 0; i < buttons.Length; i++)
            {
                Button(buttons[i].name, parent, 1000, 680 - i * 64, 300, 60).onClick.AddListener(buttons[i].call);
            }
        }
    }
}
