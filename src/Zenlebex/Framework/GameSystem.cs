/*
 * Boot component that wires up logging, registers the scene controllers and the network map
 * service, and initializes pools and screen scale. It then starts the first scene change and waits
 * for ResourceManager to become ready before loading all attribute data. When the configured
 * resource mode is not Resource, the Attribute bundle is first loaded into permanent storage.
 */
using OBDATEC;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;
using Zenlebex.Framework.Logging;


namespace Zenlebex.Framework
{


public class GameSystem : Singleton<GameSystem>
{

    public string NextSceneController;

    public string NextSceneName;

    public string LoadingScene;

    public string[] PreloadData;

    public BaseSceneController[] SceneControllers;

    public enum TimeRecordType
    {
        AppStartTime,           // 起動時間
        GameTitleTime,          // タイトル画面表示時間
    }

    /// <summary>
    /// Created in Awake, so it exists before any Start runs.
    /// </summary>
    public Dictionary<string, DateTime> TimeRecorder { get; private set; }

    private void Awake()
    {
        TimeRecorder = new Dictionary<string, DateTime>();
    }

    private IEnumerator Start()
    {
        CommonLogger.SetLogger(UnityLogger.Instance);

        Instance.RegisterSceneControllers();
        Instance.RegisterServices();

        PoolHelper.InitPools();

        ScreenUtility.SetDesignContentScale();

        SceneManager.ChangeScene(NextSceneController, NextSceneName, LoadingScene);

        // Polls once per frame until the resource manager reports Ready.
        while (Singleton<ResourceManager>.Instance.Ready == false)
        {
            yield return null;
        }

        // bundleのアセット先読み
        if (ConfigManager.ResourceMode != global::Common.ResourceModeType.Resource)
        {
            yield return StartCoroutine(Singleton<ResourceManager>.Instance.LoadAllAssetsInBundle("Attribute", ResourceStoreType.StoreForPermanent));
        }
        // Runs after the optional bundle load, so attributes come from that bundle when one is
        // used.
        DataUtility.LoadAllAttributes();
    }

    void Update()
    {
    }

    private void RegisterSceneControllers()
    {
        for (int i = 0; i < this.SceneControllers.Length; i++)
        {
            SceneManager.RegisterSceneController(this.SceneControllers[i]);
        }
    }

    private void RegisterServices()
    {
        Singleton<NetworkManager>.Instance.Services = new OBDATEC.ClientPlugin.MapService();
    }
}

}
