/*
 * Plays particle effects by type, reusing instances from per-type queues. Start copies the
 * serialized prefab list into effectDatas, and PlayParticle depends on that having run.
 * PlayParticle takes an instance from the matching pool, positions, tints and plays it, then
 * starts a coroutine that puts it back in the queue once it has stopped. Pools are created on
 * first request, so effectPoolsList starts empty.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TelvaBex.CalnoTor
{
    public class EffectControl : MonoBehaviour
    {
        [SerializeField] ObjectEffectPrefabDataList objectEffectList;

        EffectData[] effectDatas;
        /// <summary>
        /// No pools exist until a type is first requested.
        /// </summary>
        public List<EffectPool> effectPoolsList = new List<EffectPool>();
        /// <summary>
        /// Used only for EnemtDestroyEffect, where the maximum start lifetime is defaultLife plus
        /// scale divided by lifeRate.
        /// </summary>
        private float defaultLife = 0.4f;
        private float lifeRate = 10.0f;

        public enum EffectType
        {
            FireEffect,
            EnemtDestroyEffect,
            SpawnTurretEffectNormal,
            SpawnTurretEffectRapid,
            SpawnTurretEffectHoming,
            SpawnTurretEffectDelay,
            SpawnTurretEffectLaser,
            SpawnTurretEffectWideShot,
            HitEffect,
        }

        public class EffectData
        {
            public ParticleSystem particle;
            public EffectType effectType;
        }

        public class EffectPool
        {
            public EffectType effectType;
            public Queue<ParticleSystem> effectQueue = new Queue<ParticleSystem>();
        }

        /// <summary>
        /// Builds effectDatas in the same length and order as the serialized list.
        /// </summary>
        void Start()
        {
            effectDatas = new EffectData[objectEffectList.objectEffectPrefabDatas.Length];

            for (int index = 0; index < objectEffectList.objectEffectPrefabDatas.Length; index++)
            {
                effectDatas[index] = new EffectData();

                var particleData = objectEffectList.objectEffectPrefabDatas[index].particleSystem;
                effectDatas[index].particle = particleData;
                effectDatas[index].effectType = objectEffectList.objectEffectPrefabDatas[index].effectType;
            }
        }

        /// <summary>
        /// On a first request for a type, the foreach finds no pool, so an empty pool is added. The
        /// next pass then instantiates a clone of the prefab under this transform.
        /// </summary>
        private ParticleSystem ParticleInstantiate(EffectType effectType)
        {
            var loopCount = 0;
            ParticleSystem particleSystem = null;

            while (particleSystem == null)
            {
                particleSystem = null;

                foreach (EffectPool effectPool in effectPoolsList)
                {
                    if (effectPool.effectType == effectType)
                    {
                        // An empty queue means every instance is busy, so a new clone is enqueued
                        // for the Dequeue below to return.
                        if (effectPool.effectQueue.Count <= 0)
                        {
                            var particle = SpawnParticleSystem(effectType);
                            particleSystem = Instantiate(particle, transform);
                            effectPool.effectQueue.Enqueue(particleSystem);
                        }

                        particleSystem = effectPool.effectQueue.Dequeue();
                    }
                }


                if (null != particleSystem)
                {
                    break;
                }

                var pool = new EffectPool();
                pool.effectType = effectType;

                effectPoolsList.Add(pool);

                loopCount++;
                // Stops after more than 100 passes, logs an error and returns null.
                if (100 < loopCount)
                {
                    particleSystem = null;
                    Debug.LogError("無限ループ");
                    break;
                }

            }


            return particleSystem;

        }

        /// <summary>
        /// Returns the first prefab registered for the type, or null when none matches.
        /// </summary>
        private ParticleSystem SpawnParticleSystem(EffectType effectType)
        {
            for (int i = 0; i < effectDatas.Length; ++i)
            {
                if (effectDatas[i].effectType == effectType)
                {
                    return effectDatas[i].particle;
                }
            }

            return null;
        }

        /// <summary>
        /// Adds the finished instance to every pool with a matching type.
        /// </summary>
        private void ParticlePoolUsed(EffectType effectType, ParticleSystem particle)
        {
            // 再利用していいよキューに入れる
            foreach (EffectPool effectPool in effectPoolsList)
            {
                if (effectPool.effectType == effectType)
                {
                    effectPool.effectQueue.Enqueue(particle);
                }
            }
        }


        /// <summary>
        /// パーティクルエフェクトを発生する
        /// </summary>
        /// <param name="effectType">エフェクトタイプ</param>
        /// <param name="position">発生位置</param>
        /// <param name="rotation">パーティクルの向き</param>
        /// <param name="fromColor">色を変えたい時</param>
        /// <param name="scale">大きさ（スケール）を変えたい時</param>
        public void PlayParticle(EffectType effectType, Vector3 position, Quaternion rotation, Color fromColor, float scale = 0)
        {
            var particle = ParticleInstantiate(effectType);
            // Takes x and y from the caller but fixes z at -0.1.
            particle.transform.position = new Vector3(position.x, position.y, -0.1f);
            particle.transform.rotation = rotation;

            if (effectType == EffectType.EnemtDestroyEffect)
            {
                var main = particle.main;
                // Lifetime ranges from nearly zero up to defaultLife + scale / lifeRate. For
                // example, scale 2 gives 0.4 + 0.2 = 0.6, and the default scale 0 gives 0.4.
                var lifeTime = new ParticleSystem.MinMaxCurve(0.0001f, this.defaultLife + scale / this.lifeRate);
                main.startLifetime = lifeTime;
            }

            // 色が付けられるなら エネミーから色を取得する

            var colorOverLifeTime = particle.colorOverLifetime;
            // Fades from fromColor to white with alpha held at 1, replacing any colour curve from
            // the prefab or from earlier use.
            colorOverLifeTime.enabled = true;
            var gradient = new Gradient();
            gradient.SetKeys(new GradientColorKey[] {
                    new GradientColorKey (fromColor, 0.0f),
                    new GradientColorKey (Color.white, 1.0f)
                }, new GradientAlphaKey[] {
                    new GradientAlphaKey (1.0f, 0.0f),
                    new GradientAlphaKey (1.0f, 1.0f)
                });

            colorOverLifeTime.color = gradient;


            particle.Play();
            StartCoroutine(ParticleWorking(effectType, particle));

        }

        private System.Collections.IEnumerator ParticleWorking(EffectType effectType, ParticleSystem particle)
        {
            // Checks each frame until no particles remain alive, then makes the instance reusable.
            yield return new WaitWhile(() => particle.IsAlive());

            ParticlePoolUsed(effectType, particle);

        }
    }

}
