/*
 * Asset pairing one EffectControl.EffectType with the particle system prefab used for it.
 */
using UnityEngine;

namespace TelvaBex.CalnoTor
{
    [CreateAssetMenu(menuName = "CalnoTor/Data/ObjectEffectPrefebData")]
    public class ObjectEffectPrefabData : ScriptableObject
    {
        public EffectControl.EffectType effectType;
        public ParticleSystem particleSystem;
    }
}
