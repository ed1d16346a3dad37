/*
 * Base class for scene controllers that SceneManager runs through a fixed sequence: Release on the
 * old controller, then ReloadAllAttributes for the select-role scene, Preload, Switch and OnInit
 * on the new one. Each step is a coroutine that sets State and, at its end, calls its completion
 * delegate if one is assigned. Subclasses choose their preload groups by overriding
 * InitPreloadGroupList, which Preload calls each time. Assets go into the resource store during
 * Preload and are moved into freshly created pools during OnInit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Common;
using OBDATEC;
using OBDATEC.Common;

namespace Zenlebex.Framework
{
    /// <summary>
    /// 场景控制器的抽象类
    /// 场景控制器需要继承自该类
    /// </summary>
    public abstract class BaseSceneController : MonoBehaviour
    {
        // --------------------------------------------------------
        #region Public Delegate

        public delegate void OnReleaseHandler();
        public delegate void OnLoadHandler();
        public delegate void OnSwitchHandler();
        /// <summary>
        /// isReConnect is true only when SceneManager.ReConnect runs OnInit again for the current
        /// controller.
        /// </summary>
        public delegate void OnInitHandler(bool isReConnect = false);

        #endregion

        // --------------------------------------------------------
        #region Public Events

        /// <summary>
        /// 释放当前场景完成的事件
        /// </summary>
        public OnReleaseHandler OnFinishRelease = null;
        /// <summary>
        /// 预加载当前场景的资源完成的事件
        /// </summary>
        public OnLoadHandler OnFinishPreload = null;
        /// <summary>
        /// 加载场景完成并切换当前场景的事件
        /// </summary>
        public OnInitHandler OnFinishSwitch = null;
        /// <summary>
        /// 切换当前场景并初始化场景中的数据后，完成后的事件
        /// </summary>
        public OnInitHandler OnFinishInit = null;

        #endregion

        // --------------------------------------------------------
        #region Private Variables

        // 场景状态
        private SceneControllerState _state;

        // 需要预加载的资源列表
        private List<string> _preloadGroups = new List<string>();

        #endregion

        // --------------------------------------------------------
        #region Public Easier APIs

        /// <summary>
        /// 获取场景的类型
        /// </summary>
        public virtual SceneType Type
        {
            // Subclasses override this to report their kind, which SceneManager.CurrentSceneType
            // and IsBattleMap read.
            get { return SceneType.None; }
        }

        /// <summary>
        /// 获取场景的状态
        /// </summary>
        public SceneControllerState State
        {
            get { return _state; }
        }

        /// <summary>
        /// 场景预加载的进度
        /// </summary>
        public virtual float Progress
        {
            // Reads the shared PreloadHelper progress, so it shows whatever preload is running,
            // not only this controller's.
            get { return Singleton<PreloadHelper>.Instance.PreloadProgress; }
        }

        #endregion

        // --------------------------------------------------------
        #region Switching Process

        /// <summary>
        /// 开始预加载
        /// </summary>
        public IEnumerator Preload(string sceneName)
        {
            _state = SceneControllerState.Loading;

            // The group list is rebuilt from the subclass override on every call. With no groups
            // the loading steps are skipped, but OnFinishPreload still fires.
            InitPreloadGroupList();

            if (_preloadGroups.Count > 0)
            {
                yield return StartCoroutine(Singleton<PreloadHelper>.Instance.LoadPreloadGroups(_preloadGroups.ToArray()));
                yield return StartCoroutine(Singleton<PreloadHelper>.Instance.PreloadToStore());
            }

            if (OnFinishPreload != null)
            {
                OnFinishPreload();
            }
        }

        /// <summary>
        /// 加载场景
        /// </summary>
        public IEnumerator Switch(string sceneName)
        {
            _state = SceneControllerState.Switching;
            // If SceneBundleManager refuses the request because another load is running, this
            // returns at once and OnFinishSwitch still fires.
            yield return StartCoroutine(SceneBundleManager.LoadSceneRequestAsync(sceneName));

            if (OnFinishSwitch != null)
            {
                OnFinishSwitch(false);
            }
        }

        /// <summary>
        /// 加载场景预制到场景中
        /// </summary>
        public IEnumerator OnInit(bool isReConnect = false)
        {
            // On reconnect the pools and camera stay as they are and only the callback runs. State
            // becomes InGame after OnFinishInit returns.
            _state = SceneControllerState.Initializing;            
            if (!isReConnect)
            {
                // Pools must exist before PreloadToPool moves the assets stored during Preload
                // into them.
                PoolHelper.InitPools();
                yield return StartCoroutine(Singleton<PreloadHelper>.Instance.PreloadToPool());
                CameraManager.Initialize();
            }

            if (OnFinishInit != null)
            {
                OnFinishInit(isReConnect);
            }
            _state = SceneControllerState.InGame;

            yield return null;
        }

        /// <summary>
        /// 释放当前场景，并在释放场景后清除ResourceManager管理场景资源的缓存
        /// </summary>
        public IEnumerator Release()
        {
            // State goes from Releasing to Idle around the callback. Scene-tagged store entries
            // are cleared before unloading, so the store no longer holds those assets when Unity
            // frees unused ones.
            _state = SceneControllerState.Releasing;

            if (OnFinishRelease != null)
            {
                OnFinishRelease();
            }
            _state = SceneControllerState.Idle;

            // 释放场景时清除资源缓存，由于选角换角色需更新常用属性以更新角色信息，故不需要将其加入不释放列表
            Singleton<ResourceManager>.Instance.ClearResourceStoreTagTypeSpec(ResourceStoreType.StoreForScene, ResourceTagType.None);
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            yield return null;
        }

        /// <summary>
        /// 重新加载常用属性，选角时用到
        /// </summary>
        public IEnumerator ReloadAllAttributes()
        {
            // Clears the permanent store, then checks ResourceManager.Ready every 0.1 s. In modes
            // other than Resource it loads the Attribute bundle again before rebuilding the
            // attribute tables.
            Singleton<ResourceManager>.Instance.ClearResourceStore(ResourceStoreType.StoreForPermanent);
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            while (!Singleton<ResourceManager>.Instance.Ready) 
            {
                yield return new WaitForSeconds(0.1f);
            }
            // 如果配置表是本地方式加载则不需要下载，配置表下载分为两个阶段，故如果没有加载完该阶段必须等，避免两个阶段重复
            if (ConfigManager.ResourceMode != ResourceModeType.Resource)
            {
                yield return StartCoroutine(Singleton<ResourceManager>.Instance.LoadAllAssetsInBundle("Attribute", ResourceStoreType.StoreForPermanent));
            }
            DataUtility.LoadAllAttributes();
        }

        #endregion
        
        #region Private or Protected Methods

        /// <summary>
        /// 构造预加载组信息列表
        /// </summary>
        /// <param name="preloadGroups">预加载组列表</param>
        protected void SetPreloadGroupList(string[] preloadGroups)
        {
            // Always replaces the list, so earlier groups are dropped and a null argument leaves
            // it empty.
            _preloadGroups = new List<string>();

            if (preloadGroups != null)
            {
                for (int i = 0; i < preloadGroups.Length; ++i)
                {
                    _preloadGroups.Add(preloadGroups[i]);
                }
            }
        }

        /// <summary>
        /// 设置预加载组信息列表，子类场景控制器需要实现，否则通过SetPreloadGroupList中的参数设定场景预加载组列表
        /// </summary>
        protected virtual void InitPreloadGroupList()
        {
            // The base controller preloads nothing.
            SetPreloadGroupList(null);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        protected void Start()
        {
            // Unity calls Start before the component's first Update, so until then State holds the
            // field's default value.
            _state = SceneControllerState.Idle;
        }
        #endregion

        private bool isClearnMem()
        {
            // Reserved memory in megabytes; SystemInfo.systemMemorySize is also in megabytes, so
            // the ratio has no unit.
            float reservedMem = (float)Profiler.GetTotalReservedMemory() / (1024.0f * 1024.0f);
            float totalMem = (float)SystemInfo.systemMemorySize;
            float memRate = reservedMem / totalMem;
            float rate = 4000.0f;
            if (BaseData<string, Constant>.Data != null
                && BaseData<string, Constant>.Data.ContainsKey("MemoryRate"))
            {
                rate = BaseData<string, Constant>.Data["MemoryRate"].Value01;
            }
            // MemoryRate counts parts per ten thousand: the default 4000 gives 0.4, so the method
            // returns true when reserved memory is above 40% of system memory.
            rate = rate / (10.0f * 1000.0f);
            return memRate > rate;
        }
    }
}
