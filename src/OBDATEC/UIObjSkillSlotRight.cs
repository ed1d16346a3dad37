/*
 * Drives the right-hand panel of a skill-slot screen. It cycles through four factions, fills up to
 * ten skill buttons with the player's class skills for the chosen faction, shows details for the
 * selected skill, and equips or unequips it in the slot selected on the owner's left panel.
 * Selecting a faction resets the buttons, rebuilds them from SkillGroupData, then selects the
 * first unlocked button; selecting a button stores _nowSelectBtn and _skillID, which OnConfirmBtn
 * reads later. Slot changes go through SkillMediator.SendChangeSkillSlot, and Refresh then
 * rebuilds the panel after a 0.1 second coroutine delay. Button and faction IDs are 1-based and
 * map to 0-based array indices by subtracting one.
 */
using System.Collections;

using UnityEngine;

using Zenlebex.Framework;
using OBDATEC.ClientPlugin;

using OBDATEC.Common;

namespace OBDATEC
{
	public class UIObjSkillSlotRight : UIObject
	{
		/// <summary>
		/// Faction IDs run from 1 to this value; FactionBall and FactionNameLocalization need at
		/// least this many entries, which checkPublicAvailability enforces.
		/// </summary>
		private const int _factionCount = 4;
		/// <summary>
		/// RightBtns must hold at least this many buttons, while _btnCount counts only the ones
		/// filled for the current faction.
		/// </summary>
		private const int _btnCountMax = 10;

		public UIObjSkillSlotPageUnite Owner;

		public UIObjSkillSlotRightBtn[] RightBtns;
		public UIScrollView BtnScrollView;

		public UILabel SkillName;
		public UIObjSkillSlotRightDamageInfo SkillInfo;
		public UILabel ExclusiveInfo;
		public UIObjSkillSlotRightAccessoryInfo SkillAbility;
		public UILabel FactionName;
		public GameObject[] FactionBall;

		public GameObject ConfirmBtn;
		public GameObject UnConfirmBtn;

		public string[] FactionNameLocalization;
		public string ExclusiveMsgLocalization;

		private int _nowSelectFaction;
		private int _nowSelectBtn;
		/// <summary>
		/// Holds the skill last passed to _updateSkillInfo, which is the skill that confirm, swap
		/// and exclusive replacement send; it is -2 until a button is selected.
		/// </summary>
		private int _skillID = -2;

		/// <summary>
		/// Set by _setupSkillSlots; the loops over shown buttons scan RightBtns indices 0 to
		/// _btnCount - 1.
		/// </summary>
		private int _btnCount = _btnCountMax;

		public int SkillID { get { return _skillID; } }
		public int NowSelectFaction { get { return _nowSelectFaction; } }

		public void OnAwakeBtn()
		{
			Owner.OnAwakeBtnClicked();
		}

