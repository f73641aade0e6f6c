/*
 * Refers to the imported sample data list and looks its entries up by import name. The lookup
 * dictionary is built lazily on the first search and dropped by ResetDictionary, so the next
 * search rebuilds it from the list.
 */
using UnityEngine;

namespace TelvaBex
{
    [CreateAssetMenu(menuName = "TelvaBex/Data/ImprotDataDictionary")]
    public class ImportDataDictionary : ScriptableObject
    {
        public string excelDirectory = "Assets/TelvaBex/Game/Excel";

        public SampleExcelDataList sampleExcelDataList;

        /// <summary>
        /// Private and not marked SerializeField, so Unity does not save it; it starts null after
        /// loading.
        /// </summary>
        ImportableObjectDictionary<SampleExcelData> SampleExcelDataDictionary;

        public void ResetDictionary()
        {
            SampleExcelDataDictionary = null;
        }

        public SampleExcelData FindSampleExcelData(string importName)
        {
            if (SampleExcelDataDictionary == null)
            {
                SampleExcelDataDictionary = sampleExcelDataList.MakeDictionary();
            }

            return SampleExcelDataDictionary.Find(importName);

        }
    }
}
