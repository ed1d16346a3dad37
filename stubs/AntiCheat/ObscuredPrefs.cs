// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredPrefs: a second preference store beside
// PlayerPrefs. Values are kept (not obscured) in the PlayerPrefs file under keys of their own, so the
// two stores never see each other's keys, and read back as stored.
using System.Collections.Generic;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        private const string Prefix = "ObscuredPrefs/";

        public static void SetInt(string key, int value) { PlayerPrefs.SetInt(Prefix + key, value); }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue) { return PlayerPrefs.GetInt(Prefix + key, defaultValue); }

        public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(Prefix + key, value); }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }

        public static float GetFloat(string key, float defaultValue) { return PlayerPrefs.GetFloat(Prefix + key, defaultValue); }

        public static void SetString(string key, string value) { PlayerPrefs.SetString(Prefix + key, value); }

        public static string GetString(string key) { return GetString(key, string.Empty); }

        public static string GetString(string key, string defaultValue) { return PlayerPrefs.GetString(Prefix + key, defaultValue); }

        public static bool HasKey(string key) { return PlayerPrefs.HasKey(Prefix + key); }

        public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(Prefix + key); }

        public static void Save() { PlayerPrefs.Save(); }

        public static void DeleteAll()
        {
            foreach (string key in PlayerPrefs.KeysStartingWith(Prefix))
            {
                PlayerPrefs.DeleteKey(key);
            }
        }
    }
}