		/// <summary>
		/// A locked skill shows a warning. A skill already in the selected slot is removed from it.
		/// A skill in another slot prompts a swap. A skill whose faction already has an exclusive
		/// skill slotted prompts a replacement. Any other skill goes straight into the selected
		/// slot.
		/// </summary>
		public void OnConfirmBtn()
		{
			if (RightBtns[_btnIDToRightBtnsIndex(_nowSelectBtn)].IsLock) {
				// The warning's callback is turnOffMainUI, which hides the Normal UI layer.
				UIWarningInfo.Instance.ShowWithoutChangeBusinessMenu("SYS000364", "717", new System.Action(turnOffMainUI), null);
				return;
			}
			
			// A returned slot ID of 0 means the skill is not in any slot.
			int slotID = Owner.SlotLeft.IsSkillInSlot(_skillID);

			if (slotID != 0) {
				if (slotID == Owner.SlotLeft.NowSelectSlot) {
					// Sending skill 0 clears the slot, so confirming a skill that already sits in
					// the current slot unequips it.
					BasePlayerInfoMediator<SkillMediator>.Instance.SendChangeSkillSlot(Owner.SlotLeft.SlotIDToLeftSlotsIndex(slotID), 0);
					Refresh(_nowSelectFaction, _nowSelectBtn);
				}
				else {
					// If the player answers yes, _swapReturnResult clears the other slot and puts
					// the skill into the selected one.
					Message2ButtonManager.Instance.Init("904", "907", _swapReturnResult, slotID);
				}
			}
			else if (Owner.SlotLeft.IsExclusiveFactionSkillInSlot(_skillID)) {
				// slotID is 0 on this branch, so factionID stays 0 unless both data lookups
				// succeed.
				int factionID = slotID;
				if (BaseData<int, SkillMainData>.Data.ContainsKey(_skillID)) {
					var data = BaseData<int, SkillMainData>.Data[_skillID];

					if (BaseData<int, SkillGroupData>.Data.ContainsKey(data.GroupID)) {
						factionID = BaseData<int, SkillGroupData>.Data[data.GroupID].FactionID;
					}
					else {
						Debug.LogError("[UIObjSkillSlotPageUnite.OnConfirmBtn] Invalid data.GroupID in SkillGroupData. data.GroupID: " + data.GroupID);
					}
				}
				// The prompt shows the localized faction name; if the player answers yes,
				// _exclusiveReturnResult clears the slot holding the conflicting exclusive skill
				// first.
				Message2ButtonManager.Instance.Init("905", "907", _exclusiveReturnResult, Localization.Get(FactionNameLocalization[_factionIDToFactionBallIndex(factionID)]));
			}
			else {

				BasePlayerInfoMediator<SkillMediator>.Instance.SendChangeSkillSlot(
						Owner.SlotLeft.SlotIDToLeftSlotsIndex(Owner.SlotLeft.NowSelectSlot), _skillID);
				Refresh(_nowSelectFaction, _nowSelectBtn);
			}
		}

		public void OnFactionLeftBtn()
		{
			// Steps backwards with wrap-around, so faction 1 goes to 4.
			int newFaction = _nowSelectFaction - 1;
			
			if (newFaction <= 0) {
				newFaction = _factionCount;
			}
			
			// Refresh is called with btnID 0, so the first unlocked button of the new faction gets
			// selected.
			Refresh(newFaction);
		}
		public void OnFactionRightBtn()
		{
			// Steps forwards with wrap-around, so faction 4 goes to 1.
			int newFaction = _nowSelectFaction + 1;

			if (newFaction > _factionCount) {
				newFaction = 1;
			}
			
			Refresh(newFaction);
		}

		/// <summary>
		/// Order matters here. The faction ball and name update first, then the buttons are rebuilt
		/// (the callback runs after they are reset), and finally the first unlocked button is
		/// chosen using the new _btnCount.
		/// </summary>
		public void SetSelectFaction(int factionID, System.Action callback = null)
		{
			_nowSelectFaction = factionID;

			_setFactionBallActive(factionID);
			_setupSkillSlots(factionID, callback);

			_clickFirstUnLockBtn();

			//滾輪reset
			BtnScrollView.enabled = true;
			BtnScrollView.ResetPosition();
			if (_btnCount <= 5) {	//預設滾輪上限為5，超過這數字要重置
				BtnScrollView.enabled = false;
			}
		}
		
		/// <summary>
		/// Looks up the skill held by the button; since btnID is 1-based, btnID 1 reads
		/// RightBtns[0].
		/// </summary>
		public void OnBtnClick(int btnID)
		{
			OnBtnClick(btnID, RightBtns[_btnIDToRightBtnsIndex(btnID)].SkillID);
		}

		public void OnBtnClick(int btnID, int skillID)
		{
			// This must be set before _updateSkillInfo runs, because that method reads
			// _nowSelectBtn to check the button's lock state.
			_nowSelectBtn = btnID;
			_updateSkillInfo(skillID);
			_setSelectBtn(_nowSelectBtn);
		}

		/// <summary>
		/// Picks the faction, then the button whose skill equals skillID. If skillID is not
		/// positive or no button matches, the first unlocked button is selected. A match overrides
		/// the first-unlocked choice already made inside SetSelectFaction.
		/// </summary>
		public void SetSelectBtnBySkillID(int factionID, int skillID, System.Action callback = null) {
			SetSelectFaction(factionID, callback);

			if (skillID > 0) {
				// Reset to -1 so the check after the loop can tell whether any button matched.
				_nowSelectBtn = -1;
				for (int i = 0; i < _btnCount; i++) {
					if (RightBtns[i].SkillID == skillID) {
						OnBtnClick(_rightBtnsIndexToBtnID(i), skillID);
					}
				}
				if (_nowSelectBtn == -1) {
					_clickFirstUnLockBtn();
				}
			}
			else {
				_clickFirstUnLockBtn();
			}
		}

