/*
 * Drives loading and setup of the classroom scene. It uses one campus NPC-voice preloader, created
 * once on a persistent GameObject, and starts it after setting the three preload groups. Progress
 * blends that preloader with the shared preload progress. OnInit, hooked to OnFinishInit, sets up
 * player info and may open the talk quest. It also sends the server request, but applies no client
 * map settings.
 */
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.WB;
using UnityEngine;
using OBDATEC;

public class ClassroomController : BaseSceneController {

    public GameObject[] ModelPrefab;
	
	private CampusNpcVoicePreloader _NpcVoicePreloader;
	
	public override SceneType Type
    {
		get { return SceneType.Classroom; }
	}
	
	/// <summary>
	/// When the voice preloader is alive, both sources count equally: 0.8 and 0.4 give 0.6. Without
	/// it, only the shared progress is reported.
	/// </summary>
	public override float Progress
	{
		get 
		{
			if (_NpcVoicePreloader)
			{
				return (Singleton<PreloadHelper>.Instance.PreloadProgress + _NpcVoicePreloader.Progress) / 2;
			}
			return Singleton<PreloadHelper>.Instance.PreloadProgress;
		}
	}
	
	protected void Start()
	{
		OnFinishInit += OnInit;
		OnFinishRelease += AudioPrefabController.Instance.ReleaseVoice;
	}
	
	protected override void InitPreloadGroupList()
	{
		SetPreloadGroupList(new[] {
			"ResourcesAB/TextAsset/PreloadGroup/Effect", 
			"ResourcesAB/TextAsset/PreloadGroup/CommonUI", 
			"ResourcesAB/TextAsset/PreloadGroup/Player"
		});
		
		// Unity's bool test also catches a destroyed component, so a new preloader is made then as
		// well.
		if (!_NpcVoicePreloader)
		{
			InitNpcVoicePreloader();
		}
		
		_NpcVoicePreloader.StartPreloading();
	}
	
	private void OnInit(bool _isReConnect = false)
	{
		if (!_isReConnect)
		{
			PlayerInfoMediatorManager.Init();
			
			// The talk quest opens only on a first init, and only when SceneGroupID is not -1.
			if (AvatarHelper.Instance.SceneGroupID != -1)
			{
				UIMissionInformation.Instance.OpenTalkQuest();
			}
		}
		
		if (Singleton<NetworkManager>.Instance.Services.IsConnected())
        {
            Singleton<NetworkManager>.Instance.Services.Peer.SendPeerOperationRequest(17, null, true, 0, true);
        }
		
		if (!_isReConnect)
		{
            Singleton<UserInputManager>.Instance.TouchScriptMediator.ResetUICamera();
		}
	}
	
	private void InitNpcVoicePreloader()
    {
		GameObject bsp = new GameObject("CampusNpcVoicePreloader");
		DontDestroyOnLoad(bsp);

		_NpcVoicePreloader = bsp.AddComponent<CampusNpcVoicePreloader>();
		// The preloader outlives scene loads, so its resources are released only through
		// OnFinishRelease.
		OnFinishRelease += _NpcVoicePreloader.ReleaseResources;
    }
}
