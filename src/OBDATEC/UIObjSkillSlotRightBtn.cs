/*
 * Shows one skill in the right-hand skill list: its icon, level text, the left slot it is assigned
 * to, a lock icon and a grey or red disabled overlay. SetupBtn fills all of these from
 * SkillMainData and from queries on the left slot panel reached through Owner.Owner.SlotLeft.
 * Selecting the button (through OnBtnClick or SetSelectActive) reports BtnID and the skill ID to
 * Owner and lights SelectGlow. Start checks every serialized reference and removes the component
 * if one is missing or BtnID is out of range.
 */
using UnityEngine;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;

namespace OBDATEC
{//>> public class UIObjSkillSlotRightBtn : UIObject

	public class UIObjSkillSlotRightBtn : UIObject
	{
		/// <summary>
		/// Valid BtnID values run from 1 to this value, inclusive.
		/// </summary>
		private const int BtnIDMax = 10;
		/// <summary>
		/// Sprite shown as the icon when the skill ID is not in SkillMainData.
		/// </summary>
		private const string _nullSkillBottom = "skill_bottom";

		#region member and property

		/// <summary>
		/// Stays -2 until SetupBtn assigns a real ID.
		/// </summary>
		private int _skillID = -2;	//	current skillID
		/// <summary>
		/// Starts locked. SetupBtn overwrites it on every call.
		/// </summary>
		private bool _isLock = true;

		public UIObjSkillSlotRight Owner;
		public int BtnID;
		public GameObject SelectGlow;
		public UISprite SkillIcon;
		public UILabel SkillLV;
		public GameObject SetSlotObj;
		public UILabel SetSlotID;
		public GameObject LockIcon;

		public UISprite DisableBtn;
		public UISprite DisableRedBtn;

		/// <summary>
		/// Starts null so the first assignment always runs, even a false one, which brings
		/// SelectGlow in line with the state. Reading IsSelect before any assignment throws,
		/// because Value is read from an empty nullable.
		/// </summary>
		private bool? _isselect = null;
		public bool IsSelect
		{
			get { return _isselect.Value; }
			protected set
			{
				// Acts only on a change or on the first assignment. Only a selection notifies
				// Owner; a deselection just hides the glow.
				if (_isselect != value || _isselect == null) {
					_isselect = value;
					if (_isselect.Value) {
						Owner.OnBtnClick(BtnID, _skillID);
					}
					SelectGlow.SetActive(_isselect.Value);
				}
			}
		}

		public int SkillID
		{
			get { return _skillID; }
		}

		public bool IsLock
		{
			get { return _isLock; }
		}

		#endregion

		#region Publise

		public void SetupBtn(int skillID, bool isLock)
		{
			_skillID = skillID;
			if (BaseData<int, SkillMainData>.Data.ContainsKey(_skillID) == true)
			{

				gameObject.SetActive(true);

				// The icon key is the skill's GroupID as a string, e.g. GroupID 1203 gives "1203".
				// If Icontable has that key, its IconID is used; otherwise the group string itself
				// is used as the sprite name.
				string icondata = BaseData<int, SkillMainData>.Data[_skillID].GroupID.ToString();
				if (BaseData<string, Icontable>.Data.ContainsKey(icondata)) {
					SkillIcon.spriteName = BaseData<string, Icontable>.Data[icondata].IconID;
				} else {
					SkillIcon.spriteName = icondata;
				}


				// Derivation skills show text key "281" followed by key "695" instead of a number.
				// Other skills show key "281" followed by the numeric level.
				if (SkillShowInfo.IsDerivation(_skillID)) {
					SkillLV.text = Localization.Get("281") + Localization.Get("695");
				} else {
					SkillLV.text = Localization.Get("281") + BaseData<int, SkillMainData>.Data[_skillID].Level.ToString();
				}

				// A result of 0 is treated as "not in any left slot". Any other value is shown as
				// the slot number.
				int slotNumber = Owner.Owner.SlotLeft.IsSkillInSlot(_skillID);
				if (slotNumber != 0)
				{
					SetSlotObj.SetActive(true);
					SetSlotID.text = slotNumber.ToString();
				}
				else
				{
					SetSlotObj.SetActive(false);
					SetSlotID.text = "";
				}

				_isLock = isLock;
				LockIcon.SetActive(isLock);

				// Locked buttons always get the grey overlay. Unlocked ones are greyed when
				// assigned to a left slot other than the selected one. An unassigned skill whose
				// exclusive faction skill sits in another slot gets the red overlay; otherwise the
				// button is enabled.
				if (isLock)
				{
					SetDisable(true, false);
				}
				else
				{
					if (slotNumber != 0)
					{
						if (slotNumber == Owner.Owner.SlotLeft.NowSelectSlot)
						{
							SetDisable(false, false);
						}
						else
						{
							SetDisable(true, false);
						}
					}
					else
					{
						if (Owner.Owner.SlotLeft.IsExclusiveFactionSkillInSlot(_skillID))
						{
							int exclusiveSkillSlotID = Owner.Owner.SlotLeft.ExclusiveFactionSkillSlotID(_skillID);
							// In this branch slotNumber is 0, so only the selected-slot test
							// matters. For example, an exclusive skill in slot 3 with slot 5
							// selected turns the button red, while selecting slot 3 enables it.
							if (exclusiveSkillSlotID != Owner.Owner.SlotLeft.NowSelectSlot && exclusiveSkillSlotID != slotNumber)
							{
								SetDisable(true, true);
							}
							else
							{
								SetDisable(false, false);
							}
						}
						else
						{
							SetDisable(false, false);
						}
					}
				}
			}
			else
			{
				// An unknown ID hides the button and leaves it locked and greyed, so stale data
				// from an earlier skill is not kept.
				gameObject.SetActive(false);
				SkillIcon.spriteName = _nullSkillBottom;
				SkillLV.text = "";
				SetSlotObj.SetActive(false);
				SetSlotID.text = "";

				_isLock = true;
				LockIcon.SetActive(true);
				SetDisable(true, false);		//	set selectable False
			}
			// Each setup clears the selection. Because the setter only notifies Owner on
			// selection, this never calls Owner.OnBtnClick.
			SetSelectActive(false);
		}