		/// <summary>
		/// Runs the rebuild as a coroutine after 0.1 seconds. A btnID of 0 or less selects the
		/// first unlocked button; any other value re-clicks that button.
		/// </summary>
		public void Refresh(int factionID, int btnID = 0)
		{
			StartCoroutine(_delayRefresh(factionID, btnID));
		}

		public void Refresh()
		{
		}

		/// <summary>
		/// When the panel finishes animating in, rebuilds the current faction and restores the
		/// previously selected button.
		/// </summary>
		public override void OnAnimationFinished()
		{
			if (_turnOn) {
				BtnScrollView.ResetPosition();

				// The value is saved first because SetSelectFaction resets _nowSelectBtn through
				// _clickFirstUnLockBtn.
				int tmpSelectBtn = _nowSelectBtn;

				SetSelectFaction(_nowSelectFaction);

				//若沒有上一個按鈕紀錄，代表是一開始背包開始跑animation，那就自動點第一個可選取的技能按鈕
				if (tmpSelectBtn <= 0) {
					_clickFirstUnLockBtn();
				}
				else {
					OnBtnClick(tmpSelectBtn);
				}
			}

			base.OnAnimationFinished();
		}

		private void Start()
		{
			// The panel is turned on only if every inspector reference passes validation.
			if (checkPublicAvailability())
				return;

			Turn(true);
		}

		/// <summary>
		/// Returns true as soon as any required reference is null or any required array is too
		/// short, after logging the problem and destroying this component. False means the panel is
		/// usable.
		/// </summary>
		private bool checkPublicAvailability()
		{
			if (Owner == null) {
				Debug.LogError("[UIObjSkillSlotRight.checkPublicAvailability] Owner is null. gameObject.name: " + gameObject.name);
				Destroy(this);
				return true;
			}

			if (RightBtns.Length < _btnCountMax) {
				Debug.LogError("[UIObjSkillSlotRight.checkPublicAvailability] RightBtns[] Length issue. gameObject.name: " + gameObject.name + ", RightBtns.Length: " + RightBtns.Length);
				Destroy(this);
				return true;
			}

			for (int i = 0; i < _btnCountMax; i++) {
				if (RightBtns[i] == null) {
					Debug.LogError("[UIObjSkillSlotRight.checkPublicAvailability] RightBtns[i] is null. gameObject.name: " + gameObject.name + ", index: " + i);
					Destroy(this);
					return true;
				}
			}


			if (BtnScrollView == null) {
				Debug.LogError("[UIObjSkillSlotRight.checkPublicAvailability] BtnScrollView is null. gameObject.name: " + gameObject.name);
				Destroy(this);
				return true;
			}

			if (SkillName == null) {
				Debug.LogError("[UIObjSkillSlotRight.checkPublicAvailability] SkillName is null. gameObject.name: " + gameObject.name);
				Destroy(this);
				return true;
			}

			if (SkillInfo == null) {
				Debug.LogError("[UIObjSkillSlotRight.checkPublicAvailability] SkillInfo is null. gameObject.name: " + gameObject.name);
				Destroy(this);
				return true;
			}

			if (ExclusiveInfo == null) {
				Debug.LogError("[UIObjSkillSlotRight.checkPublicAvailability] ExclusiveInfo is null. gameObject.name: " + gameObject.name);
				Destroy(this);
				return true;
			}

			if (SkillAbility == null) {
				Debug.LogError("[UIObjSkillSlotRight.checkPublicAvailability] SkillAbility is null. gameObject.name: " + gameObject.name);
				Destroy(this);
				return true;
			}

			if (FactionName == null) {
				Debug.LogError("[UIObjSkillSlotRight.checkPublicAvailability] FactionName is null. gameObject.name: " + gameObject.name);
				Destroy(this);
				return true;
			}

			if (FactionBall.Length < _factionCount) {
				Debug.LogError("[UIObjSkillSlotRight.checkPublicAvailability] FactionBall[] Length issue. gameObject.name: " + gameObject.name + ", FactionBall.Length: " + FactionBall.Length);
				Destroy(this);
				return true;
			}

			if (FactionNameLocalization.Length < _factionCount) {
				Debug.LogError("[UIObjSkillSlotRight.checkPublicAvailability] FactionNameLocalization[] Length issue. gameObject.name: " + gameObject.name + ", FactionNameLocalization.Length: " + FactionNameLocalization.Length);
				Destroy(this);
				return true;
			}

			for (int i = 0; i < _factionCount; i++) {
				if (FactionBall[i] == null) {
					Debug.LogError("[UIObjSkillSlotRight.checkPublicAvailability] FactionBall[i] is null. gameObject.name: " + gameObject.name + ", index: " + i);
					Destroy(this);
					return true;
				}

				if (FactionNameLocalization[i] == null) {
					Debug.LogError("[UIObjSkillSlotRight.checkPublicAvailability] FactionBall[i] is null. gameObject.name: " + gameObject.name + ", index: " + i);
					Destroy(this);
					return true;
				}
			}

			if (ConfirmBtn == null) {
				Debug.LogError("[UIObjSkillSlotRight.checkPublicAvailability] ConfirmBtn is null. gameObject.name: " + gameObject.name);
				Destroy(this);
				return true;
			}

			if (UnConfirmBtn == null) {
				Debug.LogError("[UIObjSkillSlotRight.checkPublicAvailability] UnConfirmBtn is null. gameObject.name: " + gameObject.name);
				Destroy(this);
				return true;
			}

			return false;
		}

