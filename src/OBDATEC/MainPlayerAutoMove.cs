/*
 * Moves the main player automatically toward a target transform, using an A* RichAI agent that
 * drives a NavController. A target is chosen through SetTarget or SearchTargetNPCPosition and kept
 * in static fields. Update passes that target to the agent while IsAutoRun is set, and
 * PathEndEvent, the seeker's path callback, marks the search as done. A failed path switches to
 * walking straight at the target for one second, then searching resumes. After a search, Update
 * ends the walk once the player is within endReachedDistance on the ground plane or joystick
 * auto-walk has been turned off; the NPC id is kept in PlayerPrefs so a walk can resume after the
 * intro camera ends.
 */
using System.Collections.Generic;
using Zenlebex.Framework;
using UnityEngine;
using OBDATEC.Common;
using OBDATEC.ClientPlugin;

namespace OBDATEC
{
	public class MainPlayerAutoMove : MonoBehaviour
	{
		[HideInInspector]public Transform Dummy;
		[HideInInspector]public NavController Controller;
		[HideInInspector]public Pathfinding.RichAI AstarAI;
		[HideInInspector]public Seeker AstarSeeker;
		[HideInInspector]public PlayerInfo Info;
		
		/// <summary>
		/// Threshold checked against EndReachedDistance in Update: a stop distance at or above it
		/// deletes the remembered NPC key, and a smaller one keeps the key.
		/// </summary>
		public float ReachedDistance = 1.5f;

		/// <summary>
		/// Shared by every instance and read each frame by Update and EndAutoWalk; SetTarget is the
		/// only method here that writes these two statics.
		/// </summary>
		public static Transform FinalTransform;
		public static float EndReachedDistance = 1.5f;
		public static bool IsGuideUI = false; //是否於自動尋路時，已導遊UI的型態進行走路(屏蔽怪物自動攻擊動作)

		private const float _minDis = 2f;
		private const float _offset = 0.01f;
		private const string _remeberKey = "autoWalkRemeberKey";

		/// <summary>
		/// While true, Update keeps giving the agent the target and turns on repeated path
		/// searches; PathEndEvent clears it once a path result arrives.
		/// </summary>
		public bool IsAutoRun;

		private Vector3 _tempTransform = Vector3.zero;
		private Vector3 _currentTransfrom = Vector3.zero;
		private bool _isSearchPathFinal = false; //是否已經搜尋完路徑了
		private bool _isInitSetFinal = false; //是否已經初始化最大速度為 Controller.MaxSpeed
		private List<Vector3> _pathList = new List<Vector3>();
		private MecanimeController _mecanime;
		private int _targetNpcID; //NPCID
		private int _centerSceneID = 40000007; //主城場景編號
		private bool _isDirectlyWalk = false; //是否在最後直接走到目的地
		private System.Action _arriveNpcAction; //到達npc位置後要執行的事
		
		/// <summary>
		/// Set in Awake, so the most recently awakened instance is the one returned.
		/// </summary>
		private static MainPlayerAutoMove _instance = null;
		public static MainPlayerAutoMove Instance
		{
			get { return _instance; }
		}

		/// <summary>
		/// NPC ids that use the listed stop distance instead of the default 1.5 when
		/// SearchTargetNPCPosition targets them.
		/// </summary>
		private static Dictionary<int, float> _specialCase = new Dictionary<int, float>()
		{
			{ 50099985, 3f },
			{ 50099998, 2f },
		};

		
		/// <summary>
		/// 設定寻路的目标
		/// </summary>
		/// <param name="targetTrans">目标</param>
		public static void SetTarget(Transform targetTrans, float dis = 1.5f)
		{
			// Only stores the values; the agent's endReachedDistance takes the new distance in
			// Awake or when the next path completes in PathEndEvent.
			FinalTransform = targetTrans;
			EndReachedDistance = dis;
		}

		//自動移動：取消自動移動
		public void CancalAutoMove()
		{
			// Clears the joystick flag and the remembered key, swaps the end-of-walk UI callback
			// for an empty one if the business UI was showing, then forces that UI visible.
			AutoWalkClear();
			if (BasePlayerInfoMediator<MainUIMediator>.Instance.BusinessUISpriteShow)
			{
                BasePlayerInfoMediator<MainUIMediator>.Instance.EndAutoWalkOpenMissionElementUI = ()=>{};
			}
			BasePlayerInfoMediator<MainUIMediator>.Instance.BusinessUISpriteShow = true;	
		}
	
		public void CancalAutoMoveWithOutClearBusinessState() {
			AutoWalkClear();
		}
		
