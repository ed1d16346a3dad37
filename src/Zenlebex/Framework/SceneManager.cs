/*
 * Singleton that keeps the scene controllers, keyed by their class name, and runs scene changes.
 * ChangeScene loads a scene directly through SceneBundleManager when no controller name is given.
 * Otherwise it starts ChangeSceneProcess, which can show a loading scene, releases the current
 * controller, and runs the new one through ReloadAllAttributes (select-role scene only), Preload,
 * Switch and OnInit. The scene names and flags are static and shared; the controller map and
 * current controller belong to the instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Common;
using OBDATEC;

namespace Zenlebex.Framework
{
    /// <summary>
    /// 场景管理
    /// 管理不同场景的切换
    /// </summary>
    public class SceneManager : Singleton<SceneManager>
    {
        // --------------------------------------------------------
        #region Private Static Variables

        // 场景对应的对象的名称
        private const string _selectRoleSceneName = "40000001";
        /// <summary>
        /// Static, but reached through instance properties; ViewerSystem.Start sets StartConnect.
        /// </summary>
        private static bool _startConnect = false;
        private static bool _startResourceManagerLoad = false;
        private static string _currentSceneName = string.Empty;     // 当前场景的名称
        private static string _nextSceneName = string.Empty;        // 下一个场景的名称

        #endregion

        // --------------------------------------------------------
        #region Public Static Variables

        /// <summary>
        /// 开始连接
        /// </summary>
        public bool StartConnect
        {
            get { return _startConnect; }
            set { _startConnect = value; }
        }

        /// <summary>
        /// ResourceManager是否下载完毕可以开始加载
        /// </summary>
        public bool StartResourceManagerLoad
        {
            get { return _startResourceManagerLoad; }
            set { _startResourceManagerLoad = value; }
        }
        #endregion

        // --------------------------------------------------------
        #region Public Static Properties

        /// <summary>
        /// 当前场景的名称
        /// </summary>
        public string CurrentSceneName
        {
            get { return _currentSceneName; }
        }

        /// <summary>
        /// 下一个场景的名称
        /// </summary>
        public static string NextSceneName
        {
            // Set only while a change is under way: ChangeSceneProcess clears it after Preload,
            // and a direct load clears it at once.
            get { return _nextSceneName; }
        }

        /// <summary>
        /// 当前场景的类型
        /// </summary>
        public SceneType CurrentSceneType
        {
            get
            {
                if (_currentController != null)
                {
                    return _currentController.Type;
                }
                return SceneType.None;
            }
        }

        /// <summary>
        /// 当前场景的的控制器状态
        /// </summary>
        public static SceneControllerState State
        {
            get
            {
                // Returns NULL until a controller has become current.
                if (_instance._currentController != null)
                {
                    return _instance._currentController.State;
                }
                return SceneControllerState.NULL;
            }
        }

        /// <summary>
        /// 正在切换场景时的进度
        /// </summary>
        public static float Progress
        {
            get
            {
                if (Instance._currentController != null)
                {
                    return Instance._currentController.Progress;
                }
                return 0.0f;
            }
        }
        #endregion

        // --------------------------------------------------------
        #region Private Variables

        private BaseSceneController _currentController;

        private Dictionary<string, BaseSceneController> _sceneControllers;

        /// <summary>
        /// 注册的场景控制器列表
        /// </summary>
        public static Dictionary<string, BaseSceneController> SceneControllers
        {
            // Creates the map on demand if it is null.
            get
            {
                if (Instance._sceneControllers == null)
                {
                    Instance._sceneControllers = new Dictionary<string, BaseSceneController>();
                }
                return Instance._sceneControllers;
            }
        }

        #endregion

        // --------------------------------------------------------
        #region Constructors
        public static void ReConnect()
        {
            // Runs OnInit(true) again on the current controller, which skips pool and camera setup
            // and only raises OnFinishInit with true; does nothing if there is no current
            // controller.
            Instance.StartCoroutine(Instance._doreConnect());
        }
        IEnumerator _doreConnect()
        {
            if (_currentController != null)
            {
                yield return StartCoroutine(_currentController.OnInit(true));
            }
        }
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public SceneManager()
        {
            _sceneControllers = new Dictionary<string, BaseSceneController>();
            _currentController = null;
        }

        #endregion

        // --------------------------------------------------------
        #region Public

        /// <summary>
        /// 注册场景控制器
        /// </summary>
        /// <typeparam name="T">场景控制器（<see cref="BaseSceneController"/>）</typeparam>
        public static void RegisterSceneController<T>() where T : BaseSceneController
        {
            // Keyed by the short type name, so registering the same type again, or a same-named
            // type from another namespace, is ignored. The new controller is added as a component
            // on the singleton's GameObject.
            string controllerName = typeof(T).Name;
            if (!SceneControllers.ContainsKey(controllerName))
            {
                T cc = Instance.gameObject.AddComponent<T>();
                SceneControllers.Add(controllerName, cc);
            }
        }

        /// <summary>
        /// Registers an instance that already exists; if the type name is already taken, the first
        /// controller is kept.
        /// </summary>
        public static void RegisterSceneController(BaseSceneController controller)
        {
            string controllerName = controller.GetType().Name;
            if (!SceneControllers.ContainsKey(controllerName))
            {
                SceneControllers.Add(controllerName, controller);
            }
        }

        /// <summary>
        /// 获取场景控制器
        /// <para>场景控制器必须在<see cref="this.RegisterSceneController"/>中注册</para>
        /// </summary>
        /// <typeparam name="T">要获取的场景控制器</typeparam>
        /// <returns>场景控制器的实例</returns>
        public static T GetSceneController<T>() where T : BaseSceneController
        {
            var ccType = typeof(T);
            BaseSceneController cc = null;
            // Returns null when T was never registered or the stored controller is not a T.
            if (SceneControllers.TryGetValue(ccType.Name, out cc))
            {
                return cc as T;
            }
            return null;
        }

        /// <summary>
        /// 切换场景
        /// </summary>
        /// <param name="controller">场景对应的控制器名</param>
        /// <param name="sceneName">场景对象的名称（<see cref="Scene.Name"/>）</param>
        /// <param name="loadindScene">区分战斗场景登陆场景制定的临时场景</param>
        public static void ChangeScene(string controller, string sceneName, string loadindScene)
        {
            _nextSceneName = sceneName;

            // 如果场景没有对应的控制器，直接切换场景
            if (controller == string.Empty)
            {
                // With no controller there is no Release, Preload or Init: the names change at
                // once and _currentController stays as it was.
                _currentSceneName = sceneName;
                _nextSceneName = string.Empty;

                SceneBundleManager.LoadSceneRequest(sceneName);
            }
            else
            {
                BaseSceneController cc = null;
                if (SceneControllers.TryGetValue(controller, out cc))
                {
                    // 如果是主线场景切换则停止下载
                    if (ConfigManager.ResourceMode == ResourceModeType.Remote)
                    {
                        DownloadManager.Instance.StopAll();
                    }
                    Instance.StartCoroutine(Instance.ChangeSceneProcess(cc, sceneName, loadindScene));
                }
                else
                {
                    // In this case _nextSceneName stays set to sceneName.
                    Debug.LogError("Controller of [" + sceneName + "] had not been register. controller: " + controller);
                }
            }
        }

        public bool IsBattleMap()
        {
            // True when the current controller's Type is Battle or PVP.
            return _currentController.Type == SceneType.Battle || _currentController.Type == SceneType.PVP;
        }
        #endregion

        // --------------------------------------------------------
        #region Private

        private IEnumerator ChangeSceneProcess(BaseSceneController controller, string sceneName, string loadingScene)
        {
            if (loadingScene != string.Empty)
            {
                // The optional loading scene is shown while the old controller releases and the
                // new one loads.
                Application.LoadLevel(loadingScene);
            }
            if (_currentController != null)
            {
                yield return StartCoroutine(_currentController.Release());
            }
            // The new controller becomes current before its steps run, so State and Progress
            // follow its loading.
            _currentController = controller;
            // 如果是选角场景，会覆盖常用属性，需重新加载
            if (sceneName == _selectRoleSceneName)
            {
                // The select-role scene is recognised by its fixed name and gets its attribute
                // tables reloaded before preloading.
                yield return StartCoroutine(controller.ReloadAllAttributes());
            }
            yield return StartCoroutine(controller.Preload(sceneName));

            // The name changes after Preload and before Switch, so during preload CurrentSceneName
            // still holds the old scene.
            _currentSceneName = sceneName;
            _nextSceneName = string.Empty;

            yield return StartCoroutine(controller.Switch(sceneName));
            yield return StartCoroutine(controller.OnInit());
        }

        #endregion

        private void OnLevelWasLoaded()
        {
        }
    }
}