		private int _btnIDToRightBtnsIndex(int btnID)
		{
			// For example, button ID 1 maps to RightBtns index 0.
			return btnID - 1;
		}

		private int _rightBtnsIndexToBtnID(int rightBtnsIndex)
		{
			return rightBtnsIndex + 1;
		}

		private int _factionIDToFactionBallIndex(int factionID)
		{
			// Faction IDs 1 to 4 map to FactionBall indices 0 to 3.
			return factionID - 1;
		}

		/// <summary>
		/// Stores skillID and fills in the name, damage info, exclusivity note and accessory info,
		/// then chooses whether ConfirmBtn or UnConfirmBtn is shown. An ID missing from
		/// SkillMainData, such as 0, clears the labels and hides both buttons.
		/// </summary>
		private void _updateSkillInfo(int skillID)
		{
			_skillID = skillID;

			if (BaseData<int, SkillMainData>.Data.ContainsKey(_skillID)) {

				var data = BaseData<int, SkillMainData>.Data[_skillID];

				// The name key is "N" followed by the ID; skill 1203, for example, reads the key
				// "N1203".
				SkillName.text = Localization.Get("N" + _skillID);
				SkillInfo.SkillID = _skillID;

				bool isExclusive = false;
				int factionID = 0;
				if (BaseData<int, SkillGroupData>.Data.ContainsKey(data.GroupID)) {
					isExclusive = BaseData<int, SkillGroupData>.Data[data.GroupID].IsExclusive;
					factionID = BaseData<int, SkillGroupData>.Data[data.GroupID].FactionID;
					if (isExclusive) {
						ExclusiveInfo.gameObject.SetActive(true);
						// ExclusiveMsgLocalization is a format string whose single argument is the
						// localized faction name.
						ExclusiveInfo.text = string.Format(Localization.Get(ExclusiveMsgLocalization), Localization.Get(FactionNameLocalization[_factionIDToFactionBallIndex(factionID)]));
					}
					else {
						ExclusiveInfo.gameObject.SetActive(false);
					}
				}
				else {
					Debug.LogError("[UIObjSkillSlotRight._updateSkillInfo] Invalid data.GroupID in SkillGroupData. data.GroupID: " + data.GroupID + ", _skillID: " + _skillID);
				}

				SkillAbility.RefreshInfo(_skillID);
				
				// Reads the currently selected button, so _nowSelectBtn must already point at the
				// button being shown. A locked skill still shows ConfirmBtn, and pressing it
				// triggers the lock warning in OnConfirmBtn.
				if (RightBtns[_btnIDToRightBtnsIndex(_nowSelectBtn)].IsLock) {
					ConfirmBtn.SetActive(true);
					UnConfirmBtn.SetActive(false);
				}
				else {
					int slotID = Owner.SlotLeft.IsSkillInSlot(_skillID);
					if (Owner.SlotLeft.IsExclusiveFactionSkillInSlot(_skillID)) {
						ConfirmBtn.SetActive(true);
						UnConfirmBtn.SetActive(false);
					}
					else if (slotID != 0) {
						// UnConfirmBtn is shown only when the skill already sits in the selected
						// slot and no exclusive conflict applies; every other case shows
						// ConfirmBtn.
						if (slotID == Owner.SlotLeft.NowSelectSlot) {
							ConfirmBtn.SetActive(false);
							UnConfirmBtn.SetActive(true);
						}
						else {
							ConfirmBtn.SetActive(true);
							UnConfirmBtn.SetActive(false);
						}
					}
					else {
						ConfirmBtn.SetActive(true);
						UnConfirmBtn.SetActive(false);
					}
				}
			}
			else {
				SkillName.text = string.Empty;
				SkillInfo.SkillID = 0;
				SkillAbility.RefreshInfo(0);
				ConfirmBtn.SetActive(false);
				UnConfirmBtn.SetActive(false);
			}
		}

