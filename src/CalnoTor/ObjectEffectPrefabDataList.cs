using UnityEngine;

namespace TelvaBex.CalnoTor
{
    /// <summary>
    /// Collects ObjectEffectPrefabData entries into a single asset under the CalnoTor menu.
    /// </summary>
    [CreateAssetMenu(menuName = "CalnoTor/ObjectEffectPrefabDataList", fileName = "ObjectEffectPrefabDataList")]
    public class ObjectEffectPrefabDataList : ScriptableObject
    {
        public ObjectEffectPrefabData[] objectEffectPrefabDatas;
    }
}
