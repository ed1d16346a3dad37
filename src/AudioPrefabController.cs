/*
 * Loads Fabric audio prefabs when they are first needed, as a scene singleton, and plays, stops,
 * measures, re-volumes and releases them by event name. A name listed in one of the three
 * inspector preload lists is instantiated at once from Resources under AudioPathRoot. Any other
 * name is looked up in a name-to-path table read from an XML text asset and instantiated
 * asynchronously by UIPrefabManager. Both routes end in _bundleCallback, which hooks the instance
 * into the Fabric component tree under the Music, Sound or Voice child and records its clip length
 * and GameObject. PlayAudio, stopDelay and the length queries all read that record. Load callbacks
 * travel inside positional object lists, so the code that builds a list and the code that reads it
 * must use the same order.
 */
using UnityEngine;
using Zenlebex.Framework;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using OBDATEC;
using Fabric;
using Component = Fabric.Component;
using Object = UnityEngine.Object;


public class AudioPrefabController : MonoBehaviour
{

    /// <summary>
    /// Category of a sound. Its ToString name is also the name of the child object that holds
    /// instances of that category (see _getParentObjByType).
    /// </summary>
    public enum AudioType
    {
        None = 0,
        Music,
        Sound,
        Voice,
    }




    /// <summary>
    /// Prefix for prefabs named in the preload lists. The event name is appended as is, so "x"
    /// loads "ResourcesAB/Audio/x".
    /// </summary>
    public const string AudioPathRoot = "ResourcesAB/Audio/";



    /// <summary>
    /// Set by the first Start to run; any later copy destroys its own component.
    /// </summary>
    private static AudioPrefabController _instance = null;
    public static AudioPrefabController Instance => _instance;

    /// <summary>
    /// _isresource treats names in these lists as Resources prefabs; every other name is looked up
    /// in _audioPathList and loaded from an asset bundle.
    /// </summary>
    public string[] PreloadResourceMusicList;
    public string[] PreloadResourceSoundList;
    public string[] PreloadResourceVoiceList;

    /// <summary>
    /// Maps a bare prefab name to its resource path. It stays null until LoadAudioList runs, and
    /// every bundle load and release awaits that method first.
    /// </summary>
    private Dictionary<string, string> _audioPathList = null;
    private string _filePath = "ResourcesAB/TextAsset/Attribute/";
    private string _fileName = "AudioResourcePathList";

    /// <summary>
    /// Clip length in seconds for each event that has finished _bundleCallback; a key being present
    /// means the event is loaded and playable. Multilayer prefabs and prefabs without a clip are
    /// stored with length 0.
    /// </summary>
    private Dictionary<string, float> loadedAudioList = new Dictionary<string, float>();
    /// <summary>
    /// The instantiated GameObject for each loaded event, kept so _releaseAudio can detach and
    /// destroy it.
    /// </summary>
    private Dictionary<string, GameObject> loadedAudioObjList = new Dictionary<string, GameObject>();

    //原始音量
    private float origMusicVolume = float.PositiveInfinity;
    /// <summary>
    /// PositiveInfinity means "not captured yet". The first successful Set*Volume call replaces it
    /// with the category component's authored volume, which then acts as the 100% level.
    /// </summary>
    private float origSoundVolume = float.PositiveInfinity;
    private float origVoiceVolume = float.PositiveInfinity;


    /// <summary>
    /// Pending GetLengthByEventNameAsync callbacks, at most one per event name.
    /// </summary>
    private Dictionary<string, Action<float>> getLengthAsyncCallBackList = new Dictionary<string, Action<float>>();


    //初始預加載
    public void PreloadAudioPrefab(object caller, string eventName, AudioType type, Action<string> loadedCallBack = null)
    {
        // A Resources prefab is instantiated and reported before this method returns. A bundle
        // prefab reports later from a coroutine, or never if its name is missing from the path
        // table or the hookup fails.
        if(_isresource(eventName))
        {
            _doinstancePrefab(caller, eventName, type, loadedCallBack);
        }else
        {
            StartCoroutine(_loadAudioFromAssetBundle(caller, eventName, type, loadedCallBack));
        }
    }

    //初始預加載(Anchor)
    public void PreloadAudioPrefabAnchor(object caller, string eventName, GameObject anchor, AudioType type, Action<string, GameObject> loadedCallBack = null)
    {
        if (_isresource(eventName))
        {
            _doinstancePrefabAnchor(caller, eventName, anchor, type, loadedCallBack);
        }
        else
        {
            StartCoroutine(_loadAudioFromAssetBundleAnchor(caller, eventName, anchor, type, loadedCallBack));
        }
    }

