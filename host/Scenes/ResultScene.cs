/*
 * Builds the result screen. Bonus panels start invisible, the tutorial hand's image is disabled
 * and the exit menu starts inactive. Every object is then handed to one ResultControl along with
 * three timelines and the labels made by ResultText. The share button is the one exit wired here
 * directly, to a RunSocialWorker instead of the control. The lab level label serves three roles:
 * text, rect and the rect of the level-up animation.
 */
using TelvaBex;
using TelvaBex.CalnoTor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The stage result: score and crystal counts, the lab gauge, the menu of exits, the reward and share.</summary>
        public static void Result()
        {
            var canvas = Ui("Canvas", null, 640, 360, 1280, 720).transform;
            var hpBonus = Ui("HpBonus", canvas, 640, 500, 300, 60);
            // Alpha 0 hides the HP bonus panel together with HpBonusText, which is parented to it
            // below; the special bonus panel and its text work the same way.
            hpBonus.AddComponent<CanvasGroup>().alpha = 0;
            var special = Ui("SpecialBonus", canvas, 900, 500, 300, 60);
            special.AddComponent<CanvasGroup>().alpha = 0;
            var laboLevel = ResultText("LaboLevelText", canvas, 300, 300);
            var hand = Ui("TutorialHand", canvas, 1150, 180, 100, 100);
            // The hand object exists from the start, but its Image is disabled.
            hand.AddComponent<Image>().enabled = false;

            // The menu appears once the counting ends.
            var menu = Ui("SelectMenu", canvas, 640, 120, 1280, 200);
            menu.SetActive(false);
            // Every exit button is a child of the inactive menu, so none of them shows or takes
            // taps until the menu is activated.
            var reward = Button("RewardButton", menu.transform, 640, 260);
            var next = Button("NextStageButton", menu.transform, 200, 120);
            var again = Button("AgainButton", menu.transform, 450, 120);
            var select = Button("SelectButton", menu.transform, 700, 120);
            var labo = Button("LaboButton", menu.transform, 950, 120);
            var share = Button("ShareButton", menu.transform, 1200, 120, 100, 80);

            // This component is referenced by ResultControl below; its colour is a yellow (1, 0.9,
            // 0.3) applied to the lab button's Image.
            var toLabo = Add<ResultGoToLaboAnimation>(Obj("ResultGoToLaboAnimation"),
                "goToLaboButtonImage", labo.GetComponent<Image>(),
                "colorTo", new Color(1f, 0.9f, 0.3f, 1f));
            // Share calls RunSocialWorker.Run directly on click and does not go through
            // ResultControl.
            share.onClick.AddListener(Obj("RunSocialWorker").AddComponent<RunSocialWorker>().Run);

            Add<ResultControl>(Obj("ResultControl"),
                "resultGoToLaboAnimation", toLabo,
                "selectMenu", menu,
                "hpBounsRect", (RectTransform)hpBonus.transform,
                "specialBonusRect", (RectTransform)special.transform,
                "laboLevelTextRect", (RectTransform)laboLevel.transform,
                "tutorialHand", (RectTransform)hand.transform,
                "rewardButton", reward,
                "nextStageButton", next,
                "againButton", again,
                "selectButton", select,
                "laboButton", labo,
                "playableDirectorFrom", Director("FromTimeline", null, 1.0),
                "playableDirectorButtonFrom", Director("ButtonFromTimeline", null, 0.5),
                "playableDirectorTo", Director("ToTimeline", null, 0.5),
                "levelGauge", Ui("LevelGauge", canvas, 300, 250, 400, 30).AddComponent<Image>(),
                "scoreText", ResultText("ScoreText", canvas, 640, 600),
                "hpBonusText", ResultText("HpBonusText", hpBonus.transform, 640, 500),
                "getResouceText", ResultText("GetResouceText", canvas, 640, 440),
                "totalResouceText", ResultText("TotalResouceText", canvas, 640, 380),
                "laboLevelText", laboLevel,
                "nowResouceText", ResultText("NowResouceText", canvas, 500, 300),
                "nextLevelResouceText", ResultText("NextLevelResouceText", canvas, 700, 300),
                "moveRewardText", ResultText("MoveRewardText", reward.transform, 640, 260),
                "specoalBonusText", ResultText("SpecialBonusText", special.transform, 900, 500),
                "specialBonusRectMovePoint", 64f,
                "levelUpTextAnimation", new ResultControl.LevelUpTextAnimation { animationRect = (RectTransform)laboLevel.transform });
        }

        /// <summary>A TextMesh Pro label that lets taps through (the result and lab screens' texts).</summary>
        private static TextMeshProUGUI ResultText(string name, Transform parent, float x, float y)
        {
            // Every result label gets the same 300 by 60 size, and raycastTarget is off so labels
            // laid over buttons do not swallow their taps.
            var text = Ui(name, parent, x, y, 300, 60).AddComponent<TextMeshProUGUI>();
            text.raycastTarget = false;
            return text;
        }
    }
}
