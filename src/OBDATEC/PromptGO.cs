/*
 * Points a marker model from the main player toward the current mission target, and tags that
 * target with a map icon. A static singleton starts as a placeholder created at runtime; its Start
 * loads the real prefab asynchronously, and promptGOCallback swaps the loaded copy in, carrying
 * over TeleportObj and the last requested mission element index. SetupPromptGO picks the mission
 * condition to follow and gathers the scene's PromptTarget markers. Update then re-runs that
 * condition each frame, which picks a target and color through setPromptGOTarget, and keeps the
 * model on the player facing the target. The static _isdummy flag holds back rendering and
 * per-frame work until the real copy exists.
 */
namespace OBDATEC
{
	using UnityEngine;
	using System;
	using System.Collections.Generic;

	using OBDATEC.ClientPlugin;
	using Zenlebex.Framework;
	using OBDATEC.Common;

	// 提示GO:將此GameObject綁定在主角身上並實例化，在需要的時候顯示該GO，並朝目標提示
	public class PromptGO : MonoBehaviour
	{
		#region MemberVariable
		/// <summary>
		/// Shared by all PromptGO components; the Instance getter fills it with a placeholder, and
		/// promptGOCallback replaces that with the loaded prefab copy.
		/// </summary>
		private static PromptGO _instance = null;
		/// <summary>
		/// _isloaded stops a second prefab load once one is under way; _isdummy stays true until
		/// promptGOCallback installs the loaded copy, and while it is true Update, setVisiable and
		/// recoloring do nothing.
		/// </summary>
		private static bool _isloaded = false;
		private static bool _isdummy = true;
		/// <summary>
		/// Set only after Start finds the main player, so Start keeps retrying on later calls until
		/// then.
		/// </summary>
		private bool _isStart = false;

		/// <summary>
		/// Indexed by ColorType (Red 0, Blue 1, Yellow 2), so it needs at least three entries;
		/// setPromptGOTarget applies DisplayColor[colorID] to every renderer in ModelRender.
		/// </summary>
		public Color[] DisplayColor;
		public Renderer[] ModelRender;

		public int MissionElementIndex;
		public int MissionType;

		/// <summary>
		/// Scene PromptTarget objects keyed by TargetOrderID; the entry chosen from here replaces
		/// the mission-derived target in setPromptGOTarget.
		/// </summary>
		[HideInInspector]
		public Dictionary<int, GameObject> PromptTargetList = new Dictionary<int, GameObject>();

		private string _shaderColor = "_Color";
		/// <summary>
		/// Starts true so the first setVisiable(false) from Start actually disables the renderers.
		/// </summary>
		private bool _isVisible = true;
		private int _colorID = -1;
		/// <summary>
		/// Key of the PromptTarget last chosen by getMinIDPromptTarget, reused while that entry
		/// stays alive; rebuilding the list does not reset it.
		/// </summary>
		private int _lastPromptTargeKey = int.MaxValue;
		
		private Transform _mainPlayerTransform;
		private PlayerInfo _playerInfo;
		private GameObject _target;
		private Vector3 factTo;
		
		private static string _promptGOName = "ResourcesAB/PlayerUI/Ot_PromptGO";

		/// <summary>
		/// The mission condition Update re-evaluates every frame; when it is null Update leaves
		/// _target as it is.
		/// </summary>
		private MissionElement.ExcuteCondition _conditionGO;

		/// <summary>
		/// Each lets one warning and one error through per SetupPromptGO call, because the
		/// condition is re-evaluated every frame and would otherwise log every frame.
		/// </summary>
		private bool _warnlogPrinted;
		private bool _errologPrinted;
		/// <summary>
		/// Values index DisplayColor; Count equals the number of colors (3) and is not passed as a
		/// color here.
		/// </summary>
		public enum ColorType
		{
			Red,
			Blue,
			Yellow,
			Count
		}
		#endregion

		#region Property

		public static PromptGO Instance
		{
			// The placeholder comes from AddComponent, so it has no Inspector values; its Start,
			// called by Unity or directly by SetupPromptGO, begins the prefab load.
			get
			{
				// 資料庫實體未建檔!!要在Inspector給模型值
				if (_instance == null)
				{
					// Resetting both flags lets the new placeholder's Start begin a fresh prefab
					// load, for example after the previous instance's GameObject was destroyed.
					_isdummy = true;
					_isloaded = false;

					// 無實體情況下需要臨時產生一個假物件
					GameObject go = new GameObject("dummyPromptGO");
					_instance = go.AddComponent<PromptGO>();
				}
				return _instance;
			}
		}
		
