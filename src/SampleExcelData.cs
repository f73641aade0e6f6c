/*
 * Defines one imported data row, holding a string, a float, an int and a bool under its import
 * name, plus a list asset type of such rows for ImportDataDictionary to search.
 */
using UnityEngine;

namespace TelvaBex
{
    [CreateAssetMenu(menuName = "TelvaBex/Data/SampleExcelData")]
    public class SampleExcelData : ImportableObjectBase
    {
        public string stringValue = string.Empty;
        public float floatValue = 0.0f;
        public int integerValue = 0;
        public bool booleanValue = false;
    }

    [CreateAssetMenu(menuName = "TelvaBex/Data/Lists/SampleExcelDataList")]
    public class SampleExcelDataList : ImportableObjectList<SampleExcelData>
    {
    }
}
