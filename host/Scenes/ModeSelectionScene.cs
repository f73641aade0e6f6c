/*
 * Builds the stage select screen. It makes a canvas with a content area, the lab, title and option
 * buttons, and a hidden group holding the sound and information buttons. A ModeSelectionControl
 * receives those objects, a freshly built stage node prefab, a space prefab and two timelines. A
 * chapter row with a hidden marker and a chapter button prefab goes to a ChapterControl. Both
 * controls are given the same content RectTransform, so the stage ladder and the chapter row share
 * one target.
 */
using TelvaBex.CalnoTor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>Stage select: the stage ladder and its chapter row, the lab, title and option buttons.</summary>
        public static void ModeSelection()
        {
            var canvas = Ui("Canvas", null, 640, 360, 1280, 720);
            // The cast gives the content object as a RectTransform, which is passed three times
            // below: as content and contentrect to ModeSelectionControl and as contentRect to
            // ChapterControl.
            var content = (RectTransform)Ui("Content", canvas.transform, 640, 360, 1280, 400).transform;

            var lab = Button("LaboButton", canvas.transform, 1150, 80);
            var title = Button("TitleButton", canvas.transform, 100, 650);
            var option = Button("OptionButton", canvas.transform, 1200, 650, 100, 100);
            var options = Ui("OptionButtons", canvas.transform, 1200, 650);
            // A CanvasGroup's alpha multiplies into every child graphic, so at 0 it hides both the
            // sound and information buttons until something raises it.
            var group = options.AddComponent<CanvasGroup>();
            group.alpha = 0;
            // Sound and information start at the same point, 1182, 650, and their RectTransforms
            // are also handed over as moveRectObjects.
            var sound = Button("SoundButton", options.transform, 1182, 650, 100, 100);
            var information = Button("InformationButton", options.transform, 1182, 650, 100, 100);

            // The three button colours go in as red, green and blue, in that order.
            Add<ModeSelectionControl>(Obj("ModeSelectionControl"),
                "buttonColor", new[] { new Color(1f, 0.4f, 0.4f, 1f), new Color(0.4f, 1f, 0.4f, 1f), new Color(0.4f, 0.4f, 1f, 1f) },
                "laboButton", lab,
                "titleButton", title,
                "stageButton", StageNodePrefab(),
                "spaceObject", Engine.CreatePrefab("Space"),
                "content", content,
                "contentrect", content,
                "moveRectObjects", new[] { (RectTransform)sound.transform, (RectTransform)information.transform },
                "canvasGroup", group,
                "optionButton", option,
                "soundButton", sound,
                "informationButton", information,
                "soundSprites", new[] { new Sprite("SoundOn"), new Sprite("SoundOff") },
                "soundImage", sound.GetComponent<Image>(),
                "playableDirectorTo", Director("ToTimeline", null, 0.5),
                "playableDirectorFrom", Director("FromTimeline", null, 1.0));

            var chapters = Ui("Chapters", canvas.transform, 640, 120, 800, 80);
            var marker = Ui("ChapterMarker", chapters.transform, 384, 120, 40, 40);
            // The chapter marker starts inactive.
            marker.SetActive(false);
            var node = Engine.CreatePrefab("ChapterButton");
            node.AddComponent<Image>();
            // The label's raycastTarget is off so a tap on the text reaches the chapter button's
            // Image under it instead of stopping at the label.
            var text = Engine.CreatePrefab("ChapterText", node.transform).AddComponent<TextMeshProUGUI>();
            text.raycastTarget = false;
            Add<ChapterControl>(Obj("ChapterControl"),
                "chapterMoveObject", marker,
                "chapterNodeObject", node,
                "contentRect", content,
                "chapterNodeParrent", chapters.transform);
            // ChapterNode sits on the prefab root, next to the Image and the Button added here,
            // and gets the label and that Button.
            Add<ChapterNode>(node, "stageChapterText", text, "chapterButton", node.AddComponent<Button>());
        }

        /// <summary>One stage's node: its button (number, waves, lock, ring) and the clear badge.</summary>
        private static GameObject StageNodePrefab()
        {
            // The node root holds two children: the stage button, which carries the number, wave
            // text, clear ring and lock, and the clear badge beside it.
            var node = Engine.CreatePrefab("StageNode");
            var button = Engine.CreatePrefab("StageButton", node.transform);
            var image = button.AddComponent<Image>();
            var number = Engine.CreatePrefab("StageNumber", button.transform).AddComponent<TextMeshProUGUI>();
            var waves = Engine.CreatePrefab("WaveText", button.transform).AddComponent<TextMeshProUGUI>();
            var ring = Engine.CreatePrefab("ClearRing", button.transform).AddComponent<Image>();
            var lockImage = Engine.CreatePrefab("Lock", button.transform).AddComponent<Image>();
            // Ring and lock start with their Images disabled, so a fresh node shows neither.
            ring.enabled = false;
            lockImage.enabled = false;
            var badge = Engine.CreatePrefab("ClearBadge", node.transform);
            badge.AddComponent<Image>();
            Add<StageSelectButtonNode>(node,
                "clearBatchObject", badge,
                "button", button.AddComponent<Button>(),
                "numberText", number,
                "waveText", waves,
                "clearRing", ring,
                "buttonImage", image,
                "lockImage", lockImage,
                "unLockColorButton", new Color(0.5f, 0.5f, 0.5f, 1f),
                "unLockColorLockIcon", Color.white);
            return node;
        }
    }
}
