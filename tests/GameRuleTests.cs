/*
 * Tests game rules by entering a stage, spawning enemies, turrets and bullets, moving time on with
 * run.Do, and asserting on counts of active objects and on the resource total in
 * GameData.Instance. Each test opens its own run with `using var`, so the run is disposed when the
 * test ends. The helpers count by searching every active object, so their figures cover the whole
 * stage, not one turret or enemy.
 */
using System.Linq;
using Host;
using TelvaBex.CalnoTor;
using UnityEngine;
using Xunit;
using Type = TelvaBex.CalnoTor.ObjectPool.PoolObjectType;

namespace Tests
{
    public class GameRuleTests
    {
        private static int Crystals()
        {
            // Counts every active object that carries UseResouceAnimation; these are the crystals
            // the first test counts.
            return Engine.ActiveObjects().Count(go => go.GetComponent<UseResouceAnimation>() != null);
        }

        /// <summary>Bullets loaded in a turret made without a base pivot (its cannon stays under its body).</summary>
        private static int Loaded(Turret turret)
        {
            // The chain is bullet, then CannonPivot, then one more transform, then the turret, so
            // only bullets seated in this turret's cannon are counted.
            return Engine.ActiveObjects().Count(go => go.GetComponent<Bullet>() != null && go.transform.parent.name == "CannonPivot" && go.transform.parent.parent.parent == turret.transform);
        }

        /// <summary>
        /// Instantiates the prefab for base data entry `kind` at (x, y) and sets it up with the
        /// stage's control, pool and the scene's EffectControl; `preview` is passed straight
        /// through to TurretSetting.
        /// </summary>
        private static Turret MakeTurret(int kind, float x, float y, bool preview = false)
        {
            var data = GameData.Instance.GameBaseDataList.baseData[kind];
            var turret = Object.Instantiate(data.turretData.TurretPrefab(data.turretType), new Vector3(x, y, 0), Quaternion.identity).GetComponent<Turret>();
            turret.TurretSetting(null, Vector3.zero, Stage.Control, Stage.Pool, Object.FindObjectOfType<EffectControl>(), data, true, preview);
            return turret;
        }

        [Fact]
        public void HitsPayCrystalsAtAFlooredRateOverkillPaysTheRestAndAFullPoolPaysDirectly()
        {
            using var run = Stage.Enter();
            var poor = Stage.Spawn(Type.TrickyEnemy, -3, 3, 10, 0, 5);
            var rich = Stage.Spawn(Type.TrickyEnemy, 3, 3, 3, 0, 7);
            run.Do("wait 0.1");
            run.Hit(poor, 4);
            // Hitting `poor` for 4 is expected to yield four crystals; hitting `rich` for 10 then
            // brings the count to 10.
            Assert.Equal(4, Crystals());
            run.Hit(rich, 10);
            Assert.Equal(10, Crystals());
            int resources = GameData.Instance.GameHaveResouce;
            // After a second the crystals are gone and the resource total has grown by the 10 they
            // carried.
            run.Do("wait 1");
            Assert.Equal(0, Crystals());
            Assert.Equal(resources + 10, GameData.Instance.GameHaveResouce);
            // Spawning again returns the very object `rich`, so the enemy killed by overkill went
            // back to the pool.
            Assert.Same(rich, Stage.Spawn(Type.TrickyEnemy, 3, 3, 3));

            // Draws 100 crystal objects so the pool has none left, as the null on the next request
            // shows; the hit that follows then adds its 3 straight to the total.
            for (int i = 0; i < 100; i++)
            {
                Assert.NotNull(Stage.Pool.ResouceInstantiate(Type.Resouce));
            }
            Assert.Null(Stage.Pool.ResouceInstantiate(Type.Resouce));
            resources = GameData.Instance.GameHaveResouce;
            run.Hit(poor, 3);
            Assert.Equal(resources + 3, GameData.Instance.GameHaveResouce);
        }