		/// <summary>
		/// 按鈕被點中時，呼叫此function
		/// </summary>
		public void OnBtnClick()
		{
			// Does nothing further if the button is already selected, since the setter ignores
			// unchanged values.
			SetSelectActive(true);
		}
		/// <summary>
		/// 設定按鈕是否要被選中
		/// </summary>
		/// <param name="isactive"></param>
		public void SetSelectActive(bool isactive)
		{
			IsSelect = isactive;
		}

		/// <summary>
		/// 設定當這個按鈕要被反灰顯示時
		/// </summary>
		/// <param name="disable">是否不可以被選取</param>
		/// <param name="red">是否為紅色，代表目前被互斥技影響</param>
		public void SetDisable(bool disable, bool red)
		{
			// When disabled, exactly one overlay shows: the red one when red is true, the grey one
			// otherwise. The red overlay copies the icon sprite, so the icon's sprite must already
			// be set. When enabled, both overlays are hidden.
			if (disable)
			{
				DisableBtn.gameObject.SetActive(!red);
				DisableRedBtn.gameObject.SetActive(red);
				DisableRedBtn.spriteName = SkillIcon.spriteName;
			}
			else
			{
				DisableBtn.gameObject.SetActive(disable);
				DisableRedBtn.gameObject.SetActive(disable);
			}
		}

		#endregion

		#region MonoBehavior

		void Start()
		{
			// Only validates. The early return has no later code to skip.
			if (checkPublicAvailability()) {
				return;
			}
		}

		#endregion

		/// <summary>
		/// Returns true after logging the first problem found and destroying this component (not
		/// its GameObject). Returns false when every reference is set and BtnID is within range.
		/// </summary>
		private bool checkPublicAvailability()
		{
			if (BtnID <= 0 || BtnID > BtnIDMax) {
				Debug.LogError("[UIObjSkillSlotRightBtn.checkPublicAvailability] invalid BtnID. BtnID: " + BtnID);
				Destroy(this); return true;
			}
			if (Owner == null) {
				Debug.LogError("[UIObjSkillSlotRightBtn.checkPublicAvailability] Owner is null. gameObject.name: " + this.gameObject.name);
				Destroy(this); return true;
			}
			if (SelectGlow == null) {
				Debug.LogError("[UIObjSkillSlotRightBtn.checkPublicAvailability] SelectGlow is null. gameObject.name: " + this.gameObject.name);
				Destroy(this); return true;
			}
			if (SkillIcon == null) {
				Debug.LogError("[UIObjSkillSlotRightBtn.checkPublicAvailability] SkillIcon is null. gameObject.name: " + this.gameObject.name);
				Destroy(this); return true;
			}
			if (SkillLV == null) {
				Debug.LogError("[UIObjSkillSlotRightBtn.checkPublicAvailability] SkillLV is null. gameObject.name: " + this.gameObject.name);
				Destroy(this); return true;
			}
			if (SetSlotObj == null) {
				Debug.LogError("[UIObjSkillSlotRightBtn.checkPublicAvailability] SlotObj is null. gameObject.name: " + this.gameObject.name);
				Destroy(this); return true;
			}
			if (SetSlotID == null) {
				Debug.LogError("[UIObjSkillSlotRightBtn.checkPublicAvailability] SetSlotID is null. gameObject.name: " + this.gameObject.name);
				Destroy(this); return true;
			}
			if (LockIcon == null) {
				Debug.LogError("[UIObjSkillSlotRightBtn.checkPublicAvailability] LockIcon is null. gameObject.name: " + this.gameObject.name);
				Destroy(this); return true;
			}
			if (DisableBtn == null) {
				Debug.LogError("[UIObjSkillSlotRightBtn.checkPublicAvailability] DisableBtn is null. gameObject.name: " + this.gameObject.name);
				Destroy(this); return true;
			}
			if (DisableRedBtn == null) {
				Debug.LogError("[UIObjSkillSlotRightBtn.checkPublicAvailability] DisableRedBtn is null. gameObject.name: " + this.gameObject.name);
				Destroy(this); return true;
			}
			return false;
		}
	}
}//<< public class UIObjSkillSlotRightBtn : UIObject
