/*
 * Loads and switches Unity scenes, either from the build settings or, outside Resource mode, from
 * a scene asset bundle found in DownloadManager's bundle config. A static isloading flag lets only
 * one load run at a time: the two request methods set it, and it is cleared when the level
 * finishes loading or when a step fails. The async request can be awaited by a coroutine;
 * LoadSceneRequest starts the same work on SceneManager and returns at once. Every coroutine runs
 * on the SceneManager instance.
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
    /// 场景切换时，所有场景资源均以AB方式管理和加载，包括非主线场景
    /// </summary>
    public class SceneBundleManager
    {
        // --------------------------------------------------------
        #region Private Static Variables

        // 切换场景的标志，为真时不能进行切换
        private static bool isloading = false;
        // 场景ab路径在Assets下的路径
        private static string resourceABRoot = "ResourcesAB/Scene/";
        // 场景ab名称后缀
        private static string _bundleExt = ".assetBundle";
        // 场景名称后缀
        private static string _sceneExt = ".unity";
        // 已经加载过的场景ab列表
        private static List<string> _loadedSceneBundles = new List<string>();

        #endregion

        // --------------------------------------------------------
        #region Public Static Methods

        /// <summary>
        /// 加载非主线场景请求，加载过程分为：查询场景是否已加载，已加载则直接切换场景，
        /// 只加载合并包中的场景（资源来自资源本地，无法加入合并包），
        /// 由于场景文件是引擎可加载的资源，加载完ab需要调用LoadAll，使场景进入build里可直接加载
        /// </summary>
        /// <param name="sceneName">场景名</param>
        public static IEnumerator LoadSceneRequestAsync(string sceneName)
        {
            // 如果正在切换，直接返回
            if (isloading)
            {
                // A refused request ends without loading, and the caller gets no sign of it other
                // than this warning.
                Debug.LogWarning("[SceneBundleManager.LoadSceneRequest] LoadSceneRequest fail, already loading. sceneName: " + sceneName);
                yield break;
            }

            // Set before any work starts; the private methods clear it when the level finishes
            // loading or when a step fails.
            isloading = true;
            yield return SceneManager.Instance.StartCoroutine(doLoadSceneAsync(sceneName));
        }

        /// <summary>
        /// 加载主线场景请求，具体逻辑同上
        /// </summary>
        /// <param name="sceneName">场景名</param>
        public static void LoadSceneRequest(string sceneName)
        {
            // 如果正在切换，直接返回
            if (isloading)
            {
                Debug.LogWarning("[SceneBundleManager.LoadSceneRequest] LoadSceneRequest fail, already loading. sceneName: " + sceneName);
                return;
            }

            isloading = true;
            doLoadScene(sceneName);
        }

        /// <summary>
        /// 获取场景AB资源名称
        /// </summary>
        /// <param name="resourcePath">场景资源路径</param>
        /// <returns>资源ab名</returns>
        public static string GetSceneBundleName(string resourcePath)
        {
            // Searches each built bundle's include list for an entry that contains resourcePath
            // plus .unity; for scene Town the text searched for is ResourcesAB/Scene/Town.unity.
            // The first match in a scene bundle returns that bundle's name plus .assetBundle. A
            // match in a bundle that is not a scene bundle only logs and the search goes on. If
            // the config is not loaded or nothing matches, the result is string.Empty.
            string sceneFullName = resourcePath + _sceneExt;

            if (DownloadManager.Instance.ConfigLoaded)
            {
                var bundles = DownloadManager.Instance.BuiltBundles;
                for (int i = 0; i < bundles.Length; ++i)
                {
                    var includes = bundles[i].includs;
                    for (int inc = 0; inc < includes.Count; ++inc)
                    {
                        if (includes[inc].Contains(sceneFullName))
                        {
                            if (bundles[i].sceneBundle)
                            {
                                return bundles[i].name + _bundleExt;
                            }

                            Debug.LogError("[SceneBundleManager.GetSceneBundleName] Scene " + sceneFullName + " Not found in asset bundles! resourcePath: " + resourcePath);
                        }
                    }
                }
            }

            return string.Empty;
        }

        #endregion

        // --------------------------------------------------------
        #region Private Static Methods

        private static IEnumerator doLoadSceneAsync(string sceneName)
        {
            // Resource mode can load only scenes listed in the build settings; the other modes
            // also try asset bundles.
            if (ConfigManager.ResourceMode == ResourceModeType.Resource)
            {
                yield return SceneManager.Instance.StartCoroutine(loadSceneFromResourceAsync(sceneName));
            }
            else
            {
                yield return SceneManager.Instance.StartCoroutine(loadSceneFromABAsync(sceneName));
            }
        }

        private static void doLoadScene(string sceneName)
        {
            if (ConfigManager.ResourceMode == ResourceModeType.Resource)
            {
                loadSceneFromResource(sceneName);
            }
            else
            {
                loadSceneFromAB(sceneName);
            }
        }

        // 从资源目录加载
        private static IEnumerator loadSceneFromResourceAsync(string sceneName)
        {
            // 如果在build setting中有场景文件则在这里加载场景
            if (Application.CanStreamedLevelBeLoaded(sceneName))
            {
                yield return SceneManager.Instance.StartCoroutine(loadAndSwitchScene(sceneName));
            }
            else
            {
                Debug.LogError("[SceneBundleManager.loadSceneFromResource] Scene not in build setting! sceneName: " + sceneName);
                isloading = false;
                yield break;
            }
        }

        private static void loadSceneFromResource(string sceneName)
        {
            if (Application.CanStreamedLevelBeLoaded(sceneName))
            {
                SceneManager.Instance.StartCoroutine(loadAndSwitchScene(sceneName));
            }
            else
            {
                Debug.LogError("[SceneBundleManager.loadSceneFromResource] Scene not in build setting! sceneName: " + sceneName);
                isloading = false;
            }
        }


        // 从资源ab文件加载
        private static IEnumerator loadSceneFromABAsync(string sceneName)
        {
            // A scene in the build settings is preferred even in bundle mode, with a warning.
            string resourcePath = getResourceABPath(sceneName);
            // 如果build setting中有场景文件，则主程序包中包含该场景文件
            if (Application.CanStreamedLevelBeLoaded(sceneName))
            {
                Debug.LogWarning(string.Format("[SceneBundleManager.loadSceneFromAB] Load Scene from build setting! sceneName: {0}"
                    , sceneName));
                yield return SceneManager.Instance.StartCoroutine(loadAndSwitchScene(sceneName));
            }
            else
            {
                // The bundle name is looked up here only to fail early; downloadSceneABAsync looks
                // it up again.
                string bundleName = GetSceneBundleName(resourcePath);

                if (bundleName == string.Empty)
                {
                    Debug.LogError(string.Format("[SceneBundleManager.loadSceneFromAB] Scene {0}Cannot be find in asset bundles"
                        , resourcePath));
                    isloading = false;
                    yield break;
                }

                yield return SceneManager.Instance.StartCoroutine(downloadSceneABAsync(sceneName));
            }
        }

        private static void loadSceneFromAB(string sceneName)
        {
            string resourcePath = getResourceABPath(sceneName);
            // 如果在build setting中有场景文件则在这里加载场景
            if (Application.CanStreamedLevelBeLoaded(sceneName))
            {
                Debug.LogWarning("[SceneBundleManager.loadSceneFromAB] Scene in build setting! sceneName: " + sceneName);
                SceneManager.Instance.StartCoroutine(loadAndSwitchScene(sceneName));
            }
            else
            {
                string bundleName = GetSceneBundleName(resourcePath);

                if (bundleName == string.Empty)
                {
                    Debug.LogError(string.Format("[SceneBundleManager.loadSceneFromAB] Scene {0}Cannot be find in asset bundles", resourcePath));
                    isloading = false;
                    return;
                }

                SceneManager.Instance.StartCoroutine(downloadSceneABAsync(sceneName));
            }
        }

        /// <summary>
        /// Once a scene bundle has been loaded, Unity can load the scene by name, so a later
        /// request passes the first check and skips the download.
        /// </summary>
        private static IEnumerator downloadSceneABAsync(string sceneName)
        {
            // 加载过则直接加载
            if (Application.CanStreamedLevelBeLoaded(sceneName))
            {
                yield return SceneManager.Instance.StartCoroutine(loadAndSwitchScene(sceneName));
                yield break;
            }
            string bundleName = GetSceneBundleName(getResourceABPath(sceneName));

            // 否则需要下载
            DownloadManager.Instance.DisposeWWW(bundleName);
            yield return SceneManager.Instance.StartCoroutine(DownloadManager.Instance.WaitDownload(bundleName));
            // A non-null error aborts the load and clears isloading, so a new request can be made.
            string error = DownloadManager.Instance.GetError(bundleName);

            if (error != null)
            {
                Debug.LogError("[SceneBundleManager.downloadSceneABAsync] Download Asset Bundle " + bundleName + " Error! Msg: " + error);
                isloading = false;
                yield break;
            }

            // 下载完成后加载ab并切换
            DownloadManager.Instance.GetWWW(bundleName).assetBundle.LoadAll();
            _loadedSceneBundles.Add(sceneName);

            yield return SceneManager.Instance.StartCoroutine(loadAndSwitchScene(sceneName));
        }

        private static IEnumerator loadAndSwitchScene(string sceneName)
        {
            // LoadLevelAsync replaces the current scene; isloading is cleared only after the
            // operation completes.
            AsyncOperation loadAsyncOP = Application.LoadLevelAsync(sceneName);
            yield return loadAsyncOP;
            isloading = false;
        }

        /// <summary>
        /// For scene Town this returns ResourcesAB/Scene/Town.
        /// </summary>
        private static string getResourceABPath(string sceneName)
        {
            return resourceABRoot + sceneName;
        }

        #endregion
    }
}
