/*
 * Lists BaitoData entries as buttons in a scrolling table, tracks the chosen task ID with "NONE"
 * meaning nothing is chosen, and on confirm loads that task's UI bundle asynchronously. Start sets
 * the singleton, title and empty selection, then builds the buttons. Cancel either closes the menu
 * and reopens the mission list or rebuilds the buttons, depending on CurrentMenuState. Every
 * change to the button set is followed by RefreshMenuPosition, which lays out the table at end of
 * frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenlebex.Framework;

namespace Zenlebex.WB
{
	public class BaitoUIMenu : UnityEngine.MonoBehaviour
	{

        #region Design-Attribute
        public bool EnableBaitoOperation;
		public UILabel MenuTitle;
		public UIButton MenuCancelButton;
		public UIButton MenuConfirmButton;
		public UIScrollView MenuScrollView;
		public UITable ButtonTable;
		public BaitoTypeButton TypeButtonPrefab;
		public BaitoTaskButton TaskButtonPrefab;
		#endregion

		#region Static-Instance
		private static BaitoUIMenu _instance = null;
		public static BaitoUIMenu Instance
		{
			get
			{
				return _instance;
			}
		}
		#endregion

		#region Customize-Attribute
		private Dictionary<string, BaitoTypeButton> _typeButton;
		/// <summary>
		/// Created lazily on first access.
		/// </summary>
		public Dictionary<string, BaitoTypeButton> TypeButton
		{
			get
			{
				if (_typeButton == null)
				{
					_typeButton = new Dictionary<string, BaitoTypeButton>();
				}
				return _typeButton;
			}
		}

		private Dictionary<string, BaitoTaskButton> _taskButton;
		public Dictionary<string, BaitoTaskButton> TaskButton
		{
			get
			{
				if (_taskButton == null)
				{
					_taskButton = new Dictionary<string, BaitoTaskButton>();
				}
				return _taskButton;
			}
		}

		private string _selectedTaskID;
		/// <summary>
		/// The setter shows the confirm button only for a value other than "NONE", so assign
		/// through the property to keep the two in sync.
		/// </summary>
		public string SelectedTaskID
		{
			get
			{
				return _selectedTaskID;
			}
			
			set
			{
				if (value.Equals("NONE"))
				{
					MenuConfirmButton.gameObject.SetActive(false);
				}
				else
				{
					MenuConfirmButton.gameObject.SetActive(true);
				}
				
				_selectedTaskID = value;
			}
		}

		public enum BaitoMenuState
		{
			TypeList,
			TaskList
		}

		public BaitoMenuState CurrentMenuState;
		#endregion

		#region Customize-Method
		/// <summary>
		/// Hides UI layer 0 and deactivates the shared UI event mediator.
		/// </summary>
		public void LoadFinish()
		{
			Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, false, "BaitoUIMenu.LoadFinish");
			((BaseUIEventMeditaor)Singleton<UserInputManager>.Instance.UIEvent).IsActive = false;
		}

		/// <summary>
		/// For each data entry, adds a TaskButtonPrefab child under the table, names it by the
		/// entry's ID and registers it in TaskButton under that ID.
		/// </summary>
		public void LoadTypeButton()
		{
			List<string> typeIDList = new List<string>(global::OBDATEC.Common.BaseData<string, global::OBDATEC.Common.BaitoData>.Data.Keys);
			string typeID;
			
			for (int i = 0; i < typeIDList.Count; i++)
			{
				typeID = global::OBDATEC.Common.BaseData<string, global::OBDATEC.Common.BaitoData>.Data[typeIDList[i]].ID;
				
				if (!TypeButton.ContainsKey(typeID))
				{
					GameObject typeButton = NGUITools.AddChild(ButtonTable.gameObject, TaskButtonPrefab.gameObject);
					typeButton.SetActive(true);
					
					BaitoTaskButton taskButton = typeButton.GetComponent<BaitoTaskButton>();
					typeButton.name = typeID;
					taskButton.SetTaskID(typeID);
					TaskButton.Add(typeID, taskButton);
				}
			}

			RefreshMenuPosition();
			CurrentMenuState = BaitoMenuState.TypeList;
		}
		
		public void RemoveAllTypeButton()
		{
			// Keys are copied first because the dictionary is cleared after the loop.
			List<string> keyList = new List<string>(TypeButton.Keys);
			
			for (int i = 0; i < keyList.Count; i++)
			{
				Object.Destroy(TypeButton[keyList[i]].gameObject);
			}
			
			TypeButton.Clear();
			RefreshMenuPosition();
		}
		
		public void RemoveAllTaskButton()
		{
			List<string> keyList = new List<string>(TaskButton.Keys);
			
			for (int i = 0; i < keyList.Count; i++)
			{
				Object.Destroy(TaskButton[keyList[i]].gameObject);
			}
			
			TaskButton.Clear();
			RefreshMenuPosition();
		}

		/// <summary>
		/// Object.Destroy takes effect at end of frame, so layout waits until then for removed
		/// buttons to disappear.
		/// </summary>
		public void RefreshMenuPosition()
		{
			StartCoroutine(RefreshMenuPositionNextFrame());
		}
		#endregion

		#region Event-Method
		/// <summary>
		/// TypeList reopens the mission menu, re-enables the input mediator and destroys this menu;
		/// TaskList rebuilds the buttons and clears the selection.
		/// </summary>
		public void OnClickCancel()
		{
			switch (CurrentMenuState)
			{
				case BaitoMenuState.TypeList:
                    UIAllTaskMenuController.Instance.Open(null, UIAllTaskMenuController.OpenType.UIMissionElement);
                    (Singleton<UserInputManager>.Instance.UIEvent as BaseUIEventMeditaor).IsActive = true;
                    Object.Destroy(this.gameObject);
					_instance = null;
					break;
				case BaitoMenuState.TaskList:
					RemoveAllTaskButton();
					LoadTypeButton();
                    
					SelectedTaskID = "NONE";
					break;
				default:
					Debug.LogError("[BaitoUIMenu.OnClickCancel] invalid CurrentMenuState [" + CurrentMenuState + "]");
					break;
			}
		}

		/// <summary>
		/// Builds the bundle path from a prefix plus the selected ID and loads it under "UI Root";
		/// LoadCallback activates the result and destroys this menu.
		/// </summary>
		public void OnClickConfirm()
		{
			if (EnableBaitoOperation)
			{
				if (!_selectedTaskID.Equals("NONE"))
				{
					string bundlePath = "ResourcesAB/CommonUINew/Baito_";
					bundlePath += _selectedTaskID;

					StartCoroutine(Singleton<global::OBDATEC.UIPrefabManager>.Instance.InstancePrefabAsync(this.gameObject, new global::OBDATEC.ResourceManager.GameObjectCallback(LoadCallback), bundlePath, "UI Root", true));
				}
			}
		}
		#endregion

		#region Coroutine
		IEnumerator RefreshMenuPositionNextFrame()
		{
			yield return new WaitForEndOfFrame();
			MenuScrollView.ResetPosition();
			ButtonTable.Reposition();
		}
		#endregion


		private void LoadCallback(GameObject downloadedGameObject, List<object> paraObj)
		{
			downloadedGameObject.SetActive(true);
            Object.Destroy(this.gameObject);
		}

		
		#region MonoBehaviour
		void Start()
		{
			_instance = this;
			
			MenuTitle.text = Localization.Get("683");
			SelectedTaskID = "NONE";
			LoadTypeButton();
		}
		
		void Update()
		{
			if (Input.GetKeyDown(KeyCode.I))
			{
				RefreshMenuPosition();
			}
		}
		
		void OnDestroy()
		{
			
		}
		#endregion
	}
}
