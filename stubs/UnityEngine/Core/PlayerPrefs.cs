// Stand-in for UnityEngine.PlayerPrefs (Unity engine): string preferences kept in a JSON file under
// Application.persistentDataPath, written by Save.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Holds only strings; Unity's PlayerPrefs also has GetInt, GetFloat, their setters and HasKey,
    /// which this stub lacks.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values = new Dictionary<string, string>();
        private static string file;

        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        public static void DeleteKey(string key)
        {
            values.Remove(key);
        }

        public static void Save()
        {
            var folder = Path.GetDirectoryName(file);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllText(file, JsonSerializer.Serialize(values));
        }

        // Reads the file of this data folder (Engine.Reset).
        internal static void Load(string persistentDataPath)
        {
            file = Path.Combine(persistentDataPath ?? string.Empty, "PlayerPrefs.json");
            values = File.Exists(file)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
                : new Dictionary<string, string>();
        }
    }
}