		private void _turnOffAllBtnGlow()
		{
			for (int i = 0; i < _btnCount; i++) {
				RightBtns[i].SetSelectActive(false);
			}
		}

		/// <summary>
		/// Lights only the button whose BtnID property equals btnID. IDs outside 1 to 10 are logged
		/// and leave the glow unchanged.
		/// </summary>
		private void _setSelectBtn(int btnID)
		{
			if (btnID <= 0 || btnID > _btnCountMax) {
				Debug.LogError("[UIObjSkillSlotRight._setSelectBtn] Invalid btnID. btnID: " + btnID);
				return;
			}
			
			for (int i = 0; i < _btnCount; i++) {
				RightBtns[i].SetSelectActive(RightBtns[i].BtnID == btnID);
			}
		}

		/// <summary>
		/// Shows only the ball for factionID and sets the faction label. IDs outside 1 to 4 are
		/// logged and change nothing.
		/// </summary>
		private void _setFactionBallActive(int factionID)
		{
			if (factionID <= 0 || factionID > _factionCount) {
				Debug.LogError("[UIObjSkillSlotRight._setFactionBallActive] Invalid factionID. factionID: " + factionID);
				return;
			}
			
			for (int i = 0; i < _factionCount; i++) {
				FactionBall[i].SetActive(i == _factionIDToFactionBallIndex(factionID));
			}

			FactionName.text = Localization.Get(FactionNameLocalization[_factionIDToFactionBallIndex(factionID)]);
		}

		/// <summary>
		/// Clears all ten buttons and runs the optional callback. It then fills one button for each
		/// skill group that matches the player's class and factionID, counting them in _btnCount.
		/// </summary>
		private void _setupSkillSlots(int factionID, System.Action callback = null)
		{
			var playerInfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;

			for (int i = 0; i < _btnCountMax; i++) {
				RightBtns[i].SetupBtn(0, false);
			}

			if (callback != null) {
				callback();
				callback = null;
			}
			
			_btnCount = 0;

			foreach (var skillGroupID_data in BaseData<int, SkillGroupData>.Data)
			{
				var skillGroupID = skillGroupID_data.Key;
				var data = skillGroupID_data.Value;

				if ((int)data.CareerLimit != playerInfo.PlayerClass)
					continue;

				if (data.FactionID != factionID)
					continue;

				// The group ID also serves as a key in SkillMainData, so each group ID doubles as
				// a skill ID.
				if (BaseData<int, SkillMainData>.Data.ContainsKey(skillGroupID)) {
					bool isLearn = checkIsLearn(skillGroupID);

					if (isLearn) {
						if (BasePlayerInfoMediator<SkillMediator>.Instance.SkillGroupIDToHighestLevelSkillID.ContainsKey(skillGroupID)) {
							// For a learned group, the button shows the player's highest-level
							// skill ID in that group instead of the group ID.
							skillGroupID = BasePlayerInfoMediator<SkillMediator>.Instance.SkillGroupIDToHighestLevelSkillID[skillGroupID];
						}
						else {
							Debug.LogError("[UIObjSkillSlotRight._setupSkillSlots] Learned skillID not in SkillGroupIDToHighestLevelSkillID. skillID: " + skillGroupID);
						}
					}
					
					// data.Order is the 1-based button position, so Order 3 fills RightBtns[2];
					// unlearned groups get a locked button.
					RightBtns[_btnIDToRightBtnsIndex(data.Order)].SetupBtn(skillGroupID, isLearn == false);

					_btnCount++;
				}
				else {
					Debug.LogError("[UIObjSkillSlotRight._setupSkillSlots] Invalid skillID in SkillGroupData. skillID: " + skillGroupID);
				}
			}
		}


