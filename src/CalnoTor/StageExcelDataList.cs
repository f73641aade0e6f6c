/*
 * Typed ImportableObjectList of StageExcelData assets that adds no members of its own.
 */
using UnityEngine;

namespace TelvaBex.CalnoTor
{
    [CreateAssetMenu(menuName = "CalnoTor/Data/WaveExcelDataList")]
    public class StageExcelDataList : ImportableObjectList<StageExcelData>
    {
    }
}