    //播放特效音效(简易版)(Anchor)
    public void EffectPackPlayAudio(string eventName, GameObject anchor)
    {
        if (string.IsNullOrEmpty(eventName)) return;

        PlayAudio(eventName, anchor, AudioType.Sound);
    }


    //播放音效(Anchor)
    public void PlayAudio(string eventName, GameObject anchor, AudioType type, bool isStopAllAudio = false)
    {

        if (EventManager.Instance == null)
        {
            Debug.LogError("[AudioPrefabController.PlayAudio]Cannot find WB_Audio Prefab!");
            return;
        }


        // Only events the Fabric EventManager already knows can be played. A name missing from
        // _eventList is logged, with the anchor as context, and dropped before any loading starts.
        if (!EventManager.Instance._eventList.Contains(eventName))
        {
            string anchorName = string.Empty;
            if (anchor != null) anchorName = anchor.name;
            Debug.LogError($"[AudioPrefabController.PlayAudio]Not found eventName in _eventList, eventName: \"{eventName}\", anchorName: \"{anchorName}\"", anchor);
            return;
        }


        if (isStopAllAudio)
            StopAllAudio();


        // Only one music track plays at a time: the track recorded as current is stopped first,
        // and AvatarHelper keeps the previous name. Playing "b" while "a" runs leaves LastBgmName
        // "a" and NowBgmName "b".
        if(type == AudioType.Music)
        {
            if (!string.IsNullOrEmpty(AvatarHelper.Instance.NowBgmName))
            {
                StopAudio(AvatarHelper.Instance.NowBgmName);
            }
            AvatarHelper.Instance.LastBgmName = AvatarHelper.Instance.NowBgmName;
            AvatarHelper.Instance.NowBgmName = eventName;
        }




        // A loaded event is posted at once. Otherwise it is loaded first, and the play callback
        // posts it when loading completes, which for bundle audio happens later.
        if (anchor == null)
        {
            if (loadedAudioList.ContainsKey(eventName))
            {
                _playAudioCallBack(eventName);
            }
            else
            {
                // this.gameObject is passed as the caller because the load callbacks skip
                // loadCallBack when the caller is null.
                PreloadAudioPrefab(this.gameObject, eventName, type, _playAudioCallBack);
            }
        }else
        {
            if (loadedAudioList.ContainsKey(eventName))
            {
                _playAudioCallBackAnchor(eventName, anchor);
            }
            else
            {
                PreloadAudioPrefabAnchor(this.gameObject, eventName, anchor, type, _playAudioCallBackAnchor);
            }
        }


    }



    //播放音效
    public void PlayAudio(string eventName, AudioType type, bool isStopAllAudio = false)
    {
        PlayAudio(eventName, null, type, isStopAllAudio);
    }








    //關閉音效(Anchor)(延時)
    public void StopAudio(string eventName, float delayStopTime, GameObject anchor)
    {
        StartCoroutine(stopDelay(eventName, anchor, delayStopTime));
    }

    //關閉音效(延時)
    public void StopAudio(string eventName, float delayStopTime)
    {
        StartCoroutine(stopDelay(eventName, null, delayStopTime));
    }


    //關閉音效
    public void StopAudio(string eventName)
    {
        // With a delay of 0, stopDelay never yields, so StartCoroutine carries out the stop before
        // this call returns.
        StartCoroutine(stopDelay(eventName));
    }


    //關閉所有音效
    public void StopAllAudio()
    {
        FabricManager.Instance.Stop(0);
    }








    //調整背景音樂音量
    public void SetMusicVolume(float volume)
    {
        // The first call captures the authored volume of the Music category component, or of this
        // object's own component when there is no "Music" child. If no component is found, the
        // call does nothing and the next call tries again.
        if(origMusicVolume == float.PositiveInfinity)
        {
            GameObject parent = _getParentObjByType(AudioType.Music);
            if (parent == null) return;

            Component comp = parent.GetComponent<Component>();
            if (comp == null) return;

            origMusicVolume = comp.Volume;
        }

        if (volume > 1f) volume = 1f;
        else if (volume < 0f) volume = 0f;

        // The argument is a fraction of the captured level. With an authored volume of 0.8,
        // passing 0.5 gives 0.4, and passing 1.5 is clamped to 1 and gives 0.8.
        volume *= origMusicVolume;
        setMusicVolume(volume);
    }

