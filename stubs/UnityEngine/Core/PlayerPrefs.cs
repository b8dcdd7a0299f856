// Stand-in for Unity's UnityEngine.PlayerPrefs and PlayerPrefsException: a key/value store saved as a text file in persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// PlayerPrefs in this stub never throws it, and it has only a parameterless constructor.
    /// Unity's class takes an error message in its constructor.
    /// </summary>
    public class PlayerPrefsException : Exception
    {
    }

    /// <summary>
    /// In this stub, values stay in memory from the first read and reach the disk only when Save
    /// writes the whole set to a text file. Unity's getters also have overloads without a default
    /// value, and Unity has DeleteAll, which this stub does not.
    /// </summary>
    public static class PlayerPrefs
    {
        // key -> value (int, float or string)
        static Dictionary<string, object> s_Values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null) s_Values = Load();
                return s_Values;
            }
        }

        // File format: one entry a line, "i|f|s <TAB> key <TAB> value", key and string values escaped.
        static Dictionary<string, object> Load()
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            string path = FilePath;
            if (!File.Exists(path)) return values;
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3) continue;
                string key = Unescape(parts[1]);
                switch (parts[0])
                {
                    case "i": values[key] = int.Parse(parts[2], CultureInfo.InvariantCulture); break;
                    case "f": values[key] = float.Parse(parts[2], CultureInfo.InvariantCulture); break;
                    case "s": values[key] = Unescape(parts[2]); break;
                }
            }
            return values;
        }

        public static void Save()
        {
            if (s_Values == null) return;
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in s_Values)
            {
                if (kv.Value is int) sb.Append("i\t").Append(Escape(kv.Key)).Append('\t').Append(((int)kv.Value).ToString(CultureInfo.InvariantCulture));
                else if (kv.Value is float) sb.Append("f\t").Append(Escape(kv.Key)).Append('\t').Append(((float)kv.Value).ToString("R", CultureInfo.InvariantCulture));
                else sb.Append("s\t").Append(Escape(kv.Key)).Append('\t').Append(Escape((string)kv.Value));
                sb.Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }
        static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static float GetFloat(string key, float defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
        }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static string GetString(string key, string defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }

        // Forgets unsaved values (the next read loads the file again).
        internal static void ResetState() { s_Values = null; }
    }
}
