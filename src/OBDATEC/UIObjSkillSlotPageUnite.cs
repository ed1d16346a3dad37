/*
 * Top-level skill-slot page that connects the left slot list to the right skill panel. On Start it
 * fills the four left slots from SkillMediator, registers its close handler with UIStateRecorder,
 * listens for slot changes and plays the opening tween; OnDestroy undoes the registration and the
 * subscription. A left-slot click is turned into a faction and skill for the right panel. Every
 * way out plays the tweens in reverse and destroys the page when they finish. The awake button
 * opens the awake page and hands it a SkillSlotRebuildInfo snapshot of the current selection;
 * ResetSkillSlotState takes such a snapshot and applies it again.
 */
using System;

using UnityEngine;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using OBDATEC.Common;

namespace OBDATEC
{
    /// <summary>
    /// Snapshot of a selection: the right panel's skill and faction, and the left panel's 1-based
    /// slot ID.
    /// </summary>
    public struct SkillSlotRebuildInfo
    {
        public int SkillID;
        public int NowSelectFaction;
        public int NowSelectSlot;

        public SkillSlotRebuildInfo(int skillID, int nowSelectFaction, int nowSelectSlot)
        {
            SkillID = skillID;
            NowSelectFaction = nowSelectFaction;
            NowSelectSlot = nowSelectSlot;
        }
    }

    public class UIObjSkillSlotPageUnite : UIObject
    {
        public Action CloseDelegate = () => { };
        public PlayTweenController TweenController;
        public UIObjSkillSlotLeft SlotLeft;
        public UIObjSkillSlotRight SlotRight;

        private UIGroupManager _curUIManager;
        private UIObjMainPageTopInfo _curMainPageTop;

        public void SetGroupManagerAndMainPageTop(UIGroupManager curManager, UIObjMainPageTopInfo mainPageTop)
        {
            _curUIManager = curManager;
            _curMainPageTop = mainPageTop;
        }

        /// <summary>
        /// NowSelectSlot must be 1 to SlotCount or the index lookup goes out of range, and callback
        /// must not be null. Clicking the slot first runs OnSlotClick, which selects by that slot's
        /// own skill. The next line then overrides the right panel with the saved faction and
        /// skill.
        /// </summary>
        public void ResetSkillSlotState(SkillSlotRebuildInfo rebuildInfo, Action callback)
        {
            SlotLeft.LeftSlots[SlotLeft.SlotIDToLeftSlotsIndex(rebuildInfo.NowSelectSlot)].OnBtnClick();
            SlotRight.SetSelectBtnBySkillID(rebuildInfo.NowSelectFaction, rebuildInfo.SkillID, null);
            
            callback();
        }

        public void OnAwakeBtnClicked()
        {
            // Runs once the prefab has loaded. The snapshot is read from the live panels before
            // this page's closing tween starts.
            ResourceManager.GameObjectCallback loadCallback = (awakeObj, listParams) => 
            {
                if (awakeObj == null)
                {
                    CommonLogger.Error("[UIObjMainPageButtons.OnAwakeBtnClicked] downloadItem is null");
                    return;
                }
                UIAwakeController awakeController = awakeObj.GetComponent<UIAwakeController>();
                
                if (awakeController == null)
                {
                    CommonLogger.Error("[UIObjMainPageButtons.OnAwakeBtnClicked] AwakeController is null");
                    return;
                }

                awakeController.SetSearchingSkillID(SlotRight.SkillID, _curMainPageTop, _curUIManager, new SkillSlotRebuildInfo(SlotRight.SkillID, SlotRight.NowSelectFaction, SlotLeft.NowSelectSlot));
                TweenController.SetOnFinishedEvent(OnTweenerReverseFinished);
                TweenController.PlayTweeners(false);
                awakeController.TurnOn(_curUIManager);            
            };

            StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(gameObject, loadCallback
                , "ResourcesAB/CommonUINew/AwakePage", "UI Root", true));
        }

        public void OnReturnBtnClick()
        {
            TweenController.SetOnFinishedEvent(OnTweenerReverseFinished);
            TweenController.PlayTweeners(false);
        }

