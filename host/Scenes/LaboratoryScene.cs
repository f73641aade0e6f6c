using TelvaBex.CalnoTor;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>Where the lab's turret preview stands in the world, out of the main camera's view.</summary>
        private static readonly Vector3 PreviewOrigin = new Vector3(100, 0, 0);

        /// <summary>The laboratory: one upgrade page per base, the base icons, the turret preview and the reward button.</summary>
        public static void Laboratory()
        {
            Prefabs.LinkBases(GameData.Instance.GameBaseDataList);
            var canvas = Ui("Canvas", null, 640, 360, 1280, 720).transform;
            var back = Button("BackButton", canvas, 100, 650);
            var handBack = Ui("TutorialHandBack", canvas, 100, 580, 100, 100);
            handBack.AddComponent<Image>();
            handBack.SetActive(false);
            var handUpgrade = Ui("TutorialHandUpgrade", canvas, 640, 120, 100, 100);
            handUpgrade.AddComponent<Image>().enabled = false;

            var scroll = Ui("ScrollView", canvas, 640, 360, 1280, 500);
            var content = Ui("Content", scroll.transform, 640, 360, 1280, 500);
            var left = Button("LeftButton", canvas, 40, 360, 80, 120);
            var right = Button("RightButton", canvas, 1240, 360, 80, 120);
            var icons = Ui("BaseIcons", canvas, 640, 660, 700, 100);

            var control = Obj("LaboratoryControl").AddComponent<LaboratoryControl>();
            var baseIcon = Add<CreateBaseIcon>(Obj("CreateBaseIcon"), "targetRect", (RectTransform)icons.transform, "createNodeObjet", BaseIconPrefab());
            var preview = PreviewWorld(control);

            Set(control,
                "backButton", back,
                "rightButton", right,
                "leftButton", left,
                "tutorialHandUpgrageRect", (RectTransform)handUpgrade.transform,
                "tutorialHandBackButtonRect", (RectTransform)handBack.transform,
                "upgradeNode", UpgradeNodePrefab(),
                "content", content.transform,
                "createBaseIcon", baseIcon,
                "renderTextureControl", preview,
                "labolebelText", ResultText("LaboLevelText", canvas, 640, 660),
                "resouceText", ResultText("ResouceText", canvas, 1100, 660),
                "scrollRect", scroll.AddComponent<ScrollRect>(),
                "leftScrollRect", (RectTransform)left.transform,
                "rightScrollRect", (RectTransform)right.transform,
                "playableDirectorTo", Director("ToTimeline", null, 0.5),
                "playableDirectorFrom", Director("FromTimeline", null, 1.0));

            // The reward panel waits just off the right edge and slides in to x 0 of its slot.
            var slot = Ui("RewardSlot", canvas, 1180, 200, 200, 100);
            var panel = Ui("RewardPanel", slot.transform, 1180, 200, 200, 100);
            panel.transform.localPosition = new Vector3(256, 0, 0);
            var reward = Button("RewardButton", panel.transform, 1436, 200);
            var number = ResultText("RewardNumberText", panel.transform, 1436, 240);
            var rewardText = ResultText("RewardText", panel.transform, 1436, 170);
            number.enabled = false;
            rewardText.enabled = false;
            Add<LaboRewardControl>(Obj("LaboRewardControl"),
                "laboratoryControl", control,
                "rewardButon", reward,
                "rewardImage", Ui("RewardImage", panel.transform, 1436, 200, 60, 60).AddComponent<Image>(),
                "freeRewardText", ResultText("FreeRewardText", panel.transform, 1436, 200),
                "rewardNumberText", number,
                "rewardText", rewardText,
                "parent", panel.transform);
        }

        /// <summary>
        /// The preview: a camera drawing the selected turret and dummy enemies into two render
        /// textures, with its own pool and effects (RenderTextureControl, PreviewControl).
        /// </summary>
        private static RenderTextureControl PreviewWorld(LaboratoryControl control)
        {
            var world = Obj("PreviewWorld", null, PreviewOrigin.x, PreviewOrigin.y);
            var camera = Obj("PreviewCamera", world.transform);
            camera.transform.localPosition = new Vector3(0, 0, -10);
            camera.AddComponent<Camera>().orthographicSize = 5;
            var wall = Obj("EnemyWall", world.transform, 0, 3);
            var spots = new[] { Obj("EnemySpot", world.transform, -3, 3), Obj("EnemySpot", world.transform, 0, 4), Obj("EnemySpot", world.transform, 3, 3) };
            var turretBase = Obj("PreviewBase", world.transform, 0, -2);
            var sprite = turretBase.AddComponent<SpriteRenderer>();
            sprite.enabled = false;

            var effects = Add<EffectControl>(Obj("PreviewEffectControl", world.transform), "objectEffectList", Prefabs.Effects());
            var pool = Add<ObjectPool>(Obj("PreviewObjectPool", world.transform), "effectControl", effects, "poolObjectData", Prefabs.PoolData());
            var preview = Add<PreviewControl>(Obj("PreviewControl", world.transform),
                "enemyStorage", spots,
                "objectPool", pool,
                "laboratoryControl", control);
            return Add<RenderTextureControl>(Obj("RenderTextureControl"),
                "effectControl", effects,
                "objectPool", pool,
                "laboratoryControl", control,
                "baseDataList", Resources.Load<BaseDataList>("Data/BaseDataList"),
                "spriteRenderer", sprite,
                "createPosition", turretBase.transform,
                "renderCameras", camera.GetComponent<Camera>(),
                "renderTextures", new[] { new RenderTexture(512, 512, 16), new RenderTexture(512, 512, 16) },
                "previewControl", preview,
                "enmeyObjectWall", wall);
        }

        /// <summary>One base's upgrade page: preview image, level, cost, the upgrade button and each status now and next.</summary>
        private static GameObject UpgradeNodePrefab()
        {
            var node = Engine.CreatePrefab("UpgradeNode");
            var statuses = new[] { BaseData.StatusType.BuildingNecessaryValue, BaseData.StatusType.FireRate, BaseData.StatusType.AttacRange, BaseData.StatusType.BulletDamage };
            var texts = new UpgradeNode.StatusText[statuses.Length];
            for (int i = 0; i < statuses.Length; i++)
            {
                texts[i] = new UpgradeNode.StatusText
                {
                    statusType = statuses[i],
                    nowText = PrefabText(statuses[i] + "Now", node.transform),
                    nextText = PrefabText(statuses[i] + "Next", node.transform),
                };
            }
            var button = Engine.CreatePrefab("UpgradeButton", node.transform);
            button.AddComponent<Image>();
            Add<UpgradeNode>(node,
                "rawImage", Engine.CreatePrefab("Preview", node.transform).AddComponent<RawImage>(),
                "upgradeButton", button.AddComponent<Button>(),
                "levelText", PrefabText("LevelText", node.transform),
                "necessaryResourceText", PrefabText("NecessaryResourceText", node.transform),
                "statusTexts", texts);
            return node;
        }

        /// <summary>A base's icon in the lab's row: its colour behind its sprite, tapped through an EventTrigger.</summary>
        private static GameObject BaseIconPrefab()
        {
            var icon = Engine.CreatePrefab("BaseIcon");
            Add<CreateLaboObjectNode>(icon,
                "rectTransform", icon.AddComponent<RectTransform>(),
                "eventTrigger", icon.AddComponent<EventTrigger>(),
                "main", Engine.CreatePrefab("MainImage", icon.transform).AddComponent<Image>(),
                "back", icon.AddComponent<Image>());
            return icon;
        }

        private static TextMeshProUGUI PrefabText(string name, Transform parent)
        {
            var text = Engine.CreatePrefab(name, parent).AddComponent<TextMeshProUGUI>();
            text.raycastTarget = false;
            return text;
        }
    }
}
