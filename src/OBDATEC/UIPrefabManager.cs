/*
 * Instantiates UI prefabs and fetches assets, either synchronously from Resources or the framework
 * ResourceManager, or through coroutines that load on demand. Every async overload narrows down to
 * InstancePrefabAsync or GetAssetObjectAsync with a GameObject parent. Both run _prepareAsync,
 * which queues requests per bundle key in _callBackDatas, polling until any earlier request for
 * that key has finished or timed out, and then stores the caller, callback and extra parameters.
 * The ResourceManager later calls _asyncCallBack or _getAssetObjectCallBack, which look the stored
 * data up by the same key, remove it and call the user's callback. A blocking panel is scheduled
 * when the first request is stored and taken down whenever the stored set empties. A timeout flag
 * stops new registrations until ResetOutTimeFlag is called.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Zenlebex.Framework;

namespace OBDATEC
{
    public class UIPrefabManager : Singleton<UIPrefabManager>
    {
        /// <summary>
        /// Pending request data stored per bundle key. DownloadCallBack holds either a
        /// ResourceManager.GameObjectCallback or an UnityObjectCallback, depending on which async
        /// entry point stored it.
        /// </summary>
        public class CallBackData
        {
            public System.Delegate DownloadCallBack;
            public object CallerObj;
            public List<object> CallBackPara = new List<object>();
        }
        /// <summary>
        /// 下载完成的回调,可以自行适应各种类型的monoBehaviour
        /// </summary>
        /// <param name="downloadedObj"> 下载完成的textAsset </param>
        /// <param name="paraObj"> 外部附加对象 </param>
        public delegate void UnityObjectCallback(Object downloadedObj, List<object> paraObj);
        /// <summary>
        /// 超时等待时间
        /// </summary>
        public float MaxWaitingSecond = 60;
        /// <summary>
        /// 轮询间隔时间,间隔越短,超时计算越精确
        /// </summary>
        public float WaitingTimeGap = 0.1f;
        /// <summary>
        /// 最小滞留动画时间
        /// </summary>
        public float MinAnimeSecond = 0.1f;
        /// <summary>
        /// 显示动画的下载时长阈值
        /// </summary>
        public float ShowAnimeThreshold = 0.5f;

        /// <summary>
        /// 是否需要显示加载画面
        /// </summary>
        public bool IsNeedLoadingAnimeBlocking = false;

        /// <summary>
        /// 关键:WattingCallback的Key是BundlePath,不是Path
        /// </summary>
        private Dictionary<string, CallBackData> _callBackDatas = new Dictionary<string, CallBackData>();
        /// <summary>
        /// Maps a prefab path to the caller of an InstancePrefabAsync that is still loading it;
        /// _asyncCallBack reads the caller to detect a destroyed Unity object and removes the entry
        /// when done.
        /// </summary>
        private Dictionary<string, System.Object> _loadingQueue = new Dictionary<string, object>();
        /// <summary>
        /// Poll counter for _blockingWaitEvent, reset to zero each time that coroutine starts.
        /// </summary>
        private int _blockingWaitingCount = 0;
        /// <summary>
        /// True from the moment BlockingPanelOn decides to show the panel until BlockingPanelOff's
        /// minimum delay has passed.
        /// </summary>
        private bool _isWaitingBlocking = false;
        /// <summary>
        /// Set while a panel show is pending in BlockingPanelOn; BlockingPanelOff clears it so
        /// loads finishing under ShowAnimeThreshold never show the panel.
        /// </summary>
        private bool _waitingBlockingAnime = false;
        /// <summary>
        /// Set only by LoadingTooLongErr and cleared only by ResetOutTimeFlag; while true, new
        /// requests are not stored and callers receive null.
        /// </summary>
        private bool _outTimeFlag = false;

        public bool OutTimeFlag { get { return _outTimeFlag; } }
        /// <summary>
        /// 同步载入Resources的预设档,载入速度慢,切档容易卡顿
        /// 使用"异步载入"的标准代码范例请看类似方法
        /// </summary>
        /// <param name="path"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public GameObject InstancePrefabFromResource(string path, string parent = "")
        {
            GameObject prefabObj = null;

            // A parent name that is empty or not found leaves the parent null, so the instance is
            // created at the scene root.
            if (!string.IsNullOrEmpty(parent) && GameObject.Find(parent) != null)
            {
                prefabObj = GameObject.Find(parent);
            }

            return InstancePrefabFromResource(path, prefabObj);
        }

        public GameObject InstancePrefabFromResource(string path, GameObject parent)
        {

            // A missing prefab or one that is not a GameObject yields null here, which leads to
            // the error log and a null return.
            GameObject prefabObj = Resources.Load(path, typeof(GameObject)) as GameObject;

            if (prefabObj != null)
            {
                prefabObj = (GameObject)GameObject.Instantiate(prefabObj);

                if (parent != null)
                {
                    prefabObj.GetComponent<Transform>().parent = parent.GetComponent<Transform>();
                }

                // Setting Transform.parent keeps the world position, so local position and scale
                // are reset to place the instance at the parent's origin with unit scale.
                prefabObj.GetComponent<Transform>().localPosition = Vector3.zero;
                prefabObj.GetComponent<Transform>().localScale = Vector3.one;
            }
            else
            {
                Debug.LogError("[UIPrefabManager.InstancePrefabFromResource] Not find prefab : " + path);
            }

            return prefabObj;
        }

        public GameObject InstancePrefab(string path, string parent = "")
        {
            // Takes the asset the ResourceManager already holds, without loading; the explicit
            // cast throws if that asset is not a GameObject.
            GameObject prefabObj = (GameObject)Zenlebex.Framework.Singleton<ResourceManager>.Instance.GetAsset(path);

            if (prefabObj != null)
            {
                prefabObj = (GameObject)GameObject.Instantiate(prefabObj);

                if (!string.IsNullOrEmpty(parent) && GameObject.Find(parent) != null)
                {
                    prefabObj.GetComponent<Transform>().parent = GameObject.Find(parent).GetComponent<Transform>();
                }

                prefabObj.GetComponent<Transform>().localPosition = Vector3.zero;
                prefabObj.GetComponent<Transform>().localScale = Vector3.one;
            }
            else
            {
                Debug.LogError("[UIPrefabManager.InstancePrefab] Not find prefab : " + path);
            }

            return prefabObj;
        }
        /// <summary>
        /// 异步载入一支预设档
        /// </summary>
        /// <param name="path"></param>
        /// <param name="callBack">回调函数声明时最后一个参数必为List<object>型</param>
        /// <param name="paraObj"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public IEnumerator InstancePrefabAsync(object caller, ResourceManager.GameObjectCallback callBack, string path, bool interrupt = true)
        {
            yield return StartCoroutine(InstancePrefabAsync(caller, callBack, path, string.Empty, interrupt));
        }

        public IEnumerator InstancePrefabAsync(object caller, ResourceManager.GameObjectCallback callBack, string path, string parent, bool interrupt = true)
        {
            yield return StartCoroutine(InstancePrefabAsync(caller, callBack, new List<object>(), path, parent, interrupt));
        }

        public IEnumerator InstancePrefabAsync(object caller, ResourceManager.GameObjectCallback callBack, string path, GameObject parent, bool interrupt = true)
        {
            yield return StartCoroutine(InstancePrefabAsync(caller, callBack, new List<object>(), path, parent, interrupt));
        }

        public IEnumerator InstancePrefabAsync(object caller, ResourceManager.GameObjectCallback callBack, List<object> paraObj, string path, bool interrupt = true)
        {
            yield return StartCoroutine(InstancePrefabAsync(caller, callBack, paraObj, path, string.Empty, interrupt));
        }

        /// <summary>
        /// Starts the load without handing back an enumerator to wait on; this manager's own
        /// gameObject is the caller, so the destroyed-caller check follows the manager's lifetime.
        /// </summary>
        public void StartInstancePrefabAsync(ResourceManager.GameObjectCallback callBack, List<object> paraObj, string path, string parent, bool interrupt = true)
        {
            StartCoroutine(InstancePrefabAsync(gameObject, callBack, paraObj, path, parent,interrupt));
        }

        public void StartInstancePrefabAsync(ResourceManager.GameObjectCallback callBack, List<object> paraObj, string path, GameObject parent, bool interrupt = true)
        {
            StartCoroutine(InstancePrefabAsync(gameObject, callBack, paraObj, path, parent, interrupt));
        }

        public IEnumerator InstancePrefabAsync(object caller, ResourceManager.GameObjectCallback callBack, List<object> paraObj, string path, string parent, bool interrupt = true)
        {
            GameObject parim = null;
            // The parent is looked up by name once, at the start; a name that is not found gives a
            // null parent instead of an error.
            if (!string.IsNullOrEmpty(parent))
            {
                if (GameObject.Find(parent) != null)
                {
                    parim = GameObject.Find(parent);
                }
            }
            yield return StartCoroutine(InstancePrefabAsync(caller, callBack, paraObj, path, parim, interrupt));
        }
        /// <summary>
        /// 异步载入一支预设档
        /// </summary>
        /// <param name="callBack"></param>
        /// <param name="paraObj">用来传递回调方法下来的附加变量</param>
        /// <param name="path"></param>
        /// <param name="parent"></param>
        /// <param name="interrupt"></param>
        /// <returns>protoType : void callback(GameObject instanceObj, List<object> paraObj)</returns>
        public IEnumerator InstancePrefabAsync(object caller, ResourceManager.GameObjectCallback callBack, List<object> paraObj, string path, GameObject parent, bool interrupt = true)
        {
            // A second request for a path whose stored caller is still a non-null reference
            // returns at once without loading or calling its callback. A null stored caller is
            // treated as stale and replaced.
            if (_loadingQueue.ContainsKey(path))
            {
                if (_loadingQueue[path] != null)
                {
                    yield break;
                }
                else
                {
                    _loadingQueue.Remove(path);
                }
            }
            _loadingQueue.Add(path, caller);
            // Waits until no other request holds this bundle key, then stores callBack and
            // paraObj. _asyncCallBack later reads paraObj from there, not from this method.
            yield return StartCoroutine(_prepareAsync(caller, callBack, paraObj, path));
            if (!_outTimeFlag)
            {
                // An asset the ResourceManager already holds is handled synchronously through the
                // same completion path; otherwise GetAssetAsync loads it and then calls
                // _asyncCallBack with the user's callBack passed through.
                GameObject prefabObj = (GameObject)Zenlebex.Framework.Singleton<ResourceManager>.Instance.GetAsset(path);
                if (prefabObj != null)
                {
                    _asyncCallBack(true, prefabObj, path, parent, callBack);
                }
                else
                {
                    // The second argument is whether ConfigManager.ResourceMode differs from
                    // Resource, the same test used to choose the bundle key.
                    yield return StartCoroutine(
                        Zenlebex.Framework.Singleton<ResourceManager>.Instance.GetAssetAsync(
                            ResourceStoreType.StoreForScene,
                            ConfigManager.ResourceMode != global::Common.ResourceModeType.Resource,
                            path,
                            parent,
                            _asyncCallBack,
                            callBack,
                            interrupt)
                    );
                }
            }
            else
            {
                // After a timeout nothing is loaded and the callback receives a null instance
                // together with the caller's own paraObj.
                if (callBack != null)
                {
                    callBack.Invoke(null, paraObj);
                }
            }
        }

        /// <summary>
        /// 异步获取一支预设档
        /// </summary>
        /// <param name="caller"></param>
        /// <param name="callBack"></param>
        /// <param name="paraObj"></param>
        /// <param name="path"></param>
        /// <param name="interrupt"></param>
        /// <returns></returns>
        public IEnumerator GetAssetObjectAsync(object caller, UIPrefabManager.UnityObjectCallback callBack, string path, bool interrupt = true)
        {
            yield return StartCoroutine(GetAssetObjectAsync(caller, callBack, new List<object>(), path, interrupt));
        } 
        /// <summary>
        /// 异步获取一支预设档
        /// </summary>
        /// <param name="caller"></param>
        /// <param name="callBack"></param>
        /// <param name="paraObj"></param>
        /// <param name="path"></param>
        /// <param name="interrupt"></param>
        /// <returns></returns>
        public IEnumerator GetAssetObjectAsync(object caller, UIPrefabManager.UnityObjectCallback callBack, List<object> paraObj, string path, bool interrupt = true)
        {
             yield return StartCoroutine(GetAssetObjectAsync(caller, callBack, paraObj,path, string.Empty, interrupt));
        }
        /// <summary>
        /// 异步获取一支预设档
        /// </summary>
        /// <param name="caller"></param>
        /// <param name="callBack"></param>
        /// <param name="paraObj"></param>
        /// <param name="path"></param>
        /// <param name="parent"></param>
        /// <param name="interrupt"></param>
        /// <returns></returns>
        public IEnumerator GetAssetObjectAsync(object caller, UIPrefabManager.UnityObjectCallback callBack, List<object> paraObj, string path, string parent, bool interrupt = true)
        {
            GameObject parim = null;
            if (!string.IsNullOrEmpty(parent))
            {
                if (GameObject.Find(parent) != null)
                {
                    parim = GameObject.Find(parent);
                }
            }
            yield return StartCoroutine(GetAssetObjectAsync(caller, callBack, paraObj, path, parim, interrupt));
        }
        /// <summary>
        /// 异步获取一支预设档
        /// </summary>
        /// <param name="caller"></param>
        /// <param name="callBack"></param>
        /// <param name="paraObj"></param>
        /// <param name="path"></param>
        /// <param name="interrupt"></param>
        /// <returns></returns>
        public IEnumerator GetAssetObjectAsync(object caller, UIPrefabManager.UnityObjectCallback callBack, List<object> paraObj, string path, GameObject parent, bool interrupt = true)
        {
            // The user's callback lives only in the stored CallBackData; the ResourceManager gets
            // _emptyCallBack, and _getAssetObjectCallBack calls the stored one.
            yield return StartCoroutine(_prepareAsync(caller, callBack, paraObj, path));
            if (!_outTimeFlag)
            {
                yield return StartCoroutine(
                    Zenlebex.Framework.Singleton<ResourceManager>.Instance.GetAssetAsync(
                        ResourceStoreType.StoreForScene,
                        ConfigManager.ResourceMode != global::Common.ResourceModeType.Resource,
                        path,
                        parent,
                        _getAssetObjectCallBack,
                        _emptyCallBack,       
                        interrupt)
                );
            }
            else
            {
                // Unlike InstancePrefabAsync, this invokes callBack without a null check.
                callBack(null, paraObj);
            }
        }
        
        /// <summary>
        /// With immediate false the object is removed at the end of the frame; with true it is
        /// removed at once through DestroyImmediate.
        /// </summary>
        public void DestroyPrefabObj(GameObject obj, bool immediate = false)
        {
            if (immediate)
            {
                DestroyImmediate(obj);
            }
            else
            {
                Destroy(obj);
            }
        }

        public void ResetOutTimeFlag() {
            _outTimeFlag = false;
        }
        /// <summary>
        /// 释放指定路径的资源
        /// </summary>
        /// <param name="resPath">资源路径</param>
        public void ReleaseResourceSpec(string resPath)
        {
            Zenlebex.Framework.Singleton<ResourceManager>.Instance.ClearResourceStoreSpec(resPath);
        }

        #region private
        /// <summary>
        /// 准备时用的callBack保留处理
        /// </summary>
        /// <param name="caller"></param>
        /// <param name="callBack"></param>
        /// <param name="paraObj"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private IEnumerator _prepareAsync(object caller, System.Delegate callBack, List<object> paraObj, string path)
        {
            // An empty stored set means this is the first outstanding request, so the delayed
            // blocking panel is scheduled.
            if (_callBackDatas.Count == 0)
            {
                StartCoroutine(BlockingPanelOn());
            }

            int waitingCount = 0;
            // With the defaults this is about 600 polls of 0.1 s each, roughly 60 s, before the
            // wait gives up.
            int maxWaitingCount = (int)(MaxWaitingSecond / WaitingTimeGap);

            // The key is the path itself in Resource mode and the bundle name otherwise. Null or
            // empty keys collapse into one shared key, so unresolved paths queue behind each
            // other. Both completion callbacks must compute the key the same way or they will not
            // find the stored entry.
            string bundlePath = path;
            if (ConfigManager.ResourceMode != global::Common.ResourceModeType.Resource)
            {
                bundlePath = Zenlebex.Framework.Singleton<ResourceManager>.Instance.GetBundleName(path);
            }
            if (string.IsNullOrEmpty(bundlePath))
            {
                bundlePath = "NullOrEmpty";
            }
            // Requests for the same key run one at a time. A waiter that exceeds the limit removes
            // the other request's entry and takes the key over.
            while (_callBackDatas.ContainsKey(bundlePath))
            {
                if (waitingCount > maxWaitingCount)
                {
                    _callBackDatas.Remove(bundlePath);
                    break;
                }
                waitingCount++;

                yield return new WaitForSeconds(WaitingTimeGap);
            }

            // No entry is stored after a timeout, so the completion callbacks find nothing and
            // fall back to an empty parameter list.
            if (!_outTimeFlag)
            {
                CallBackData data = new CallBackData();
                data.DownloadCallBack = callBack;
                data.CallBackPara = paraObj;
                data.CallerObj = caller;

                _callBackDatas.Add(bundlePath, data);
            }
        }
        /// <summary>
        /// Async回调法
        /// </summary>
        /// <param name="downloadedAsset"></param>
        /// <param name="path"></param>
        /// <param name="parent"></param>
        /// <param name="callBack"></param>
        private void _asyncCallBack(bool isSucceed, UnityEngine.Object downloadedObj, string path, GameObject parent, ResourceManager.GameObjectCallback callBack)
        {
            // Relies on path having been added to _loadingQueue by InstancePrefabAsync, since
            // _loadingQueue[path] is indexed directly.
            GameObject instanceObj;
            bool destroyedObjectFlag = false;
            if (isSucceed)
            {
                if (downloadedObj != null)
                {
                    // UnityEngine.Object overrides Equals so that a destroyed object equals null
                    // while the C# reference is still non-null. In that case no instance is
                    // created and the callback receives null.
                    if (_loadingQueue[path] != null && _loadingQueue[path].Equals(null))
                    {
                        downloadedObj = null;
                        instanceObj = null;
                        destroyedObjectFlag = true;
                        Debug.LogError("[UIPrefabManager._asyncCallBack] Caller has been Destroyed, path: " + path);
                    }
                    else
                    {
                        // The new instance is placed under parent and has its local position and
                        // scale reset, as in the synchronous methods.
                        instanceObj = (GameObject)GameObject.Instantiate(downloadedObj);

                        if (parent != null)
                        {
                            instanceObj.GetComponent<Transform>().parent = parent.GetComponent<Transform>();
                        }
                        instanceObj.GetComponent<Transform>().localPosition = Vector3.zero;
                        instanceObj.GetComponent<Transform>().localScale = Vector3.one;
                    }

                }
                else
                {
                    instanceObj = null;
                    Debug.LogError("[UIPrefabManager._asyncCallBack] Not find prefab, path: " + path);
                }
            }
            else
            {
                instanceObj = null;
                Debug.LogError("[UIPrefabManager._asyncCallBack] Not find prefab, path: " + path);
            }
            string bundlePath = path;
            if (ConfigManager.ResourceMode != global::Common.ResourceModeType.Resource)
            {
                bundlePath = Zenlebex.Framework.Singleton<ResourceManager>.Instance.GetBundleName(path);
            }
            if (string.IsNullOrEmpty(bundlePath))
            {
                bundlePath = "NullOrEmpty";
            }
            // The caller's extra parameters come from the stored entry; if the entry is gone, for
            // example after a timeout cleared it, an empty list is passed instead.
            List<object> callbackPara = new List<object>();
            if (_callBackDatas.ContainsKey(bundlePath))
            {
                callbackPara = _callBackDatas[bundlePath].CallBackPara;
            }
            // Removing the entry frees the bundle key for the next waiting _prepareAsync; once
            // nothing is pending, the panel is taken down.
            _callBackDatas.Remove(bundlePath);

            if (_callBackDatas.Count == 0)
            {
                StartCoroutine(BlockingPanelOff());
            }

            if (_loadingQueue[path] != null && _loadingQueue[path].Equals(null) && instanceObj != null)
            {
                DestroyPrefabObj(instanceObj);
                Debug.LogError("[UIPrefabManager._asyncCallBack] Caller has been Destroyed, path: " + path);
            }
            // Frees the path so a later InstancePrefabAsync for it can start a new load.
            _loadingQueue.Remove(path);

            // The callback runs after all bookkeeping, so it may safely start another load for the
            // same path or bundle.
            if (callBack != null)
            {
                callBack(instanceObj, callbackPara);
            }
        }
        /// <summary>
        /// 用于attribute回推的CallBack
        /// </summary>
        /// <param name="downloadedAsset"></param>
        /// <param name="callBack"></param>
        /// <param name="callBackPara"></param>
        private void _getAssetObjectCallBack(bool isSucceed, UnityEngine.Object downloadedObj, string path, GameObject parent, ResourceManager.GameObjectCallback callBack)
        {
            // A failed load is reported to the callback as a null object.
            if (!isSucceed) { downloadedObj = null; }

            string bundlePath = path;
            if (ConfigManager.ResourceMode != global::Common.ResourceModeType.Resource)
            {
                bundlePath = Zenlebex.Framework.Singleton<ResourceManager>.Instance.GetBundleName(path);
            }
            if (string.IsNullOrEmpty(bundlePath))
            {
                bundlePath = "NullOrEmpty";
                Debug.LogError("[UIPrefabManager._asyncCallBack] Not find Bundle for path: " + path);
            }
            List<object> callbackPara = new List<object>();
            // The callback and caller are read from the stored entry because the ResourceManager
            // was given _emptyCallBack. The cast assumes the entry was stored by
            // GetAssetObjectAsync.
            UnityObjectCallback innerCallback = null; 
            object caller = null;
            if (_callBackDatas.ContainsKey(bundlePath))
            {
                callbackPara = _callBackDatas[bundlePath].CallBackPara;
                innerCallback = (UnityObjectCallback)_callBackDatas[bundlePath].DownloadCallBack;
                caller = _callBackDatas[bundlePath].CallerObj;
            }
             _callBackDatas.Remove(bundlePath);

            if (_callBackDatas.Count == 0)
            {
                StartCoroutine(BlockingPanelOff());
            }

            if (innerCallback != null)
            {
                // With no stored caller, the callback is skipped and only a warning is logged.
                if (caller != null)
                {
                    innerCallback(downloadedObj, callbackPara);
                }
                else
                {
                    Debug.LogWarning("[UIPrefabManager._getAssetObjectCallBack] caller is null. bundlePath: " + bundlePath, gameObject);
                }
            }
        }

        /// <summary>
        /// Placeholder handed to GetAssetAsync by GetAssetObjectAsync; the real result is delivered
        /// by _getAssetObjectCallBack.
        /// </summary>
        private void _emptyCallBack(GameObject downloadedGameObject, List<object> paraObj)
        {

        }

        /// <summary>
        /// Waits ShowAnimeThreshold seconds and shows the panel only if no BlockingPanelOff has
        /// cleared the pending flag meanwhile and it is not already shown. The panel appears only
        /// when IsNeedLoadingAnimeBlocking is true.
        /// </summary>
        private IEnumerator BlockingPanelOn()
        {
            _waitingBlockingAnime = true;
            yield return new WaitForSeconds(ShowAnimeThreshold);

            if (true == _waitingBlockingAnime && false == _isWaitingBlocking)
            {
                _waitingBlockingAnime = false;
                _isWaitingBlocking = true;

                if (IsNeedLoadingAnimeBlocking)
                {
                    Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.ResourceLoading,50);
                }
            }
            
        }

        /// <summary>
        /// Cancels a pending show at once, then waits MinAnimeSecond before calling TurnOff,
        /// whether or not the panel was shown.
        /// </summary>
        private IEnumerator BlockingPanelOff()
        {
            _waitingBlockingAnime = false;

            yield return new WaitForSeconds(MinAnimeSecond);
            _isWaitingBlocking = false;

            Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.ResourceLoading);
        }

        /// <summary>
        /// Polls every WaitingTimeGap while the panel is up and stops after the same poll limit
        /// that _prepareAsync uses.
        /// </summary>
        private IEnumerator _blockingWaitEvent()
        {
            int maxWaitingCount = (int)(MaxWaitingSecond / WaitingTimeGap);
            _blockingWaitingCount = 0;

            while (_isWaitingBlocking)
            { 
                if (_blockingWaitingCount > maxWaitingCount)
                {
                    break;
                }

                yield return new WaitForSeconds(WaitingTimeGap);
                _blockingWaitingCount++;
            }
        }

        /// <summary>
        /// Sets the timeout flag, logs the reason with every pending bundle key, reports the
        /// failure to PreloadHelper, takes all blocking panels down and drops every pending entry.
        /// Later requests then get null until ResetOutTimeFlag is called.
        /// </summary>
        private void LoadingTooLongErr(string reason)
        {
            _outTimeFlag = true;
            string errorMsg = "[UIPrefabManager.LoadingTooLongErr] Loading Waiting too Long.\n" + reason;
            
            string wattingList = "wattingDownloadCallBackList: \n"; 
            foreach (KeyValuePair<string, CallBackData> pair in _callBackDatas)
            {
                wattingList += pair.Key + "\n";
            }
            Debug.LogError(errorMsg + wattingList);

            Singleton<PreloadHelper>.Instance.LoadingFail(errorMsg);
 
            StartCoroutine(BlockingPanelOff());
            Singleton<BlockingPanel>.Instance.TurnALLOff();

            // Cleared last so the log above can still list the pending keys.
            _callBackDatas.Clear();
        }

        #endregion
    }
}