        /// <summary>
        /// CloseDelegate runs before the closing tween starts. It defaults to a no-op, and the null
        /// check covers it being set to null.
        /// </summary>
        public void OnCloseBtnClick()
        {
            if (CloseDelegate != null)
            {
                CloseDelegate();
            }
            TweenController.SetOnFinishedEvent(OnTweenerReverseFinished);
            TweenController.PlayTweeners(false);
        }

        /// <summary>
        /// The faction falls back to the slot ID when the skill or its group is not in the tables.
        /// Example: an empty slot 2 holds skill -2, which has no SkillMainData entry, so faction 2
        /// is sent to the right panel. The right panel refreshes once its selection is set.
        /// </summary>
        public void OnSlotClick(int slotID, int skillID)
        {
            int factionID = slotID;

            if (BaseData<int, SkillMainData>.Data.ContainsKey(skillID))
            {
                SkillMainData data = BaseData<int, SkillMainData>.Data[skillID];
                if (BaseData<int, SkillGroupData>.Data.ContainsKey(data.GroupID))
                {
                    factionID = BaseData<int, SkillGroupData>.Data[data.GroupID].FactionID;
                }
                else
                {
                    Debug.LogError("[UIObjSkillSlotPageUnite.OnSlotInfoChange] Invalid data.GroupID in SkillGroupData. data.GroupID: " + data.GroupID);
                }
            }

            SlotRight.SetSelectBtnBySkillID(factionID, skillID, () => 
            {
                SlotRight.Refresh();
            });        
        }

        /// <summary>
        /// The slot-change callback gives a LeftSlots index. This converts it to the 1-based slot
        /// ID that the left panel matches on.
        /// </summary>
        public void OnSlotInfoChangeByLeftSlotsIndex(int slotIndex, int skillID)
        {
            OnSlotInfoChange(SlotLeft.LeftSlotsIndexToSlotID(slotIndex), skillID);
        }

        public void OnSlotInfoChange(int slotID, int skillID)
        {
            SlotLeft.SetSlotSkill(slotID, skillID);
        }

        public void SetupSlotLeft()
        {
            for (int i = 1; i <= SlotLeft.SlotCount; i++)
            {
                // GetSkillBySlot is called with the 0-based index i - 1, while OnSlotInfoChange
                // takes the 1-based ID. For i = 1 it reads index 0 and fills slot 1.
                int skillID = BasePlayerInfoMediator<SkillMediator>.Instance.GetSkillBySlot(SlotLeft.SlotIDToLeftSlotsIndex(i));

                OnSlotInfoChange(i, skillID);
            }
        }

        private void Start()
        {
            if (CheckPublicAvailability())
            {
                return;
            }

            SetupSlotLeft();
            // The record is keyed by gameObject.name, and OnDestroy removes it by the same name.
            UIStateRecorder.Instance.Add(new UIStateRecord(gameObject.name, OnCloseBtnClick));
            BasePlayerInfoMediator<SkillMediator>.Instance.OnSkillSlotChangedCallback += OnSlotInfoChangeByLeftSlotsIndex;
            TweenController.PlayTweeners(true);
        }

        private void OnDestroy()
        {
            UIStateRecorder.Instance.Remove(gameObject.name);
            BasePlayerInfoMediator<SkillMediator>.Instance.OnSkillSlotChangedCallback -= OnSlotInfoChangeByLeftSlotsIndex;
        }

        /// <summary>
        /// Destroys the whole page object through UIPrefabManager once the reverse tween has
        /// finished.
        /// </summary>
        private void OnTweenerReverseFinished()
        {
            Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(gameObject, false);
        }

        private bool CheckPublicAvailability()
        {
            if (SlotLeft == null)
            {
                Debug.LogError("[UIObjSkillSlotPageUnite.checkPublicAvailability] SlotLeft is null. gameObject.name: " + gameObject.name);
                Destroy(this);
                return true;
            }
            if (SlotRight == null)
            {
                Debug.LogError("[UIObjSkillSlotPageUnite.checkPublicAvailability] SlotRight is null. gameObject.name: " + gameObject.name);
                Destroy(this);
                return true;
            }

            return false;
        }
    }
}