		//取得目標NPC的所在位置，並將自動移動的目標設為該位置
		public void SearchTargetNPCPosition(int npcID)
		{
			if(BaseData<int, NPCMapData>.Data.ContainsKey(npcID))
			{
				int targetMapID = BaseData<int, NPCMapData>.Data[npcID].MapID;

				// In the trial version every NPC is treated as being in the central scene;
				// bool.Parse throws unless the config string is "True" or "False".
				if(bool.Parse(ConfigManager.IsTrialVersion))
				{
					targetMapID = _centerSceneID;
				}
				
				// Same scene: the target is the GameObject named after the mob's ModelId, so the
				// NPC id must also exist in MobMainData; otherwise no target is set.
				if(SceneManager.Instance.CurrentSceneName.CompareTo(targetMapID.ToString()) == 0)
				{
					if(BaseData<int, MobMainData>.Data.ContainsKey(npcID))
					{
						MobMainData mobData = BaseData<int, MobMainData>.Data[npcID];
						
						GameObject targetObj = GameObject.Find(mobData.ModelId.ToString());
						
						if(targetObj != null)
						{
							if(!_specialCase.ContainsKey(npcID))
							{
								SetTarget(targetObj.transform, 1.5f);
							}
							else
							{
								SetTarget(targetObj.transform, _specialCase[npcID]);
							}
							_targetNpcID = npcID;

							// Run by EndAutoWalk when the player stops within reach, to press the
							// interaction button automatically.
							_arriveNpcAction = () =>
							{
								if(UIRootUISkillController.Instance)
								{
									UIRootUISkillController.Instance.ActionUI.AutoClickInteractiveBtn();
								}
							};
						}
					}
				}
				else
				{
					// Other scene: walks to the "CT" + map id object with a 0.05 stop distance,
					// falling back to the central scene's object when the first is not found.
					GameObject targetObj = GameObject.Find("CT" + targetMapID);
					
					if(targetObj != null)
					{
						SetTarget(targetObj.transform, 0.05f);
					}else{ //NOTE 會定位錯誤的話，直接定位到城門口
						targetObj = GameObject.Find("CT" + _centerSceneID);
						if(targetObj != null)
						{
							SetTarget(targetObj.transform, 0.05f);
						}
					}
				}

			}else{
				Debug.LogError("[UIMissionAzimuth.SetTargetNPCID] NPCID not in NPCMapData, npcID: " + npcID);
			}
			// Saved even when the id was not found, so the intro-end delegate in Awake will search
			// for it again on the next start.
			PlayerPrefs.SetInt(_remeberKey, npcID);
		}

		//----------------------------------------
		//	Awake
		//----------------------------------------
		private void Awake()
		{
			// RichAI is added here, but the Seeker must already be on this GameObject, because its
			// pathCallback is set a few lines below.
			AstarAI = gameObject.AddComponent<Pathfinding.RichAI>();
			AstarSeeker = gameObject.GetComponent<Seeker>();
			
			AstarAI.gravity = Vector3.zero;
			AstarAI.centerOffset = _offset; //讓怪物，不會出現在原本角色的角度
			// Takes the static distance as it stands at Awake time.
			AstarAI.endReachedDistance = EndReachedDistance;
			AstarSeeker.pathCallback = PathEndEvent;
			_mecanime = GetComponent<MecanimeController>();
			
			_instance = this;
			
			// After the intro camera ends, a remembered key restarts auto-run; the value 0 means
			// no NPC, so the current FinalTransform is kept as the target.
			IntroCameraController.Instance.AddIntroEndDelegate( () =>
			{
				if(PlayerPrefs.HasKey(_remeberKey))
				{
					IsAutoRun = true;
					                                 
					if(PlayerPrefs.GetInt(_remeberKey) != 0)
					{
						SearchTargetNPCPosition(PlayerPrefs.GetInt(_remeberKey));
					}
					AstarAI.target = FinalTransform;
					UserInputManager.Instance.JoystickMediator.IsAutoWalk = true;
				}
				
			}, gameObject); //等待第一次开镜头结束后在设置为自动
		}
		
		//----------------------------------------
		//	Update
		//----------------------------------------
		private void Update()
		{
			// Runs its setup once, on the first frame where Controller has been assigned.
			InitSet();


			if(AstarAI != null && AstarSeeker != null && FinalTransform != null)
			{
				if(IsAutoRun)
				{
					AstarAI.target = FinalTransform;
					AstarAI.repeatedlySearchPaths = true;
					UserInputManager.Instance.JoystickMediator.IsAutoWalk = true;
					Controller.IsUpdatePosition = true;
					
					// Example: an NPC stop distance of 1.5, 2 or 3 is at least 1.5, so the key is
					// deleted; a 0.05 "CT" gate target keeps the key, so the walk resumes after
					// the scene changes.
					if(EndReachedDistance >= ReachedDistance)
					{
						
						if(PlayerPrefs.HasKey(_remeberKey))
						{
							PlayerPrefs.DeleteKey(_remeberKey);
						}
					}else{
						if(!PlayerPrefs.HasKey(_remeberKey))
						{
							PlayerPrefs.SetInt(_remeberKey, 0);
						}
					}
				}
				
				if(_isSearchPathFinal)
				{
					// Height is dropped, so distance is measured on the horizontal plane only.
					Vector3 target = new Vector3(FinalTransform.position.x, 0, FinalTransform.position.z);
					Vector3 me = new Vector3(transform.position.x, 0, transform.position.z);
					
                    // Also ends when something else has turned joystick auto-walk off, such as
                    // player input.
                    if (Vector3.Distance(target, me) <= AstarAI.endReachedDistance || !UserInputManager.Instance.JoystickMediator.IsAutoWalk)
                    {
						EndAutoWalk();
					}
					else if (_mecanime != null)
                    {
						_mecanime.SetSpeed(Controller.Speed);
					}
				}
			}
			
			DirectlyWalkToTarget();
		}

