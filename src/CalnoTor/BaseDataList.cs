/*
 * Editor-creatable asset that groups BaseData entries into one array.
 */
using UnityEngine;

namespace TelvaBex.CalnoTor
{
    [CreateAssetMenu(menuName = "CalnoTor/BaseDataList", fileName = "BaseDataList")]
    public class BaseDataList : ScriptableObject
    {
        public BaseData[] baseData;
    }
}