    //調整音效音量
    public void SetSoundVolume(float volume)
    {
        // Same capture, clamp and scale steps as SetMusicVolume, using the Sound category
        // component.
        if (origSoundVolume == float.PositiveInfinity)
        {
            GameObject parent = _getParentObjByType(AudioType.Sound);
            if (parent == null) return;

            Component comp = parent.GetComponent<Component>();
            if (comp == null) return;

            origSoundVolume = comp.Volume;
        }

        if (volume > 1f) volume = 1f;
        else if (volume < 0f) volume = 0f;

        volume *= origSoundVolume;
        setSoundVolume(volume);
    }

    //調整配音音量
    public void SetVoiceVolume(float volume)
    {
        // Same capture, clamp and scale steps as SetMusicVolume, using the Voice category
        // component.
        if (origVoiceVolume == float.PositiveInfinity)
        {
            GameObject parent = _getParentObjByType(AudioType.Voice);
            if (parent == null) return;

            Component comp = parent.GetComponent<Component>();
            if (comp == null) return;

            origVoiceVolume = comp.Volume;
        }

        if (volume > 1f) volume = 1f;
        else if (volume < 0f) volume = 0f;

        volume *= origVoiceVolume;
        setVoiceVolume(volume);
    }







    //取得音訊檔長度
    public float GetLengthByEventName(string eventName)
    {
        // Returns the length recorded at load time, so no audio is touched here.
        if (loadedAudioList.ContainsKey(eventName))
        {
            return loadedAudioList[eventName];
        }
        // -1 means not loaded. 0 is a valid result for a loaded prefab with no readable length, so
        // callers should test for < 0, not <= 0.
        return -1f;
    }


    //異步取得音訊檔長度
    public void GetLengthByEventNameAsync(object caller, string eventName, AudioType type, Action<float> callBackEvent)
    {
        float cacheLength = GetLengthByEventName(eventName);
        if(cacheLength >= 0f)
        {
            if (callBackEvent != null)
                callBackEvent(cacheLength);
            return;
        }

        // Only one waiter is kept per event, so an earlier pending callback for this name is
        // dropped without being called.
        if (getLengthAsyncCallBackList.ContainsKey(eventName))
        {
            getLengthAsyncCallBackList.Remove(eventName);
        }
        getLengthAsyncCallBackList.Add(eventName, callBackEvent);


        // For a Resources prefab, the load and the callback both complete inside this call. For
        // bundle audio the callback fires after the asynchronous instantiation, or not at all if
        // loading fails, and the entry stays until the next request for that name.
        PreloadAudioPrefab(this.gameObject, eventName, type, getLengthAsyncPreloadCallBack);
    }







    //取得音頻檔路徑
    public string GetFilePathByEventName(string eventName)
    {
        // Returns an empty string both when the table has not been loaded and when the name is
        // unknown; this method never triggers LoadAudioList.
        if (_audioPathList == null) return string.Empty;
        if (!_audioPathList.ContainsKey(eventName)) return string.Empty;

        return _audioPathList[eventName];
    }







    //釋放某類音訊的所有物件
    public IEnumerator ReleaseAll(AudioType type)
    {
        // The EventListeners under the category child identify which events to release. Each
        // bundle release finishes before the next one starts.
        GameObject parent = _getParentObjByType(type);
        EventListener[] eArray = parent.GetComponentsInChildren<EventListener>();

        foreach (EventListener evn in eArray)
        {
            // In Resource mode, _releaseAudioBundleByAudioName returns at once, so only the unload
            // below has any effect.
            yield return StartCoroutine(_releaseAudioBundleByAudioName(evn._eventName));
        }

        
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        yield return null;
    }

    //釋放配音
    public void ReleaseVoice()
    {
        StartCoroutine(ReleaseAll(AudioType.Voice));
    }

    //釋放音訊實體
    public void ReleaseAudioByEvent(string audioName)
    {
        StartCoroutine(_releaseAudio(audioName));
    }


    //釋放音訊AssetBundle
    public void ReleaseAudioBundleByEvent(string audioName)
    {
        StartCoroutine(_releaseAudioBundleByAudioName(audioName));
    }

    //釋放音訊AssetBundle
    public void ReleaseAudioBundleByBundleName(string bundleName)
    {
        // The ".assetBundle" suffix is added here, so callers pass the bundle name without it.
        StartCoroutine(_releaseAudioBundle(bundleName + ".assetBundle"));
    }



