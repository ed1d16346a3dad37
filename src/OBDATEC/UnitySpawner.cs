/*
 * Creates and removes the Unity GameObjects for the main player, other players, mobs and field
 * objects, and records each one by actor ID in the shared UnitySpawnContainer dictionaries. Mob
 * prefabs load one at a time through an asynchronous callback, and later requests wait in a queue
 * until the current load finishes. A Release counter marks each load so that a load finishing
 * after Release is thrown away. Removal is delayed: players are destroyed after RemainingTime,
 * mobs fade out through coroutines, and field objects go back to a static pool for reuse.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenlebex.Framework;
using OBDATEC;
using Zenlebex.Framework.SyncEntityFramework;
using OBDATEC.Common;
using OBDATEC.ClientPlugin;
using Zenlebex.Framework.ProtocolContract;
using Zenlebex.WB;

namespace OBDATEC {
	public class UnitySpawner : MonoBehaviour, OBDATEC.ClientPlugin.ISpawner {
		private const string _fadeShaderName = "WB_InGame/Model_Fade";
		private const string _mainPlayerInfo = "MainPlayerInfo";
		private const string _playerInfo = "PlayerInfo";
		private const string _genMobEffect = "E_Mob_Appear_A";	// 特效: Mob 開始播散效果
		private const string _destroyMobEffect = "E_Mob_Disappear_A";	// 特效: Mob 結束播散效果
		/// <summary>
		/// Seconds before a removed player, mob or field object is destroyed or recycled; it can be
		/// tuned in the Inspector because it is public.
		/// </summary>
		public float RemainingTime = 3.0f;	// 延遲砍Mob的時間
		public float BornFadeEffectTime = 1.0f;	// BornFade效果時間
		public float DestroyFadeEffectTime = 2.0f;	// DestroyFade效果時間
		private GameObject _mobPool = null;
		/// <summary>
		/// Mob requests that arrive while a load is running; createMobCallback takes them out one
		/// at a time, first in first out.
		/// </summary>
		private List<MobInfo> _waitingCreateMob = new List<MobInfo>();
		/// <summary>
		/// True while a mob prefab load is running, so at most one load started here runs at once.
		/// </summary>
		private bool _isCreateingMob = false;
		/// <summary>
		/// For example, a load starts with a count of 3, Release raises it to 4, and the callback
		/// sees 3 != 4 and destroys the result.
		/// </summary>
		private int _releaseCount = 0;	// Release 次數，用來辨識 Release 前發出的 Mob 載入
		/// <summary>
		/// Added to this GameObject the first time a last-boss death plays, then reused.
		/// </summary>
		private BossDeadCameraController _bossDeadCameraController;

		/// <summary>
		/// Registers this instance as the spawner, so spawn and despawn calls reach the ISpawner
		/// methods below.
		/// </summary>
		void Awake() {
			SpawnerManager.Instance.SetSpawner(this);
		}

		/// <summary>
		/// Runs through Invoke from CreatePlayer one second after a player spawns, and sends the
		/// main player's current EmoID as a chat RPC. It requires MainPlayerInfoComponent.Current
		/// to be set.
		/// </summary>
		void ResetEmotion() {
			PlayerInfo _mainPlayer = MainPlayerInfoComponent.Current.Info as PlayerInfo;
			_mainPlayer.SendRPC(
				(byte)OBDATEC.Protocol.EntityBase.PlayerInfoRPC.ChatCmd,
				new object[] {
				(byte)6,
				BasePlayerInfoMediator<MainUIMediator>.Instance.EmoID.ToString(),
				string.Empty
			}
			);
		}

		#region 接口方法
		/// <summary>
		/// Any object already stored under this actor ID is removed first, so the Add at the end
		/// does not throw on a duplicate key.
		/// </summary>
		public void CreateMainPlayer(PlayerInfo info) {
			// 處理ActorID
			_ifUnitySpawnContainerContainsActorIDThenRemove(info.ActorInfoID);

			// 註記MainPlayerInfo到PlayerInfoMediator
			PlayerInfoMediatorManager.SetOwner(info);

			GameObject _mainPlayerObj = Instantiate(AvatarHelper.Instance.GetAvatar(info.PlayerGender, Zenlebex.Framework.WBAvatarData.Avatar.Bones)) as GameObject;
			// The avatar starts on the LoadingResource layer; the code here never moves it to
			// another layer.
			UIlayerSettingHelper.SettingLayer(_mainPlayerObj, LayerMask.NameToLayer("LoadingResource"), true);
			_mainPlayerObj.name = _mainPlayerInfo;
			_mainPlayerObj.transform.position = info.Position;
			_mainPlayerObj.transform.rotation = Quaternion.identity;

			Dictionary<int, GameObject> _objDic = Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects;
			Dictionary<string, PlayerInfoComponent> _infoDic = Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.InfoComponents;

			// 組件化
			MainPlayerInfoComponent _mainPlayerInfoComp = _mainPlayerObj.AddComponent<MainPlayerInfoComponent>();
			_mainPlayerInfoComp.Init(info);
			setUPMobShaderController(_mainPlayerObj);

			// Drops container entries whose GameObject has already been destroyed, before the main
			// player is added.
			clearnupGameObjects();

			// 加入到UnitySpawner的管理中
			_objDic.Add(info.ActorInfoID, _mainPlayerObj);
		}

		/// <summary>
		/// A remote player follows the same flow as the main player, but its model assets download
		/// through the PlayerInfoComponent, and team and PVP views are told about the new player.
		/// </summary>
		public void CreatePlayer(PlayerInfo info) {
			// 處理ActorID
			_ifUnitySpawnContainerContainsActorIDThenRemove(info.ActorInfoID);

			GameObject _playerObj = Instantiate(AvatarHelper.Instance.GetAvatar(info.PlayerGender, Zenlebex.Framework.WBAvatarData.Avatar.Bones)) as GameObject;
			_playerObj.name = _playerInfo;
			_playerObj.transform.position = info.Position;
			UIlayerSettingHelper.SettingLayer(_playerObj, LayerMask.NameToLayer("LoadingResource"), true);

			PlayerInfoComponent _playerInfoComp = _playerObj.AddComponent<PlayerInfoComponent>();
			_playerInfoComp.Init(info);
			_playerInfoComp.DownloadBaseRoleAssetThenCreateModel(info, null);

			info.Setup();

			setUPMobShaderController(_playerObj);

			Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects.Add(info.ActorInfoID, _playerObj);

			int emoID = BasePlayerInfoMediator<MainUIMediator>.Instance.EmoID;
			// Only a nonzero EmoID sends an emotion again; the one-second delay lets the new
			// player finish setting up first.
			if (0 != emoID)
				Invoke("ResetEmotion", 1.0f);

			if (UITeamMemberController.Instance != null)
			{
				UITeamMemberController.Instance.SetNewPlayerInfo(info);
			}
			BasePlayerInfoMediator<PVPMediator>.Instance.PlayerSpawn(info);
		}

		/// <summary>
		/// Stops early when MobID has no MobMainData row, so no load starts and nothing is queued
		/// for it.
		/// </summary>
		public void CreateMob(MobInfo info) {
			if (!BaseData<int, MobMainData>.Data.ContainsKey(info.MobID)) {
				Debug.LogError("[UnitySpawner.CreateMob] Invalid info.MobID in MobMainData. info.MobID: " + info.MobID);
				return;
			}
			string _modelPath = BaseData<int, MobMainData>.Data[info.MobID].ModelId.ToString();

			// Finds or creates the MobPool scene object once and keeps it in the field.
			if (_mobPool == null) {
				_mobPool = GameObject.Find("MobPool");
				if (_mobPool == null)
					_mobPool = new GameObject("MobPool");
			}
			// While a load is running, the request waits here; createMobCallback starts it later
			// by calling CreateMob again.
			if (_isCreateingMob) {
				_waitingCreateMob.Add(info);
				return;
			}

			_isCreateingMob = true;
			// The callback receives [MobInfo, release count at start]; createMobCallback reads the
			// two items at indexes 0 and 1.
			List<object> paraObj = new List<object>();
			paraObj.Add(info);
			paraObj.Add(_releaseCount);
			StartCoroutine(Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(gameObject, createMobCallback, paraObj, "ResourcesAB/Mob/" + _modelPath, "MobPool", true));
		}

		/// <summary>
		/// Field objects come from the static _fieldInfoObjList pool, where the value is true when
		/// in use and false when free; a free entry is reused before a new GameObject is made.
		/// </summary>
		public void CreateField(FieldInfo info) {
			if (_fieldInfoObjRoot == null)
			{
				_fieldInfoObjRoot = GameObject.Find("FieldInfoObjRoot");
				if (_fieldInfoObjRoot == null)
					_fieldInfoObjRoot = new GameObject("FieldInfoObjRoot");
			}

			// The pool is static, so it can outlive the scene objects it holds. If any key has
			// been destroyed, the whole pool is cleared rather than pruned one entry at a time.
			bool _fieldInfoObjNotExist = false;
			foreach (var item in _fieldInfoObjList)
			{
				if(item.Key == null)
				{
					_fieldInfoObjNotExist = true;
					break;
				}
			}

			if(_fieldInfoObjNotExist)
			{
				_fieldInfoObjList.Clear();
			}

			bool isNeedCreateNewFieldObj = true;
			GameObject outterFieldObj = null;
			// Takes the first free entry and marks it in use before the loop breaks.
			foreach (var item in _fieldInfoObjList) {
				if (item.Value == false) {
					outterFieldObj = item.Key;
					_fieldInfoObjList[outterFieldObj] = true;
					isNeedCreateNewFieldObj = false;
					break;
				}
			}

			if (isNeedCreateNewFieldObj)
			{
				outterFieldObj = new GameObject();
				outterFieldObj.transform.parent = _fieldInfoObjRoot.transform;
				outterFieldObj.transform.localPosition = Vector3.zero;
				outterFieldObj.transform.localRotation = Quaternion.identity;
				outterFieldObj.transform.localScale = Vector3.one;
				_fieldInfoObjList.Add(outterFieldObj, true);
			}
			outterFieldObj.transform.position = info.Position;
			outterFieldObj.transform.rotation = Quaternion.identity;
			// Turns the object so its forward axis points along FaceTo from Position.
			outterFieldObj.transform.LookAt(info.Position + info.FaceTo);
			outterFieldObj.name = "FieldInfo";

			// A reused object may still carry a component, so it is looked up before adding one.
			FieldInfoComponent _fieldInfoComp = outterFieldObj.GetComponent<FieldInfoComponent>();
			if (_fieldInfoComp == null) {
				_fieldInfoComp = outterFieldObj.AddComponent<FieldInfoComponent>();
			}

			_fieldInfoComp.Init(info);
			Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects.Add(info.ActorInfoID, outterFieldObj);
		}

		/// <summary>
		/// The container entry and the info are released now, while the GameObject is destroyed
		/// RemainingTime seconds later.
		/// </summary>
		public void DestroyMainPlayer(PlayerInfo info) {
			Dictionary<int, GameObject> _objDic = Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects;
			Dictionary<string, PlayerInfoComponent> _infoDic = Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.InfoComponents;
			if (_objDic.ContainsKey(info.ActorInfoID)) {
				GameObject _mainPlayerObj = _objDic[info.ActorInfoID];
				UnityEngine.Object.Destroy(_mainPlayerObj, RemainingTime);
				_objDic.Remove(info.ActorInfoID);
				info.Release(true);
			}
			// InfoComponents is keyed by player name, not actor ID, so it is checked on its own
			// even when the object entry was missing.
			if (_infoDic.ContainsKey(info.PlayerName)) {
				_infoDic.Remove(info.PlayerName);
			}
		}

		public void DestroyPlayer(PlayerInfo info) {
			Dictionary<int, GameObject> _objDic = Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects;
			Dictionary<string, PlayerInfoComponent> _infoDic = Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.InfoComponents;
			if (_objDic.ContainsKey(info.ActorInfoID)) {
				GameObject _playerObj = _objDic[info.ActorInfoID];
				PlayerInfoComponent _playerInfoComp = _playerObj.GetComponent<PlayerInfoComponent>();
				// Requires a PlayerInfoComponent on the stored object. The team UI hears of the
				// disconnect only when an object was found, but PVP is told in every case.
				_playerInfoComp.ReleaseInfo();
				UnityEngine.Object.Destroy(_playerObj, RemainingTime);
				_objDic.Remove(info.ActorInfoID);
				info.Release(true);

				if (UITeamMemberController.Instance != null) {
					UITeamMemberController.Instance.SetDisconnect(info);
				}
			}
			if (_infoDic.ContainsKey(info.PlayerName)) {
				_infoDic.Remove(info.PlayerName);
			}
			BasePlayerInfoMediator<PVPMediator>.Instance.PlayerDespawn(info);
		}

		/// <summary>
		/// IslastBoss runs before this mob's entry is removed, so the dying boss counts toward its
		/// total of one.
		/// </summary>
		public void DestroyMob(MobInfo info) {
			Dictionary<int, GameObject> _objDic = Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects;

			bool isLastBoss = IslastBoss();

			if (_objDic.ContainsKey(info.ActorInfoID)) {
				GameObject _mobObj = _objDic[info.ActorInfoID];
				// The map marker component is removed at once, while the mob object itself goes
				// away later.
				NJGMapItem item = _mobObj.GetComponent<NJGMapItem>();
				if(item != null)
					UnityEngine.Object.Destroy(item);
				MobInfoComponent _mobInfoComp = _mobObj.GetComponent<MobInfoComponent>();
				_mobInfoComp.ReleaseInfo();

				// If MobID has no table row, the error is logged and the object stays in the
				// container, already released by ReleaseInfo.
				if (OBDATEC.Common.BaseData<int, OBDATEC.Common.MobMainData>.Data.ContainsKey(info.MobID))
				{
					// last boss 鏡頭特效
					if (OBDATEC.Common.BaseData<int, OBDATEC.Common.MobMainData>.Data[info.MobID].MobType == 2 && isLastBoss)
					{
						UIBossBar.Instance.SetBossBar(_mobInfoComp, false);
						playBossDeadCamera(info, _mobObj);
					}
					else
					{
						contDestroyMob(info);
					}
				}
				else
				{
					Debug.LogError("[UnitySpawner.DestroyMob] Invalid info.MobID in MobMainData. info.MobID: " + info.MobID);
				}
			}
		}

		public void DestroyField(FieldInfo info) {
			Dictionary<int, GameObject> _objDic = Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects;
			// The entry and the info are released now; releaseField marks the pooled object free
			// after RemainingTime.
			if (_objDic.ContainsKey(info.ActorInfoID)) {
				GameObject _fieldObj = _objDic[info.ActorInfoID];
				FieldInfoComponent _fieldInfoComp = _fieldObj.GetComponent<FieldInfoComponent>();
				_fieldInfoComp.ReleaseInfo();
				_objDic.Remove(info.ActorInfoID);
				info.Release(true);
				StartCoroutine(releaseField(_fieldObj, RemainingTime));
			}
		}

		/// <summary>
		/// Clears every spawned object on a scene change. Each object is sorted by the exact
		/// runtime type of its PlayerInfoComponent, since GetComponent also returns derived
		/// components.
		/// </summary>
		public void Release() {
			Dictionary<int, GameObject> _objDic = Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects;

			var dicEnumerator = _objDic.GetEnumerator();
			PlayerInfo _mainPlayer = null;

			if (MainPlayerInfoComponent.Current != null) {
				_mainPlayer = MainPlayerInfoComponent.Current.Info as PlayerInfo;
			}
			while (dicEnumerator.MoveNext()) {
				KeyValuePair<int, GameObject> item = dicEnumerator.Current;
				// Entries whose object was already destroyed are skipped, and the dictionaries are
				// cleared after the loop anyway.
				if (item.Value != null) {
					PlayerInfoComponent _info = item.Value.GetComponent<PlayerInfoComponent>();
					if (_info == null) {
						Debug.LogWarning("[UnitySpawner.Release] info is null. item.Value: " + item.Value.name);
						UnityEngine.Object.Destroy(item.Value);
					}
					else if (_info.GetType() == typeof(PlayerInfoComponent)) {
						UnityEngine.Object.Destroy(item.Value);
					}
					else if (_info.GetType() == typeof(MobInfoComponent)) {
						// Mobs play their destroy effect and fade instead of vanishing at once;
						// the fade coroutine destroys them at the end.
						StartCoroutine(_waitingDestroyMob(item.Value, 0.001f));
					}
					else if (_info.GetType() == typeof(MainPlayerInfoComponent)) {
						UnityEngine.Object.Destroy(item.Value);
					}
				}
			}
			// Queued mob requests are dropped, and raising the counter marks any load still
			// running as belonging to the old scene.
			_waitingCreateMob.Clear();
			_releaseCount++;
			Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.InfoComponents.Clear();
			Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.MobComponents.Clear();
			Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects.Clear();
			// The main player reference was read before the objects were destroyed, so its
			// SyncView can still be cleared here.
			if (_mainPlayer != null) {
				if (_mainPlayer.SyncView != null) {
					_mainPlayer.SyncView.Clear();
				}
				else {
					Debug.LogError("[UnitySpawner.Release] _clearInfo.SyncView is null");
				}
			}
		}

		#endregion

		#region private
		/// <summary>
		/// Runs when a mob prefab load completes. It places and registers the mob, then clears the
		/// busy flag and starts the next queued request.
		/// </summary>
		private void createMobCallback(GameObject downloadedGameObject, List<object> paraObj) {
			MobInfo _info = paraObj[0] as MobInfo;
			// A null result skips the setup below but still moves on to the queue.
			GameObject _mobObj = (downloadedGameObject == null)?(null):(downloadedGameObject);
			// A load started before the last Release belongs to the old scene and is discarded.
			if (_mobObj != null && (int)paraObj[1] != _releaseCount) {
				Destroy(_mobObj);
				_mobObj = null;
			}
			if (_mobObj != null) {
				_mobObj.transform.position = _info.Position;
				_mobObj.transform.rotation = Quaternion.identity;
				_mobObj.transform.LookAt(_info.Position + _info.FaceTo);
				MobInfoComponent _mobInfoComp = _mobObj.GetComponent<MobInfoComponent>();
				if (_mobInfoComp == null) {
					_mobInfoComp = _mobObj.AddComponent<MobInfoComponent>();
				}
				_mobInfoComp.Init(_info);
				_mobInfoComp.MobID = _info.MobID;

				if (_info.ActorInfo != null) {
					// Setup runs only when the info already has ActorInfo attached.
					_info.Setup();
				}

				_doBornEffect(_mobObj, _info.MobID);

				Dictionary<int, GameObject> _objDic = Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects;
				Dictionary<int, MobInfoComponent> _infoDic = Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.MobComponents;

				// Both dictionaries are keyed by actor ID; Add throws if the ID is already
				// present.
				_objDic.Add(_info.ActorInfoID, _mobObj);
				_infoDic.Add(_info.ActorInfoID, _mobInfoComp);
				AvatarManager.Instance.SetupBuffEffect(_info);
			}

			// The flag is cleared before CreateMob is called, so the dequeued request starts a
			// load at once instead of being queued again.
			_isCreateingMob = false;
			if (_waitingCreateMob.Count != 0) {
				MobInfo info = _waitingCreateMob[0];
				_waitingCreateMob.RemoveAt(0);
				CreateMob(info);
			}
		}

		/// <summary>
		/// Waits the given delay, then starts the destroy effect if the object still exists; a
		/// MobInfoComponent is added when missing, because _doDestroyEffect reads its MobID.
		/// </summary>
		private  IEnumerator _waitingDestroyMob(GameObject gameObj, float delay) {
			yield return new WaitForSeconds(delay);
			if (gameObj != null) {
				MobInfoComponent mobComp = gameObj.GetComponent<MobInfoComponent>();
				if (mobComp == null) {
					mobComp = gameObj.AddComponent<MobInfoComponent>();
				}
				_doDestroyEffect(gameObj, mobComp);
			}
		}

		/// <summary>
		/// Removes an earlier object for this actor ID. It expects a PlayerInfoComponent on that
		/// object and calls RemoveEvent on it before destroying it.
		/// </summary>
		private void _ifUnitySpawnContainerContainsActorIDThenRemove(int actorID) {
			Dictionary<int, GameObject> _objDic = Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects;
			Dictionary<string, PlayerInfoComponent> _infoDic = Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.InfoComponents;

			PlayerInfoComponent playerInfoComp = null;
			if (_objDic.ContainsKey(actorID)) {
				GameObject gameObj = _objDic[actorID];
				playerInfoComp = gameObj.GetComponent<PlayerInfoComponent>();
				playerInfoComp.RemoveEvent();
				_objDic.Remove(actorID);
				// Destroy only takes effect at the end of the frame, so deactivating first hides
				// the old object right away.
				gameObj.SetActive(false);
				UnityEngine.Object.Destroy(gameObj);
			}

			// With no old object, there is no player name to look up, so the name entry is left
			// alone.
			if (playerInfoComp == null) {
				return;
			}

			PlayerInfo info = playerInfoComp.Info as PlayerInfo;

			if (_infoDic.ContainsKey(info.PlayerName)) {
				_infoDic.Remove(info.PlayerName);
			}
		}

		/// <summary>
		/// A destroyed GameObject compares equal to null in Unity. Keys are gathered first because
		/// the dictionary cannot be changed while it is being enumerated.
		/// </summary>
		private void clearnupGameObjects() {
			List<int> destroyKey = new List<int>();
			foreach (var elem in Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects) {
				if (elem.Value == null) {
					destroyKey.Add(elem.Key);
				}
			}
			for (int i = 0; i < destroyKey.Count; i++) {
				Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects.Remove(destroyKey[i]);
			}
		}

		/// <summary>
		/// Destroys the scene object with this name if one is found, and returns null in both
		/// paths.
		/// </summary>
		private GameObject CheckTargetGameObjectIsNull(string targetObjName) {
			GameObject targetObj = GameObject.Find(targetObjName);
			if(targetObj != null)
			{
				Destroy(targetObj);
				targetObj = null;
			}
			return targetObj;
		}

		/// <summary>
		/// paramsObj[0] holds the avatar creation type and paramsObj[1] the PlayerInfo; other enum
		/// values do nothing.
		/// </summary>
		private void CreateAvatarCallback(List<object> paramsObj) {
			//處理callback 區分資料
			var actionType = (WBSkinMeshCombineContainer.CreateAvatarType)paramsObj[0];
			switch (actionType) {
				case WBSkinMeshCombineContainer.CreateAvatarType.UnitySpawner_CreateMainPlayer:
					CreateMainPlayer(paramsObj[1] as PlayerInfo);
					break;
				case WBSkinMeshCombineContainer.CreateAvatarType.UnitySpawner_CreatePlayer:
					CreatePlayer(paramsObj[1] as PlayerInfo);
					break;
			}
		}

		/// <summary>
		/// A GenMobEffec value of "0" means no particle effect, and _genMobEffect is used only as
		/// the starting path. The fade runs even when the mob ID is missing from the table.
		/// </summary>
		private void _doBornEffect(GameObject obj, int mobID) {
			float time = 1.0f;
			string path = _genMobEffect;
			if (BaseData<int, MobMainData>.Data.ContainsKey(mobID)) {
				if (BaseData<int, MobMainData>.Data[mobID].GenMobEffec != "0") {
					path = BaseData<int, MobMainData>.Data[mobID].GenMobEffec;
					EffectManager.StartEffect(obj, path, time, false);
				}
			}
			else {
				Debug.LogError("[UnitySpawner._doBornEffect]Invalid mobID in MobMainData. mobID: " + mobID);
			}
			StartCoroutine(_bornFadeEffect(obj));
		}

		/// <summary>
		/// Fades the mob in by raising the _FadeColor alpha from 0 to 1 over BornFadeEffectTime, in
		/// steps of 0.1 s. With 1 s and 400 ms left, alpha = 1 - 400/1000 = 0.6.
		/// </summary>
		private IEnumerator _bornFadeEffect(GameObject obj) {
			if (obj != null) {
				WaitForSeconds waitTime = new WaitForSeconds(0.1f);
				MobShaderController shaderController = obj.GetComponent<MobShaderController>();
				if (shaderController != null) {
					DateTime fadeStartTime = DateTime.Now;
					DateTime fadeEndTime = DateTime.Now.AddSeconds(BornFadeEffectTime);
					float fadeColor = 0.0f;	// 漸變值
					// The "bornFade" key passed here is the same one RestoreShader uses later to
					// put the shaders back.
					shaderController.InitShader(_fadeShaderName, "bornFade");
					shaderController.SetShaderPara("_FadeColor", MobShaderController.ShaderParaType.Color, new Color(1.0f, 1.0f, 1.0f, fadeColor));
					yield return waitTime;
					while (DateTime.Now < fadeEndTime) {
						if (obj != null) {
							fadeColor = (float)(1.0f - (fadeEndTime - DateTime.Now).TotalMilliseconds / (fadeEndTime - fadeStartTime).TotalMilliseconds);
							shaderController.SetShaderPara("_FadeColor", MobShaderController.ShaderParaType.Color, new Color(1.0f, 1.0f, 1.0f, fadeColor));
							yield return waitTime;
						}
					}
					if (obj != null) {
						shaderController.RestoreShader(_fadeShaderName, "bornFade");
					}
				}
				else
				{
					Debug.LogError("[UnitySpawner._bornFadeEffect] Legacy _bornFadeEffect, Need Add MobShaderController component on mob. obj.name: " + obj.name);
					// Without a MobShaderController, the first child's renderers get the fade
					// shader directly, and their shaders are restored by hand afterwards.
					Renderer[] rds = getRdsForMob(obj);
					DateTime fadeStartTime = DateTime.Now;
					DateTime fadeEndTime = DateTime.Now.AddSeconds(BornFadeEffectTime);
					List<Shader> shaderOrig = new List<Shader>();
					float fadeColor = 0.0f;	// 漸變值
					for (int i = 0; i < rds.Length; ++i) {
						Material[] materials = rds[i].materials;
						for (int j = 0; j < materials.Length; ++j) {
							// Original shaders are kept by material slot index, shared by every
							// renderer, so later renderers overwrite earlier ones in the same
							// slot.
							while (shaderOrig.Count < j + 1) {
								shaderOrig.Add(materials[j].shader);
							}
							shaderOrig[j] = materials[j].shader;
							materials[j].shader = Shader.Find(_fadeShaderName);
							materials[j].SetColor("_FadeColor", new Color(1.0f, 1.0f, 1.0f, fadeColor));
						}
					}
					yield return waitTime;
					while (DateTime.Now < fadeEndTime) {
						if (obj != null) {
							// Renderers are fetched again on each step, because the model's child
							// may have changed between steps.
							rds = getRdsForMob(obj);
							fadeColor = (float)(1.0f - (fadeEndTime - DateTime.Now).TotalMilliseconds / (fadeEndTime - fadeStartTime).TotalMilliseconds);
							for (int i = 0; i < rds.Length; ++i) {
								Material[] materials = rds[i].materials;
								for (int j = 0; j < materials.Length; ++j) {
									materials[j].SetColor("_FadeColor", new Color(1.0f, 1.0f, 1.0f, fadeColor));
								}
							}
							yield return waitTime;
						}
					}
					if (obj != null) {
						rds = getRdsForMob(obj);
						for (int i = 0; i < rds.Length; ++i) {
							Material[] materials = rds[i].materials;
							for (int j = 0; j < materials.Length; ++j) {
								// Slots with no recorded shader fall back to WB_Model/Standard.
								if (shaderOrig.Count < j + 1) {
									materials[j].shader = Shader.Find("WB_Model/Standard");
								} else {
									materials[j].shader = shaderOrig[j];
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// playBossDeadCamera - 播放Boss被砍死亡的鏡頭特效。
		/// </summary>
		private void playBossDeadCamera(MobInfo info, GameObject mob) {
			// The controller is created once and kept in _bossDeadCameraController, then passed
			// contDestroyMob to call when the camera sequence ends.
			if (_bossDeadCameraController == null) _bossDeadCameraController = gameObject.AddComponent<BossDeadCameraController>();
			_bossDeadCameraController.SetupBossDeadCamera(info, mob, contDestroyMob);
		}

		/// <summary>
		/// contDestroyMob - 繼續刪除Mob(第二段)。
		/// </summary>
		/// <param name="info">Info.</param>
		private void contDestroyMob(MobInfo info) {
			// Removes the mob from both container dictionaries and releases its info now. The
			// destroy effect runs after the delay through _waitingDestroyMob.
			Dictionary<int, GameObject> _objDic = Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects;
			if (_objDic.ContainsKey(info.ActorInfoID)) {
				GameObject _mobObj = _objDic[info.ActorInfoID];
				float waitTime = RemainingTime;
				// A world boss listed in WorldBossHPTable waits 3600 seconds (60 × 60) instead of
				// RemainingTime before its destroy effect starts.
				if (Zenlebex.WB.UIMissionInformation.Instance.Option.IsWorldBoss && Zenlebex.WB.UIMissionInformation.Instance.Option.WorldBossHPTable.ContainsKey(info.MobID)) {
					waitTime = 60f * 60f;
				}
				StartCoroutine(_waitingDestroyMob(_mobObj, waitTime));
				_objDic.Remove(info.ActorInfoID);
				Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.MobComponents.Remove(info.ActorInfoID);
				info.Release(true);
			}
		}

		/// <summary>
		/// As with the born effect, "0" means no particle effect. OnDespawned runs before the fade
		/// starts, and the fade coroutine destroys the object.
		/// </summary>
		private void _doDestroyEffect(GameObject obj, MobInfoComponent mobInfoComp) {
			float time = 1.0f;
			string path = _destroyMobEffect;
			int mobID = mobInfoComp.MobID;
			if (BaseData<int, MobMainData>.Data.ContainsKey(mobID)) {
				if (BaseData<int, MobMainData>.Data[mobID].DestroyMobEffec != "0") {
					path = BaseData<int, MobMainData>.Data[mobID].DestroyMobEffec;
					EffectManager.StartEffect(obj, path, time, false);
				}
			}
			else {
				Debug.LogError("[UnitySpawner._doDestroyEffect]Invalid mobID in MobMainData. mobID: " + mobID);
			}
			mobInfoComp.OnDespawned();
			StartCoroutine(_destroyFadeEffect(obj));
		}

		/// <summary>
		/// Mirrors _bornFadeEffect, lowering alpha from 1 to 0 over DestroyFadeEffectTime, for
		/// example 2 s with 500 ms left gives 0.25, and then destroys the object.
		/// </summary>
		private IEnumerator _destroyFadeEffect(GameObject obj) {
			if (obj != null) {
				WaitForSeconds waitTime = new WaitForSeconds(0.1f);
				MobShaderController shaderController = obj.GetComponent<MobShaderController>();
				if (shaderController != null) {
					DateTime fadeStartTime = DateTime.Now;
					DateTime fadeEndTime = DateTime.Now.AddSeconds(DestroyFadeEffectTime);
					float fadeColor = 1.0f;	// 漸變值
					shaderController.InitShader(_fadeShaderName, "destroyFade");
					shaderController.SetShaderPara("_FadeColor", MobShaderController.ShaderParaType.Color, new Color(1.0f, 1.0f, 1.0f, fadeColor));
					yield return waitTime;
					while (DateTime.Now < fadeEndTime) {
						if (obj != null) {
							fadeColor = (float)((fadeEndTime - DateTime.Now).TotalMilliseconds / (fadeEndTime - fadeStartTime).TotalMilliseconds);
							shaderController.SetShaderPara("_FadeColor", MobShaderController.ShaderParaType.Color, new Color(1.0f, 1.0f, 1.0f, fadeColor));
							yield return waitTime;
						}
					}
					if (obj != null) {
						shaderController.RestoreShader(_fadeShaderName, "destroyFade");
						Destroy(obj);
					}
				}
				else
				{
					Debug.LogError("[UnitySpawner._destroyFadeEffect] Legacy _destroyFadeEffect, Need Add MobShaderController component on mob. obj.name: " + obj.name);
					Renderer[] rds = getRdsForMob(obj);
					DateTime fadeStartTime = DateTime.Now;
					DateTime fadeEndTime = DateTime.Now.AddSeconds(DestroyFadeEffectTime);
					float fadeColor = 1.0f;	// 漸變值
					for (int i = 0; i < rds.Length; ++i) {
						Material[] materials = rds[i].materials;
						for (int j = 0; j < materials.Length; ++j) {
							// This path records no original shaders; WB_Model/Standard is put back
							// on every material before the object is destroyed.
							materials[j].shader = Shader.Find(_fadeShaderName);
							materials[j].SetColor("_FadeColor", new Color(1.0f, 1.0f, 1.0f, fadeColor));
						}
					}
					yield return waitTime;
					while (DateTime.Now < fadeEndTime) {
						if (obj != null) {
							rds = getRdsForMob(obj);
							fadeColor = (float)((fadeEndTime - DateTime.Now).TotalMilliseconds / (fadeEndTime - fadeStartTime).TotalMilliseconds);
							for (int i = 0; i < rds.Length; ++i) {
								Material[] materials = rds[i].materials;
								for (int j = 0; j < materials.Length; ++j) {
									materials[j].SetColor("_FadeColor", new Color(1.0f, 1.0f, 1.0f, fadeColor));
								}
							}
							yield return waitTime;
						}
					}
					if (obj != null) {
						rds = getRdsForMob(obj);
						for (int i = 0; i < rds.Length; ++i) {
							Material[] materials = rds[i].materials;
							for (int j = 0; j < materials.Length; ++j) {
								materials[j].shader = Shader.Find("WB_Model/Standard");
							}
						}
						Destroy(obj);
					}
				}
			}
		}

		/// <summary>
		/// Only renderers on the first child itself are returned, not those deeper in the
		/// hierarchy; a null object gives an empty array.
		/// </summary>
		private Renderer[] getRdsForMob(GameObject obj) {
			Renderer[] rds = new Renderer[0];
			if (obj == null) {
				return rds;
			}
			Transform objChildInTran = obj.transform.GetChild(0);
			if (objChildInTran == null) {
				return rds;
			}
			GameObject objChild = objChildInTran.gameObject;
			if (objChild == null) {
				return rds;
			}
			rds = objChild.GetComponents<Renderer>();
			return rds;
		}

		/// <summary>
		/// 檢查是否有多個last boss，若有則消失鏡頭特寫無意義，只需移除Mob即可。
		/// </summary>
		/// <returns><c>true</c>, if lastBoss was islasted, <c>false</c> otherwise.</returns>
		private bool IslastBoss() {
			int countBoss = 0;
			Dictionary<int, GameObject> _objDic = Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects;
			foreach (KeyValuePair<int, GameObject> item in _objDic) {
				GameObject gameObj = item.Value;
				if (gameObj != null) {
					MobInfoComponent mobInfoComp = gameObj.GetComponent<MobInfoComponent>();
					if (mobInfoComp != null) {
						MobInfo mobInfo = mobInfoComp.Info as MobInfo;
						if (mobInfo != null) {
							if (BaseData<int, MobMainData>.Data.ContainsKey(mobInfo.MobID)) {
								if (BaseData<int, MobMainData>.Data[mobInfo.MobID].MobType == 2)
									countBoss++;
							}
						}
						if (countBoss > 1)
							return false;
					}
				}
			}
			if (countBoss == 1)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Fills the controller's two ModelRender slots: slot 0 with the first child (the model)
		/// and slot 1 with Root/A_Weapon. When a child is missing, the error is logged and the rest
		/// of the slots are left null.
		/// </summary>
		private void setUPMobShaderController(GameObject obj) {
			MobShaderController shaderController = obj.GetComponent<MobShaderController>();
			if (shaderController == null) {
				shaderController = obj.AddComponent<MobShaderController>();
			}
			shaderController.ModelRender = new GameObject[2];
			Transform modelObjTran = obj.transform.GetChild(0);
			if (modelObjTran == null) {
				Debug.LogError("[UnitySpawner.setUPMobShaderController] obj.transform.GetChild(0) is null. obj.name" + obj.name);
				return;
			}
			shaderController.ModelRender[0] = modelObjTran.gameObject;
			// NOTE: 因為main角色的設定都不同，所有不放在shader controller內做處理
			modelObjTran = obj.transform.FindChild("Root");
			if (modelObjTran == null) {
				Debug.LogError("[UnitySpawner.setUPMobShaderController] obj.transform.FindChild(\"Root\") is null. obj.name" + obj.name);
				return;
			}
			modelObjTran = modelObjTran.FindChild("A_Weapon");
			if (modelObjTran == null) {
				Debug.LogError("[UnitySpawner.setUPMobShaderController] obj.transform.FindChild(\"Root\").FindChild(\"A_Weapon\") is null. obj.name" + obj.name);
				return;
			}
			shaderController.ModelRender[1] = modelObjTran.gameObject;
		}

		//場地/關卡道具
		private IEnumerator releaseField(GameObject field, float time) {
			yield return new WaitForSeconds(time);

			if (field == null)
				yield break;

			if (!_fieldInfoObjList.ContainsKey(field))
				yield break;

			FieldInfoComponent fieldinfo = field.GetComponent<FieldInfoComponent>();
			if (fieldinfo != null) {
				UnityEngine.Object.Destroy(fieldinfo);
			}
			_fieldInfoObjList[field] = false;
		}
		#endregion

		/// <summary>
		/// Static, so the pool and its root are shared by every UnitySpawner and kept after the
		/// spawner is destroyed.
		/// </summary>
		private static Dictionary<GameObject, bool> _fieldInfoObjList = new Dictionary<GameObject, bool>();	// key: 場上的物件實體，value: 是否在使用中
		private static GameObject _fieldInfoObjRoot = null;
	}
}
