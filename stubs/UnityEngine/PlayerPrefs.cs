// Stand-in for the engine's saved preferences: ints, floats and strings kept in a file, so that saved
// data lasts from one run to the next as on a phone. The file's path comes from the setting
// PLAYERPREFS_FILE; without it, a file in the user's local application data is used.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Entry
        {
            public string Kind { get; set; }
            public string Value { get; set; }
        }

        static Dictionary<string, Entry> entries = new Dictionary<string, Entry>();
        static string loadedFrom;

        static string FilePath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
                if (!string.IsNullOrEmpty(path))
                    return path;
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "runner-game", "playerprefs.json");
            }
        }

        // Read again whenever the setting points at another file.
        static Dictionary<string, Entry> Entries
        {
            get
            {
                var path = FilePath;
                if (path != loadedFrom)
                {
                    loadedFrom = path;
                    entries = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(path))
                        : new Dictionary<string, Entry>();
                }
                return entries;
            }
        }

        static string Get(string key, string kind)
        {
            Entry e;
            return Entries.TryGetValue(key, out e) && e.Kind == kind ? e.Value : null;
        }

        static void Set(string key, string kind, string value)
        {
            Entries[key] = new Entry { Kind = kind, Value = value };
        }

        public static int GetInt(string key)
        {
            var v = Get(key, "int");
            return v == null ? 0 : int.Parse(v);
        }

        public static float GetFloat(string key)
        {
            var v = Get(key, "float");
            return v == null ? 0 : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string GetString(string key)
        {
            return Get(key, "string") ?? string.Empty;
        }

        public static void SetInt(string key, int value) { Set(key, "int", value.ToString()); }

        public static void SetFloat(string key, float value)
        {
            Set(key, "float", value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
        }

        public static void SetString(string key, string value) { Set(key, "string", value ?? string.Empty); }

        /// <summary>
        /// Nothing reaches the file until this is called, unlike Unity, which also writes the
        /// preferences to disk by itself when the application quits.
        /// </summary>
        public static void Save()
        {
            var path = FilePath;
            var all = Entries;
            var folder = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(folder);
            File.WriteAllText(path, JsonSerializer.Serialize(all, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