		public int ColorID
		{
			get { return _colorID; }
		}

		public GameObject Target
		{
			get { return _target; }
		}
		/// <summary>
		/// Set by PromptTeleport.Start; the Teleport branch of PRESS_ANIMATION_KEY points the
		/// prompt at it in blue.
		/// </summary>
		public GameObject TeleportObj { get; set; }
		#endregion

		#region UnityMonobehaviour
		/// <summary>
		/// Entry point for a new mission element. On the placeholder it only records
		/// missionElementIndex, and promptGOCallback replays the call on the loaded copy. On the
		/// loaded copy it finds the ExcuteCondition whose Value equals the element's
		/// PromptGOCondition, evaluates it once and rebuilds PromptTargetList; Update keeps
		/// re-evaluating it after that.
		/// </summary>
		public void SetupPromptGO(int missionElementIndex)
		{
			// Start runs first because on its first run it resets MissionElementIndex to 0, which
			// the next line then overwrites.
			this.Start();

			this.MissionElementIndex = missionElementIndex;
			_warnlogPrinted = false;
			_errologPrinted = false;

			// 防止資料庫尚未建檔之情況
			if (!_isdummy)
			{
				// Cleared first so that an element without a matching condition stops the
				// per-frame re-evaluation of the previous one.
				this._conditionGO = null;

				this.MissionElementIndex = missionElementIndex;

				// 取得Prompt類型
				if (MissionElement.Data.ContainsKey(missionElementIndex))
				{
					MissionElement missionData = MissionElement.Data[missionElementIndex];

					// 0在MissionElement格式定義不開啟Prompt
					int promptGOConditionIndex = missionData.PromptGOCondition;

					// 沒有啟動條件或是值等於0不執行
					if (promptGOConditionIndex > 0)
					{
						// 配置當下的貢訊
						for (int iteraCondition = 0; iteraCondition < missionData.ExcuteConditions.Count; iteraCondition++)
						{
							// Matches the condition's Value, which setupPromptGObyExcuteCondition
							// later uses as MissionType, so the first condition of that type wins;
							// for example, PromptGOCondition 5 selects the first condition whose
							// Value is 5.
							if (missionData.ExcuteConditions[iteraCondition].Value == promptGOConditionIndex)
							{
								this._conditionGO = missionData.ExcuteConditions[iteraCondition];
								break;
							}
						}

						if (this._conditionGO != null)
						{
							setupPromptGObyExcuteCondition(this._conditionGO , this.MissionElementIndex);						
						}
						else
						{
							Debug.LogError("[PromptGO.setupPromptGO] Invalid conditionID in MissionElement. missionElementIndex: " + missionElementIndex + ", conditionID: " + promptGOConditionIndex);
						}
					}
				}
				else
				{
					Debug.LogError("[PromptGO.setupPromptGO] Invalid missionElementIndex in MissionElement. missionElementIndex: " + missionElementIndex);
				}
				
				// 尋找Target點
				// 特別設定的Target優先度最高
				SetupPromptTargetList();
			}
		}

		/// <summary>
		/// Initializer that does its work once: it caches the main player's transform and
		/// PlayerInfo, and on the placeholder starts the asynchronous load of _promptGOName with
		/// promptGOCallback. With no main player yet it returns before _isStart is set, so the
		/// whole body runs again on the next call from Unity, SetupPromptGO, Update or
		/// promptGOCallback.
		/// </summary>
		private void Start()
		{
			if (!this._isStart)
			{
				// 初始化
				this.MissionElementIndex = 0;
				this.MissionType = 0;
				// Does nothing on the placeholder, which has no renderers to hide.
				setVisiable(false);

				if (MainPlayerInfoComponent.Current != null)
				{
					this._mainPlayerTransform = MainPlayerInfoComponent.Current.transform;
					this._playerInfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;
				}
				else
				{
					return;
				}

				// 要時做實體化
				if (_isdummy && !_isloaded)
				{
					// Set before the coroutine starts, so the loaded copy's own Start, called from
					// promptGOCallback while _isdummy is still true, does not load the prefab
					// again.
					_isloaded = true;

					// The coroutine runs on the placeholder; when the prefab has been instanced,
					// promptGOCallback receives it.
					StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(this.gameObject, this.promptGOCallback, _promptGOName, true));
				}

				this._isStart = true;
			}
		}

