// Stand-in for the Unity engine's PlayerPrefs (not the real engine): kept in memory; with EngineLoop.PlayerPrefsFile set, Save writes them there as JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{

    public sealed class PlayerPrefs
    {
        // Values are kept with their kind so that GetInt of a string key answers the default, as Unity.
        static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
        static readonly object s_lock = new object();

        public static void SetInt(string key, int value) { lock (s_lock) s_values[key] = value; }

        public static void SetFloat(string key, float value) { lock (s_lock) s_values[key] = value; }

        public static void SetString(string key, string value) { lock (s_lock) s_values[key] = value ?? ""; }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            object v;
            lock (s_lock) return s_values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }

        public static float GetFloat(string key, float defaultValue)
        {
            object v;
            lock (s_lock) return s_values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue)
        {
            object v;
            lock (s_lock) return s_values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static bool HasKey(string key) { lock (s_lock) return s_values.ContainsKey(key); }

        public static void DeleteKey(string key) { lock (s_lock) s_values.Remove(key); }

        public static void DeleteAll() { lock (s_lock) s_values.Clear(); }

        public static void Save()
        {
            string file = EngineLoop.PlayerPrefsFile;
            if (file == null) return;
            Dictionary<string, string[]> data = new Dictionary<string, string[]>();
            lock (s_lock)
            {
                foreach (KeyValuePair<string, object> kv in s_values)
                {
                    string kind = kv.Value is int ? "int" : kv.Value is float ? "float" : "string";
                    data[kv.Key] = new[] { kind, Convert.ToString(kv.Value, CultureInfo.InvariantCulture) };
                }
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(file));
            Directory.CreateDirectory(dir);
            File.WriteAllText(file, JsonSerializer.Serialize(data));
        }

        // Replaces the prefs by those saved in file (none when it does not exist yet).
        internal static void LoadFrom(string file)
        {
            lock (s_lock)
            {
                s_values.Clear();
                if (file == null || !File.Exists(file)) return;
                Dictionary<string, string[]> data = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file));
                foreach (KeyValuePair<string, string[]> kv in data)
                {
                    string kind = kv.Value[0], text = kv.Value[1];
                    if (kind == "int") s_values[kv.Key] = int.Parse(text, CultureInfo.InvariantCulture);
                    else if (kind == "float") s_values[kv.Key] = float.Parse(text, CultureInfo.InvariantCulture);
                    else s_values[kv.Key] = text;
                }
            }
        }
    }
}
