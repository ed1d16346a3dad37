/*
 * Drives the action HUD: its public Click methods forward taps to the input manager's UI event
 * mediator, and it answers that mediator's visible and enable events by switching widgets,
 * colliders and CD buttons under this object. Awake caches the active child widgets and colliders
 * and publishes the instance; Start takes the mediator, looks up the named child buttons into
 * TransformUI, then fills the skill and item slots from SkillMediator and refills the items on
 * each item slot change. Event types arrive as integers, and group types recurse into their member
 * types so one call can switch a whole panel. Until Start has run TransformUI is empty, so the
 * per-button cases change nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenlebex.Framework;
using TouchScript.InputSources.InputHandlers;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.ClientPlugin;

namespace Zenlebex.WB
{
	/// <summary>
	/// ユーザーインタフェースイベントのコントローラー
	/// </summary>
	[AddComponentMenu("Zenlebex/UI/SkillEventController")]
	public class UISkills : MonoBehaviour
	{
		
		/// <summary>
		/// Set in Awake and read through Instance; with more than one UISkills, the last one to
		/// wake is the one returned.
		/// </summary>
		private static UISkills _instance = null;
		/// <summary>
		/// Filled by _setUpTransformUI from direct children found by name, with BtnBack taken from
		/// the child "BtnReset"; a missing child leaves null, and every method that reads these
		/// fields checks for null.
		/// </summary>
		public class TransformUIType
		{
			public Transform BtnAttack;
			public Transform BtnInteractive;
			public Transform BtnItem0;
			public Transform BtnItem1;
			public Transform BtnItem2;
			public Transform BtnPotionPrev;
			public Transform BtnPotionNext;
			public Transform BtnHide;
			public Transform BtnBack;

			public Transform BtnSkillSlot1;
			public Transform BtnSkillSlot2;
			public Transform BtnSkillSlot3;
			public Transform BtnSkillSlot4;
			public Transform BtnSkillSlot5;
			public Transform BtnSkillSlot6;
			public Transform BtnSkillSlot7;
			public Transform BtnSkillSlot8;
			public Transform BtnSkillSlot9;
			public Transform BtnSkillPrev;
			public Transform BtnSkillNext;
			public Transform BtnTrace;
			public Transform BtnMainUI;

			public Transform EXPBar;
			public Transform BGTotalState;
			public Transform HPBar;
			public Transform MPBar;
			public Transform SGBar;

			public Transform LabelHP;
			public Transform LabelMP;
			public Transform HPValue;
			public Transform MPValue;

			public Transform SaviorButton;
		}
		/// <summary>
		/// Created with the component so it is never null, though its fields stay null until Start.
		/// </summary>
		public TransformUIType TransformUI = new TransformUIType();


		/// <summary>UI呼び出しイベント</summary>
		private IUIEventMeditaor _uiEvent;
		/// <summary>表示状態</summary>
		private bool _isVisible;
		/// <summary>UIウィジットリスト</summary>
		private UIWidget[] _widgets;
		/// <summary>UIコライダーリスト</summary>
		private Collider[] _colliders;
		/// <summary>ウィジットアンカー</summary>
		private UIWidget transformUIWidgetAnchors;

		/// <summary>Gets the instance.</summary>
		/// <value>The instance.</value>
		public static UISkills Instance
		{
			get
			{
				return _instance;
			}
		}

		/// <summary>
		/// 攻撃ボタンを呼ぶ。A tap presses the attack as the keyboard's Space does.
		/// </summary>
		public void ClickAttackButton()
		{
			// Calls PressCDButton twice, first with true and then with false as the second
			// argument, so a single tap delivers both states.
			_uiEvent.PressCDButton(MainPlayerInfoComponent.AttackSkillID, true, false, false);
			_uiEvent.PressCDButton(MainPlayerInfoComponent.AttackSkillID, false, false, false);
		}
		/// <summary>
		/// スキル栏1を呼ぶ。
		/// </summary>
		public void ClickSkillSlot1()
		{
			_uiEvent.ClickSkillSlot(1);
		}
		/// <summary>
		/// スキル栏2を呼ぶ。
		/// </summary>
		public void ClickSkillSlot2()
		{
			_uiEvent.ClickSkillSlot(2);
		}
		/// <summary>
		/// スキル栏3を呼ぶ。
		/// </summary>
		public void ClickSkillSlot3()
		{
			_uiEvent.ClickSkillSlot(3);
		}
		/// <summary>
		/// スキル栏4を呼ぶ。
		/// </summary>
		public void ClickSkillSlot4()
		{
			_uiEvent.ClickSkillSlot(4);
		}
		/// <summary>
		/// スキル栏5を呼ぶ。
		/// </summary>
		public void ClickSkillSlot5()
		{
			_uiEvent.ClickSkillSlot(5);
		}
		/// <summary>
		/// スキル栏6を呼ぶ。
		/// </summary>
		public void ClickSkillSlot6()
		{
			_uiEvent.ClickSkillSlot(6);
		}
		/// <summary>
		/// スキル栏7を呼ぶ。
		/// </summary>
		public void ClickSkillSlot7()
		{
			_uiEvent.ClickSkillSlot(7);
		}
		/// <summary>
		/// スキル栏8を呼ぶ。
		/// </summary>
		public void ClickSkillSlot8()
		{
			_uiEvent.ClickSkillSlot(8);
		}
		/// <summary>
		/// スキル栏9を呼ぶ。
		/// </summary>
		public void ClickSkillSlot9()
		{
			_uiEvent.ClickSkillSlot(9);
		}
		/// <summary>
		/// ジャンプボタンを呼ぶ。
		/// </summary>
		public void ClickJumpButton()
		{
			_uiEvent.ClickJumpButton();
		}
		/// <summary>
		/// 隠す 
		/// </summary>
		public void ClickHideButton()
		{
			_uiEvent.ClickHideButton();
		}

		public void ClickRight1Button()
		{
			_uiEvent.ClickRight1Button ();
		}

		public void ClickLeft1Button()
		{
			_uiEvent.ClickLeft1Button();
		}

        public void ClickSGButton()
        {
            _uiEvent.ClickSGButton();
            // Unity's null test also treats a destroyed controller as absent, so the savior click
            // is passed on only while one is alive.
            if (SaviorButtonController.Instance)
            {
                SaviorButtonController.Instance.OnSaviorButtonClick();
            }
        }

		public void ClickOpenMainUI()
		{
			// Unlike the other buttons, this bypasses _uiEvent and opens the main UI directly.
			global::OBDATEC.UIMgrMainUI.Instance.Open();
		}

		public void ClickInteractiveBtn()
		{
			// Nothing happens without a main player; otherwise any auto-move is cancelled before
			// the interaction runs.
			if (MainPlayerInfoComponent.Current != null)
			{
                if (global::OBDATEC.MainPlayerAutoMove.Instance != null)
                {
                    global::OBDATEC.MainPlayerAutoMove.Instance.CancalAutoMove();
                }
                InteractiveBtnAction();
			}
		}

		public void AutoClickInteractiveBtn()
		{
			// Sets BusinessUISpriteShow before interacting and skips the auto-move cancel;
			// InteractiveBtnAction still does nothing without a main player.
			BasePlayerInfoMediator<MainUIMediator>.Instance.BusinessUISpriteShow = true;
			InteractiveBtnAction();
		}

        public void OnOpenKakinPage(List<object> paras)
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OpenKakinPage(paras);
        }

		/// <summary>
		/// 启动时，做必要的初始化动作
		/// </summary>
		void Awake()
		{
			// Handlers are subscribed in OnEnable and removed in OnDisable.
			_isVisible = true;

			// GetComponentsInChildren without includeInactive skips inactive objects, so only what
			// is active at Awake is cached; the ActionUI case of onUIVisible toggles exactly these
			// arrays.
			_widgets = GetComponentsInChildren<UIWidget>();
			_colliders = GetComponentsInChildren<Collider>();
			_instance = this;
		}

		void Start()
		{
			// _uiEvent is first set here, so the Click methods need Start to have run.
			// _setUpTransformUI has to come before the slot setup, which reads TransformUI.
			_uiEvent = UserInputManager.Instance.UIEvent;
			_setUpTransformUI();
			_setUpSkillSlots();
			_setUpItemSlots();
			// Only item slots are refreshed on a change; skill slots are filled once, here.
			BasePlayerInfoMediator<SkillMediator>.Instance.OnItemSlotChangedCallback += _onItemSlotChanged;
		}

		void OnDestroy()
		{
			// IsExistInstance is checked so teardown does not go through Instance once the
			// mediator is gone.
			if (BasePlayerInfoMediator<SkillMediator>.IsExistInstance)
			{
				BasePlayerInfoMediator<SkillMediator>.Instance.OnItemSlotChangedCallback -= _onItemSlotChanged;
			}
		}

		private void _onItemSlotChanged(int slotID, int itemID)
		{
			// Both arguments are ignored; all three item buttons are rebuilt.
			_setUpItemSlots();
		}

		/// <summary>
		/// Puts each item slot's item (SkillMediator, set from a potion's detail) on its item
		/// button (BtnItem0..2, a UseItemButton) with its icon, as the skill slots are set up.
		/// </summary>
		private void _setUpItemSlots()
		{
			// Button index i is also the zero-based slot passed to GetItemBySlot, so BtnItem0
			// shows slot 0.
			Transform[] buttons = { TransformUI.BtnItem0, TransformUI.BtnItem1, TransformUI.BtnItem2 };
			for (int i = 0; i < buttons.Length; i++)
			{
				UseItemButton button = buttons[i] != null ? buttons[i].GetComponent<UseItemButton>() : null;
				if (button != null)
				{
					int itemID = BasePlayerInfoMediator<SkillMediator>.Instance.GetItemBySlot(i);
					// Start is called directly on the button before SetSkillName, on the first
					// fill and again on every slot change.
					button.Start();
					button.SetSkillName(itemID, ItemDataUtility.GetIconSpriteName(itemID), "0", 0f, 0f);
				}
			}
		}

		/// <summary>
		/// Puts each skill slot's skill (SkillMediator) on its slot button, its icon and its
		/// cool-down from the skill tables, as SkillPage sets up its skill button.
		/// </summary>
		private void _setUpSkillSlots()
		{
			Transform[] slots = { TransformUI.BtnSkillSlot1, TransformUI.BtnSkillSlot2, TransformUI.BtnSkillSlot3, TransformUI.BtnSkillSlot4,
				TransformUI.BtnSkillSlot5, TransformUI.BtnSkillSlot6, TransformUI.BtnSkillSlot7, TransformUI.BtnSkillSlot8, TransformUI.BtnSkillSlot9 };
			for (int i = 0; i < slots.Length; i++)
			{
				// i is zero-based: BtnSkillSlot1 shows GetSkillBySlot(0), while ClickSkillSlot1
				// passes 1 to _uiEvent.
				int skillID = BasePlayerInfoMediator<SkillMediator>.Instance.GetSkillBySlot(i);
				CDButton button = slots[i] != null ? slots[i].GetComponent<CDButton>() : null;
				// A slot is filled only if its button has a CDButton and the skill is in both
				// SkillMainData and SkillDamageData; otherwise the button is left as it was.
				if (button != null && BaseData<int, SkillMainData>.Data.ContainsKey(skillID) && BaseData<int, SkillDamageData>.Data.ContainsKey(skillID))
				{
					// Example: GroupID 12 gives the key "12"; if Icontable has "12" its IconID is
					// used, otherwise "12" itself becomes the icon name.
					string icon = BaseData<int, SkillMainData>.Data[skillID].GroupID.ToString();
					// The cool-down is the skill's CDTime passed through SkillCommon.FindParam
					// together with the equipment's EnchantTable.
					float cdTime = global::Common.SkillCommon.FindParam(BaseData<int, SkillDamageData>.Data[skillID].CDTime, BasePlayerInfoMediator<EquipMediator>.Instance.EnchantTable);
					button.SetSkillName(skillID, BaseData<string, Icontable>.Data.ContainsKey(icon) ? BaseData<string, Icontable>.Data[icon].IconID : icon, "0", cdTime, 0f);
				}
			}
		}

		private void _setUpTransformUI()
		{
			// The anchor widget on this object may be absent; _setWidgetAnchors checks for null.
			transformUIWidgetAnchors = gameObject.GetComponent<UIWidget>();
			// Transform.Find with a plain name searches only direct children, so a button nested
			// deeper is not found and stays null.
			TransformUI.BtnAttack = gameObject.transform.Find("BtnAttack");
			TransformUI.BtnInteractive = gameObject.transform.Find("BtnInteractive");
			TransformUI.BtnItem0 = gameObject.transform.Find("BtnItem0");
			TransformUI.BtnItem1 = gameObject.transform.Find("BtnItem1");
			TransformUI.BtnItem2 = gameObject.transform.Find("BtnItem2");
			TransformUI.BtnPotionPrev = gameObject.transform.Find("BtnPotionPrev");
			TransformUI.BtnPotionNext = gameObject.transform.Find("BtnPotionNext");
			TransformUI.BtnHide = gameObject.transform.Find("BtnHide");
			TransformUI.BtnBack= gameObject.transform.Find("BtnReset");

			TransformUI.BtnSkillSlot1 = gameObject.transform.Find("BtnSkillSlot1");
			TransformUI.BtnSkillSlot2 = gameObject.transform.Find("BtnSkillSlot2");
			TransformUI.BtnSkillSlot3 = gameObject.transform.Find("BtnSkillSlot3");
			TransformUI.BtnSkillSlot4 = gameObject.transform.Find("BtnSkillSlot4");

			TransformUI.BtnSkillSlot5 = gameObject.transform.Find("BtnSkillSlot5");
			TransformUI.BtnSkillSlot6 = gameObject.transform.Find("BtnSkillSlot6");
			TransformUI.BtnSkillSlot7 = gameObject.transform.Find("BtnSkillSlot7");
			TransformUI.BtnSkillSlot8 = gameObject.transform.Find("BtnSkillSlot8");

			TransformUI.BtnSkillSlot9 = gameObject.transform.Find("BtnSkillSlot9");
			TransformUI.BtnSkillNext = gameObject.transform.Find("BtnSkillPrev");
			TransformUI.BtnSkillPrev = gameObject.transform.Find("BtnSkillNext");
			TransformUI.BtnTrace = gameObject.transform.Find("BtnTrace");
			TransformUI.BtnMainUI = gameObject.transform.Find("BtnMainUI");

			TransformUI.EXPBar = gameObject.transform.Find("EXPBar");
			TransformUI.BGTotalState = gameObject.transform.Find("BGTotalState");
			TransformUI.HPBar = gameObject.transform.Find("HPBar");
			TransformUI.MPBar = gameObject.transform.Find("MPBar");
			TransformUI.SGBar = gameObject.transform.Find("SGBar");

			TransformUI.LabelHP = gameObject.transform.Find("LabelHP");
			TransformUI.LabelMP = gameObject.transform.Find("LabelMP");
			TransformUI.HPValue = gameObject.transform.Find("HPValue");
			TransformUI.MPValue = gameObject.transform.Find("MPValue");

			TransformUI.SaviorButton = gameObject.transform.Find("BtnSaviorOn");
		}

		void OnEnable()
		{
			// Added on every enable and removed on every disable, so each handler is registered
			// once while the object is enabled.
			UserInputManager.Instance.UIEvent.AddUIVisiableEvent(onUIVisible);
			UserInputManager.Instance.UIEvent.AddUIEnableEvent(onUIEnable);
		}

		void OnDisable()
		{
			// The manager is checked first because it may no longer exist when the object is
			// disabled during teardown.
			if (UserInputManager.IsExistInstance)
			{
				UserInputManager.Instance.UIEvent.RemoveUIVisiableEvent(onUIVisible);
				UserInputManager.Instance.UIEvent.RemoveUIEnableEvent(onUIEnable);
			}
		}

		void InteractiveBtnAction()
		{
			if (MainPlayerInfoComponent.Current != null)
			{
				PlayerInfoComponent mainPlayer = MainPlayerInfoComponent.Current;
				// The player's own OnInterAct runs first in every case; the branches below then
				// choose the target.
				mainPlayer.OnInterAct();

                // In tutorial mode (OnTutorial equal to 1) no RPC is sent; the dialog check and
                // animation trigger act on the recorded mob entity.
                if (AvatarHelper.Instance.OnTutorial == 1)
                {
                    EventRegister.Instance.DialogInterActiveCheck(AvatarHelper.Instance.UIInteractiveMobActorEntityID);
                    PlayerInfoMecanimeTrigger.MecanimeTrigger(AvatarHelper.Instance.UIInteractiveMobActorEntityID, PlayerInfoMecanimeTrigger.TriggerType.OnInterAct);
                }
                else
                {
                    // With no menu toggle recorded, the interaction goes out as a MiscCmd RPC
                    // carrying InterActiveOrder, a one-element uid array left at its default
                    // value, and JSON holding MobActorEntityID.
                    if (AvatarHelper.Instance.UIInteractiveMenuToggle == null)
                    {
                        PlayerInfo player = mainPlayer.Info as PlayerInfo;
                        if (player != null)
                        {
                            long[] uids = new long[1];
                            LitJson.JsonData data = new LitJson.JsonData();
                            data["MobActorEntityID"] = AvatarHelper.Instance.UIInteractiveMobActorEntityID;
                            player.SendRPC((byte)global::OBDATEC.Protocol.EntityBase.PlayerInfoRPC.MiscCmd, new object[] { (int)global::OBDATEC.Protocol.EntityBase.PlayerInfoRPC_MiscCmd.InterActiveOrder, uids, data.ToJson() });
                        }
                        // The animation trigger fires even when Info is not a PlayerInfo and no
                        // RPC was sent.
                        PlayerInfoMecanimeTrigger.MecanimeTrigger(AvatarHelper.Instance.UIInteractiveMobActorEntityID, PlayerInfoMecanimeTrigger.TriggerType.OnInterAct);
                    }
                    else
                    {
                        // A recorded menu toggle handles the interaction itself and is also the
                        // target of the animation trigger.
                        AvatarHelper.Instance.UIInteractiveMenuToggle.OnInterActiveBtn();
                        PlayerInfoMecanimeTrigger.MecanimeTrigger(AvatarHelper.Instance.UIInteractiveMenuToggle, PlayerInfoMecanimeTrigger.TriggerType.OnInterAct);
                    }
                }
			}
		}

		/// <summary>
		/// UI参照設定のイベント
		/// </summary>
		/// <param name="type">UI参照ターゲット</param>
		/// <param name="isVisible">true:参照表示、false:参照非表示</param>
		private void onUIVisible(int type, bool isVisible, string callerName)
		{
			switch (type)
			{
			// ActionUI switches every widget and collider cached in Awake and stores the state in
			// _isVisible, which the ActionButtonUI case reads later.
			case (int)E_UIVisiableType.UIVisiable_ActionUI:
				// UIオブジェクトのvisible
				_isVisible = isVisible;
				for (int i = 0; i < _widgets.Length; i++)
				{
					_widgets[i].enabled = _isVisible;
				}
				// UIオブジェクトのイベント関係visible
				for (int i = 0; i < _colliders.Length; i++)
				{
					_colliders[i].enabled = _isVisible;
				}
				if (_isVisible)
				{
					// Showing the HUD re-applies the interactive button from AvatarHelper's
					// UIInteractiveTrigger, so that button follows the flag rather than the HUD's
					// state.
					_setInteractive(AvatarHelper.Instance.UIInteractiveTrigger);
					
					// In the First scene type the skill and item buttons are shown but disabled.
					if (SceneManager.Instance.CurrentSceneType == SceneType.First)
					{
						onUIEnable((int)E_UIEnableType.UIEnable_SkillsUI, false);
						onUIEnable((int)E_UIEnableType.UIEnable_UseItemUI, false);
					}
				}
				break;
			case (int)E_UIVisiableType.UIVisiable_ActionButtonUI:
				// Recursion lets one event cover six button groups; the InteractiveButton case
				// inside also receives isVisible.
				onUIVisible((int)E_UIVisiableType.UIVisiable_Attack, isVisible, "UISkills.onUIVisible.ActionUI");
				onUIVisible((int)E_UIVisiableType.UIVisiable_InteractiveButton, isVisible, "UISkills.onUIVisible.ActionUI");
				onUIVisible((int)E_UIVisiableType.UIVisiable_SkillsUI, isVisible, "UISkills.onUIVisible.ActionUI");
				onUIVisible((int)E_UIVisiableType.UIVisiable_UseItemUI, isVisible, "UISkills.onUIVisible.ActionUI");
				onUIVisible((int)E_UIVisiableType.UIVisiable_HideButtonUI, isVisible, "UISkills.onUIVisible.ActionUI");
				onUIVisible((int)E_UIVisiableType.UIVisiable_BackButtonUI, isVisible, "UISkills.onUIVisible.ActionUI");

				// Tests the stored _isVisible, not isVisible. Example: with _isVisible true,
				// isVisible true and UIInteractiveTrigger false, the interactive button the
				// recursion just showed is hidden again.
				if (_isVisible)
				{
					_setInteractive(AvatarHelper.Instance.UIInteractiveTrigger);
				}
				break;
			case (int)E_UIVisiableType.UIVisiable_StateUI:
				onUIVisible((int)E_UIVisiableType.UIVisiable_MainUIButton, isVisible, "UISkills.onUIVisible.CenterAnchor");
				onUIVisible((int)E_UIVisiableType.UIVisiable_EXPBar, isVisible, "UISkills.onUIVisible.CenterAnchor");
				onUIVisible((int)E_UIVisiableType.UIVisiable_BGTotalState, isVisible, "UISkills.onUIVisible.CenterAnchor");
				break;
			case (int)E_UIVisiableType.UIVisiable_Attack:
 				// The attack button and anchor are switched only on battle maps; elsewhere they
 				// keep their state.
 				if (SceneManager.Instance.IsBattleMap())
 				{
 					_activeUIVisiable(TransformUI.BtnAttack, isVisible);
 					_setWidgetAnchors(isVisible);
 				}
				break;
			case (int)E_UIVisiableType.UIVisiable_InteractiveButton:
				_activeUIVisiable(TransformUI.BtnInteractive, isVisible);
				_setWidgetAnchors(isVisible);
				break;
			case (int)E_UIVisiableType.UIVisiable_UseItemUI:
				_activeUIVisiable(TransformUI.BtnItem0, isVisible);
				_activeUIVisiable(TransformUI.BtnItem1, isVisible);
				_activeUIVisiable(TransformUI.BtnItem2, isVisible);
				_activeUIVisiable(TransformUI.BtnPotionNext, isVisible);
				_activeUIVisiable(TransformUI.BtnPotionPrev, isVisible);
				_setWidgetAnchors(isVisible);
				break;
			case (int)E_UIVisiableType.UIVisiable_HideButtonUI:
				_activeUIVisiable(TransformUI.BtnHide, isVisible);
				_setWidgetAnchors(isVisible);
				break;
			case (int)E_UIVisiableType.UIVisiable_BackButtonUI:
				_activeUIVisiable(TransformUI.BtnBack, isVisible);
				_setWidgetAnchors(isVisible);
				break;
			// Besides the nine slots, the skill page buttons and BtnTrace are switched together
			// with them.
			case (int)E_UIVisiableType.UIVisiable_SkillsUI:
				_activeUIVisiable(TransformUI.BtnSkillSlot1, isVisible);
				_activeUIVisiable(TransformUI.BtnSkillSlot2, isVisible);
				_activeUIVisiable(TransformUI.BtnSkillSlot3, isVisible);
				_activeUIVisiable(TransformUI.BtnSkillSlot4, isVisible);
				_activeUIVisiable(TransformUI.BtnSkillSlot5, isVisible);
				_activeUIVisiable(TransformUI.BtnSkillSlot6, isVisible);
				_activeUIVisiable(TransformUI.BtnSkillSlot7, isVisible);
				_activeUIVisiable(TransformUI.BtnSkillSlot8, isVisible);
				_activeUIVisiable(TransformUI.BtnSkillSlot9, isVisible);
				_activeUIVisiable(TransformUI.BtnSkillPrev, isVisible);
				_activeUIVisiable(TransformUI.BtnSkillNext, isVisible);
				_activeUIVisiable(TransformUI.BtnTrace, isVisible);
				_setWidgetAnchors(isVisible);
				break;		
			case (int)E_UIVisiableType.UIVisiable_MainUIButton:
				_activeUIVisiable(TransformUI.BtnMainUI, isVisible);
				break;
			case (int)E_UIVisiableType.UIVisiable_EXPBar:
				_activeUIVisiable(TransformUI.EXPBar, isVisible);
				break;
			// BGTotalState also carries the HP, MP and SG bars and the HP and MP labels and
			// values.
			case (int)E_UIVisiableType.UIVisiable_BGTotalState:
				_activeUIVisiable(TransformUI.BGTotalState, isVisible);
				_activeUIVisiable(TransformUI.HPBar, isVisible);
				_activeUIVisiable(TransformUI.MPBar, isVisible);
				_activeUIVisiable(TransformUI.SGBar, isVisible);
				_activeUIVisiable(TransformUI.LabelHP, isVisible);
				_activeUIVisiable(TransformUI.LabelMP, isVisible);
				_activeUIVisiable(TransformUI.HPValue, isVisible);
				_activeUIVisiable(TransformUI.MPValue, isVisible);
				break;
			case (int)E_UIVisiableType.UIVisiable_SaviorButton:
				_activeUIVisiable(TransformUI.SaviorButton, isVisible);
				break;
			}
		}

		/// <summary>
		/// UI操作のイベント
		/// </summary>
		/// <param name="type">UI操作ターゲット</param>
		/// <param name="isEnable">true:操作許可、false:操作不許可</param>
		private void onUIEnable(int type, bool isEnable)
		{
			switch (type)
			{
			// ActionUI fans out to ActionButtonUI and StateUI; ActionButtonUI then covers attack,
			// skills, items, hide and back, but not the interactive button, which changes only
			// through its own type.
			case (int)E_UIEnableType.UIEnable_ActionUI:
				onUIEnable((int)E_UIEnableType.UIEnable_ActionButtonUI, isEnable);
				onUIEnable((int)E_UIEnableType.UIEnable_StateUI, isEnable);
				break;
			case (int)E_UIEnableType.UIEnable_ActionButtonUI:
				onUIEnable((int)E_UIEnableType.UIEnable_Attack, isEnable);
				onUIEnable((int)E_UIEnableType.UIEnable_SkillsUI, isEnable);
				onUIEnable((int)E_UIEnableType.UIEnable_UseItemUI, isEnable);
				onUIEnable((int)E_UIEnableType.UIEnable_HideButtonUI, isEnable);
				onUIEnable((int)E_UIEnableType.UIEnable_BackButtonUI, isEnable);
				break;
			case (int)E_UIEnableType.UIEnable_StateUI:
				onUIEnable((int)E_UIEnableType.UIEnable_MainUIButton, isEnable);
				onUIEnable((int)E_UIEnableType.UIEnable_EXPBar, isEnable);
				onUIEnable((int)E_UIEnableType.UIEnable_BGTotalState, isEnable);
				break;
			case (int)E_UIEnableType.UIEnable_Attack:
				// The attack button's enabled state is left alone in the First scene type.
				if (SceneManager.Instance.CurrentSceneType != SceneType.First)
				{
					_activeUIEnable(TransformUI.BtnAttack, isEnable);
				}
				break;
			case (int)E_UIEnableType.UIEnable_InteractiveButton:
				_activeUIEnable(TransformUI.BtnInteractive, isEnable);
				break;
			case (int)E_UIEnableType.UIEnable_UseItemUI:
				_activeUIEnable(TransformUI.BtnItem0, isEnable);
				_activeUIEnable(TransformUI.BtnItem1, isEnable);
				_activeUIEnable(TransformUI.BtnItem2, isEnable);
				_activeUIEnable(TransformUI.BtnPotionNext, isEnable);
				_activeUIEnable(TransformUI.BtnPotionPrev, isEnable);
				break;
			case (int)E_UIEnableType.UIEnable_HideButtonUI:
				_activeUIEnable(TransformUI.BtnHide, isEnable);
				break;
			case (int)E_UIEnableType.UIEnable_BackButtonUI:
				_activeUIEnable(TransformUI.BtnBack, isEnable);
				break;
			case (int)E_UIEnableType.UIEnable_SkillsUI:
				_activeUIEnable(TransformUI.BtnSkillSlot1, isEnable);
				_activeUIEnable(TransformUI.BtnSkillSlot2, isEnable);
				_activeUIEnable(TransformUI.BtnSkillSlot3, isEnable);
				_activeUIEnable(TransformUI.BtnSkillSlot4, isEnable);
				_activeUIEnable(TransformUI.BtnSkillSlot5, isEnable);
				_activeUIEnable(TransformUI.BtnSkillSlot6, isEnable);
				_activeUIEnable(TransformUI.BtnSkillSlot7, isEnable);
				_activeUIEnable(TransformUI.BtnSkillSlot8, isEnable);
				_activeUIEnable(TransformUI.BtnSkillSlot9, isEnable);
				_activeUIEnable(TransformUI.BtnSkillPrev, isEnable);
				_activeUIEnable(TransformUI.BtnSkillNext, isEnable);
				_activeUIEnable(TransformUI.BtnTrace, isEnable);
				break;
			
			case (int)E_UIEnableType.UIEnable_MainUIButton:
				_activeUIEnable(TransformUI.BtnMainUI, isEnable);
				break;
			case (int)E_UIEnableType.UIEnable_EXPBar:
				_activeUIEnable(TransformUI.EXPBar, isEnable);
				break;
			case (int)E_UIEnableType.UIEnable_BGTotalState:
				// Only transforms with a CDButton react (see _activeUIEnable); a bar or label
				// without one stays as it is.
				_activeUIEnable(TransformUI.BGTotalState, isEnable);
				_activeUIEnable(TransformUI.HPBar, isEnable);
				_activeUIEnable(TransformUI.MPBar, isEnable);
				_activeUIEnable(TransformUI.SGBar, isEnable);
				_activeUIEnable(TransformUI.LabelHP, isEnable);
				_activeUIEnable(TransformUI.LabelMP, isEnable);
				_activeUIEnable(TransformUI.HPValue, isEnable);
				_activeUIEnable(TransformUI.MPValue, isEnable);
				break;
			case (int)E_UIEnableType.UIEnable_SaviorButton:
				_activeUIEnable(TransformUI.SaviorButton, isEnable);
				break;
			}
		}

		/// <summary>
		/// UI表示
		/// </summary>
		/// <param name="uiTransform">変換</param>
		/// <param name="isVisible">true:表示、false:非表示</param>
		void _activeUIVisiable(Transform uiTransform, bool isVisible)
		{
			// A null transform is ignored, so a missing child never throws here.
			if (uiTransform != null)
			{
				UIWidget[] widgets;
				Collider[] colliders;
				// The object's own components are set first, then GetComponentsInChildren sets
				// them again together with active descendants; inactive descendants are skipped.
				widgets = uiTransform.GetComponents<UIWidget>();
				colliders = uiTransform.GetComponents<Collider>();
				for (int i = 0; i < widgets.Length; i++)
				{
					widgets[i].enabled = isVisible;
				}
				for (int i = 0; i < colliders.Length; i++)
				{
					colliders[i].enabled = isVisible;
				}
				widgets = uiTransform.GetComponentsInChildren<UIWidget>();
				colliders = uiTransform.GetComponentsInChildren<Collider>();
				for (int i = 0; i < widgets.Length; i++)
				{
					widgets[i].enabled = isVisible;
				}
				for (int i = 0; i < colliders.Length; i++)
				{
					colliders[i].enabled = isVisible;
				}

				UIButton btn = uiTransform.GetComponent<UIButton>();
				if (btn != null)
				{
					// Passing the current isEnabled refreshes the button's tint right away without
					// changing whether it is enabled.
					btn.UpdateColor(btn.isEnabled, true);
					// Skill and item buttons run HideButtonAction on every call, whether showing
					// or hiding.
					if (btn is GeneralSkillButton)
					{
						((GeneralSkillButton)btn).HideButtonAction();
					}
					else if (btn is UseItemButton)
					{
						((UseItemButton)btn).HideButtonAction();
					}

				}
			}
		}

		/// <param name="uiTransform">変換</param>
		/// <param name="isVisible">true:操作許可、false:操作不許可</param>
		void _activeUIEnable(Transform uiTransform, bool isVisible)
		{
			// Enabling works only through CDButton.SetEnable; a transform without a CDButton is
			// unaffected.
			if (uiTransform != null)
			{
				CDButton cb = uiTransform.GetComponent<CDButton>();
				if (cb != null)
				{
					cb.SetEnable(isVisible);
				}
			}
		}

		/// <summary>
		/// Only ever turns the anchor widget on: a false call leaves it as it is, so hiding a group
		/// never disables the anchor.
		/// </summary>
		void _setWidgetAnchors(bool isVisible)
		{
			if (transformUIWidgetAnchors != null)
			{
				if(isVisible)
				{
					transformUIWidgetAnchors.enabled = isVisible;
				}
			}
		}

		void _setInteractive(bool isVisible)
		{
			// Routes through onUIVisible so the interactive button gets the same widget, collider
			// and anchor handling as any other group.
			onUIVisible((int)E_UIVisiableType.UIVisiable_InteractiveButton, isVisible, "UISkills._setInteractive");
		}

		void OnChangeStateRate(ICharacterBase info)
		{
			if (info is global::OBDATEC.ClientPlugin.PlayerInfo)
			{
			}
		}

		/// <summary>
		/// Skips a null transform or one without a CDButton.
		/// </summary>
		void ResetCDTime(Transform transform)
		{
			if (transform != null)
			{
				CDButton cb = transform.GetComponent<CDButton>();
				if (cb != null)
				{
					cb.ResetCDTime();
				}
			}
		}

		public void ResetCDButton()
		{
			ResetCDTime(TransformUI.BtnSkillSlot1);
			ResetCDTime(TransformUI.BtnSkillSlot2);
			ResetCDTime(TransformUI.BtnSkillSlot3);
			ResetCDTime(TransformUI.BtnSkillSlot4);
		}
	}
}
