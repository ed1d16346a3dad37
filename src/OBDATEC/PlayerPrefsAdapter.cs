using System;
using System.Text;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;


namespace OBDATEC
{
    /// <summary>
    /// PlayerPrefsの橋渡し用クラス.<br/>
    /// 暗号化や復号用.<br/>
    /// 及びキー保存用.
    /// </summary>
    public class PlayerPrefsAdapter
    {

        /// <summary>
        /// All members are static, so an instance carries no state; every caller shares the same
        /// key names and the same IsEncrypt switch.
        /// </summary>
        public PlayerPrefsAdapter() { }

        /// <summary>
        /// バイトアイテム： 終了時の達成量.
        /// </summary>
        public static string BaitoItemFinishAmount = "BaitoItemFinishAmount";
        /// <summary>
        /// バイトアイテム： 終了時のコンボ量.
        /// </summary>
        public static string BaitoMaxComboAmount = "BaitoMaxComboAmount";
        /// <summary>
        /// ミッション目線.
        /// </summary>
        public static string MissionSight = "MissionSight";

        /// <summary>
        /// 勤務PG課金サーバー送信失敗したデータ.
        /// </summary>
        public static string KakinCacheData = "KakinCacheData";

        /// <summary>
        /// アプリレビュー情報.
        /// </summary>
        public static string RateMyApplication = "RateMyApplication";



        /// <summary>
        /// PlayerPrefsの暗号化を使用するか.
        /// </summary>
        public static bool IsEncrypt = true;

        /// <summary>
        /// 全てのデータ消す.
        /// </summary>
        public static void DeleteAll()
        {
            // Both stores are cleared regardless of IsEncrypt, so values written under either mode
            // are removed, not just those of the current mode.
            PlayerPrefs.DeleteAll();
            ObscuredPrefs.DeleteAll();
        }

        /// <summary>
        /// DeleteKey.
        /// </summary>
        /// <param name="key">Key.</param>
        public static void DeleteKey(string key)
        {
            // Reads and writes go to whichever store IsEncrypt selects at call time. Changing
            // IsEncrypt after values are saved means later calls look in the other store, so
            // existing keys appear missing and HasKey returns false.
            if (IsEncrypt)
            {
                ObscuredPrefs.DeleteKey(key);
            }
            else
            {
                PlayerPrefs.DeleteKey(key);
            }
        }

        /// <summary>
        /// Get a Float value for the key if it has been saved, otherwise 0f is returned.
        /// If there is no corresponding key, 0f is returned.
        /// </summary>
        /// <param name="key">Key.</param>
        public static float GetFloat(string key)
        {
            // A missing key yields 0f, which cannot be told apart from a saved 0f; use HasKey or
            // the overload with a default when that difference matters.
            if (IsEncrypt)
            {
                return ObscuredPrefs.GetFloat(key);
            }
            else
            {
                return PlayerPrefs.GetFloat(key);
            }
        }

        /// <summary>
        /// Get a Float value for the key if it has been saved, otherwise defaultValue is returned.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="defaultValue">Default value.</param>
        public static float GetFloat(string key, float defaultValue)
        {
            if (IsEncrypt)
            {
                return ObscuredPrefs.GetFloat(key, defaultValue);
            }
            else
            {
                return PlayerPrefs.GetFloat(key, defaultValue);
            }
        }

        /// <summary>
        /// Get a Int value for the key if it has been saved, otherwise 0 is returned.
        /// If there is no corresponding key, 0 is returned.
        /// </summary>
        /// <param name="key">Key.</param>
        public static int GetInt(string key)
        {
            // As with GetFloat, a missing key and a stored 0 both return 0.
            if (IsEncrypt)
            {
                return ObscuredPrefs.GetInt(key);
            }
            else
            {
                return PlayerPrefs.GetInt(key);
            }
        }

        /// <summary>
        /// Get a Int value for the key if it has been saved, otherwise defaultValue is returned.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="defaultValue">Default value.</param>
        public static int GetInt(string key, int defaultValue)
        {
            if (IsEncrypt)
            {
                return ObscuredPrefs.GetInt(key, defaultValue);
            }
            else
            {
                return PlayerPrefs.GetInt(key, defaultValue);
            }
        }

        /// <summary>
        /// Get a String value for the key if it has been saved, otherwise "" is returned.
        /// If there is no corresponding key, "" is returned.
        /// </summary>
        /// <param name="key">Key.</param>
        public static string GetString(string key)
        {
            // A missing key and a stored empty string return the same value; check HasKey if
            // absence must be detected.
            if (IsEncrypt)
            {
                return ObscuredPrefs.GetString(key);
            }
            else
            {
                return PlayerPrefs.GetString(key);
            }
        }

        /// <summary>
        /// Get a String value for the key if it has been saved, otherwise defaultValue is returned.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="defaultValue">Default value.</param>
        public static string GetString(string key, string defaultValue)
        {
            if (IsEncrypt)
            {
                return ObscuredPrefs.GetString(key, defaultValue);
            }
            else
            {
                return PlayerPrefs.GetString(key, defaultValue);
            }
        }

        /// <summary>
        /// HasKey.
        /// </summary>
        /// <param name="key">Key.</param>
        public static bool HasKey(string key)
        {
            // Answers only for the store IsEncrypt currently selects; a key saved while the other
            // mode was active reports false here.
            if (IsEncrypt)
            {
                return ObscuredPrefs.HasKey(key);
            }
            else
            {
                return PlayerPrefs.HasKey(key);
            }
        }

        /// <summary>
        /// Save.
        /// </summary>
        public static void Save()
        {
            // Only the selected store is flushed. If IsEncrypt changed during the session, writes
            // made under the other mode are not flushed by this call.
            if (IsEncrypt)
            {
                ObscuredPrefs.Save();
            }
            else
            {
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// SetFloat.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public static void SetFloat(string key, float value)
        {
            if (IsEncrypt)
            {
                ObscuredPrefs.SetFloat(key, value);
            }
            else
            {
                PlayerPrefs.SetFloat(key, value);
            }
        }

        /// <summary>
        /// SetInt.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public static void SetInt(string key, int value)
        {
            if (IsEncrypt)
            {
                ObscuredPrefs.SetInt(key, value);
            }
            else
            {
                PlayerPrefs.SetInt(key, value);
            }
        }

        /// <summary>
        /// SetString.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public static void SetString(string key, string value)
        {
            if (IsEncrypt)
            {
                ObscuredPrefs.SetString(key, value);
            }
            else
            {
                PlayerPrefs.SetString(key, value);
            }
        }
    }
}