		/// <summary>
		/// A group counts as learned if its learn info says so, or if the mediator already tracks a
		/// highest-level skill for it.
		/// </summary>
		private bool checkIsLearn(int skillID)
		{
			if (SkillLearnInfo.LearnInfoMap[skillID].Learned) {
				return true;
			}
			
			foreach (int learnedSkillID in BasePlayerInfoMediator<SkillMediator>.Instance.SkillGroupIDToHighestLevelSkillID.Keys) {
				if (skillID == learnedSkillID) {
					return true;
				}
			}

			return false;
		}

		private IEnumerator _delayRefresh(int factionID, int btnID)
		{
			yield return new WaitForSeconds(0.1f);

			//撈到最新的技能資料之後，重點一下最新技能資料裡面有的最高等技能
			SetSelectFaction(factionID);

			//若沒有上一個按鈕紀錄，代表是一開始背包便跑這coroutine，那就自動點第一個可選取的技能按鈕
			if (btnID <= 0) {
				_clickFirstUnLockBtn();
			}
			else {
				OnBtnClick(btnID);
			}
		}

		/// <summary>
		/// Selects the first unlocked button among the first _btnCount entries. If none is
		/// unlocked, it clears the details and clicks button 1 anyway, which then shows whatever
		/// skill that button holds.
		/// </summary>
		private void _clickFirstUnLockBtn()
		{
			_nowSelectBtn = -1;
			bool isAlreadySelect = false;

			for (int i = 0; i < _btnCount; i++) {
				if (RightBtns[i].IsLock == false) {
					OnBtnClick(_rightBtnsIndexToBtnID(i));
					isAlreadySelect = true;
					break;
				}
			}

			if (!isAlreadySelect) {
				_updateSkillInfo(0);
				OnBtnClick(1);
			}
		}

		/// <summary>
		/// On a confirmed swap, the skill's current slot is cleared before the skill is placed in
		/// the selected slot, and then the panel refreshes.
		/// </summary>
		private void _swapReturnResult(bool result)
		{
			if (result == true) {
				BasePlayerInfoMediator<SkillMediator>.Instance.SendChangeSkillSlot(Owner.SlotLeft.SlotIDToLeftSlotsIndex(Owner.SlotLeft.IsSkillInSlot(_skillID)), 0);
				BasePlayerInfoMediator<SkillMediator>.Instance.SendChangeSkillSlot(Owner.SlotLeft.SlotIDToLeftSlotsIndex(Owner.SlotLeft.NowSelectSlot), _skillID);

				Refresh(_nowSelectFaction, _nowSelectBtn);
			}
		}

		/// <summary>
		/// Follows the same order as a swap, except the slot cleared is the one
		/// ExclusiveFactionSkillSlotID reports for the conflicting exclusive skill.
		/// </summary>
		private void _exclusiveReturnResult(bool result)
		{
			if (result == true) {
				BasePlayerInfoMediator<SkillMediator>.Instance.SendChangeSkillSlot(Owner.SlotLeft.SlotIDToLeftSlotsIndex(Owner.SlotLeft.ExclusiveFactionSkillSlotID(_skillID)), 0);
				BasePlayerInfoMediator<SkillMediator>.Instance.SendChangeSkillSlot(Owner.SlotLeft.SlotIDToLeftSlotsIndex(Owner.SlotLeft.NowSelectSlot), _skillID);

				Refresh(_nowSelectFaction, _nowSelectBtn);
			}
		}

		/// <summary>
		/// Hides the Normal UI layer; it is passed as the callback to the lock warning.
		/// </summary>
		private void turnOffMainUI()
		{
			Singleton<UserInputManager>.Instance.UIEvent.UIVisiable((int)UIType.Normal, false, "UIObjSkillSlotRight.turnOffMainUI");
		}
	}
}
