/// <summary>
/// Bundle版本更新
/// </summary>
using UnityEngine;
using System.Text;

namespace OBDATEC

{
    public class BundleVersionUpdate : MonoBehaviour
    {
        private static string _bundleVersionKey = "BundleVersionKey";
        public static void BundleVersionCheck()
        {
            // With no stored version, the fallback is an empty string, so the first run always
            // counts as changed.
            string current = PlayerPrefs.GetString(_bundleVersionKey, string.Empty);
            // For example, VersionID 3 and FixVersionID 1 give "3.1".
            string newest = ConfigManager.VersionID + "." + ConfigManager.FixVersionID;

            if(current != newest)
            {
                PlayerPrefs.SetString(_bundleVersionKey, newest);
            }
        }

        
        // Use this for initialization
        void Start()
        {
            // The check runs once when this component starts.
            BundleVersionCheck();
        }
    }
}