    /// <summary>
    /// The singleton is claimed in Start, so Instance is null until this runs.
    /// </summary>
    private IEnumerator Start()
    {
        if (_instance != null && _instance != this)
        {
            // Destroy(this) removes only this component; the GameObject and its audio children
            // stay.
            Destroy(this);
            yield break;
        }
        _instance = this;

        // Routes effect audio from EffectPlayer to EffectPackPlayAudio, which plays it as a Sound
        // at the anchor.
        EffectPlayer.AudioPrefabControllerPlayAudio = EffectPackPlayAudio;
    }






    //透過Resources物件實例化
    private void _doResourcePreload()
    {

        // Every listed name passes _isresource, so all three loops instantiate synchronously from
        // Resources without a load callback.
        if (PreloadResourceMusicList != null)
        {
            for (int i = 0; i < PreloadResourceMusicList.Length; i++)
            {
                PreloadAudioPrefab(this.gameObject, PreloadResourceMusicList[i], AudioType.Music);
            }
        }
        
        if (PreloadResourceSoundList != null)
        {
            for (int i = 0; i < PreloadResourceSoundList.Length; i++)
            {
                PreloadAudioPrefab(this.gameObject, PreloadResourceSoundList[i], AudioType.Sound);
            }
        }
        
        if (PreloadResourceVoiceList != null)
        {
            for (int i = 0; i < PreloadResourceVoiceList.Length; i++)
            {
                PreloadAudioPrefab(this.gameObject, PreloadResourceVoiceList[i], AudioType.Voice);
            }
        }
    }





    //Asset Bundle下載完成事件
    private void _assetBundleCallback(GameObject downloadedGameObject, List<object> paraObj)
    {
        // Unpacks the list built by _doinstancePrefabAsync or _doinstancePrefab in the order
        // caller, name, type, callback. Reordering either side breaks these casts.
        object caller = paraObj[0];
        string audioName = (string)paraObj[1];
        AudioType type = (AudioType)(int)paraObj[2];
        Action<string> loadCallBack = (Action<string>)paraObj[3];


        
        if(!_bundleCallback(downloadedGameObject,  audioName, type))
        {
            return;
        }
        
        
        // Also reached for a duplicate load, because _bundleCallback returns true in that case, so
        // a waiting play or length callback still runs.
        if (caller != null && loadCallBack != null)
        {
            loadCallBack(audioName);
        }
      
    }

    private void _assetBundleCallbackAnchor(GameObject downloadedGameObject, List<object> paraObj)
    {
        // The anchor variant's list order is caller, name, anchor, type, callback.
        object caller = paraObj[0];
        string audioName = (string)paraObj[1];
        GameObject anchor = (GameObject)paraObj[2];
        AudioType type = (AudioType)(int)paraObj[3];
        Action<string, GameObject> loadCallBack = (Action<string, GameObject>)paraObj[4];


       
        
        if(!_bundleCallback(downloadedGameObject, audioName, type))
        {
            return;
        }
        
        
        if (caller != null && loadCallBack != null)
        {
            loadCallBack(audioName, anchor);
        }
       
        
    }



