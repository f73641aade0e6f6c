using TelvaBex.CalnoTor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// A stage: the wave loop, resources, the enemy generator and pool, effects, the core at the
        /// origin, the build bar with its nodes and the pause button, and the placement covers.
        /// </summary>
        public static void Game()
        {
            Prefabs.LinkBases(GameData.Instance.GameBaseDataList);

            var camera = Obj("Main Camera");
            camera.transform.localPosition = new Vector3(0, 0, -10);
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>().orthographicSize = 6;

            var canvas = Ui("Canvas", null, 640, 360, 1280, 720).transform;
            var resourceIcon = Ui("ResourceIcon", canvas, 60, 680, 60, 60);
            var resourceText = Label("ResourceText", canvas, 160, 680);
            var scoreText = Label("ScoreText", canvas, 640, 680);
            var waveGroup = Ui("WaveGroup", canvas, 1000, 680, 200, 60);
            var waveText = Label("WaveText", waveGroup.transform, 970, 680);
            var waveMaxText = Label("WaveMaxText", waveGroup.transform, 1030, 680);
            var enemyCountText = Label("EnemyCountText", canvas, 1120, 680);
            var directions = Ui("EnemyDirections", canvas, 640, 360, 0, 0).transform;
            var messages = Ui("Messages", canvas, 640, 360, 0, 0).transform;

            var cover = Ui("Cover", canvas, 640, 360, 1280, 720).AddComponent<Image>();
            cover.raycastTarget = false;
            var limitCover = Ui("LimitCover", canvas, 640, 360, 160, 160).AddComponent<Image>();
            var tutorialLimitCover = Ui("TutorialLimitCover", canvas, 640, 360, 160, 160).AddComponent<Image>();
            cover.enabled = limitCover.enabled = tutorialLimitCover.enabled = false;

            var bar = Ui("WeaponBar", canvas, 640, 50, 1280, 100);
            bar.AddComponent<Image>();
            var pause = Button("PauseButton", canvas, 1230, 680, 80, 80);
            var hand = Ui("TutorialHand", canvas, 640, 360, 80, 80).AddComponent<Image>();
            hand.raycastTarget = false;

            var marker = Engine.CreatePrefab("EnemyDirection");
            ((RectTransform)marker.AddComponent<RectTransform>()).sizeDelta = new Vector2(40, 40);
            marker.AddComponent<Image>().raycastTarget = false;
            marker.AddComponent<ScreenEnemyDirection>();

            var effectControl = Add<EffectControl>(Obj("EffectControl"), "objectEffectList", Prefabs.Effects());
            var gameObject = Obj("Gamecontoroller");
            var resourceObject = Obj("ResourceControl");
            var generatorObject = Obj("ObjectGenerator");
            var poolObject = Obj("ObjectPool");
            var uiObject = Obj("WeaponUIControl");
            var installationObject = Obj("WeaponInstallationControl");

            var core = Obj("MainCoreContorol");
            core.tag = Const.TagMainBase;
            core.AddComponent<CircleCollider2D>();
            var coreSprite = core.AddComponent<SpriteRenderer>();
            var coreHp = Obj("CoreHpText", core.transform);

            var gameControl = gameObject.AddComponent<GameControl>();
            var resourceControl = resourceObject.AddComponent<ResourceControl>();
            var generator = generatorObject.AddComponent<ObjectGenerator>();
            var pool = poolObject.AddComponent<ObjectPool>();
            var ui = uiObject.AddComponent<WeaponUIControl>();
            var installation = installationObject.AddComponent<WeaponInstallationControl>();
            var mainCore = Add<MainCoreContorol>(core, "gameControl", gameControl, "effectControl", effectControl,
                "hpTextMesh", coreHp.AddComponent<TextMeshPro>(), "spriteRenderers", new[] { coreSprite },
                "hpAnimationData", new MainCoreContorol.HpAnimationData());

            Set(gameControl, "weaponInstallationControl", installation, "resourceControl", resourceControl,
                "objectGenerator", generator, "mainCoreContorol", mainCore, "weaponUIControl", ui,
                "waveText", waveText, "enemyCountText", enemyCountText, "waveMaxText", waveMaxText,
                "waveTextRect", (RectTransform)waveGroup.transform, "countUPwaveRect", (RectTransform)waveText.transform,
                "waveUpAnimationData", new GameControl.WaveUpAnimationData());
            Set(resourceControl, "resourceValueText", resourceText, "scoreValueText", scoreText, "weaponUIControl", ui);
            Set(generator, "objectPool", pool, "gameControl", gameControl);
            Set(pool, "gameControl", gameControl, "resourceControl", resourceControl, "effectControl", effectControl,
                "objectGenerator", generator, "enemyDirectionParent", directions, "enemyDirectionPrefab", marker,
                "resouceParent", canvas, "resouceTargetRect", (RectTransform)resourceIcon.transform,
                "poolObjectData", Prefabs.PoolData());
            Set(ui, "gameControl", gameControl, "createNodeObject", WeaponNodePrefab(), "nodeParent", bar.transform,
                "nodeStartPointX", -250f, "nodeInterval", 100f, "pauseButton", pause, "tutorialHandRect", (RectTransform)hand.transform);
            Set(installation, "objectPool", pool, "effectControl", effectControl, "weaponUIControl", ui,
                "gameControl", gameControl, "resourceControl", resourceControl, "objectGenerator", generator,
                "messageTransfom", messages, "cover", cover, "baseSetLimitCover", new[] { limitCover },
                "tutorialBaseSetLimitCover", new[] { tutorialLimitCover },
                "tutorialSprites", new[] { new Sprite("TutorialCover"), new Sprite("Cover") });
        }

        /// <summary>A HUD text that lets drops through.</summary>
        private static TextMeshProUGUI Label(string name, Transform parent, float x, float y)
        {
            var text = Ui(name, parent, x, y, 100, 50).AddComponent<TextMeshProUGUI>();
            text.raycastTarget = false;
            return text;
        }

        /// <summary>One build node of the bar: its back (the touch area), icon and cost.</summary>
        private static GameObject WeaponNodePrefab()
        {
            var node = Engine.CreatePrefab("WeaponNode");
            var rect = (RectTransform)node.AddComponent<RectTransform>();
            rect.sizeDelta = new Vector2(90, 90);
            var back = node.AddComponent<Image>();
            var icon = Engine.CreatePrefab("Icon", node.transform);
            icon.AddComponent<RectTransform>();
            var iconImage = icon.AddComponent<Image>();
            iconImage.raycastTarget = false;
            var cost = Engine.CreatePrefab("Cost", node.transform);
            cost.AddComponent<RectTransform>();
            var costText = cost.AddComponent<TextMeshProUGUI>();
            costText.raycastTarget = false;
            Add<CreateObjectNode>(node, "eventTrigger", node.AddComponent<UnityEngine.EventSystems.EventTrigger>(),
                "rectTransform", rect, "mainImage", iconImage, "mainBack", back, "buildingValueText", costText);
            return node;
        }
    }
}
