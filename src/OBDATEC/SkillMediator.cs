/*
 * Keeps the client-side copy of the owner's skill state: nine skill slots, three item slots with
 * their inventory positions, the usable skill list, group levels and skill exp. Receive methods
 * apply updates and raise the public Action fields that listeners subscribe to. Send methods pass
 * requests to the owner's RPCs. Init must run before the first ReceiveAddUsableSkill, because Init
 * creates the usable list and the group dictionaries. Getters return ArrayList copies, so callers
 * cannot change the stored lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using OBDATEC.Common;

namespace OBDATEC {
    public class SkillMediator : BasePlayerInfoMediator<SkillMediator> {
      #region res and Event
        public System.Action<int, int> OnSkillSlotChangedCallback = (slotID, skillID) => { };

        public System.Action<int, int> OnItemSlotChangedCallback = (slotID, itemID) => { };

        public System.Action<int, int, int> OnItemSlotPosChangedCallback = (itemID,itemPos,itemPosPrev) => { };

        public System.Action OnUsableSkillChanged = () => { };

        public System.Action OnLearnableSkillChanged = () => { };

        public System.Action OnSkillExpChanged = () => { };

        public System.Action<int> OnSkillCellClicked = (skillID) => { };

        public System.Action<int> OnItemCellClicked = (itemID) => { };

        public System.Action<int> OnPashanCellClicked = (skillID) => { };

        public System.Action<int> OnSkillCellSpriteClicked = (skillID) => { };

        public System.Action<int, int> OnRecvSlotSkill = (slot, skillID) => { };

        public System.Action<int, int> OnRecvSlotItem = (slot, itemPos) => { };

        public float SVCDTime = 30f;
        public float TutorialSVCDTime = 86400f;
        private int _skillExp;
        public int SkillExp { get { return _skillExp; } }
        /// <summary>
        /// Indexed directly by slot number; 9 and 3 are the valid slot counts that the Get/Set
        /// methods check against.
        /// </summary>
        private int[] _skillSlots = new int[9];
        private int[] _itemSlots = new int[3];
        /// <summary>
        /// Inventory position of the item in each item slot. It holds -1 after a receive that
        /// empties the slot, and starts at 0 before any receive.
        /// </summary>
        private int[] _itemSlotPos = new int[3];
        private List<int> _usableSkills;
        #endregion

        public OBDATEC.ClientPlugin.PlayerInfo OwnerInfo {
            get { return _ownerInfo; }
        }

        /// <summary>
        /// Resets most callbacks to empty lambdas, but not OnItemSlotChangedCallback,
        /// OnItemSlotPosChangedCallback or OnSkillExpChanged, which keep their listeners across
        /// Init.
        /// </summary>
        public override void Init() {
            _usableSkills = new List<int>();
            _curSkillGroupIDToCurrentLevel      = new Dictionary<int, int>();
			_curSkillGroupIDToHighestLevelSkillID = new Dictionary<int, int>();
            SkillLearnInfo.InitLearnInfoMap();
			SkillShowInfo.InitSkillsShowList();

            OnSkillSlotChangedCallback = (slotID, skillID) => { };
            OnUsableSkillChanged       = () => { };
            OnLearnableSkillChanged    = () => { };

            OnSkillCellClicked         = (skillID) => { };
            OnItemCellClicked          = (itemID) => { };
            OnPashanCellClicked        = (skillID) => { };
            OnSkillCellSpriteClicked   = (skillID) => { };
            OnRecvSlotSkill            = (slot, skillID) => {};
            OnRecvSlotItem             = (slot, itemPos) => {};

        }

        public override void OwnerInitDone() {

        }

        public void ReceiveSkillSlotChanged(int slotID, int skillID, DateTime cdfinished) {
            // slotID is used unchecked, so a value outside 0..8 throws IndexOutOfRangeException.
            _skillSlots[slotID] = skillID;
            if (OnSkillSlotChangedCallback != null) {
                OnSkillSlotChangedCallback(slotID, skillID);
            }
        }

        public void ReceiveItemSlotChanged(int slotID, int itemID, int itemPos) {
            // The old position is read before it is overwritten, so position listeners can see
            // where the item came from. For example, if slot 1 held an item at position 4 and item
            // 7 arrives at position 9, the callback gets (7, 9, 4).
            int itemPosPrev = _itemSlotPos[slotID];
            _itemSlots[slotID] = itemID;
            // An itemID of 0 means the slot is empty, so the position is stored as -1. The
            // callback below still receives the raw itemPos.
            _itemSlotPos[slotID] = (itemID == 0) ? -1 : itemPos;
            if (OnItemSlotChangedCallback != null) {
                OnItemSlotChangedCallback(slotID, itemID);
            }
            if (OnItemSlotPosChangedCallback != null) {
                OnItemSlotPosChangedCallback(itemID, itemPos, itemPosPrev);
            }
        }

        private Dictionary<int,int> _curSkillGroupIDToCurrentLevel;
        private Dictionary<int, int> _curSkillGroupIDToHighestLevelSkillID;
        public Dictionary<int,int> SkillGroupIDToCurrentLevel{
            get{return _curSkillGroupIDToCurrentLevel;}
        }
        public Dictionary<int, int> SkillGroupIDToHighestLevelSkillID {
            get { return _curSkillGroupIDToHighestLevelSkillID; }
        }
        //新学技能时被调用
        public void ReceiveAddUsableSkill(int skillID) {
            if (BaseData<int, SkillMainData>.Data.ContainsKey(skillID)) {
                int groupID = BaseData<int, SkillMainData>.Data[skillID].GroupID;
                bool exsitSkill = false;
                // A skill in the same SkillMainData group replaces the existing entry in place,
                // which keeps list order; otherwise the skill is appended. For example, [A(g1),
                // B(g2)] plus C from group g2 becomes [A, C].
                for (int i = 0; i < _usableSkills.Count; i++) {
                    int existGroupID = BaseData<int, SkillMainData>.Data[_usableSkills[i]].GroupID;
                    if (groupID == existGroupID) {
                        _usableSkills[i] = skillID;
                        exsitSkill = true;
                        break;
                    }
                }
                if (!exsitSkill) {
                    _usableSkills.Add(skillID);
                }
                // Only SkillMainData is checked above, so the skill must also be a key in
                // SkillLearnData for these lookups to work.
                _curSkillGroupIDToCurrentLevel[BaseData<int, SkillLearnData>.Data[skillID].SkillFamilyID] = BaseData<int, SkillLearnData>.Data[skillID].SkillLevel;
                //记录最高技能
                _curSkillGroupIDToHighestLevelSkillID[BaseData<int, SkillLearnData>.Data[skillID].SkillFamilyID] = skillID;
                // Marks the skill learned before raising the learnable and usable change events,
                // so their listeners see the updated learn state.
                SkillLearnInfo.SetLearned(skillID);
                UpdateLearnableSkills();
                OnUsableSkillChanged();
            }
            else {
                UnityEngine.Debug.LogError("[SkillMediator.ReceiveAddUsableSkill] Invalid skillID in SkillMainData. skillID: " + skillID);
            }
        }

        //服务器更新技能经验时调用
        public void ReceiveUpdateSkillExp(int exp) {
            _skillExp = exp;
            OnSkillExpChanged();
        }

        //客户端 试图更改技能槽位时, 向服务器发送请求
        public void SendChangeSkillSlot(int slotID, int skillID) {
            OwnerInfo.SendRPCSlotSkill(slotID, skillID);
        }

        public void SendChangeItemSlot(int slotID, int itemID, int itemPos = -1) {
            OwnerInfo.SendRPCSlotItem(slotID, itemID, itemPos);
        }

        public void SendLearnSkill(int skillID) {
            // If the local checks fail, nothing is sent and the caller gets no feedback.
            if (SkillLearnable(skillID)) {
                OwnerInfo.SendRPCLearnSkill(skillID);
            }
        }

        public System.Collections.ArrayList GetUsableSkills() {
            System.Collections.ArrayList skillIDArr = new System.Collections.ArrayList();
            for (int i = 0; i < _usableSkills.Count; i++) {
                skillIDArr.Add(_usableSkills[i]);
            }
            return skillIDArr;
        }

        public System.Collections.ArrayList GetLearnableSkills() {
            System.Collections.ArrayList skillIDArr = new System.Collections.ArrayList();
            List<int> learnable = SkillLearnInfo.GetLearnableSkill(_ownerInfo);
            for (int i = 0; i < learnable.Count; i++) {
                skillIDArr.Add(learnable[i]);
            }
            return skillIDArr;
        }

        public System.Collections.ArrayList GetShowableSkills() {
            SkillShowInfo.UpdateShowableSkills();
            System.Collections.ArrayList skillIDArr = new System.Collections.ArrayList();
            List<int> showable = SkillShowInfo.GetShowableSkill();
            for (int i = 0; i < showable.Count; i++) {
                skillIDArr.Add(showable[i]);
            }
            return skillIDArr;
        }

        public System.Collections.ArrayList GetPashanSkills(int skillID) {
            System.Collections.ArrayList skillIDArr = new System.Collections.ArrayList();
            // Lists the skills that require skillID, keeping only those that SkillShowInfo treats
            // as derivations. skillID must be a key in SkillDemanders.
            HashSet<int>.Enumerator demander = SkillLearnInfo.SkillDemanders[skillID].GetEnumerator();
            while(demander.MoveNext()){
                if (SkillShowInfo.IsDerivation(demander.Current)) {
                    skillIDArr.Add(demander.Current);
                }
            }
            return skillIDArr;
        }

        public System.Collections.ArrayList GetTestSkills() {
            System.Collections.ArrayList skillIDArr = new System.Collections.ArrayList();
            skillIDArr.Add(10000100);
            skillIDArr.Add(10000201);
            return skillIDArr;
        }

        public bool SkillLearnable(int skillID) {
            if (!BaseData<int, SkillLearnData>.Data.ContainsKey(skillID)) {
                Zenlebex.Framework.Logging.CommonLogger.Error("[SkillMediator.SkillLearnable]skillID Not Find:" + skillID);
                return false;
            }

            SkillLearnData skillLearnData = BaseData<int, SkillLearnData>.Data[skillID];

            // All four conditions must hold: the class is allowed, the level and skill exp are
            // high enough, and the prerequisite is learned. skillID must also be present in
            // LearnInfoMap.
            if (skillLearnData.CareerLimit.Contains((int)_ownerInfo.PlayerClass)
            && skillLearnData.PlayerLevelReq <= _ownerInfo.PlayerLevel
            && skillLearnData.SkillLearnExpReq <= SkillExp
			&& SkillLearnInfo.LearnInfoMap[skillID].PreSkillLearned) {
                return true;
            }

            return false;
        }

        public int GetSkillBySlot(int slot) {
            // Only the upper bound is checked; a negative slot throws IndexOutOfRangeException.
            if (slot < 9) {
                return _skillSlots[slot];
            }
            else {
                return 0;
            }
        }

        public void SetSkillBySlot(int slot, int skillID) {
            if (slot < 9) {
                // IDs with the same value after integer division by 100 count as one family. For
                // example, 10000100 / 100 and 10000101 / 100 are both 100001. If the target slot
                // already holds that family, every slot with it is upgraded; otherwise only the
                // target slot is set.
                if (_skillSlots[slot] / 100 == skillID / 100) {
                    for (int i = 0; i < 9; i++) {
                        if (_skillSlots[i] / 100 == skillID / 100) {
                            _skillSlots[i] = skillID;
                            if (OnSkillSlotChangedCallback != null) {
                                OnSkillSlotChangedCallback(i, skillID);
                            }
                        }
                    }
                }
                else {
                    _skillSlots[slot] = skillID;
                    if (slot == 200) {
                        SVCDTime = global::Common.SkillCommon.FindParam(BaseData<int, SkillDamageData>.Data[skillID].CDTime, EquipMediator.Instance.EnchantTable);
                    }
                    if (OnSkillSlotChangedCallback != null) {
                        OnSkillSlotChangedCallback(slot, skillID);
                    }
                }
            }
        }

        public bool IsEquippingItem(int itemID, int itemPos) {
            int[] itemSlotPoses = _itemSlotPos;
            int[] itemSlots = _itemSlots;
            if (itemSlotPoses == null || itemSlots == null) {
                return false;
            }
            for (int i = 0; i < itemSlotPoses.Length; i++) {
                // A match needs both the same item ID and the same inventory position, so a copy
                // of the item at another position is not reported as equipped.
                if (itemSlotPoses[i] == itemPos && itemSlots[i] == itemID) {
                    return true;
                }
            }
            return false;
        }

        public int GetItemBySlot(int slot) {
            // Slots 3 and above return 0, the same value stored for an empty item slot.
            return slot < 3 ? _itemSlots[slot] : 0;
        }

        public int GetItemSlotPosBySlot(int slot){
            return slot < 3 ? _itemSlotPos[slot] : 0;
        }

        public void showlistDebugEcho() {
            SkillShowInfo.UpdateShowableSkills();
            var enumerator = SkillShowInfo.SkillShowList.Keys.GetEnumerator();
            while (enumerator.MoveNext()) {
            }
        }

        /// <summary>
        /// Only raises OnLearnableSkillChanged; listeners call GetLearnableSkills to recompute the
        /// list from the owner's current state.
        /// </summary>
        private void UpdateLearnableSkills() {
            OnLearnableSkillChanged();
        }

        private void ShowUsableSkills() {
            for (int i = 0; i < _usableSkills.Count; i++) {
            }
        }
    }
}
