using TelvaBex.CalnoTor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// Prefab templates that the game and the laboratory's preview share: the pooled enemies and
    /// bullets, the turrets and bases of the BaseDataList, and the effect particles.
    /// </summary>
    internal static class Prefabs
    {
        private const int EnemiesLayer = 8;

        /// <summary>The ObjectPool's templates: the eight enemy kinds, the six bullet kinds and the crystal icon.</summary>
        public static ObjectPoolPrefebData PoolData()
        {
            var jamming = Engine.CreatePrefab("JammingArea");
            jamming.tag = Const.TagJamming;
            jamming.AddComponent<CircleCollider2D>();
            Add<JammingEnemyAnimation>(jamming, "jammingSprite", jamming.AddComponent<SpriteRenderer>(), "scaleTime", 0.25f, "fadeTime", 0.5f);

            var crystal = Engine.CreatePrefab("Crystal");
            ((RectTransform)crystal.AddComponent<RectTransform>()).sizeDelta = new Vector2(30, 30);
            crystal.AddComponent<Image>().raycastTarget = false;
            Add<UseResouceAnimation>(crystal, "moveTime", 0.5f);

            return Asset<ObjectPoolPrefebData>(
                "normalEnemyPrefab", Enemy<NormlaEnemy>("NormalEnemy", ObjectPool.PoolObjectType.NormalEnemy),
                "trickyEnemyPrefab", Enemy<TrickyEnemy>("TrickyEnemy", ObjectPool.PoolObjectType.TrickyEnemy),
                "divisionEnemyPrefab", Enemy<DivisionEnemy>("DivisionEnemy", ObjectPool.PoolObjectType.DivisionEnemy),
                "throughEnemyPrefab", Enemy<ThroughEnemy>("ThroughEnemy", ObjectPool.PoolObjectType.ThroughEnemy, Const.TagThroughEnemy),
                "repairEnemyPrefab", Enemy<RepairEnemy>("RepairEnemy", ObjectPool.PoolObjectType.RepairEnemy, Const.TagEnemy,
                    "repairAnimation", new RepairEnemy.RepairAnimation()),
                "jammingEnemyPrefab", Enemy<JammingEnemy>("JammingEnemy", ObjectPool.PoolObjectType.JammingEnemy, Const.TagEnemy,
                    "jammingObject", jamming),
                "nestEnemyPrefab", Enemy<NestEnemy>("NestEnemy", ObjectPool.PoolObjectType.NestEnemy, Const.TagEnemy,
                    "nestSpawnAnimation", new NestEnemy.NestSpawnAnimation { spawnTime = 3f }),
                "armorEnemyPrefab", Enemy<ArmorEnemy>("ArmorEnemy", ObjectPool.PoolObjectType.ArmorEnemy),
                "normalBulletPrefab", Bullet<NormalBullet>("NormalBullet"),
                "rapidBulletPrefab", Bullet<NormalBullet>("RapidBullet"),
                "homingBulletPrefab", Bullet<HomingBullet>("HomingBullet", Const.TagBullet, 3f),
                "delayBulletPrefab", Bullet<DelayBullet>("DelayBullet", Const.TagDelayBullet),
                "laserBulletPrefab", Bullet<LaserBullet>("LaserBullet"),
                "wideShotBulletPrefab", Bullet<NormalBullet>("WideShotBullet"),
                "resoucePrefab", crystal);
        }

        /// <summary>EffectControl's list: one short particle template per effect type.</summary>
        public static ObjectEffectPrefabDataList Effects()
        {
            var types = (EffectControl.EffectType[])System.Enum.GetValues(typeof(EffectControl.EffectType));
            var datas = new ObjectEffectPrefabData[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                var particle = Engine.CreatePrefab(types[i].ToString()).AddComponent<ParticleSystem>();
                var main = particle.main;
                main.duration = 0.5f;
                main.startLifetime = new ParticleSystem.MinMaxCurve(0.5f, 0.5f);
                datas[i] = Asset<ObjectEffectPrefabData>("effectType", types[i], "particleSystem", particle);
            }
            return Asset<ObjectEffectPrefabDataList>("objectEffectPrefabDatas", datas);
        }

        /// <summary>Links each BaseData to its base prefab (carrying the MessageNode), the turret data and an icon.</summary>
        public static void LinkBases(BaseDataList list)
        {
            var turretData = Asset<TurretData>(
                "normalTurretPrefab", Turret<NormalTurret>("NormalTurret", ObjectPool.PoolObjectType.NormalBullet),
                "rapidTurretPrefab", Turret<RapidTurret>("RapidTurret", ObjectPool.PoolObjectType.RapidBullet),
                "homingTurretPrefab", Turret<HomingTurret>("HomingTurret", ObjectPool.PoolObjectType.HomingBullet),
                "delayTurretPrefab", Turret<DelayTurret>("DelayTurret", ObjectPool.PoolObjectType.DelayBullet),
                "laserTurretPrefab", Turret<LaserTurret>("LaserTurret", ObjectPool.PoolObjectType.LaserBullet),
                "wideShotTurretPrefab", Turret<WideShotTurret>("WideShotTurret", ObjectPool.PoolObjectType.WideShotBullet));
            var message = MessageNode();
            foreach (var data in list.baseData)
            {
                data.turretData = turretData;
                data.mainSprite = new Sprite(data.baseType + "Icon");
                data.basePrefab = Base(data, message);
            }
        }

        /// <summary>
        /// An enemy: root tagged Enemy (or ThroughEnemy) on the Enemies layer with its collider, main
        /// sprite and RenderCheck (added after the enemy, which reads its flag first), an HP text and
        /// two turning sprites.
        /// </summary>
        private static GameObject Enemy<T>(string name, ObjectPool.PoolObjectType type, string tag = Const.TagEnemy, params object[] fields) where T : Enemy
        {
            var root = Engine.CreatePrefab(name);
            root.tag = tag;
            root.layer = EnemiesLayer;
            root.AddComponent<CircleCollider2D>();
            var sprites = new[]
            {
                root.AddComponent<SpriteRenderer>(),
                Engine.CreatePrefab("Sprite1", root.transform).AddComponent<SpriteRenderer>(),
                Engine.CreatePrefab("Sprite2", root.transform).AddComponent<SpriteRenderer>(),
            };
            var hpText = Engine.CreatePrefab("HpText", root.transform);
            hpText.AddComponent<RectTransform>();
            var enemy = Add<T>(root, "objectType", type, "hpTextMesh", hpText.AddComponent<TextMeshPro>(),
                "mainSprites", sprites, "roteteSpeed", new Vector3(0, 0, 2));
            Set(enemy, fields);
            Set(enemy, "renderCheck", root.AddComponent<RenderCheck>());
            return root;
        }

        private static GameObject Bullet<T>(string name, string tag = Const.TagBullet, float speed = 5f) where T : Bullet
        {
            var root = Engine.CreatePrefab(name);
            root.tag = tag;
            if (typeof(T) == typeof(HomingBullet))
            {
                root.AddComponent<CircleCollider2D>().radius = 0.2f;
            }
            else
            {
                root.AddComponent<BoxCollider2D>().size = typeof(T) == typeof(LaserBullet) ? new Vector2(0.2f, 1.5f) : new Vector2(0.3f, 0.5f);
            }
            Add<T>(root, "spriteRenderer", root.AddComponent<SpriteRenderer>(), "speed", speed);
            return root;
        }

        /// <summary>
        /// A turret: the pivot it turns on, and the body (sprite, HitEvent collider, cannon pivot with
        /// its create and shot points; the wide shot's five move points fan out from the cannon).
        /// </summary>
        private static GameObject Turret<T>(string name, ObjectPool.PoolObjectType bullet) where T : Turret
        {
            var root = Engine.CreatePrefab(name);
            var pivot = Engine.CreatePrefab("PivotPoint", root.transform);
            var body = Engine.CreatePrefab("Body", root.transform);
            var sprite = body.AddComponent<SpriteRenderer>();
            var cannon = Engine.CreatePrefab("CannonPivot", body.transform);
            var create = Engine.CreatePrefab("CreatePoint", cannon.transform);
            var shot = Engine.CreatePrefab("ShotPoint", cannon.transform);
            shot.transform.localPosition = new Vector3(0, 0.5f, 0);
            var turret = Add<T>(root, "shotPoint", shot.transform, "pivotPoint", pivot.transform, "mainTrans", body.transform,
                "cannonPivot", cannon.transform, "createPoint", create.transform, "mainSprite", sprite, "bulletType", bullet);
            var hit = Engine.CreatePrefab("HitEvent", body.transform);
            hit.AddComponent<CircleCollider2D>();
            Add<HitEvent>(hit, "turret", turret);
            if (turret is WideShotTurret)
            {
                var points = new Transform[5];
                for (int i = 0; i < points.Length; i++)
                {
                    var rotation = Quaternion.Euler(0, 0, 20f * (i - 2));
                    points[i] = Engine.CreatePrefab("MovePoint", cannon.transform).transform;
                    points[i].localRotation = rotation;
                    points[i].localPosition = rotation * new Vector3(0, 0.5f, 0);
                }
                Set(turret, "movePoints", points);
            }
            return root;
        }

        /// <summary>A base: root tagged Base with its collider, the turret pivot and the inactive placement ring.</summary>
        private static GameObject Base(BaseData data, GameObject message)
        {
            var root = Engine.CreatePrefab(data.baseType.ToString());
            root.tag = Const.TagBase;
            root.AddComponent<CircleCollider2D>();
            var pivot = Engine.CreatePrefab("Pivot", root.transform);
            var ring = Engine.CreatePrefab("CreateBaseEffect", root.transform);
            ring.tag = Const.TagBaseEffect;
            ring.AddComponent<CircleCollider2D>();
            var animation = Add<CreateBaseAnimation>(ring, "ringSprite", ring.AddComponent<SpriteRenderer>(), "endScale", 3f, "animationTime", 0.5f);
            ring.SetActive(false);
            Add<BaseObjectControl>(root, "baseData", data, "pivot", pivot.transform, "createBaseAnimation", animation,
                "messageNodeObject", message, "damageStorage", 1);
            return root;
        }

        /// <summary>The base's message on the canvas: 0 when it is built, 1 when jammed.</summary>
        private static GameObject MessageNode()
        {
            var root = Engine.CreatePrefab("MessageNode");
            root.AddComponent<RectTransform>();
            var messages = new[] { Message("BuiltMessage", "Built!", root), Message("JammedMessage", "Jammed!", root) };
            Add<MessageNode>(root, "massageObject", messages, "canvasGroup", root.AddComponent<CanvasGroup>());
            return root;
        }

        private static GameObject Message(string name, string text, GameObject parent)
        {
            var go = Engine.CreatePrefab(name, parent.transform);
            go.AddComponent<RectTransform>();
            var label = go.AddComponent<TextMeshProUGUI>();
            label.text = text;
            label.raycastTarget = false;
            return go;
        }
    }
}