    //Asset Bundle下載後
    private bool _bundleCallback(GameObject downloadedGameObject, string audioName, AudioType type)
    {
        // Returns false when the instance is missing or cannot be hooked in. Callers then skip the
        // load callback, and nothing is recorded in loadedAudioList.
        if (downloadedGameObject == null)
        {
            Debug.LogError("[AudioPrefabController._bundleCallback] downloadedGameObject is null. audioName: " + audioName);
            return false;
        }
        
        
        //播放中要求重複佈建(重複audioName)的防呆
        //因觀察到: AssetBundleManager會出現重複佈建相同檔名同時呼叫callback的情況,所以請AssetBundleManager再呼叫單例佈建的地方必須先判斷該音訊是否已存在
        if (loadedAudioList.ContainsKey(audioName))
        {
            //故這邊得補救,把剛佈建好的reference設為Destroy
            UIPrefabManager.Instance.DestroyPrefabObj(downloadedGameObject);


            return true;
        }

        
        
        //播放中改為實例化佈建
        float length = 0f;
        // A prefab with an AudioComponent on its root is a single sound. Otherwise it must be a
        // multilayer prefab whose root carries a Fabric Component grouping child AudioComponents.
        AudioComponent audioComp = downloadedGameObject.GetComponent<AudioComponent>();
        if (audioComp == null)
        {
            //Multilayer Prefab
            AudioComponent[] audioComps = downloadedGameObject.GetComponentsInChildren<AudioComponent>();
            if (audioComps == null || audioComps.Length == 0)
            {
                Debug.LogError("[AudioPrefabController._bundleCallback] audioComps is null. downloadedGameObject:" + downloadedGameObject.name);
				return false;
            }

            Component comp = downloadedGameObject.GetComponent<Component>();
            if (comp == null)
            {
                Debug.LogError("[AudioPrefabController._bundleCallback] gameObject.GetComponent<Component>() is null. downloadedGameObject:" + downloadedGameObject.name);
                return false;
            }
            // For a multilayer prefab, EventManager posts to the root component. Each child layer
            // is initialised with the root and added to it before the root joins the category
            // parent.
            EventManager.Instance.RegisterListener(comp, audioName);

            for (int i = 0; i < audioComps.Length; i++)
            {
                audioComps[i].Initialise(comp);
                comp.AddComponent(audioComps[i]);
            }

            // The instance must have been created under a parent that carries a Fabric Component,
            // namely the category child from _getParentObjByType. Initialise and AddComponent link
            // the instance into that parent's tree.
            Transform mark = downloadedGameObject.transform.parent;
            if(mark == null)
            {
                Debug.LogError("[AudioPrefabController._bundleCallback] downloadedGameObject.transform.parent is null. downloadedGameObject:" + downloadedGameObject.name);
                return false;
            }
            Component parent = mark.gameObject.GetComponent<Component>();
            if (parent == null)
            {
                Debug.LogError("[AudioPrefabController._bundleCallback] parent.GetComponent<Component>() is null. downloadedGameObject:" + downloadedGameObject.name + ", parent: " + mark.gameObject.name);
                return false;
            }
            comp.Initialise(parent);
            parent.AddComponent(comp);
            

        }else
        {
            EventManager.Instance.RegisterListener(audioComp, audioName);

            Transform mark = downloadedGameObject.transform.parent;
            if (mark == null)
            {
                Debug.LogError("[AudioPrefabController._bundleCallback] downloadedGameObject.transform.parent is null. downloadedGameObject:" + downloadedGameObject.name);
                return false;
            }
            Component parent = mark.gameObject.GetComponent<Component>();
            if (parent == null)
            {
                Debug.LogError("[AudioPrefabController._bundleCallback] parent.GetComponent<Component>() is null. downloadedGameObject:" + downloadedGameObject.name + ", parent: " + mark.gameObject.name);
                return false;
            }
            audioComp.Initialise(parent);
            parent.AddComponent(audioComp);
            

            // Only single-clip prefabs get a real length; the multilayer branch leaves it at 0.
            if (audioComp.AudioClip != null)
            {
                length = audioComp.AudioClip.length;
            }
        }

        // Both records are written last, so a failure above leaves the event unloaded and a later
        // request tries again. A repeated name never gets here, because of the ContainsKey return
        // above.
        loadedAudioList.Add(audioName, length);
        loadedAudioObjList.Add(audioName, downloadedGameObject);

        return true;
    }





    //playAudioCallBack
    private void _playAudioCallBack(string audioName)
    {
        // Posts the event to Fabric by name; Fabric decides how it plays.
        EventManager.Instance.PostEvent(audioName);
    }


    //playAudioCallBack-Anchor
    private void _playAudioCallBackAnchor(string audioName, GameObject anchor)
    {
        // The anchor is passed to Fabric as the object the event is posted with.
        EventManager.Instance.PostEvent(audioName, anchor);
    }







    //App啟動初始化時,已經佈了一個實體
    private bool _isresource(string audioName)
    {
        // A linear scan of all three lists. A match in any list counts, whatever AudioType the
        // caller passed.
        if (PreloadResourceMusicList != null)
        {
            for (int i = 0; i < PreloadResourceMusicList.Length; i++)
            {
                if(PreloadResourceMusicList[i] == audioName)
                    return true;
            }
        }

        if (PreloadResourceSoundList != null)
        {
            for (int i = 0; i < PreloadResourceSoundList.Length; i++)
            {
                if (PreloadResourceSoundList[i] == audioName)
                    return true;
            }
        }

        if (PreloadResourceVoiceList != null)
        {
            for (int i = 0; i < PreloadResourceVoiceList.Length; i++)
            {
                if (PreloadResourceVoiceList[i] == audioName)
                    return true;
            }
        }

        return false;
    }





