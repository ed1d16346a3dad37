// Stand-in for UnityEngine.PlayerPrefs (the Unity engine is not here): keys held in memory and
// saved to PlayerPrefs.txt under Application.persistentDataPath by Save() and on quit.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static partial class PlayerPrefs
    {
        private static Dictionary<string, object> s_values;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_values == null)
                {
                    s_values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
                        {
                            string[] parts = line.Split(new[] { '\t' }, 3);
                            if (parts.Length < 3) { continue; }
                            string key = Unescape(parts[1]);
                            string v = Unescape(parts[2]);
                            if (parts[0] == "i") { s_values[key] = int.Parse(v, CultureInfo.InvariantCulture); }
                            else if (parts[0] == "f") { s_values[key] = float.Parse(v, CultureInfo.InvariantCulture); }
                            else { s_values[key] = v; }
                        }
                    }
                }
                return s_values;
            }
        }

        private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        private static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else { sb.Append(s[i]); }
            }
            return sb.ToString();
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> p in Values)
            {
                string kind = p.Value is int ? "i" : p.Value is float ? "f" : "s";
                string v = p.Value is float ? ((float)p.Value).ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(p.Value, CultureInfo.InvariantCulture);
                sb.Append(kind).Append('\t').Append(Escape(p.Key)).Append('\t').Append(Escape(v)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
        }

        /// <summary>Forgets the in-memory values so the next read loads the file again.</summary>
        internal static void Unload() { s_values = null; }
    }
}