		//----------------------------------------
		//    OnApplicationQuit
		//----------------------------------------
		private void OnApplicationQuit()
		{
			// Clears the key so a fresh launch does not resume an old walk.
			if(PlayerPrefs.HasKey(_remeberKey))
			{
				PlayerPrefs.DeleteKey(_remeberKey);
			}
		}
		
		/// <summary>
		/// 自動走路狀態清除
		/// </summary>
		private void AutoWalkClear()
		{
			Controller.Speed = 0f;
            UserInputManager.Instance.JoystickMediator.IsAutoWalk = false;
			if(PlayerPrefs.HasKey(_remeberKey))
			{
				PlayerPrefs.DeleteKey(_remeberKey);
			}
			
			if (EventListUIController.Instance != null){
				EventListUIController.Instance.ClearAutoWalkButton();
			}
		}
		
		private void PathEndEvent (Pathfinding.Path path)
		{
            // Both branches stop further target pushes and mark the search done; a failed path
            // also turns off repeated searching and walks straight at the target for one second,
            // after which IsAutoRun restarts the search in Update.
            if (path.CompleteState == PathCompleteState.Complete)
            {
                AstarAI.endReachedDistance = EndReachedDistance;
				IsAutoRun = false;
				_isSearchPathFinal = true;
				Controller.Speed = Controller.MaxSpeed;
			}else{
				AstarAI.endReachedDistance = EndReachedDistance;
				IsAutoRun = false;
				_isSearchPathFinal = true;
				AstarAI.repeatedlySearchPaths = false;
				Controller.Speed = Controller.MaxSpeed;

				_isDirectlyWalk = true;
                StartCoroutine(FpsChecker.WaitTimeThenExecute(this, 1f, () =>
                {
                    _isDirectlyWalk = false;

                    IsAutoRun = true;
                }));
			}
		}
		
		private void InitSet()
        {
			if(!_isInitSetFinal && Controller != null)
			{
				Controller.Speed = Controller.MaxSpeed;
				AstarAI.maxSpeed = Controller.MaxSpeed;
				AstarAI.Nav = Controller;
				AstarAI.target = FinalTransform;
				_isInitSetFinal = true;
			}
		}
		
		/// <summary>
		/// Stops the agent, the animator speed and joystick auto-walk, and reports the player's
		/// current position through Info if it is set.
		/// </summary>
		private void EndAutoWalk()
		{
			_isSearchPathFinal = false;
			AstarAI.repeatedlySearchPaths = false;
			Controller.Speed = 0f;
			_mecanime.SetSpeed(0f);
            UserInputManager.Instance.JoystickMediator.IsAutoWalk = false;
			
			// Destination takes Dummy's old position before Dummy is moved onto the player.
			Controller.Destination = Dummy.position;
			Dummy.position = transform.position;
			if(Info != null)
				Info.SendRPCUpdateTargetPosition(transform.position, transform.position, transform.forward);
			
			Vector3 target = new Vector3(FinalTransform.position.x, 0, FinalTransform.position.z);
			Vector3 me = new Vector3(transform.position.x, 0, transform.position.z);
			
			// Reached the target: run the NPC action and keep the business UI state; otherwise the
			// walk was interrupted, so do a full cancel.
			if (Vector3.Distance(target, me) <= AstarAI.endReachedDistance)
			{
				if(_arriveNpcAction != null)
				{
					_arriveNpcAction();
				}

				CancalAutoMoveWithOutClearBusinessState();
			}else{
				CancalAutoMove();
			}
		}

		private void DirectlyWalkToTarget()
		{
			if(_isDirectlyWalk)
			{
				// Destination gets the player position plus a per-frame step. A Speed of 4 at 0.02 s
				// gives a step of length 0.08.
				Vector3 diretion = (FinalTransform.position - transform.position).normalized;
				diretion *= Controller.Speed * Time.deltaTime;
				// Only runs while _isDirectlyWalk is set, during the one second after a failed
				// path.
				Controller.Destination = transform.position + diretion;
			}
		}
	}
}
