/*
 * Drives the game scene end to end through the Run player. Each test enters a stage from boot,
 * then mixes scripted taps and waits with direct calls on the live game objects, and asserts on
 * HUD text, pools, scenes and the shared GameData. The Stage helper holds the shared steps: Enter
 * builds the run, Spawn and Hit put enemies and bullets into play without waves or turrets, Build
 * places a base through the build UI, and Until steps frames until a condition holds. Its lookup
 * properties search the scene anew on every read, so they follow the objects of whichever Game
 * scene is loaded at the time.
 */
using System;
using System.Linq;
using Firebase.Analytics;
using TelvaBex;
using TelvaBex.CalnoTor;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>A stage entered from the start: boot, Title, stage select, the stage button.</summary>
    internal static class Stage
    {
        /// <summary>
        /// Stage numbers start at 1 while the list starts at 0, so stage 1 releases list entry 0,
        /// and a stage past the list count throws. The tutorial and release flags are written after
        /// the five-second boot wait and before StartButton is tapped, so they are already set when
        /// stage select opens.
        /// </summary>
        public static Run Enter(int stage = 1, bool tutorial = false)
        {
            var run = new Run();
            run.Do("wait 5");
            GameData.Instance.IsTutorial = tutorial;
            GameData.Instance.StageExcelDataList.list[stage - 1].stageReleaseFlag = true;
            run.Do("tap StartButton", "wait 4", "tap StageButton#" + stage, "wait 4");
            return run;
        }

        /// <summary>
        /// The object is looked up by its name as spelled in the scene. GameObject.Find returns
        /// null when no active object has that name, so reading this after the Game scene has
        /// unloaded throws.
        /// </summary>
        public static GameControl Control => GameObject.Find("Gamecontoroller").GetComponent<GameControl>();
        public static ObjectPool Pool => UnityEngine.Object.FindObjectOfType<ObjectPool>();
        public static ResourceControl Resources => UnityEngine.Object.FindObjectOfType<ResourceControl>();
        public static WeaponInstallationControl Installation => UnityEngine.Object.FindObjectOfType<WeaponInstallationControl>();
        /// <summary>
        /// This is the generator's live list, not a copy. It changes as enemies spawn and die, so a
        /// test that hits enemies while looping over it takes a ToList snapshot first.
        /// </summary>
        public static System.Collections.Generic.List<Enemy> Alive => Control.GetObjectGenerator.AliveEnemyList;

        /// <summary>Runs frames until the condition holds (at most the given seconds).</summary>
        public static void Until(this Run run, Func<bool> condition, float seconds = 30)
        {
            // Counting 60 frames per second, the default 30 seconds allows at most 1800 frames.
            // The loop stops early on the first frame where the condition holds.
            for (int i = 0; i < seconds * 60 && !condition(); i++)
            {
                run.Player.Frames(1);
            }
            // The condition is checked once more after the loop, so a run that times out fails
            // here instead of letting the test go on with stale state.
            Assert.True(condition());
        }

        public static bool Loaded(string scene) => SceneManager.GetSceneByName(scene).isLoaded;

        /// <summary>Screen pixel of a world point under the game camera.</summary>
        public static string At(float x, float y)
        {
            // A z of 0 puts the point on the play plane. The result depends on the main camera,
            // whose size changes between waves, so a point must be converted after any zoom.
            var p = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));
            // The coordinates are rounded to whole pixels and written with the invariant culture.
            // This gives two integers separated by a space, the form the down and up commands
            // take.
            return FormattableString.Invariant($"{p.x:0} {p.y:0}");
        }

        /// <summary>Takes an enemy from the pool and sends it off as the generator does.</summary>
        public static Enemy Spawn(ObjectPool.PoolObjectType type, float x, float y, int hp, float speed = 0, int resource = 0)
        {
            var enemy = Pool.EnemyInstantiate(type);
            enemy.transform.position = new Vector3(x, y, 0);
            // The direction is the unit vector from the spawn point toward the origin: from (7,
            // -4) it is about (-0.87, 0.50, 0), and from (0, 5) it is straight down. A spawn at
            // the origin gives a zero direction.
            enemy.EnemyInitialSetting(-enemy.transform.position.normalized, hp, speed, resource);
            Control.CreateEnemy(enemy);
            return enemy;
        }

        /// <summary>Fires a pooled bullet of the given power onto the enemy (after its first frame, as a loaded bullet is).</summary>
        public static Bullet Hit(this Run run, Enemy enemy, int power, ObjectPool.PoolObjectType type = ObjectPool.PoolObjectType.NormalBullet, float delay = 0)
        {
            var bullet = Pool.BulletInstantiate(type);
            // One frame passes before the bullet is placed or set up, matching the first-frame
            // timing named in the summary.
            run.Player.Frames(1);
            if (delay > 0)
            {
                // Only a bullet type that carries a DelayBullet component can take a delay. For
                // any other type GetComponent returns null and this line throws.
                bullet.GetComponent<DelayBullet>().DelayTime = delay;
            }
            // The bullet is placed on the enemy's own position, so the hit does not depend on
            // flight time. Callers assert right after the second frame, expecting the hit to have
            // landed by then.
            bullet.transform.position = enemy.transform.position;
            bullet.BulletInitialSetting(Vector3.up, power, 10, type, Color.white);
            run.Player.Frames(1);
            return bullet;
        }

        /// <summary>Picks up the K-th build node and drops its base at a world point.</summary>
        public static void Build(this Run run, int node, float x, float y)
        {
            // The down and up come at the same screen point, so the base is dropped without a drag
            // path. The point comes from At, so it is the screen position of the given world point
            // at the current zoom.
            run.Do("tap WeaponNode#" + node, "down " + At(x, y), "up " + At(x, y));
        }
    }

    public class GameTests
    {
        [Fact]
        public void WavesComeAtTheCoreAndAFallenCoreEndsInGameOver()
        {
            using var run = Stage.Enter();
            var screen = run.Show();
            // Stage 1 opens with 30 crystals, score 0, wave 1 of 2, three enemies and a core HP of
            // 5, with the camera at size 6.
            foreach (var text in new[] { "ResourceText: 30", "ScoreText: 0", "WaveText: 1", "WaveMaxText: /2", "EnemyCountText: 3", "CoreHpText: 5" })
            {
                Assert.Contains("text " + text, screen);
            }
            Assert.Equal(6f, Camera.main.orthographicSize);

            // The first wave spawns its three enemies over time. The third comes in just inside x
            // = -15 on the left, while the first sits on the vertical axis.
            run.Until(() => Stage.Alive.Count == 3);
            Assert.InRange(Stage.Alive[2].transform.position.x, -15f, -14.9f);
            var enemy = Stage.Alive[0];
            Assert.Equal(0f, enemy.transform.position.x, 3);
            var marker = GameObject.Find("EnemyDirection(Clone)");
            Assert.True(((Vector2)marker.transform.position - new Vector2(640, 670)).magnitude < 0.01f);

            // A random angle (1000) spawns on the upper half of the circle.
            var random = new StageExcelData.WaveData { spawnAngle = 1000, scale = 1, enemyHp = 1 };
            // Eight copies of the same entry are handed straight to the generator as a one-off
            // stage. One frame later they follow the three wave enemies in Alive, hence Skip(3).
            // The lower bound of -0.01 allows a spawn exactly on the horizontal axis.
            Stage.Control.GetObjectGenerator.CreateWaveEnemy(new StageExcelData.StageData { waveDatas = Enumerable.Repeat(random, 8).ToList() });
            run.Player.Frames(1);
            Assert.All(Stage.Alive.Skip(3), e => Assert.InRange(e.transform.position.y, -0.01f, 15f));

            // With nothing built, the first enemy reaches the core: the count falls from 3 to 2
            // and the core HP from 5 to 3. The rest are then expected to bring GameOver within
            // Until's default 30 seconds.
            run.Until(() => Stage.Control.WaveEnemyCount == 2);
            Assert.False(enemy.Alive);
            Assert.Contains("text CoreHpText: 3", run.Show());
            run.Until(() => Stage.Loaded("GameOver"));
            // A loss grants no HP bonus; the clear test expects 5 with a full core.
            Assert.Equal(0, GameData.Instance.HpBonus);
            run.Do("wait 1.5", "tap ResultButton", "wait 3");
            // Result must be the last loaded scene and Game must be gone; scenes loaded beneath
            // Result are allowed.
            Assert.Equal("Result", SceneManager.GetSceneAt(SceneManager.sceneCount - 1).name);
            Assert.False(Stage.Loaded("Game"));
        }

        [Fact]
        public void ABuiltTurretShootsEnemiesWhoseCrystalsPayAndTheWaveEnds()
        {
            using var run = Stage.Enter();
            // The base built at (0, 2) costs 10 of the 30 starting crystals, leaving the 20
            // checked below.
            run.Build(1, 0, 2);
            var nodes = UnityEngine.Object.FindObjectOfType<WeaponUIControl>().CreateObjectNodes;
            Assert.Equal(20, GameData.Instance.GameHaveResouce);
            Assert.Single(Stage.Installation.BaseObjectControlList);
            Assert.True((Stage.Installation.BaseObjectControlList[0].transform.position - new Vector3(0, 2, 0)).magnitude < 0.01f);
            // After the build the first node shows as in use, while a later node does not.
            Assert.True(nodes[0].UseBuilding);
            Assert.False(nodes[4].UseBuilding);
            // The message is fully visible right after the build and has faded to 0 by the time
            // the first crystal pays.
            var message = GameObject.Find("MessageNode(Clone)").GetComponent<CanvasGroup>();
            Assert.Equal(1f, message.alpha);

            // The first kill drops a crystal while two enemies remain. Its payout takes crystals
            // from 20 to 22 and score from 0 to 2.
            run.Until(() => GameObject.Find("Crystal(Clone)") != null);
            Assert.Equal(2, Stage.Control.WaveEnemyCount);
            run.Until(() => GameData.Instance.GameHaveResouce == 22);
            Assert.Equal(2, GameData.Instance.GameHaveScore);
            Assert.Equal(0f, message.alpha);

            // The cleared wave raises GameLevel to 1. Within 1.5 seconds crystals reach 26 and
            // score 11, against 22 and 2 after the first kill, and the camera widens from size 6
            // to 7.
            run.Until(() => Stage.Control.GameLevel == 1);
            run.Do("wait 1.5");
            Assert.Equal(26, GameData.Instance.GameHaveResouce);
            Assert.Equal(11, GameData.Instance.GameHaveScore);
            Assert.Equal(7f, Camera.main.orthographicSize);
            Assert.Contains("text WaveText: 2", run.Show());
        }

        [Fact]
        public void EachTurretKindFiresItsWay()
        {
            // The 200 extra crystals pay for all six build nodes, placed 2 units apart along y =
            // 2.
            using var run = Stage.Enter(10);
            Stage.Resources.AddResource(200);
            float[] xs = { -5, -3, -1, 1, 3, 5 };
            for (int i = 0; i < 6; i++)
            {
                run.Build(i + 1, xs[i], 2);
            }
            Assert.Equal(6, Stage.Installation.BaseObjectControlList.Count);
            // A bullet comes back to its pool only once it has been fired and has hit or flown its range.
            var pools = Stage.Pool.bulletPoolsList;
            // The wait is up to 40 seconds, so it can outlast Until's default.
            run.Until(() => pools.Count == 6 && pools.All(p => p.buletQueue.Count > 0), 40);
        }

        [Fact]
        public void EachEnemyKindBehavesItsWay()
        {
            using var run = Stage.Enter();
            // The turret base sits at (7, -4), and the first two enemies spawn on that very point
            // with 5 HP each.
            run.Build(1, 7, -4);
            run.Do("wait 0.6");
            var through = Stage.Spawn(ObjectPool.PoolObjectType.ThroughEnemy, 7, -4, 5);
            var normal = Stage.Spawn(ObjectPool.PoolObjectType.NormalEnemy, 7, -4, 5);
            run.Do("wait 0.1");
            // After 0.1 seconds only the normal enemy has lost a point; the through enemy on the
            // same spot is untouched.
            Assert.Equal(5, through.Hp);
            Assert.Equal(4, normal.Hp);

            var turret = Stage.Installation.BaseObjectControlList[0].GetComponentInChildren<SpriteRenderer>();
            // The jamming enemy spawns half a unit from the turret with 1 HP, so one power-1 hit
            // kills it. Within 0.3 seconds the turret sprite is black, and within 5 seconds its
            // colour is back.
            var jamming = Stage.Spawn(ObjectPool.PoolObjectType.JammingEnemy, 7.5f, -4, 1);
            run.Do("wait 0.1");
            run.Hit(jamming, 1);
            run.Do("wait 0.3");
            Assert.Equal(Color.black, turret.color);
            // Assert.True takes the found object's implicit bool, which is false when Find returns
            // null.
            Assert.True(GameObject.Find("JammedMessage"));
            run.Do("wait 5");
            Assert.NotEqual(Color.black, turret.color);

            // The tricky enemy starts at (0, 5) with speed 1, so its set course runs straight down
            // the y axis. After 4 seconds its x is more than 0.5 from that line.
            var tricky = Stage.Spawn(ObjectPool.PoolObjectType.TrickyEnemy, 0, 5, 9, 1);
            var division = Stage.Spawn(ObjectPool.PoolObjectType.DivisionEnemy, -4, 4, 3);
            var repair = Stage.Spawn(ObjectPool.PoolObjectType.RepairEnemy, -6, 2, 3);
            var nest = Stage.Spawn(ObjectPool.PoolObjectType.NestEnemy, -4, -3, 4);
            var armor = Stage.Spawn(ObjectPool.PoolObjectType.ArmorEnemy, -2, -5, 4);
            run.Do("wait 0.1");
            // A power-3 hit on the 3-HP division enemy leaves two half-scale NormalEnemy children
            // of 2 HP each. They are recorded so that an enemy spawned later by the nest can be
            // told apart from them.
            run.Hit(division, 3);
            var children = Stage.Alive.Where(e => e.name.StartsWith("NormalEnemy") && e.transform.localScale.x == 0.5f).ToList();
            Assert.Equal(new[] { 2, 2 }, children.Select(e => e.Hp));
            // A power-1 hit takes the repair enemy from 3 HP to 2 and swells the armor enemy to a
            // scale of (3, 3, 1). Six seconds later the repair enemy is back at 3.
            run.Hit(repair, 1);
            run.Hit(armor, 1);
            Assert.Equal(new Vector3(3, 3, 1), armor.transform.localScale);
            Assert.Equal(2, repair.Hp);
            run.Do("wait 4");
            Assert.True(Mathf.Abs(tricky.transform.position.x) > 0.5f);
            // A 2-HP NormalEnemy under 0.6 scale that is not a division child is expected from the
            // nest spawned at (-4, -3).
            Assert.Contains(Stage.Alive, e => e.name.StartsWith("NormalEnemy") && e.Hp == 2 && e.transform.localScale.x < 0.6f && !children.Contains(e));
            run.Do("wait 2");
            Assert.Equal(3, repair.Hp);
        }

        [Fact]
        public void PauseFreezesPlayAndLeavesForStageSelect()
        {
            using var run = Stage.Enter();
            run.Until(() => Stage.Alive.Count > 0);
            run.Do("tap PauseButton", "wait 1");
            Assert.True(Stage.Loaded("Pause"));
            Assert.Equal(GameControl.GameState.GamePause, Stage.Control.GameStates);
            // The position is captured under pause and must be exactly equal 2 seconds later, so
            // movement is fully frozen. After the resume it must differ.
            var at = Stage.Alive[0].transform.position;
            run.Do("wait 2");
            Assert.Equal(at, Stage.Alive[0].transform.position);
            run.Do("tap ResumeButton", "wait 1");
            Assert.False(Stage.Loaded("Pause"));
            Assert.NotEqual(at, Stage.Alive[0].transform.position);

            // The wave's last enemy dies just as the pause begins: the wave goes on after it.
            run.Until(() => Stage.Alive.Count == 3 && Stage.Alive.All(e => e.transform.position.magnitude < 9));
            // ToList takes a snapshot because the hits change Alive during the loop. All three
            // enemies are within 9 units of the origin when each gets a power-2 hit.
            foreach (var enemy in Stage.Alive.ToList())
            {
                run.Hit(enemy, 2);
            }
            run.Do("tap PauseButton", "wait 1", "tap ResumeButton", "wait 2");
            Assert.Equal(1, Stage.Control.GameLevel);
            // Leaving through the pause menu unloads both Game and Pause and lands on
            // ModeSelection.
            run.Do("tap PauseButton", "wait 1", "tap StageSelectButton", "wait 4");
            Assert.True(Stage.Loaded("ModeSelection"));
            Assert.False(Stage.Loaded("Game") || Stage.Loaded("Pause"));
        }

        [Fact]
        public void GameOverContinuesOnceAfterTheAdThenOnlyOffersTheResult()
        {
            using var run = Stage.Enter();
            // With nothing built, the stage is lost within Until's default 30 seconds.
            run.Until(() => Stage.Loaded("GameOver"));
            int resources = GameData.Instance.GameHaveResouce;
            // ContinueButton is tapped twice in a row, yet exactly one use_continue_ad event is
            // expected, so the second tap must not start another ad.
            run.Do("wait 1.5", "tap ContinueButton", "tap ContinueButton");
            run.Until(() => !Stage.Loaded("GameOver"), 10);
            Assert.Single(FirebaseAnalytics.Logged, e => e.StartsWith("event use_continue_ad"));
            Assert.True(Stage.Control.ContinueFlag);
            run.Do("wait 1.5");
            Assert.Equal(GameControl.GameState.Game, Stage.Control.GameStates);
            // The continue restores the core to 5 HP and adds 30 crystals to what was held at the
            // loss.
            Assert.Contains("text CoreHpText: 5", run.Show());
            Assert.Equal(resources + 30, GameData.Instance.GameHaveResouce);
            // The second loss may take up to 60 seconds. Half a second after it the continue
            // button is gone and the result prompt shows, and a later tap at (640, 360) opens
            // Result.
            run.Until(() => Stage.Loaded("GameOver"), 60);
            run.Do("wait 0.5");
            Assert.False(GameObject.Find("ContinueButton"));
            Assert.Contains("text GoResultText", run.Show());
            run.Do("wait 1", "down 640 360", "up 640 360", "wait 3");
            Assert.True(Stage.Loaded("Result"));
        }

        [Fact]
        public void ClearingTheLastWaveMarksTheStageAndLeadsToTheResult()
        {
            using var run = Stage.Enter();
            var stages = GameData.Instance.StageExcelDataList.list;
            // LevelUp is called directly instead of fighting. The first call raises score to 5;
            // the second, on the last of stage 1's two waves, raises it to 15 and grants an HP
            // bonus of 5.
            Stage.Control.LevelUp();
            Assert.Equal(5, GameData.Instance.GameHaveScore);
            run.Do("wait 1.5");
            Stage.Control.LevelUp();
            Assert.Equal(15, GameData.Instance.GameHaveScore);
            Assert.Equal(5, GameData.Instance.HpBonus);
            // Clearing stage 1 sets its clear badge flag and releases stage 2, which are list
            // entries 0 and 1.
            run.Until(() => Stage.Loaded("GameClear"));
            Assert.True(stages[0].stageClearBatchFlag);
            Assert.True(stages[1].stageReleaseFlag);
            // A tap soon after GameClear is ignored; a tap 1.5 seconds after it opens Result.
            run.Do("down 640 360", "up 640 360", "wait 0.5");
            Assert.False(Stage.Loaded("Result"));
            run.Do("wait 1", "down 640 360", "up 640 360", "wait 3");
            Assert.True(Stage.Loaded("Result"));
        }
    }
}