        [Fact]
        public void ADelayBulletHalvesTheSpeedWithoutStackingAndAHitRestartsTheTimer()
        {
            using var run = Stage.Enter();
            var enemy = Stage.Spawn(Type.NormalEnemy, 0, 5, 50, 2);
            run.Do("wait 0.1");
            // Returns how far the enemy's y drops over the wait; the seconds are written with the
            // invariant culture so the command reads "0.5" in any locale.
            float Moved(float seconds)
            {
                float y = enemy.transform.position.y;
                run.Do("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
                return y - enemy.transform.position.y;
            }
            run.Hit(enemy, 1, Type.DelayBullet, 1f);
            // The enemy moves 2 units per second (1 per 0.5 s, last assert), so 0.5 in 0.5 s means
            // half speed; a second hit does not halve it again.
            Assert.Equal(0.5f, Moved(0.5f), 1);
            run.Hit(enemy, 1, Type.DelayBullet, 1f);
            Assert.Equal(0.5f, Moved(0.5f), 1);
            // The second hit restarted the one-second timer: 0.5 + 0.3 s later it is still slowed,
            // but after the further 0.3 s wait (1.1 s) it is back to full speed.
            Assert.Equal(0.3f, Moved(0.3f), 1);
            run.Do("wait 0.3");
            Assert.Equal(1f, Moved(0.5f), 1);
        }

        [Fact]
        public void TurretsLoadBulletsByBaseTypeAndTheCannonSwingIsClamped()
        {
            using var run = Stage.Enter();
            var turrets = Enumerable.Range(0, 6).Select(i => MakeTurret(i, 0, -3)).ToArray();
            run.Do("wait 0.1");
            // Base data entries 0 to 5 are expected to hold 1, 3, 2, 1, 1 and 3 bullets.
            Assert.Equal(new[] { 1, 3, 2, 1, 1, 3 }, turrets.Select(Loaded));

            var cannon = Engine.ActiveObjects().First(go => go.name == "CannonPivot" && go.transform.parent.parent == turrets[0].transform).transform;
            for (int i = 0; i < 40; i++)
            {
                turrets[0].MainPivotMove(new Vector3(-5, -3, 0), 0);
            }
            // Forty aims to the left settle the cannon at 30 degrees; aims to the right stop at
            // 330, which localEulerAngles reports for -30.
            Assert.Equal(30f, cannon.localEulerAngles.z, 3);
            for (int i = 0; i < 40; i++)
            {
                turrets[0].MainPivotMove(new Vector3(5, -3, 0), 0);
            }
            Assert.Equal(330f, cannon.localEulerAngles.z, 3);
        }

        [Fact]
        public void HomingTurretsPickLiveEnemiesInRangeAndAngle()
        {
            using var run = Stage.Enter();
            var game = MakeTurret(2, -5, -3);
            var previewControl = new GameObject("PreviewControl").AddComponent<PreviewControl>();
            previewControl.enabled = false;
            var dead = Stage.Pool.EnemyInstantiate(Type.NormalEnemy);
            var alive = Stage.Pool.EnemyInstantiate(Type.NormalEnemy);
            dead.EnemyInitialSetting(Vector3.zero, 5, 0, 0, true);
            alive.EnemyInitialSetting(Vector3.zero, 5, 0, 0, true);
            dead.transform.position = new Vector3(4, -1, 0);
            alive.transform.position = new Vector3(5, 4, 0);
            dead.Alive = false;
            // Build.Set writes the pair into PreviewControl's `enemys` member; `dead` has Alive
            // set to false.
            Build.Set(previewControl, "enemys", new[] { dead, alive });
            var preview = MakeTurret(2, 5, -3, true);

            // Both enemies stand at x = -5, straight below and above the turret at (-5, -3); after
            // 3.3 s the asserts expect two bullets loaded in each turret and none fired.
            Stage.Spawn(Type.NormalEnemy, -5, -5.5f, 50);
            Stage.Spawn(Type.NormalEnemy, -5, 4, 50);
            // Fired bullets leave the cannon for the pool (and a new pair starts loading).
            System.Collections.Generic.List<GameObject> Fired() => Engine.ActiveObjects()
                .Where(go => go.GetComponent<HomingBullet>() != null && go.transform.parent == Stage.Pool.transform).ToList();
            run.Do("wait 3.3");
            Assert.Equal(2, Loaded(game));
            Assert.Equal(2, Loaded(preview));
            Assert.Empty(Fired());

            // Up and to the right of the turret, across 0 degrees from its pivot.
            Stage.Spawn(Type.NormalEnemy, -4, -1, 50);
            alive.transform.position = new Vector3(4.5f, -1, 0);
            run.Do("wait 0.03");
            var fired = Fired();
            // Two bullets left each turret: x < 0 for the one at (-5, -3), x > 0 for the preview
            // turret at (5, -3).
            Assert.Equal(2, fired.Count(go => go.transform.position.x < 0));
            Assert.Equal(2, fired.Count(go => go.transform.position.x > 0));
        }

        [Fact]
        public void ALaserPassesEnemiesUntilItsHpIsSpent()
        {
            using var run = Stage.Enter();
            // Five 10-hp enemies stand in a column at x = -3, 1.2 apart from y = 1; the second is
            // a ThroughEnemy.
            var enemies = new[] { Type.NormalEnemy, Type.ThroughEnemy, Type.NormalEnemy, Type.NormalEnemy, Type.NormalEnemy }
                .Select((type, i) => Stage.Spawn(type, -3, 1 + 1.2f * i, 10)).ToArray();
            var laser = Stage.Pool.BulletInstantiate(Type.LaserBullet);
            run.Do("wait 0.1");
            laser.GetComponent<LaserBullet>().LaserHp = 3;
            laser.transform.position = new Vector3(-3, -0.5f, 0);
            laser.BulletInitialSetting(Vector3.up, 1, 20, Type.LaserBullet, Color.white);
            run.Do("wait 2");
            // The first four enemies, ThroughEnemy included, lose 1 hp each and the fifth none,
            // with the laser inactive afterwards.
            Assert.Equal(new[] { 9, 9, 9, 9, 10 }, enemies.Select(e => e.Hp));
            Assert.False(laser.gameObject.activeSelf);
        }

        [Fact]
        public void DragsCancelOnTheBarOnTheLimitCoverWhenCrystalsRunShortAndOnReset()
        {
            using var run = Stage.Enter();
            // Counts the direct children of the installation object, i.e. the weapon being
            // carried.
            int Dragged() => Stage.Installation.transform.Cast<Transform>().Count();
            // The first drop is on the bar and the second on the limit cover; neither leaves a
            // weapon behind.
            run.Do("tap WeaponNode#1", "down 640 50", "up 640 50", "wait 0.1");
            Assert.Equal(0, Dragged());
            run.Do("tap WeaponNode#1", "down 640 360", "up 640 360", "wait 0.1");
            Assert.Equal(0, Dragged());

            run.Do("tap WeaponNode#3", "down 900 500");
            Assert.Equal(1, Dragged());
            // Taking 15 crystals away while weapon 3 is held cancels the drag within 0.1 s.
            Stage.Resources.RemoveResouse(15);
            run.Do("wait 0.1");
            Assert.Equal(0, Dragged());
            Assert.False(Stage.Installation.HaveObject);
            run.Do("up 900 500");

            Stage.Resources.AddResource(15);
            run.Do("tap WeaponNode#1", "down 900 500");
            Stage.Installation.ResetWepons();
            run.Do("up 900 500", "wait 0.1");
            Assert.Equal(0, Dragged());
            Assert.Empty(Stage.Installation.BaseObjectControlList);
            // The total is expected at 30 once the 15 removed earlier are added back and the drag
            // cut off by ResetWepons is released.
            Assert.Equal(30, GameData.Instance.GameHaveResouce);
        }
    }
}
