/*
 * Picks which sound and music to play whenever a Unity level loads, and restarts music when the
 * app resumes. Each load first stops all audio; the Loading, BundlesAllLoader and LogoPlayer
 * scenes then only stop the clip keyed by the current scene name and get no music. The login scene
 * plays one random logo voice and, through a coroutine, starts its music five seconds later. Any
 * other scene plays music keyed by its scene name, unless AvatarHelper's SceneElementID finds a
 * SceneElement whose BGM is not "0".
 */
using UnityEngine;
using System.Collections;
using Zenlebex.Framework;
using Fabric.Core;
using OBDATEC;
using OBDATEC.Common;

public class BGMScript : MonoBehaviour
{
    string _loginScene = "40000000";
    string[] _logoVoiceStrings = { "Moroha_LogoVoice", "Satsuki_LogoVoice", "Shizuno_LogoVoice" };

    void OnLevelWasLoaded(int level)
    {
        AudioPrefabController.Instance.StopAllAudio();
        if (Application.loadedLevelName == "Loading" || Application.loadedLevelName == "BundlesAllLoader" || Application.loadedLevelName == "LogoPlayer")
        {
            AudioPrefabController.Instance.StopAudio(Singleton<SceneManager>.Instance.CurrentSceneName);
            return;
        }
        if(Singleton<SceneManager>.Instance.CurrentSceneName.CompareTo(_loginScene) == 0)
        {
            // Range with int arguments excludes the upper bound, so the index is 0, 1 or 2,
            // covering all three voice names.
            AudioPrefabController.Instance.PlayAudio(_logoVoiceStrings[UnityEngine.Random.Range(0,3)], AudioPrefabController.AudioType.Sound);
            StartCoroutine(_delayLoginSceneBGM(5.0f));
        }
        else
        {
            string key = Singleton<SceneManager>.Instance.CurrentSceneName;
            // If the ID is not in the table, key stays the scene name.
            if (BaseData<int, SceneElement>.Data.ContainsKey(AvatarHelper.Instance.SceneElementID))
            {
                //若能取得來自 Avatar Helper 的 SceneElementID，則使用該 ID 來尋找該SceneElement的 BGM 是否有設設定。
                //若有設的話，則用該 BGM 取代原有關卡的 BGM
				if (BaseData<int, SceneElement>.Data[AvatarHelper.Instance.SceneElementID].BGM.CompareTo("0") != 0)
				{
					key = BaseData<int, SceneElement>.Data[AvatarHelper.Instance.SceneElementID].BGM; 
				}
            }
            AudioPrefabController.Instance.PlayAudio(key,AudioPrefabController.AudioType.Music);
        }
    }

    private IEnumerator _delayLoginSceneBGM(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        // The scene name is read when the wait ends, not at load, so a scene change within five
        // seconds plays the new scene's key.
        AudioPrefabController.Instance.PlayAudio(Singleton<SceneManager>.Instance.CurrentSceneName, AudioPrefabController.AudioType.Music);    
    }

    void OnApplicationPause(bool isPause)
    {
        //回到遊戲時撥放 BGM
        if (!isPause)
        {
            if (AudioPrefabController.Instance == null)
                return;

            // An empty or null NowBgmName falls back to the loaded level name.
            string key = (string.IsNullOrEmpty(AvatarHelper.Instance.NowBgmName) )? 
                Application.loadedLevelName : AvatarHelper.Instance.NowBgmName;

            AudioPrefabController.Instance.PlayAudio(key, AudioPrefabController.AudioType.Music);    
        }
    }
}
