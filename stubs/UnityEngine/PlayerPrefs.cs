// Stands in for the Unity engine (UnityEngine.dll), the game's host, which can't be had here.
// PlayerPrefs: key/value settings kept in a JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Keeps string settings in memory and rewrites the whole file on every SetString or successful
    /// DeleteKey, whereas Unity writes only on Save or at quit.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly object s_lock = new object();
        static Dictionary<string, string> s_values;
        static string s_file;

        static Dictionary<string, string> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_values == null || s_file != file)
                {
                    s_file = file;
                    s_values = File.Exists(file)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) ?? new Dictionary<string, string>()
                        : new Dictionary<string, string>();
                }
                return s_values;
            }
        }

        public static bool HasKey(string key) { lock (s_lock) return Values.ContainsKey(key); }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue)
        {
            lock (s_lock) { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
        }

        public static void SetString(string key, string value) { lock (s_lock) { Values[key] = value ?? ""; Save(); } }

        public static void DeleteKey(string key) { lock (s_lock) { if (Values.Remove(key)) Save(); } }

        public static void Save()
        {
            lock (s_lock) File.WriteAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), JsonSerializer.Serialize(Values));
        }
    }
}
