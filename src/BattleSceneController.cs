/*
 * Drives loading and setup of the battle scene. Progress averages the shared preload progress with
 * the map-object and NPC-voice preloaders. InitPreloadGroupList sets the group paths, creates each
 * preloader once on its own persistent GameObject, then starts both. Each preloader's
 * ReleaseResources is hooked to OnFinishRelease, and Start hooks OnInit to OnFinishInit, so player
 * info, the server request and map settings run after initialisation.
 */
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.WB;
using UnityEngine;
using OBDATEC;

public class BattleSceneController : BaseSceneController
{
    private BattleScenePreloader _mapObjPreloader;

	private BattleSceneVoicePreloader _npcVoicePreloader;
	
	public GameObject[] ModelPrefab;

	public override SceneType Type
	{
		get { return SceneType.Battle; }
	}
	
	/// <summary>
	/// Each preloader that exists adds one to the divisor. With shared progress 1.0, map objects
	/// 0.5 and voices 0.0, the result is 1.5 / 3 = 0.5.
	/// </summary>
	public override float Progress
	{
		get
		{
			float count = 1.0f;
			float progress = Singleton<PreloadHelper>.Instance.PreloadProgress;
			// Unity's bool conversion is false for a missing or destroyed component, so a
			// preloader that is gone simply drops out of the average.
			if (_mapObjPreloader)
			{
				++count;
				progress += _mapObjPreloader.Progress;
			}
            if (_npcVoicePreloader)
            {
                ++count;
                progress += _npcVoicePreloader.Progress;
            }
			return progress / count;
		}
	}

	protected void Start()
	{
		OnFinishInit += OnInit;
		OnFinishRelease += AudioPrefabController.Instance.ReleaseVoice;
	}

	protected override void InitPreloadGroupList()
	{
		SetPreloadGroupList(new[]
		{
			"ResourcesAB/TextAsset/PreloadGroup/Effect",
			"ResourcesAB/TextAsset/PreloadGroup/CommonUI",
			"ResourcesAB/TextAsset/PreloadGroup/Mob",
			"ResourcesAB/TextAsset/PreloadGroup/Player"
        });

		// Preloaders are created only when the field holds no live component, so calling this
		// again does not stack new preloader objects.
		if (!_mapObjPreloader)
		{
			InitBattleScenePreloader();
		}

        if (!_npcVoicePreloader)
        {
			InitNpcVoicePreloader();
		}
		
		// Both fields are set by the checks above, so these calls always have a target.
		_mapObjPreloader.StartPreloading();
		_npcVoicePreloader.StartPreloading();
	}

    /// <summary>
    /// Runs through OnFinishInit. On a reconnect, player info setup and the UI camera reset are
    /// skipped, but the server request and map settings run every time.
    /// </summary>
    private void OnInit(bool isReConnect = false)
    {
		if(!isReConnect)
			PlayerInfoMediatorManager.Init();

        if (Singleton<NetworkManager>.Instance.Services.IsConnected())
        {
            Singleton<NetworkManager>.Instance.Services.Peer.SendPeerOperationRequest(17, null, true, 0, true);
        }

		if(!isReConnect)
			Singleton<UserInputManager>.Instance.TouchScriptMediator.ResetUICamera();
		
		initClientMapSetting();
	}
	
	private void initClientMapSetting() 
	{				
		// Loading comes before setup, and both use the same SceneElementID.
		Singleton<ClientMapSetting>.Instance.LoadMapSetting(AvatarHelper.Instance.SceneElementID);
		Singleton<ClientMapSetting>.Instance.SetupMapSetting(AvatarHelper.Instance.SceneElementID);
	}
	
	private void InitBattleScenePreloader()
	{
		GameObject bsp = new GameObject("BattleScenePreloader");
		// The preloader survives scene loads, so the only way to free its resources is through the
		// OnFinishRelease hook added below.
		DontDestroyOnLoad(bsp);

		_mapObjPreloader = bsp.AddComponent<BattleScenePreloader>();
		OnFinishRelease += _mapObjPreloader.ReleaseResources;
	}

    private void InitNpcVoicePreloader()
    {
		GameObject bsp = new GameObject("BattleSceneVoicePreloader");
		DontDestroyOnLoad(bsp);

		_npcVoicePreloader = bsp.AddComponent<BattleSceneVoicePreloader>();
		OnFinishRelease += _npcVoicePreloader.ReleaseResources;
    }
}
