/*
 * Loads the localization table once resources are ready. Start waits for ResourceManager, sets the
 * language to Japanese, waits for a localization directory, then fetches the asset through
 * UIPrefabManager, whose callback passes it to Localization.LoadCSV. Instance stays null until
 * that whole sequence has finished.
 */
using Zenlebex.Framework;
using System.Collections;
using UnityEngine;
using OBDATEC;

public class LocalizationController : MonoBehaviour {
    public enum LangaugeIndex
    {
        English = 0,
        Chinese = 1,
        Janpanese = 2,
    }

    private static LocalizationController _instance = null;
    public static LocalizationController Instance { get { return _instance; } }

    private TextAsset langauge;

    private IEnumerator Start()
    {
        if (_instance == null)
        {
            while (!Singleton<ResourceManager>.Instance.Ready)
            {
                yield return null;
            }

            Localization.language = LangaugeIndex.Janpanese.ToString();

            while (string.IsNullOrEmpty(LanguageUtility.LocalizationDir))
            {
                yield return null;
            }

            yield return StartCoroutine(Singleton<UIPrefabManager>.Instance.GetAssetObjectAsync(this.gameObject, _objectCallback, LanguageUtility.LocalizationDir, true));

            _instance = this;
        }
    }

    /// <summary>
    /// Runs when the asset arrives; the as-cast yields null if the object is not a TextAsset.
    /// </summary>
    private void _objectCallback(Object downloadedObj, System.Collections.Generic.List<object> paraObj)
    {
        langauge = downloadedObj as TextAsset;
        Localization.LoadCSV(langauge);
    }
}