		/// <summary>
		/// Per-frame work runs only on the loaded copy: it finds the main player again if its
		/// transform has become null, re-runs the selected condition so the target follows the
		/// nearest matching mob, then shows the model at the player's position facing the target,
		/// or hides it when there is none.
		/// </summary>
		private void Update()
		{
			// 防止資料庫尚未建檔之情況
			if (!_isdummy)
			{
				//保證此物件持續綁定在主角身上
				if (this._mainPlayerTransform == null)
				{
					// After its first successful run Start does nothing, so the player is looked
					// up again directly below.
					this.Start();
					if (this._mainPlayerTransform == null)
					{
						if (MainPlayerInfoComponent.Current != null)
						{
							this._mainPlayerTransform = MainPlayerInfoComponent.Current.transform;
							this._playerInfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;
						}
						else
						{
							return;
						}

						if (this._mainPlayerTransform == null)
						{
							return;
						}
					}
				}

				// Re-evaluated every frame because the nearest mob can change; a frame that finds
				// no mob leaves the previous _target in place.
				if (this._conditionGO != null)
				{
					this.setupPromptGObyExcuteCondition(this._conditionGO , MissionElementIndex);
				}

				// 被賦予Target點，朝Target顯示此GO
				if (this._target != null)
				{
					this.setVisiable(true);

					// 綁定主角
					this.transform.position = this._mainPlayerTransform.position;
					// The model's forward axis is aimed along the offset from the player to the
					// target, so the length of that offset does not matter.
					factTo = this._target.transform.position - this.transform.position;
					this.transform.forward = this.factTo;
				}
				else
				{
					// 沒給Target點則隱藏此物件
					this.setVisiable(false);
				}
			}
		}
		#endregion

		#region MemberFunction
		/// <summary>
		/// Applies a target and a color to the singleton. A non-null promptTarget (a scene
		/// PromptTarget) replaces targetObj; if there is none while the player is in battle, the
		/// target is cleared instead. The map icon and renderer colors change only when the target
		/// or colorID differs from the current one, so per-frame calls with the same values add no
		/// extra NJGMapItem.
		/// </summary>
		private void setPromptGOTarget(GameObject promptTarget, GameObject targetObj, int colorID)
		{
			if (promptTarget == null && _playerInfo.IsBattle)
			{
				if (this._target != null)
				{
					clearUpMapItem(this._target);
				}

				this._target = null;
				return;
			}

			if (promptTarget != null)
			{
				targetObj = promptTarget;
			}

			// 如果相同則跳過
			if (this._target != targetObj || this._colorID != colorID)
			{
				// 清除上一個
				if (this._target != null)
				{
					// The old target's target-type map icon is removed before the new target gets
					// its own.
					this.clearUpMapItem(this._target);
				}

				this._target = targetObj;
				// Each change adds a fresh NJGMapItem of the target type; clearUpMapItem removes
				// it when the target changes again.
				this._target.AddComponent<NJGMapItem>().type = (int)global::EMAPITEM_TYPE.eMIT_TARGET;
				this._colorID = colorID;

				// 過濾唯讀的狀態
				if (!_isdummy)
				{
					for (int iteraRender = 0; iteraRender < ModelRender.Length; iteraRender++)
					{
						// Renderer.material gives each renderer its own material instance, so this
						// recoloring does not change the shared material asset.
						ModelRender[iteraRender].material.SetColor(_shaderColor, DisplayColor[colorID]);
					}
				}
			}
		}

		/// <summary>
		/// Runs when the prefab load finishes, on the placeholder's coroutine. The loaded copy is
		/// started, then takes over TeleportObj and MissionElementIndex after its Start, which
		/// would otherwise reset the index to 0. The placeholder GameObject is then destroyed and
		/// the copy becomes _instance. If the loaded object is null or has no PromptGO, the
		/// placeholder stays, and with _isloaded set no new load starts.
		/// </summary>
		private void promptGOCallback(GameObject downloadedGameObject, List<object> paraObj)
		{
			if (downloadedGameObject != null)
			{
				PromptGO tempPromptGO = downloadedGameObject.GetComponent<PromptGO>();
				if (tempPromptGO != null)
				{
					tempPromptGO.Start();
					tempPromptGO.TeleportObj = _instance.TeleportObj;
					tempPromptGO.MissionElementIndex = _instance.MissionElementIndex;

					//清除重要跨Scene物件，否則將導致場景跳轉錯誤
					Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(_instance.gameObject, true);
					_instance = tempPromptGO;
					_isdummy = false;

					// 角色實體化後，從最近一次配置設定PromptGO
					if(tempPromptGO.MissionElementIndex != 0)
					{
						tempPromptGO.SetupPromptGO(tempPromptGO.MissionElementIndex);
					}
				}
			}
		}

