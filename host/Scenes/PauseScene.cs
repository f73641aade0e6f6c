/*
 * Builds the three overlays that sit over the game. Pause has resume and stage select buttons.
 * Game over has continue and result buttons and a hidden tap prompt. Game clear has no canvas at
 * all, only its control. Each control gets an entry and an exit timeline as playableDirectorFrom
 * and playableDirectorTo.
 */
using TelvaBex.CalnoTor;
using UnityEngine;
using static Host.Build;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The overlay pushed over Game by the pause button.</summary>
        public static void Pause()
        {
            var canvas = Ui("Canvas", null, 640, 360, 1280, 720).transform;
            Add<PauseControl>(Obj("PauseControl"),
                "resumeButton", Button("ResumeButton", canvas, 640, 420),
                "stageSelectButton", Button("StageSelectButton", canvas, 640, 300),
                "playableDirectorFrom", Director("FromTimeline", null, 0.5),
                "playableDirectorTo", Director("ToTimeline", null, 0.5));
        }

        /// <summary>The overlay pushed over Game when the core falls: continue (ad) or result.</summary>
        public static void GameOver()
        {
            var canvas = Ui("Canvas", null, 640, 360, 1280, 720).transform;
            var goResult = Text("GoResultText", canvas, 640, 200);
            goResult.text = "Tap to see the result";
            // raycastTarget is off so the prompt never catches a tap. The label starts inactive,
            // and GameOverControl is given its GameObject rather than the text component.
            goResult.raycastTarget = false;
            goResult.gameObject.SetActive(false);
            Add<GameOverControl>(Obj("GameOverControl"),
                "goResultTextObjec", goResult.gameObject,
                "continueButton", Button("ContinueButton", canvas, 640, 420),
                "resultButton", Button("ResultButton", canvas, 640, 300),
                "playableDirectorFrom", Director("FromTimeline", null, 1.0),
                "playableDirectorTo", Director("ToTimeline", null, 0.5));
        }

        /// <summary>The overlay pushed over Game when the last wave is cleared.</summary>
        public static void GameClear()
        {
            // Game clear builds no canvas or buttons; only the control and its two timelines
            // exist.
            Add<GameClearControl>(Obj("GameClearControl"),
                "playableDirectorFrom", Director("FromTimeline", null, 1.0),
                "playableDirectorTo", Director("ToTimeline", null, 0.5));
        }
    }
}