    //透過AssetBundle佈建
    private IEnumerator _loadAudioFromAssetBundle(object caller, string audioName, AudioType type, Action<string> loadedCallBack = null)
    {
        // The first bundle request waits for the XML table to load; later requests find it already
        // set.
        if (_audioPathList == null)
        {
            yield return StartCoroutine(LoadAudioList(_fileName));
        }

        // A name missing from the table is logged and dropped, and its load callback never fires.
        if (!_audioPathList.ContainsKey(audioName))
        {
            Debug.LogError("[AudioPrefabController._loadAudioFromAssetBundle] no found " + audioName + " in " + _fileName + ".xml");
            yield break;
        }


        _doinstancePrefabAsync(caller, audioName, type, loadedCallBack);
    }

    //透過AssetBundle佈建(Anchor)
    private IEnumerator _loadAudioFromAssetBundleAnchor(object caller, string audioName, GameObject anchor, AudioType type, Action<string, GameObject> loadedCallBack = null)
    {
        if (_audioPathList == null)
        {
            yield return StartCoroutine(LoadAudioList(_fileName));
        }

        if (!_audioPathList.ContainsKey(audioName))
        {
            Debug.LogError("[AudioPrefabController._loadAudioFromAssetBundle] no found " + audioName + " in " + _fileName + ".xml");
            yield break;
        }


        _doinstancePrefabAsyncAnchor(caller, audioName, anchor, type, loadedCallBack);
    }