		/// <summary>
		/// Toggles renderer.enabled on ModelRender, only on the loaded copy and only when the state
		/// changes, so the per-frame calls from Update do no work while the state is unchanged.
		/// </summary>
		private void setVisiable(bool isVisible)
		{
			if (!_isdummy && this._isVisible != isVisible)
			{
				this._isVisible = isVisible;
				for (int iteraRender = 0; iteraRender < ModelRender.Length; iteraRender++)
				{
					ModelRender[iteraRender].enabled = this._isVisible;
				}
			}
		}

		/// <summary>
		/// Maps the condition's Value, stored in MissionType, to a way of finding a target and a
		/// ColorType. Most branches look up the nearest mob with FindNearestMobByID, read its
		/// Faction from MobMainData and call setPromptGOTarget with a color per faction. Pairings
		/// with no behavior log a warning and leave the target unchanged.
		/// </summary>
		private void setupPromptGObyExcuteCondition(MissionElement.ExcuteCondition conditionGO , int missionElementIndex)
		{
			if (conditionGO == null)
			{
				sentLogError("[PromptGO.setupPromptGObyExcuteCondition] conditionGO is null. missionElementIndex: " + missionElementIndex);
				return;
			}

			// 讀取
			this.MissionType = conditionGO.Value;
			// Fetched before the switch so that any branch calling setPromptGOTarget lets the
			// lowest-ID live scene PromptTarget take precedence over the object that branch found.
			GameObject promptTarget = this.getMinIDPromptTarget();
			
			// 設定目標
			switch (this.MissionType)
			{
			case (int)Mission.ExcuteType.MissionType_SKI_POINT_A:
				sentLogWarning("[PromptGO.setupPromptGObyExcuteCondition] Undefined PromptGO behavior. typeID: " + this.MissionType + ", missionElementIndex: " + missionElementIndex);
				break;
			case (int)Mission.ExcuteType.MissionType_ENTER_1VS1:	//  進入決鬥模式
				if (MainPlayerInfoComponent.Current != null)
				{
					// The faction is read from the found mob's own MobInfo because the condition
					// gives no mob ID; only a Friendly nearest mob gets a red prompt.
					GameObject target = MainPlayerInfoComponent.Current.FindNearestMobByID(0 , 0);
					if (target != null)
					{
						// 判斷目標的陣營
						MobInfoComponent tmpInfoComponent = (MobInfoComponent)target.GetComponent(typeof(MobInfoComponent));
						MobInfo tmpInfo = tmpInfoComponent.Info as MobInfo;
						if (MobMainData.Data.ContainsKey(tmpInfo.MobID))
						{
							switch (MobMainData.Data[tmpInfo.MobID].Faction)
							{
							case (int)ObjectDictionary.FACTION_LIST.Friendly:
								PromptGO.Instance.setPromptGOTarget(promptTarget, target, (int)ColorType.Red);
								break;
							case (int)ObjectDictionary.FACTION_LIST.Hostile:
								sentLogWarning("[PromptGO.setupPromptGObyExcuteCondition] Undefined PromptGO behavior. typeID: " + this.MissionType + ", missionElementIndex: " + missionElementIndex);
								break;
							case (int)ObjectDictionary.FACTION_LIST.Neutral:
								sentLogWarning("[PromptGO.setupPromptGObyExcuteCondition] Undefined PromptGO behavior. typeID: " + this.MissionType + ", missionElementIndex: " + missionElementIndex);
								break;
							case (int)ObjectDictionary.FACTION_LIST.Interactive:
								sentLogWarning("[PromptGO.setupPromptGObyExcuteCondition] Undefined PromptGO behavior. typeID: " + this.MissionType + ", missionElementIndex: " + missionElementIndex);
								break;
							}
						}
						else
						{
							sentLogError("[PromptGO.setupPromptGObyExcuteCondition] Invalid mobID in MobMainData. info.MobID: " + tmpInfo.MobID);
						}
					}
				}
				break;
			case (int)Mission.ExcuteType.MissionType_KILL_TARGET:	//  擊敗指定怪物
				if (MainPlayerInfoComponent.Current != null)
				{
					// Param[1] holds the mob ID here, and the faction is looked up by that ID
					// rather than from the found object.
					int targetIndex = conditionGO.Param[1];
					GameObject target = MainPlayerInfoComponent.Current.FindNearestMobByID(targetIndex , -1);
					if (target != null)
					{
						// 判斷目標的陣營
						if (MobMainData.Data.ContainsKey(targetIndex))
						{
							switch (MobMainData.Data[targetIndex].Faction)
							{
							case (int)ObjectDictionary.FACTION_LIST.Friendly:
								PromptGO.Instance.setPromptGOTarget(promptTarget, target, (int)ColorType.Red);
								break;
							case (int)ObjectDictionary.FACTION_LIST.Hostile:
								PromptGO.Instance.setPromptGOTarget(promptTarget, target, (int)ColorType.Red);
								break;
							case (int)ObjectDictionary.FACTION_LIST.Neutral:
								PromptGO.Instance.setPromptGOTarget(promptTarget, target, (int)ColorType.Yellow);
								break;
							case (int)ObjectDictionary.FACTION_LIST.Interactive:
								sentLogWarning("[PromptGO.setupPromptGObyExcuteCondition] Undefined PromptGO behavior. typeID: " + this.MissionType + ", missionElementIndex: " + missionElementIndex);
								break;
							}
						}
						else
						{
							sentLogError("[PromptGO.setupPromptGObyExcuteCondition] Invalid mobID in MobMainData. mobID: " + targetIndex);
						}
					}
				}
				break;
			case (int)Mission.ExcuteType.MissionType_BE_KILLED:	//  有被小怪打到
				if (MainPlayerInfoComponent.Current != null)
				{
					// Same lookup as the ENTER_1VS1 branch: only a Friendly nearest mob gets a red
					// prompt.
					GameObject target = MainPlayerInfoComponent.Current.FindNearestMobByID(0 , 0);
					if (target != null)
					{
						// 判斷目標的陣營
						MobInfoComponent tmpInfoComponent = (MobInfoComponent)target.GetComponent(typeof(MobInfoComponent));
						MobInfo tmpInfo = tmpInfoComponent.Info as MobInfo;
						if (MobMainData.Data.ContainsKey(tmpInfo.MobID))
						{
							switch (MobMainData.Data[tmpInfo.MobID].Faction)
							{
							case (int)ObjectDictionary.FACTION_LIST.Friendly:
								PromptGO.Instance.setPromptGOTarget(promptTarget, target , (int)ColorType.Red);
								break;
							case (int)ObjectDictionary.FACTION_LIST.Hostile:
								sentLogWarning("[PromptGO.setupPromptGObyExcuteCondition] Undefined PromptGO behavior. typeID: " + this.MissionType + ", missionElementIndex: " + missionElementIndex);
								break;
							case (int)ObjectDictionary.FACTION_LIST.Neutral:
								sentLogWarning("[PromptGO.setupPromptGObyExcuteCondition] Undefined PromptGO behavior. typeID: " + this.MissionType + ", missionElementIndex: " + missionElementIndex);
								break;
							case (int)ObjectDictionary.FACTION_LIST.Interactive:
								sentLogWarning("[PromptGO.setupPromptGObyExcuteCondition] Undefined PromptGO behavior. typeID: " + this.MissionType + ", missionElementIndex: " + missionElementIndex);
								break;
							}
						}
						else
						{
							sentLogError("[PromptGO.setupPromptGObyExcuteCondition] Invalid mobID in MobMainData. info.MobID: " + tmpInfo.MobID);
						}
					}
				}
				break;
			case (int)Mission.ExcuteType.MissionType_BE_KILLED_COUNT:	//  X秒內被小怪打到Y次
				sentLogWarning("[PromptGO.setupPromptGObyExcuteCondition] Undefined PromptGO behavior. typeID: " + this.MissionType + ", missionElementIndex: " + missionElementIndex);
				break;
			case (int)Mission.ExcuteType.MissionType_APART_DISTANCE://距離目標過遠時顯示
				sentLogWarning("[PromptGO.setupPromptGObyExcuteCondition] Undefined PromptGO behavior. typeID: " + this.MissionType + ", missionElementIndex: " + missionElementIndex);
				break;
			case (int)Mission.ExcuteType.MissionType_PRESS_ANIMATION_KEY:
				if (MainPlayerInfoComponent.Current != null)
				{
					// Param[1] selects the sub-type: Teleport points at the object registered by
					// PromptTeleport, and Animation at the nearest General mob whose ID is
					// Param[2].
					switch (conditionGO.Param[1])
					{
					case (int)NPCSpawner.PresskeyExeventType.Teleport:		// 傳送操作點
						if (PromptGO.Instance.TeleportObj != null)
						{
							PromptGO.Instance.setPromptGOTarget(promptTarget, PromptGO.Instance.TeleportObj, (int)PromptGO.ColorType.Blue);
						}
						break;
					case (int)NPCSpawner.PresskeyExeventType.Animation:
						// 指向動畫點NPC
						int mobID = conditionGO.Param[2];
						GameObject mobObj = MainPlayerInfoComponent.Current.FindNearestMobByID(mobID , (int)MobType.General);
						if (mobObj != null)
						{
							// 判斷目標的陣營
							MobInfoComponent tmpInfoComponent = (MobInfoComponent)mobObj.GetComponent(typeof(MobInfoComponent));
							MobInfo tmpInfo = tmpInfoComponent.Info as MobInfo;
							if (MobMainData.Data.ContainsKey(tmpInfo.MobID))
							{
								switch (MobMainData.Data[tmpInfo.MobID].Faction)
								{
								case (int)ObjectDictionary.FACTION_LIST.Friendly:
									sentLogWarning("[PromptGO.setupPromptGObyExcuteCondition] Undefined PromptGO behavior. typeID: " + this.MissionType + ", missionElementIndex: " + missionElementIndex);
									break;
								case (int)ObjectDictionary.FACTION_LIST.Hostile:
									// Only a Hostile animation NPC is marked, in yellow.
									PromptGO.Instance.setPromptGOTarget(promptTarget, mobObj , (int)ColorType.Yellow);
									break;
								case (int)ObjectDictionary.FACTION_LIST.Neutral:
									sentLogWarning("[PromptGO.setupPromptGObyExcuteCondition] Undefined PromptGO behavior. typeID: " + this.MissionType + ", missionElementIndex: " + missionElementIndex);
									break;
								case (int)ObjectDictionary.FACTION_LIST.Interactive:
									sentLogWarning("[PromptGO.setupPromptGObyExcuteCondition] Undefined PromptGO behavior. typeID: " + this.MissionType + ", missionElementIndex: " + missionElementIndex);
									break;
								}
							}
							else
							{
								sentLogError("[PromptGO.setupPromptGObyExcuteCondition] Invalid mobID in MobMainData. info.MobID: " + tmpInfo.MobID);
							}
						}
						else
						{
							sentLogError("[PromptGO.setupPromptGObyExcuteCondition] target is null. typeID: " + this.MissionType + ", missionElementIndex: " + missionElementIndex);
						}
						break;
					case (int)NPCSpawner.PresskeyExeventType.PromptGO:// 無實作功能
						sentLogWarning("[PromptGO.setupPromptGObyExcuteCondition] Undefined PromptGO behavior. typeID: " + this.MissionType + ", missionElementIndex: " + missionElementIndex);
						break;
					default:
						sentLogWarning("[PromptGO.setupPromptGObyExcuteCondition] Undefined PromptGO behavior. typeID: " + this.MissionType + ", missionElementIndex: " + missionElementIndex);
						break;
					}
				}
				break;
			case (int)Mission.ExcuteType.MissionType_REACH_POS:
				if (MainPlayerInfoComponent.Current != null)
				{
					switch (conditionGO.Param[1])
					{
					case (int)NPCSpawner.PresskeyExeventType.Teleport:		// 傳送操作點
						// Passes the already-set Target back in blue, so this branch only recolors
						// it or lets a PromptTarget take over; with no target it logs an error.
						if (PromptGO.Instance.Target != null)
						{
							PromptGO.Instance.setPromptGOTarget(promptTarget, PromptGO.Instance.Target, (int)PromptGO.ColorType.Blue);
						}
						else
						{
							sentLogError("[PromptGO.setupPromptGObyExcuteCondition] PromptGO.Instance.Target is null. typeID: " + this.MissionType + ", missionElementIndex: " + missionElementIndex);
						}
						break;
					case (int)NPCSpawner.PresskeyExeventType.Animation:
						sentLogWarning("[PromptGO.setupPromptGObyExcuteCondition] Undefined PromptGO behavior. typeID: " + this.MissionType + ", missionElementIndex: " + missionElementIndex);
						break;
					case (int)NPCSpawner.PresskeyExeventType.PromptGO:
						sentLogWarning("[PromptGO.setupPromptGObyExcuteCondition] Undefined PromptGO behavior. typeID: " + this.MissionType + ", missionElementIndex: " + missionElementIndex);
						break;
					default:
						sentLogWarning("[PromptGO.setupPromptGObyExcuteCondition] Undefined PromptGO behavior. typeID: " + this.MissionType + ", missionElementIndex: " + missionElementIndex);
						break;
					}
				}
				break;
			case (int)Mission.ExcuteType.MissionType_AI_KILL_LOW_HP:	//	生命值低於多少百分比時，小怪會優先從玩家身後攻擊。 1
				if (MainPlayerInfoComponent.Current != null)
				{
					// Param[2] is the mob ID; 0 ends the branch without choosing a target.
					int targetIndex = conditionGO.Param[2];
					if (targetIndex == 0)
						break;
					
					GameObject target = MainPlayerInfoComponent.Current.FindNearestMobByID(targetIndex , -1);
					if (target != null)
					{
						// 判斷目標的陣營
						MobInfoComponent tmpInfoComponent = (MobInfoComponent)target.GetComponent(typeof(MobInfoComponent));
						MobInfo tmpInfo = tmpInfoComponent.Info as MobInfo;
						if (MobMainData.Data.ContainsKey(tmpInfo.MobID))
						{
							switch (MobMainData.Data[tmpInfo.MobID].Faction)
							{
							case (int)ObjectDictionary.FACTION_LIST.Friendly:
								PromptGO.Instance.setPromptGOTarget(promptTarget, target, (int)ColorType.Red);
								break;
							case (int)ObjectDictionary.FACTION_LIST.Hostile:
								PromptGO.Instance.setPromptGOTarget(promptTarget, target, (int)ColorType.Yellow);
								break;
							case (int)ObjectDictionary.FACTION_LIST.Neutral:
								PromptGO.Instance.setPromptGOTarget(promptTarget, target, (int)ColorType.Yellow);
								break;
							case (int)ObjectDictionary.FACTION_LIST.Interactive:
								sentLogWarning("[PromptGO.setupPromptGObyExcuteCondition] Undefined PromptGO behavior. typeID: " + this.MissionType + ", missionElementIndex: " + missionElementIndex);
								break;
							}
						}
						else
						{
							sentLogError("[PromptGO.setupPromptGObyExcuteCondition] Invalid mobID in MobMainData. info.MobID: " + tmpInfo.MobID);
						}
					}
					else
					{
						sentLogError("[PromptGO.setupPromptGObyExcuteCondition] target is null. typeID: " + this.MissionType + ", missionElementIndex: " + missionElementIndex);
					}
				}
				break;
			case (int)Mission.ExcuteType.MissionType_AI_KILL_HIGH_HP:	//	生命值高於多少百分比時，小怪會優先攻擊小怪。 1
				if (MainPlayerInfoComponent.Current != null)
				{
					int targetIndex = conditionGO.Param[2];
					GameObject target = MainPlayerInfoComponent.Current.FindNearestMobByID(targetIndex , (int)MobType.General);
					if (target != null)
					{
						// Param[1] picks the color directly (1 yellow, 2 red), and any other value
						// sets nothing; no faction lookup is done here.
						switch (conditionGO.Param[1])
						{
						case 1:
							PromptGO.Instance.setPromptGOTarget(promptTarget, target, (int)ColorType.Yellow);
							break;
						case 2:
							PromptGO.Instance.setPromptGOTarget(promptTarget, target, (int)ColorType.Red);
							break;
						}
					}
					else
					{
						sentLogError("[PromptGO.setupPromptGObyExcuteCondition] target is null. typeID: " + this.MissionType + ", missionElementIndex: " + missionElementIndex);
					}
				}
				break;
			case (int)Mission.ExcuteType.MissionType_KILL_MOB:
				if (MainPlayerInfoComponent.Current != null)
				{
					// Only a Hostile mob whose ID is Param[1] is marked, in yellow.
					int targetIndex = conditionGO.Param[1];
					GameObject target = MainPlayerInfoComponent.Current.FindNearestMobByID(targetIndex , -1);
					if (target != null)
					{
						// 判斷目標的陣營
						if (MobMainData.Data.ContainsKey(targetIndex))
						{
							switch (MobMainData.Data[targetIndex].Faction)
							{
							case (int)ObjectDictionary.FACTION_LIST.Friendly:
								sentLogWarning("[PromptGO.setupPromptGObyExcuteCondition] Undefined PromptGO behavior. typeID: " + this.MissionType + ", missionElementIndex: " + missionElementIndex);
								break;
							case (int)ObjectDictionary.FACTION_LIST.Hostile:
								PromptGO.Instance.setPromptGOTarget(promptTarget, target, (int)ColorType.Yellow);
								break;
							case (int)ObjectDictionary.FACTION_LIST.Neutral:
								sentLogWarning("[PromptGO.setupPromptGObyExcuteCondition] Undefined PromptGO behavior. typeID: " + this.MissionType + ", missionElementIndex: " + missionElementIndex);
								break;
							case (int)ObjectDictionary.FACTION_LIST.Interactive:
								sentLogWarning("[PromptGO.setupPromptGObyExcuteCondition] Undefined PromptGO behavior. typeID: " + this.MissionType + ", missionElementIndex: " + missionElementIndex);
								break;
							}
						}
						else
						{
							sentLogError("[PromptGO.setupPromptGObyExcuteCondition] Invalid mobID in MobMainData. mobID: " + targetIndex);
						}
					}
				}
				break;
			default:
				sentLogWarning("[PromptGO.setupPromptGObyExcuteCondition] Undefined PromptGO behavior. typeID: " + this.MissionType + ", missionElementIndex: " + missionElementIndex);
				break;
			}
		}

