/*
 * Runs the wave loop of one stage. Start resets score and resources, sets the camera zoom, spawns
 * wave 0 through GameLevelSet and enters Game. Enemies report through CreateEnemy and
 * DestroyEnemy, which keep WaveEnemyCount and the generator's alive list in step. When the count
 * reaches zero, GameLevelUp runs one frame later, adds the wave bonus, and either clears the stage
 * or spawns the next wave and animates the camera and wave label in CameraAnimation state. Update
 * turns a core HP of zero or less into GameOver, and GameRestert resumes a finished game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;
using DG.Tweening;

namespace TelvaBex.CalnoTor
{
    public class GameControl : MonoBehaviour
    {
        [SerializeField]
        private WeaponInstallationControl weaponInstallationControl;
        [SerializeField]
        private ResourceControl resourceControl;
        [SerializeField]
        private ObjectGenerator objectGenerator;
        [SerializeField]
        private MainCoreContorol mainCoreContorol;
        [SerializeField]
        private WeaponUIControl weaponUIControl;
        [SerializeField]
        private TextMeshProUGUI waveText;
        [SerializeField]
        private TextMeshProUGUI enemyCountText;
        [SerializeField]
        private TextMeshProUGUI waveMaxText;
        [SerializeField]
        private RectTransform waveTextRect;
        [SerializeField]
        private RectTransform countUPwaveRect;
        /// <summary>
        /// Seconds between entering GameFinishi and pushing the GameClear or GameOver scene.
        /// </summary>
        [SerializeField]
        private float gameFinishiWaitTime = 1.0f;

        /// <summary>
        /// Zero-based index of the current wave into stageDatas; the wave label shows gameLevel +
        /// 1.
        /// </summary>
        [SerializeField]
        private int gameLevel;

        /// <summary>
        /// Seconds spent in Game state during the current wave. It advances only while the state is
        /// Game and is reset whenever a wave is set up.
        /// </summary>
        [SerializeField]
        private float elapsedTime;

        [SerializeField]
        private WaveUpAnimationData waveUpAnimationData;

        private GameState gameState;

        private int waveEnemyCount;

        /// <summary>
        /// Set only by GameRestert and cleared only in Start. GameOverControl reads it through
        /// ContinueFlag.
        /// </summary>
        private bool continueFlag;

        /// <summary>
        /// Receives the duration passed to ObjectTransparent.
        /// </summary>
        public Action<float> TransparentAction;

        public ObjectGenerator GetObjectGenerator { get { return objectGenerator; } }

        public bool ContinueFlag
        {
            get{
                return continueFlag;
            }
        }

        public int GameLevel
        {
            get
            {
                return gameLevel;
            }
            set
            {
                gameLevel = value;
            }
        }

        public GameState GameStates
        {
            get
            {
                return gameState;
            }
            set
            {
                gameState = value;
            }
        }

        /// <summary>
        /// The setter clamps the count to zero and redraws the enemy counter on every write. For
        /// example, decrementing from 0 leaves 0 on screen.
        /// </summary>
        public int WaveEnemyCount
        {
            get
            {
                return waveEnemyCount;
            }
            set
            {
                waveEnemyCount = value;
                if (waveEnemyCount < 0)
                    waveEnemyCount = 0;
                enemyCountText.text = waveEnemyCount.ToString();
            }
        }


        public void CreateEnemy(Enemy enemy)
        {
            WaveEnemyCount++;
            objectGenerator.AliveEnemyList.Add(enemy);
        }

        /// <summary>
        /// When the count drops to zero, the level-up is deferred through GameDelay instead of
        /// being called directly.
        /// </summary>
        public void DestroyEnemy(Enemy enemy)
        {
            WaveEnemyCount--;
            objectGenerator.AliveEnemyList.Remove(enemy);
            if (WaveEnemyCount <= 0)
            {
                StartCoroutine(GameDelay());
            }
        }

        /// <summary>
        /// Waits one frame, so the level-up runs after the current call stack has returned.
        /// </summary>
        private IEnumerator GameDelay()
        {
            yield return null;
            GameLevelUp();
        }

        /// <summary>
        /// Acts only in GameFinishi. It restores core HP to the stage base, clears jamming, adds
        /// the stage's initial resource, and applies ContinueDamage to every alive enemy. It then
        /// resumes Game, and advances the wave at once if no enemies remain.
        /// </summary>
        public void GameRestert()
        {
            if (GameStates != GameState.GameFinishi)
                return;
            continueFlag = true;
            mainCoreContorol.gameObject.SetActive(true);
            mainCoreContorol.Hp = SingletonMonoBehaviour<GameData>.Instance.StageExcelData.stageBaseHp;
            weaponInstallationControl.ClearJamming();
            resourceControl.AddResource(SingletonMonoBehaviour<GameData>.Instance.StageExcelData.initialResouce);
            //オブジェクト化されたら要素削除される
            List<Enemy> enemyList = new List<Enemy>();
            // ContinueDamage can remove enemies from AliveEnemyList, so a copy is iterated instead
            // of the live list.
            foreach (Enemy enemy in objectGenerator.AliveEnemyList)
            {
                enemyList.Add(enemy);
            }
            for (int i= 0; i < enemyList.Count; i++)
            {
                enemyList[i].ContinueDamage();
            }
            // The state must be Game before the check below, because GameLevelUp returns
            // immediately in any other state.
            GameStates = GameState.Game;
            if (WaveEnemyCount <= 0)
            {
                GameLevelUp();
            }
        }

        /// <summary>
        /// Order matters here. GameLevel is zeroed before GameLevelSet reads stageDatas[gameLevel],
        /// and Game state is set last, so Update and GameLevelUp stay idle until wave 0 has
        /// spawned.
        /// </summary>
        void Start()
        {
            SingletonMonoBehaviour<BGMPlayer>.Instance.Play("BGMGameMain", 1.0f, 1.0f, 1.0f, true);
            SingletonMonoBehaviour<GameData>.Instance.SetInitialResouce();
            SingletonMonoBehaviour<GameData>.Instance.GameHaveScore = 0;
            weaponInstallationControl.GameStart();
            resourceControl.StartGame();
            continueFlag = false;
            GameLevel = 0;
            float cameraZoomSize = SingletonMonoBehaviour<GameData>.Instance.StageExcelData.stageDatas[0].cameraZoomSize;
            // The first wave's zoom is applied instantly; later waves tween to their zoom in
            // WaveUpAnimation.
            Camera.main.orthographicSize = cameraZoomSize;
            mainCoreContorol.Hp = SingletonMonoBehaviour<GameData>.Instance.StageExcelData.stageBaseHp;
            GameLevelSet();
            waveText.text = string.Format("{0}", gameLevel+1);
            waveMaxText.text = string.Format("/{0}", SingletonMonoBehaviour<GameData>.Instance.StageExcelData.stageDatas.Count);
            GameStates = GameState.Game;
        }

        void Update()
        {
            if (GameStates != GameState.Game)
                return;

            //ゲーム中のタイマー
            elapsedTime += Time.deltaTime;

            // HpBonus is set to 0 on a loss; a clear sets it to the remaining HP instead.
            if (mainCoreContorol.Hp <= 0 && GameStates == GameState.Game)
            {
                GameStates = GameState.GameFinishi;
                SingletonMonoBehaviour<GameData>.Instance.HpBonus = 0;
                StartCoroutine(GameFinishiWait("GameOver"));
            }
        }

        /// <summary>
        /// Example with 3 waves: at gameLevel 2, wave 2's bonus is added and gameLevel becomes 3,
        /// which is 3 or more, so the stage clears with HpBonus set to the core's HP. At gameLevel
        /// 1 it becomes 2, the next wave spawns, and CameraAnimation blocks Update and further
        /// level-ups until AnimationEnd.
        /// </summary>
        private void GameLevelUp()
        {
            if (GameStates != GameState.Game)
                return;

            int waveClearBonus = SingletonMonoBehaviour<GameData>.Instance.StageExcelData.stageDatas[gameLevel].waveClearBonus;
            resourceControl.AddScore(waveClearBonus);
            gameLevel = gameLevel + 1;
            int waveCount = SingletonMonoBehaviour<GameData>.Instance.StageExcelData.stageDatas.Count;
            if (gameLevel >= waveCount)
            {
                GameStates = GameState.GameFinishi;
                // Written to the field, not the property, so the enemy counter label is not
                // redrawn.
                waveEnemyCount = 0;
                SingletonMonoBehaviour<GameData>.Instance.HpBonus = mainCoreContorol.Hp;
                StartCoroutine(GameFinishiWait("GameClear"));
            }
            else
            {
                GameStates = GameState.CameraAnimation;
                GameLevelSet();
                WaveUpAnimation();
            }
        }

        private IEnumerator GameFinishiWait(string scenePath)
        {
            yield return new WaitForSeconds(gameFinishiWaitTime);
            // Weapons are reset and TimeScaleManager's SetupParam is called before the result
            // scene is pushed on top.
            weaponInstallationControl.ResetWepons();
            SingletonMonoBehaviour<TimeScaleManager>.Instance.SetupParam();
            SingletonMonoBehaviour<SceneStacker>.Instance.PushScene(scenePath);
        }

        /// <summary>
        /// The spawn distance is 2.5 times the wave's camera zoom; for example, zoom 6 gives 15.
        /// The enemy count is then set to the wave's number of waveDatas entries.
        /// </summary>
        private void GameLevelSet()
        {
            float cameraZoomSize = SingletonMonoBehaviour<GameData>.Instance.StageExcelData.stageDatas[gameLevel].cameraZoomSize;
            objectGenerator.GenerationLength = cameraZoomSize * 2.5f;
            StageExcelData.StageData waveData = SingletonMonoBehaviour<GameData>.Instance.StageExcelData.stageDatas[gameLevel];
            objectGenerator.CreateWaveEnemy(waveData);
            WaveEnemyCount = waveData.waveDatas.Count;
            elapsedTime = 0.0f;
        }

        /// <summary>
        /// Builds two independent sequences. The camera tween to the new wave's zoom ends in
        /// AnimationEnd, which restores the game state. The label tween enlarges and moves the wave
        /// text, then hands over to WaveMoveEnd. SetUpdate(true) runs both on unscaled time, so
        /// they also play when the time scale is 0.
        /// </summary>
        private void WaveUpAnimation()
        {
            float cameraZoomSize = SingletonMonoBehaviour<GameData>.Instance.StageExcelData.stageDatas[gameLevel].cameraZoomSize;
            // LevelDown reaches this method without GameLevelSet, so the spawn distance is set
            // here too.
            objectGenerator.GenerationLength = cameraZoomSize * 2.5f;
            Sequence seq = DOTween.Sequence();
            seq.SetUpdate(true);
            seq.Append(DOTween.To(() =>
                Camera.main.orthographicSize,
                (num) => Camera.main.orthographicSize = num,
                cameraZoomSize, waveUpAnimationData.cameraAnimationSpeed
                ));
            seq.OnComplete(() => { AnimationEnd(seq); });
            Sequence seqText = DOTween.Sequence();
            seqText.SetUpdate(true);
            seqText.Append(waveTextRect.DOScale(waveUpAnimationData.scaleTo, waveUpAnimationData.waveTextScaleMoveSpeed));
            seqText.Join(waveTextRect.DOLocalMoveY(waveUpAnimationData.waveTextToPointY, waveUpAnimationData.waveTextScaleMoveSpeed));
            seqText.OnComplete(() => { WaveMoveEnd(seqText); });
        }

        /// <summary>
        /// The wave number changes while the text is enlarged. A punch on countUPwaveRect (10
        /// vibrations) follows, then the text shrinks to scaleFrom and moves back to
        /// waveTextFromPointY.
        /// </summary>
        private void WaveMoveEnd(Sequence sequence)
        {
            sequence.Complete();
            waveText.text = string.Format("{0}", gameLevel + 1);
            Sequence seqText = DOTween.Sequence();
            seqText.SetUpdate(true);
            seqText.Append(countUPwaveRect.DOPunchScale(waveUpAnimationData.scalePunch, waveUpAnimationData.waveTextPunchSpeed,10));
            seqText.Append(waveTextRect.DOScale(waveUpAnimationData.scaleFrom, waveUpAnimationData.waveTextScaleMoveSpeed));
            seqText.Join(waveTextRect.DOLocalMoveY(waveUpAnimationData.waveTextFromPointY, waveUpAnimationData.waveTextScaleMoveSpeed));
            seqText.OnComplete(() => { WaveAnimationEnd(seqText); });
        }

        private void WaveAnimationEnd(Sequence sequence)
        {
            sequence.Complete();
        }

        /// <summary>
        /// In tutorial mode the game waits in GameTutorial and points the tap hint at the first
        /// entry of BaseObjectControlList, which must therefore not be empty.
        /// </summary>
        private void AnimationEnd(Sequence sequence)
        {
            sequence.Complete();
            if (SingletonMonoBehaviour<GameData>.Instance.IsTutorial)
            {
                GameStates = GameState.GameTutorial;
                BaseObjectControl baseObjectControl = weaponInstallationControl.BaseObjectControlList[0];
                weaponUIControl.TutorialBaseTapAnimation(baseObjectControl.transform.localPosition);
            }
            else
            {
                GameStates = GameState.Game;
                // A wave whose last enemy died during the animation was refused its level-up then.
                if (WaveEnemyCount <= 0)
                {
                    GameLevelUp();
                }
            }
        }

        public void ObjectTransparent(float animationTime)
        {
            TransparentAction(animationTime);
        }

        /// <summary>
        /// Public entry point to GameLevelUp, so it has the same rule: it only acts in Game state.
        /// </summary>
        public void LevelUp()
        {
            GameLevelUp();
        }

        /// <summary>
        /// Steps back one wave, never below 0; for example, 0 stays 0. Unlike GameLevelUp it spawns
        /// no enemies and grants no bonus, and it leaves the state unchanged while the zoom plays.
        /// </summary>
        public void LevelDown()
        {
            // Refused once the game is finished or paused, so the zoom's end does not resume it.
            if (GameStates == GameState.GameFinishi || GameStates == GameState.GamePause)
                return;
            gameLevel = gameLevel - 1;
            if(gameLevel <= 0)
            {
                gameLevel = 0;
            }
            WaveUpAnimation();
            waveText.text = string.Format("Wave{0}", gameLevel + 1);
            elapsedTime = 0.0f;
        }

        /// <summary>
        /// Each of Update, GameLevelUp, GameRestert and LevelDown checks this state before acting.
        /// </summary>
        public enum GameState
        {
            StartWait,//開始前待機とWAVEひょうじ
            Game,//ゲーム中
            CameraAnimation,//ゲームシーン途中のカメラアニメーション
            GameFinishi,//ゲームオーバー、ゲームクリア前処理
            GamePause,//ポーズ中
            GameTutorial,//チュートリアル中
        }

        /// <summary>
        /// Tuning values for WaveUpAnimation and WaveMoveEnd. The speeds are tween durations in
        /// seconds, and the Y values are local positions of waveTextRect.
        /// </summary>
        [Serializable]
        public class WaveUpAnimationData
        {
            public float cameraAnimationSpeed = 1.0f;
            public float waveTextScaleMoveSpeed = 0.3f;
            public float waveTextPunchSpeed = 0.4f;
            public float waveTextToPointY = -15;
            public float waveTextFromPointY = -5;
            public Vector3 scaleTo = new Vector3(2, 2, 1);
            public Vector3 scaleFrom = new Vector3(1, 1, 1);
            public Vector3 scalePunch = new Vector3(1.5f, 1.5f, 1);
        }
    }
}