    /// <summary>
    /// UIPrefabManager runs the load as a coroutine and instantiates under the category child. It
    /// then hands the instance and paraObj to _assetBundleCallback.
    /// </summary>
    private void _doinstancePrefabAsync(object caller, string audioName, AudioType type, Action<string> loadedCallBack = null)
    {
        GameObject parent = _getParentObjByType(type);

        // The path LoadAudioList built from the XML entry's directory and file name.
        string bundle = _audioPathList[audioName];


        List<object> paraObj = new List<object>();
        paraObj.Add(caller);
        paraObj.Add(audioName);
        paraObj.Add(type);
        paraObj.Add(loadedCallBack);

        
        StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(this.gameObject, _assetBundleCallback, paraObj, bundle, parent, true));
        
        
    }

    private void _doinstancePrefabAsyncAnchor(object caller, string audioName, GameObject anchor, AudioType type, Action<string, GameObject> loadedCallBack = null)
    {
        GameObject parent = _getParentObjByType(type);

        string bundle = _audioPathList[audioName];


        List<object> paraObj = new List<object>();
        paraObj.Add(caller);
        paraObj.Add(audioName);
        paraObj.Add(anchor);
        paraObj.Add(type);
        paraObj.Add(loadedCallBack);

        StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(this.gameObject, _assetBundleCallbackAnchor, paraObj, bundle, parent, true));
    }










    //透過Resources物件實例化
    private void _doinstancePrefab(object caller, string audioName, AudioType type, Action<string> loadedCallBack = null)
    {

        // The event name is used directly as the file name under AudioPathRoot; _audioPathList is
        // not consulted.
        string bundle = AudioPathRoot + audioName;

        GameObject parent = _getParentObjByType(type);

        GameObject go = UIPrefabManager.Instance.InstancePrefabFromResource(bundle, parent);


        List<object> paraObj = new List<object>();
        paraObj.Add(caller);
        paraObj.Add(audioName);
        paraObj.Add(type);
        paraObj.Add(loadedCallBack);


        // The bundle callback is reused here so that both routes share the same validation, hookup
        // and recording. It runs synchronously.
        _assetBundleCallback(go, paraObj); 
    }

    //透過Resources物件實例化(Anchor)
    private void _doinstancePrefabAnchor(object caller, string audioName, GameObject anchor, AudioType type, Action<string, GameObject> loadedCallBack = null)
    {

        string bundle = AudioPathRoot + audioName;

        GameObject parent = _getParentObjByType(type);

        GameObject go = UIPrefabManager.Instance.InstancePrefabFromResource(bundle, parent);


        List<object> paraObj = new List<object>();
        paraObj.Add(caller);
        paraObj.Add(audioName);
        paraObj.Add(anchor);
        paraObj.Add(type);
        paraObj.Add(loadedCallBack);


        _assetBundleCallbackAnchor(go, paraObj); 
    }





    /// <summary>
    /// Returns the child named after the type, for example "Music". When no such child exists it
    /// falls back to this object, so it does not return null while this object exists.
    /// </summary>
    private GameObject _getParentObjByType(AudioType type)
    {
        GameObject parent = gameObject;
        if (parent.transform != null)
        {
            Transform mark = parent.transform.FindChild(type.ToString());
            if (mark != null)
            {
                parent = mark.gameObject;
            }
        }

        return parent;
    }




    private IEnumerator LoadAudioList(string fileName)
    {
        Object file = null;

        // In LocalAB mode the list comes from ResourceManager's permanent store once that is
        // ready, with Resources as a fallback. Other modes read it straight from Resources under
        // _filePath.
        if (ConfigManager.ResourceMode == global::Common.ResourceModeType.LocalAB)
        {
            while (!ResourceManager.Instance.Ready)
            {
                yield return null;
            }

            file = ResourceManager.Instance.GetAsset(OBDATEC.ResourceStoreType.StoreForPermanent, fileName);
            if (file == null)
                file = Resources.Load(_filePath + fileName);
        }
        else
        {
            file = Resources.Load(_filePath + fileName);
        }

        // The list is created once the file is at hand (after any wait for ResourceManager), so a
        // request made meanwhile still sees null and loads the list too. It is non-null even if
        // loading fails: a failed load leaves it empty, and later lookups report not-found
        // instead of retrying.
        _audioPathList = new Dictionary<string, string>();

        if (file != null)
        {
            TextAsset configAsset = file as TextAsset;

            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.LoadXml(configAsset.text);

            System.Xml.XmlNode root = xmlDoc.DocumentElement;
            foreach (System.Xml.XmlNode node in root)
            {
                // Only AudioResourcePath elements are used. The key is the file name without its
                // extension, so an entry ending in ".../x.prefab" gets the key "x". File names
                // must be unique across directories, because Add throws on a repeated key.
                if (node.Name == "AudioResourcePath")
                {
                    string direName = Path.GetDirectoryName(node.InnerText);
                    string withoutExtName = Path.GetFileNameWithoutExtension(node.InnerText);
                    _audioPathList.Add(withoutExtName, direName + "/" + withoutExtName);
                }
            }
        }
        else
        {
            Debug.LogError("[AudioPrefabController.LoadAudioList] Load failed");
        }
    }






    /// <summary>
    /// Sets an absolute volume already scaled by SetMusicVolume, clamping once more to the range 0
    /// to 1.
    /// </summary>
    private void setMusicVolume(float vol)
    {
        GameObject music = _getParentObjByType(AudioType.Music);
        if (music == null) return;

        Component comp = music.GetComponent<Component>();
        if (comp == null) return;

        if (vol > 1f) vol = 1f;
        if (vol < 0f) vol = 0f;

        comp.Volume = vol;
    }

    /// <summary>
    /// Same as setMusicVolume, for the Sound category.
    /// </summary>
    private void setSoundVolume(float vol)
    {
        GameObject sound = _getParentObjByType(AudioType.Sound);
        Component comp = sound.GetComponent<Component>();

        if (vol > 1f) vol = 1f;
        if (vol < 0f) vol = 0f;

        comp.Volume = vol;
    }

    /// <summary>
    /// Same as setMusicVolume, for the Voice category.
    /// </summary>
    private void setVoiceVolume(float vol)
    {
        GameObject voice = _getParentObjByType(AudioType.Voice);
        Component comp = voice.GetComponent<Component>();

        if (vol > 1f) vol = 1f;
        if (vol < 0f) vol = 0f;

        comp.Volume = vol;
    }





    /// <summary>
    /// Runs as the load callback for GetLengthByEventNameAsync. It reads the length _bundleCallback
    /// just recorded, calls the waiting callback once and removes it, so a later load of the same
    /// name has nothing to call.
    /// </summary>
    private void getLengthAsyncPreloadCallBack(string eventName)
    {
        float length = GetLengthByEventName(eventName);


        if (getLengthAsyncCallBackList.ContainsKey(eventName))
        {
            getLengthAsyncCallBackList[eventName](length);
            getLengthAsyncCallBackList.Remove(eventName);
        }
    }






    /// <summary>
    /// Undoes _bundleCallback in reverse order: drop the length, detach the Fabric component from
    /// its parent, unregister the listener, destroy the instance, then release the resource by
    /// path. A name absent from the XML table stops here, including a Resources-only name.
    /// </summary>
    private IEnumerator _releaseAudio(string audioName)
    {
        if (_audioPathList == null)
        {
            yield return StartCoroutine(LoadAudioList(_fileName));
        }

        if (!_audioPathList.ContainsKey(audioName))
        {
            Debug.LogError("[AudioPrefabController._releaseAudio] no found " + audioName + " in " + _fileName + ".xml", gameObject);
            yield break;
        }

        if (loadedAudioList.ContainsKey(audioName))
        {
            loadedAudioList.Remove(audioName);
        }

        if (loadedAudioObjList.ContainsKey(audioName))
        {
            GameObject audioObj = loadedAudioObjList[audioName];

            Component audioComp = audioObj.GetComponent<Component>();
            Component parentComp = audioObj.transform.parent.gameObject.GetComponent<Component>();
            parentComp.RemoveComponent(audioComp);
            EventManager.Instance.UnregisterListener(audioComp, audioName);

            UIPrefabManager.Instance.DestroyPrefabObj(loadedAudioObjList[audioName]);
            loadedAudioObjList.Remove(audioName);
        }
        
        // The resource is released even if no instance was recorded.
        string filepath = _audioPathList[audioName];
        UIPrefabManager.Instance.ReleaseResourceSpec(filepath);
    }




    private IEnumerator _releaseAudioBundleByAudioName(string audioName)
    {
        // Resource mode has no asset bundles, so there is nothing to release.
        if (ConfigManager.ResourceMode == global::Common.ResourceModeType.Resource)
            yield break;


        if (_audioPathList == null)
        {
            yield return StartCoroutine(LoadAudioList(_fileName));
        }

        if (!_audioPathList.ContainsKey(audioName))
        {
            Debug.LogError("[AudioPrefabController._releaseAudioBundleByAudioName] no found " + audioName + " in " + _fileName + ".xml", gameObject);
            yield break;
        }

        string filepath = _audioPathList[audioName];
        if (filepath == null)
        {
            Debug.LogError("[AudioPrefabController._releaseAudioBundleByAudioName] filepath is null", gameObject);
            yield break;
        }

        // ResourceManager maps the resource path to the bundle that contains it.
        string bundlename = ResourceManager.Instance.GetBundleName(filepath);
        if (bundlename == null)
        {
            Debug.LogError("[AudioPrefabController._releaseAudioBundleByAudioName] bundlename is null", gameObject);
            yield break;
        }


        yield return StartCoroutine(_releaseAudioBundle(bundlename));

    }




    private IEnumerator _releaseAudioBundle(string bundleName)
    {
        if (ConfigManager.ResourceMode == global::Common.ResourceModeType.Resource)
            yield break;



        // Each path in the bundle is turned back into its event name by searching the table's
        // values. A path with no audio entry becomes an empty string and is skipped below. For
        // example, a bundle holding "x" plus a non-audio asset releases only "x".
        List<string> allResPath = ResourceManager.Instance.GetAllResPathInBundle(bundleName);
        for (int i = 0; i < allResPath.Count; i++)
        {
            bool isinDict = false;
            foreach (KeyValuePair<string, string> dict in _audioPathList)
            {
                if (allResPath[i] == dict.Value)
                {
                    allResPath[i] = dict.Key;
                    isinDict = true;
                    break;
                }
            }

            if (!isinDict)
            {
                allResPath[i] = string.Empty;
            }
        }





        for (int i = 0; i < allResPath.Count; i++)
        {
            if (allResPath[i] == string.Empty) continue;

            // Releases run one after another, each finishing before the next.
            yield return StartCoroutine(_releaseAudio(allResPath[i]));
        }


        // Once the instances are gone, unreferenced assets are unloaded and a managed collection
        // is forced.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }








    private IEnumerator stopDelay(string eventName, GameObject anchor = null, float delayStopTime = 0f)
    {
        if (delayStopTime != 0)
        {
            yield return new WaitForSeconds(delayStopTime);
        }

        // Checked after the delay, so an event released during the wait is not stopped. A stop is
        // never posted for an event that is not loaded.
        if (!loadedAudioList.ContainsKey(eventName))
            yield break;



        if (EventManager.Instance != null)
        {
            // Unity's bool conversion treats a destroyed anchor as false, so the stop is then
            // posted without an anchor.
            if (anchor)
                EventManager.Instance.PostEvent(eventName, EventAction.StopSound, null, anchor);
            else
                EventManager.Instance.PostEvent(eventName, EventAction.StopSound);
        }
    }

}