		/// <summary>
		/// Logs at most one warning between SetupPromptGO calls, with this GameObject as the
		/// console context.
		/// </summary>
		private void sentLogWarning(string msg)
		{
			if (!this._warnlogPrinted)
			{
				this._warnlogPrinted = true;
				Debug.LogWarning(msg, this.gameObject);
			}
		}
		/// <summary>
		/// Same once-only rule for errors, using its own flag.
		/// </summary>
		private void sentLogError(string msg)
		{
			if (!this._errologPrinted)
			{
				this._errologPrinted = true;
				Debug.LogError(msg, this.gameObject);
			}
		}

		/// <summary>
		/// Removes only the target-type NJGMapItem components and leaves any other map items on the
		/// object; Destroy takes effect at the end of the frame.
		/// </summary>
		private void clearUpMapItem(GameObject targetObj)
		{
			if (targetObj != null)
			{
				NJGMapItem[] mapItemList = targetObj.GetComponents<NJGMapItem>();
				for (int i = 0; i < mapItemList.Length; i++)
				{
					// 清除提示圖示
					if (mapItemList[i].type == (int)global::EMAPITEM_TYPE.eMIT_TARGET)
					{
						Destroy(mapItemList[i]);
					}
				}
			}
		}

		/// <summary>
		/// Returns the PromptTarget to aim at, or null. The last chosen entry is kept while its
		/// GameObject is alive, so a lower ID added later does not take over; otherwise the
		/// smallest key with a live object wins. Example: keys 1, 3 and 7, with key 1's object
		/// destroyed but still listed, give 3, which is then cached.
		/// </summary>
		private GameObject getMinIDPromptTarget()
		{
			if (this.PromptTargetList.Count <= 0)
			{
				return null;
			}
			// Because _lastPromptTargeKey starts at int.MaxValue, a live entry under that key, the
			// default TargetOrderID, is returned here, while the scan below never selects it.
			if(this.PromptTargetList.ContainsKey(this._lastPromptTargeKey) &&
				this.PromptTargetList[this._lastPromptTargeKey] != null)
			{
				return this.PromptTargetList[this._lastPromptTargeKey];
			}

			int minKey = int.MaxValue;
			foreach (int keys in this.PromptTargetList.Keys)
			{
				if (this.PromptTargetList[keys] != null &&
					minKey > keys)
				{
					minKey = keys;
				}
			}
			
			// No live entry: returns null and keeps the old cached key.
			if (minKey == int.MaxValue)
			{
				return null;
			}
			_lastPromptTargeKey = minKey;
			return this.PromptTargetList[this._lastPromptTargeKey];
		}

		/// <summary>
		/// Rebuilds the singleton's list from all active PromptTarget objects in the scene. The
		/// first object seen for each TargetOrderID is kept and later ones with the same ID are
		/// destroyed; FindObjectsOfType returns objects in no guaranteed order, so which duplicate
		/// survives is not fixed.
		/// </summary>
		private void SetupPromptTargetList()
		{
			PromptTarget[] promptTargetArray = GameObject.FindObjectsOfType<PromptTarget>();
			Instance.PromptTargetList.Clear();

			for (int iteraTarget = 0; iteraTarget < promptTargetArray.Length; iteraTarget++)
			{
				if (Instance.PromptTargetList.ContainsKey(promptTargetArray[iteraTarget].TargetOrderID))
				{
					//過濾同編號的Target
					promptTargetArray[iteraTarget].DestroySelf();
				}
				else
				{
					Instance.PromptTargetList.Add(promptTargetArray[iteraTarget].TargetOrderID, promptTargetArray[iteraTarget].gameObject);
				}
			}
		}
		#endregion
	}
}
