/*
 * Spawns a stage's enemies. CreateWaveEnemy starts one coroutine per wave entry, and each waits
 * out its spawnInterval before spawning exactly one enemy. The enemy comes from the ObjectPool, is
 * placed on a circle of radius generationLength around the origin, aimed at the center, and added
 * to the alive list. Timers advance only while GameControl reports the Game state, so other states
 * hold every pending spawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TelvaBex.CalnoTor
{
    /// <summary>
    /// 敵を生成する
    /// </summary>
    public class ObjectGenerator : MonoBehaviour
    {
        /// <summary>
        /// Radius of the spawn circle around the world origin.
        /// </summary>
        [SerializeField]
        private float generationLength = 10;//生成する距離

        [SerializeField]
        private ObjectPool objectPool;

        [SerializeField]
        private GameControl gameControl;

        private IEnumerator[] coroutineMethod;

        /// <summary>
        /// Every spawned enemy is appended here; this class never removes entries.
        /// </summary>
        [SerializeField]
        private List<Enemy> aliveEnemieList = new List<Enemy>();

        public List<Enemy> AliveEnemyList
        {
            get
            {
                return aliveEnemieList;
            }
        }

        public float GenerationLength
        {
            get{
                return generationLength;
            }
            set{
                generationLength = value;
            }
        }

        /// <summary>
        /// All wave coroutines start together, so each spawnInterval is measured from this call,
        /// not from the previous wave.
        /// </summary>
        public void CreateWaveEnemy(StageExcelData.StageData stageData)
        {
            coroutineMethod = null;
            coroutineMethod = new IEnumerator[stageData.waveDatas.Count];
            for (int i = 0; i < stageData.waveDatas.Count; i++)
            {
                StartCoroutine(CreateEnemys(stageData.waveDatas[i]));
                coroutineMethod[i] = CreateEnemys(stageData.waveDatas[i]);
            }
        }

        /// <summary>
        /// ウェーブ毎に読み込んで生成
        /// </summary>
        /// <param name="waveData"></param>
        private IEnumerator CreateEnemys(StageExcelData.WaveData waveData)
        {
            //タイマーを設定
            float timer = 0;
            // The timer must strictly exceed spawnInterval, so an interval of 0 still spawns on
            // the first Game-state frame.
            while (true) {
                //ゲーム中であるなら
                if (gameControl.GameStates == GameControl.GameState.Game) {
                    //タイマー加算
                    timer += Time.deltaTime;
                    //もしウェーブの時間よりもタイマーが多いなら
                    if (timer > waveData.spawnInterval) {
                        //ループを抜けて
                        break;
                    }
                } 
                //次のフレームまで待つ
                yield return null;
            }

            //エネミーを生成
            Enemy enemy = objectPool.EnemyInstantiate(waveData.objectType);

            //生成角度
            float angle = 0;
            // A spawnAngle of exactly 1000 picks a random angle from 0 to 180 degrees; any other
            // value is read as degrees.
            //ウェーブの角度が1000ならランダム生成

            angle = waveData.spawnAngle == 1000f ? Random.Range(0f, Const.HalfRevolution) * Mathf.Deg2Rad : waveData.spawnAngle * Mathf.Deg2Rad;
            

            //生成座標を取得
            Vector3 pos = new Vector3(Mathf.Cos(angle) * generationLength, Mathf.Sin(angle) * generationLength, 0);

            //配置場所と大きさの変更
            enemy.gameObject.transform.position = pos;
            // With spawnAngle 90 and generationLength 10, the enemy sits at about (0, 10, 0) and
            // the direction passed below is (0, -1, 0); scale affects X and Y only.
            enemy.gameObject.transform.localScale = new Vector3(waveData.scale, waveData.scale, 1.0f);

            //中心への方向ベクトル
            var dir = Vector3.zero - enemy.gameObject.transform.position;
            //方向ベクトル(正規化されてる)移動速度
            enemy.EnemyInitialSetting(dir.normalized, waveData.enemyHp, waveData.speed, waveData.getResouce, false);

            // Added after initial setup, so the list only holds enemies that already have a
            // direction, HP and speed.
            AliveEnemyList.Add(enemy);
        }
    }

}
