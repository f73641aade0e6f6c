/*
 * Base types for data assets imported from spreadsheets. Each item carries an import name, and a
 * list asset holds the items and a source path. MakeDictionary turns the list into a lookup keyed
 * by name, skipping null items and empty names; when a name repeats, the later entry is kept.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelvaBex
{
    public class ImportableObjectBase : ScriptableObject
    {
        public string importName;
    }

    public class ImportableObjectList<T> : ImportableObjectListBase where T : ImportableObjectBase
    {
        public List<T> list = new List<T>();

        public ImportableObjectDictionary<T> MakeDictionary()
        {
            var dictionary = new ImportableObjectDictionary<T>();

            foreach (var i in list)
            {
                if (i == null)
                {
                    continue;
                }

                dictionary.Add(i);
            }

            return dictionary;
        }
    }

    public class ImportableObjectListBase : ScriptableObject
    {
        [SerializeField]
        string importExcelPath;

        /// <summary>
        /// Falls back to the asset's own name when no path is set, so an empty field on an asset
        /// named "SampleExcelDataList" returns "SampleExcelDataList".
        /// </summary>
        public string ImportExcelPath
        {
            get
            {
                if (!string.IsNullOrEmpty(importExcelPath))
                {
                    return importExcelPath;
                }

                return name;
            }
        }
    }

    public class ImportableObjectDictionary<T> where T : ImportableObjectBase
    {
        Dictionary<string, T> dictionary = new Dictionary<string, T>();

        public void Add(T importableObject)
        {
            if (importableObject == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(importableObject.importName))
            {
                return;
            }

            // Assigning through the indexer overwrites instead of throwing as Add would, so of two
            // items named "A" the later one in the list wins.
            dictionary[importableObject.importName] = importableObject;
        }

        public T Find(string importName)
        {
            T obj = null;
            // A missing name yields null; a null importName makes TryGetValue throw
            // ArgumentNullException.
            dictionary.TryGetValue(importName, out obj);

            return obj;
        }
    }
}
