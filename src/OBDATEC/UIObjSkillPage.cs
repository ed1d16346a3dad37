/*
 * Drives the skill page: a detail panel for one skill, a scrolling list that decides which skill
 * the panel shows, a skill list used for learning or for equipping into slots, and the page's
 * navigation buttons. UIObjSkillLearnInfo switches between a learn view and a slot view based on
 * Manager.NowGroup, fills its labels from SkillMainData, SkillDamageData and Localization, and
 * sends slot changes through SkillMediator, redrawing its Equip and UnEquip buttons when the
 * slot-changed callback arrives. UIObjSkillLearnList holds SelectedSkillID, which the info panel
 * reads when it has no skill id of its own. Each object subscribes to SkillMediator events in
 * OnTurnOn and removes the same handlers in OnTurnOff, so the events reach them only while they
 * are turned on.
 */
using System;
using System.Collections;
using UnityEngine;
using OBDATEC.Common;
using Zenlebex.Framework.Logging;


namespace OBDATEC
{
    /// <summary>
    /// Shows one skill's details plus either the learn button or the Equip and UnEquip buttons,
    /// depending on whether the manager is in one of the two slot groups.
    /// </summary>
    public class UIObjSkillLearnInfo : UIObject 
    {
        public UILabel SkillNameLabel;              // 技能名稱文字
        public UILabel SkillInstruction;            // 技能介紹文字 基礎
        public UILabel SkillPashanInstruction;      // 技能介紹文字 破山
        public UILabel SkillLevelLabel;             // 技能等級文字
        public UILabel SkillMPTitle;                // 技能魔力消耗"魔力"名詞
        public UILabel SkillMPLabel;                // 技能魔力消耗數值
        public UILabel SkillDamegeLabel;            // 技能傷害(增益)解釋文字
        public UILabel SkillButtonStateLabel;       // 技能按鈕狀態文字
        public LearnBtnController LearnBtnController;   // 學習按鈕控制類別
        public UIObjSkillLearnList SkillLearnList;  // 可學習技能列表
        public GameObject BackGround;               // 技能資訊背景
        public UIObjDeploy Deploy;                  // 可裝備技能欄位
        public GameObject LvUpBtn;                  // 學習事件按鈕
        public GameObject Equip;                    // 裝備按鈕
        public GameObject UnEquip;                  // 解除裝備按鈕

        /// <summary>
        /// Set by RefreshInfo; EquipSkill sends this id and SlotChange redraws for it, so
        /// RefreshInfo has to run before Equip is pressed.
        /// </summary>
        int skill;                  // 將要裝備的技能

        public void EquipSkill()
        {
            // Only slot indices 0 through 8 send a request; a negative or larger index sends
            // nothing and stays on the current group.
            if(Deploy != null && (Deploy.SelectSlot >= 0 && Deploy.SelectSlot <= 8))
            {
                BasePlayerInfoMediator<SkillMediator>.Instance.SendChangeSkillSlot(Deploy.SelectSlot,skill);
                // The handler is attached after the request and detaches itself in SlotChange, so
                // one subscription serves one slot-changed callback.
                BasePlayerInfoMediator<SkillMediator>.Instance.OnSkillSlotChangedCallback += SlotChange;
                ChangeGroup ("SkillSlotPage1");
            }
        }
        
        public void UnEquipSkill()
        {
            if(Deploy != null && (Deploy.SelectSlot >= 0 && Deploy.SelectSlot <= 8))
            {
                // Sending 0 as the skill id is how the slot is emptied here.
                BasePlayerInfoMediator<SkillMediator>.Instance.SendChangeSkillSlot(Deploy.SelectSlot, 0);
                BasePlayerInfoMediator<SkillMediator>.Instance.OnSkillSlotChangedCallback += SlotChange;
                ChangeGroup ("SkillSlotPage1");
            }
        }

        public void ChangeGroup(string groupName)
        {
            Manager.Change (groupName);
        }

        /// <summary>
        /// Redraws the panel for skillID. In the slot groups it also recomputes Equip and UnEquip
        /// through RefreshInfo and hides the learn button; elsewhere it shows the learn button and
        /// hides both equip buttons. An id missing from SkillMainData falls back to the
        /// parameterless overload.
        /// </summary>
        public void RefreshSkillLearnInfo(int skillID)
        {
            // SkillSlotPage1 and SkillSlotPage2 are the slot-editing groups; the same string test
            // appears in the parameterless RefreshSkillLearnInfo and must stay in step with this
            // one.
            if (Manager.NowGroup == "SkillSlotPage1" || Manager.NowGroup == "SkillSlotPage2") {
                RefreshInfo (skillID);
                LvUpBtn.SetActive (false);
            } else {
                LvUpBtn.SetActive (true);
                Equip.SetActive (false);
                UnEquip.SetActive (false);
            }
            
            if (SkillMainData.Data.ContainsKey(skillID))
            {
                var skillMainData = SkillMainData.Data[skillID];
                
                // Text keys are built by prefixing an id: "N" plus the skill id for the name, "E"
                // plus a group or skill id for descriptions and "C" plus the skill id for the
                // damage text, so skill 1201 would read its name from key "N1201".
                SkillNameLabel.text = Localization.Get("N" + skillID);
                
                SkillMPTitle.gameObject.SetActive(true);
                SkillMPTitle.text = Localization.Get("229");
                
                // A derived skill takes its base description from the original skill recorded for
                // its group in SkillLearnData and shows its group's own description in the second
                // label; other skills show their group description and an empty second label.
                if (SkillShowInfo.IsDerivation(skillID))
                {
                    var skillIndex = SkillLearnData.Data[skillMainData.GroupID].OriSkillID;
                    SkillInstruction.text = Localization.Get("E" + skillIndex);
                    SkillPashanInstruction.text = Localization.Get("E" + skillMainData.GroupID);
                }
                else
                {
                    SkillInstruction.text = Localization.Get("E" + skillMainData.GroupID);
                    SkillPashanInstruction.text = string.Empty;
                }
                   
                if (BackGround != null)
                    BackGround.SetActive(true);
                
                if (LearnBtnController != null)
                    LearnBtnController.RefreshLearnBtn(skillID);
                
                if (SkillLevelLabel != null)
                {
                	// Derived skills show a fixed localized text after the level prefix instead of
                	// the numeric level from SkillMainData.
                	if (SkillShowInfo.IsDerivation(skillID))
	                    SkillLevelLabel.text = Localization.Get("281") + Localization.Get("695");
	                else
	                    SkillLevelLabel.text = Localization.Get("281") + skillMainData.Level.ToString();
                }
                
                // Indexes SkillDamageData directly, so the skill id needs an entry there as well
                // as in SkillMainData.
                if (SkillMPLabel != null)
                   SkillMPLabel.text = SkillDamageData.Data[skillID].ConsumeSP.ToString();
                
                if (SkillDamegeLabel != null)
                   SkillDamegeLabel.text = Localization.Get("C" + skillID);
                
                if (SkillButtonStateLabel != null)
                {
                    // The four learn states share one caption, both level-up states share another
                    // and both derived states a third; the remaining listed states show their raw
                    // enum name, and any other state only logs an error and leaves the previous
                    // caption in place.
                    switch (SkillShowInfo.GetShowState(skillID))
                    {
                        case SkillShowInfo.ShowState.new_nonLearnable:
                            SkillButtonStateLabel.text = Localization.Get("232"); // "學習"
                            break;
                        case SkillShowInfo.ShowState.new_Learnable:
                            SkillButtonStateLabel.text = Localization.Get("232"); // "學習"
                            break;
                        case SkillShowInfo.ShowState.nonLearnable:
                            SkillButtonStateLabel.text = Localization.Get("232"); // "學習"
                            break;
                        case SkillShowInfo.ShowState.Learnable:
                            SkillButtonStateLabel.text = Localization.Get("232"); // "學習"
                            break;
                        case SkillShowInfo.ShowState.lvUp_nonLearnable:
                            SkillButtonStateLabel.text = Localization.Get("420");
                            break;
                        case SkillShowInfo.ShowState.lvUp_Learnable:
                            SkillButtonStateLabel.text = Localization.Get("420");
                            break;
                        case SkillShowInfo.ShowState.deri_nonLearnable:
                            SkillButtonStateLabel.text = Localization.Get("237"); // "破山" 
                            break;
                        case SkillShowInfo.ShowState.deri_Learnable:
                            SkillButtonStateLabel.text = Localization.Get("237"); // "破山" 
                            break;
                        case SkillShowInfo.ShowState.allMAX:
                            SkillButtonStateLabel.text = "allMAX";
                            break;
                        case SkillShowInfo.ShowState.notInShowList:
                            SkillButtonStateLabel.text = "notInShowList";
                            break;
                        case SkillShowInfo.ShowState.neverLearnable:
                            SkillButtonStateLabel.text = "neverLearnable";
                            break;
                        case SkillShowInfo.ShowState.preLearnedTag:
                            SkillButtonStateLabel.text = "preLearnedTag";
                            break;
                            
                        default :
                            Debug.LogError("[UIObjSkillInfo.RefreshInfo] SkillID : " + skillID + ", unknow ShowState");
                            break;
                    }
                }
            }
            else
            {
                RefreshSkillLearnInfo();
            }
        }

        /// <summary>
        /// Subscribes first, then fills the panel from the list's current selection through the
        /// parameterless overload.
        /// </summary>
        protected override void OnTurnOn()
        {
            SetEvents(true);
            RefreshSkillLearnInfo();

        }

        /// <summary>
        /// Stores skillID for later equip requests and shows exactly one of Equip or UnEquip:
        /// UnEquip when the selected slot (0 to 8) already holds this skill, Equip otherwise. Both
        /// are hidden when the slot index is out of range or the id is not in SkillMainData.
        /// </summary>
        protected void RefreshInfo(int skillID) {
            
            skill = skillID;
            
            if (SkillMainData.Data.ContainsKey(skillID))
            {
                if(Deploy.SelectSlot >= 0 && Deploy.SelectSlot <= 8)
                {
                    if(BasePlayerInfoMediator<SkillMediator>.Instance.GetSkillBySlot(Deploy.SelectSlot) == skillID)
                    {
                        Equip.SetActive(false);
                        UnEquip.SetActive(true);
                    }
                    else
                    {
                        Equip.SetActive(true);
                        UnEquip.SetActive(false);
                    }
                }
                else
                {
                    Equip.SetActive(false);
                    UnEquip.SetActive(false);
                }
            }
            else
            {
                Equip.SetActive(false);
                UnEquip.SetActive(false);
            }
        }

        protected override void OnTurnOff()
        {
            SetEvents(false);
        }

        /// <summary>
        /// Unsubscribes first so this handler runs once per equip or unequip request, then
        /// recomputes the buttons for the stored skill.
        /// </summary>
        private void SlotChange(int slot, int skillID) {
            BasePlayerInfoMediator<SkillMediator>.Instance.OnSkillSlotChangedCallback -= SlotChange;
            RefreshInfo (skill);
        }
        
        /// <summary>
        /// Outside the slot groups, when the list's selected id exists in SkillMainData, this
        /// delegates to RefreshSkillLearnInfo(int); otherwise it blanks every label, hides the
        /// background, MP title and learn button, and resets the learn button controller with 0.
        /// </summary>
        private void RefreshSkillLearnInfo()
        {
            // The ContainsKey check prevents a loop, since RefreshSkillLearnInfo(int) calls this
            // overload back only for ids missing from SkillMainData.
            if (Manager.NowGroup != "SkillSlotPage1" && Manager.NowGroup != "SkillSlotPage2"
                && SkillLearnList != null && SkillMainData.Data.ContainsKey (SkillLearnList.SelectedSkillID))
                RefreshSkillLearnInfo (SkillLearnList.SelectedSkillID);
            else {
                SkillNameLabel.text = string.Empty;
                SkillInstruction.text = string.Empty;
                SkillPashanInstruction.text = string.Empty;
                SkillMPTitle.gameObject.SetActive (false);
                LvUpBtn.SetActive (false);

                if (BackGround != null)
                    BackGround.SetActive (false);

                if (SkillLevelLabel != null)
                    SkillLevelLabel.text = string.Empty;

                if (SkillMPLabel != null)
                    SkillMPLabel.text = string.Empty;

                if (SkillDamegeLabel != null)
                    SkillDamegeLabel.text = string.Empty;

                if (SkillButtonStateLabel != null)
                    SkillButtonStateLabel.text = string.Empty;

                if (LearnBtnController != null)
                    LearnBtnController.RefreshLearnBtn (0);
            }
        }
        
        /// <summary>
        /// The method group binds whichever RefreshSkillLearnInfo overload matches each event's
        /// delegate type; each connect must be followed by a disconnect, or the handlers stack up.
        /// </summary>
        private void SetEvents(bool isConnect)
        {
            if(isConnect)
            {
                BasePlayerInfoMediator<SkillMediator>.Instance.OnSkillCellClicked += RefreshSkillLearnInfo;
                BasePlayerInfoMediator<SkillMediator>.Instance.OnLearnableSkillChanged += RefreshSkillLearnInfo;
            }
            else
            {
                BasePlayerInfoMediator<SkillMediator>.Instance.OnSkillCellClicked -= RefreshSkillLearnInfo;
                BasePlayerInfoMediator<SkillMediator>.Instance.OnLearnableSkillChanged -= RefreshSkillLearnInfo;
            }
        }
    }

    /// <summary>
    /// Scrolling list of showable skills that tracks the selected skill id and rebuilds itself
    /// around that selection whenever the learnable skills change.
    /// </summary>
    public class UIObjSkillLearnList : UIObject 
    {
        public InfiniteListPopulator SkillPopulator;
        public InfiniteScrollView SkillScrollView;

        private int _selectedSkillID;
        private float _barValue;
        private int selectIndex;

        public int SelectedSkillID 
        { 
            get{ return _selectedSkillID;}
            set{ _selectedSkillID = value;}
        }

        protected override void OnTurnOn()
        {
            BasePlayerInfoMediator<SkillMediator>.Instance.OnLearnableSkillChanged += RefreshSkillLearnList;

            // Each turn-on resets the selection to the first showable skill before the list is
            // built.
            _selectedSkillID = (int)BasePlayerInfoMediator<SkillMediator>.Instance.GetShowableSkills()[0];
            RefreshSkillLearnList();
            _barValue = 0f;
        }

        protected override void OnTurnOff()
        {
            BasePlayerInfoMediator<SkillMediator>.Instance.OnLearnableSkillChanged -= RefreshSkillLearnList;
        }

        private void RefreshSkillLearnList()
        {
            
            if (SkillPopulator == null)
            {
                CommonLogger.Error("[UIObjSkillLearnList.RefreshSkillLearnList] ItemPopulator is null");
                return;
            }
            
            ArrayList skillList = BasePlayerInfoMediator<SkillMediator>.Instance.GetShowableSkills();
            
            // Converts the scrollbar's 0 to 1 position into a pixel offset over the rows beyond
            // the first three; for example 13 skills, 100-pixel cells and a bar at 0.5 give (13 -
            // 3) * 100 * 0.5 = 500.
            _barValue = SkillScrollView.verticalScrollBar.value;
            _barValue = (skillList.Count-3)*(SkillPopulator.CellHeight) *_barValue;

	    // Finds the selected id's position in the new list; if the id is absent or is first,
	    // selectIndex stays 0 and the table is built from the top, and with duplicates the last
	    // match wins.
	    selectIndex = 0;
	    for(int i=0;i<skillList.Count;i++)
	    {
		if(_selectedSkillID == (int)skillList[i])
		{
		    selectIndex = i;
		}
	    }
            if (selectIndex == 0)
            {
                SkillPopulator.InitTableView(skillList);
            }
            else
            {
                // A non-zero index opens the table at that row, passing 0, the index and a
                // reposition method name to the populator.
                SkillPopulator.InitTableView(skillList, 0, selectIndex,
                                             "RepositionListNotUseTableReposition");
            }

            // setScrollViewState is found by name through Invoke, so renaming that method breaks
            // this call without a compile error.
            Invoke("setScrollViewState", 0.2f); //等scrollview init完成 

        }


        /// <summary>
        /// Highlights the remembered skill through the first SkillCellSelectController found under
        /// the populator; nothing happens if none exists.
        /// </summary>
        private void setScrollViewState() {
            SkillCellSelectController skillCellSelectController =((SkillPopulator) as InfiniteListPopulator).gameObject.GetComponentInChildren<SkillCellSelectController> ();
            
            if (skillCellSelectController != null)
                skillCellSelectController.SetSelect(_selectedSkillID);
        } 
    }

    /// <summary>
    /// Skill list with two modes, chosen by the containing group. Under UIGroupSkillPage it lists
    /// learnable skills and rebuilds when they change. In any other group it lists skills that are
    /// both showable and usable, and equips a clicked skill into the selected slot.
    /// </summary>
    public class UIObjSkillList : UIObject 
    {
        public InfiniteListPopulator SkillPopulator;
        public bool                  ShowLearnableSkills;
        public SkillCellSetController SkillCellSetController;

        public UIObjDeploy Deploy;

        protected override void OnTurnOn()
        {
            if(this.ContainerGroup is UIGroupSkillPage)
                BasePlayerInfoMediator<SkillMediator>.Instance.OnLearnableSkillChanged += Refresh;
            else
                BasePlayerInfoMediator<SkillMediator>.Instance.OnSkillCellSpriteClicked += SelectSkill;
            Refresh();
        }

        protected override void OnTurnOff()
        {
            // Tests the same group condition as OnTurnOn so the handler removed is the one that
            // was added.
            if(this.ContainerGroup is UIGroupSkillPage)
                BasePlayerInfoMediator<SkillMediator>.Instance.OnLearnableSkillChanged -= Refresh;
            else
                BasePlayerInfoMediator<SkillMediator>.Instance.OnSkillCellSpriteClicked -= SelectSkill;
        }

        private void SelectSkill(int skillID) {
            // As in the info panel, only slot indices 0 to 8 send a request; the page then
            // switches to the first slot group.
            if(Deploy != null && (Deploy.SelectSlot >= 0 && Deploy.SelectSlot <= 8)) {
                BasePlayerInfoMediator<SkillMediator>.Instance.SendChangeSkillSlot(Deploy.SelectSlot,skillID);
                Manager.Change ("SkillSlotPage1");
            }
        }

        private void Refresh()
        {
            if (SkillPopulator == null)
            {
                CommonLogger.Error("[UIObjItemList.OnAddItem] ItemPopulator is null");
                return;
            }
            
            if(this.ContainerGroup is UIGroupSkillPage) {
                ArrayList skillIDList = BasePlayerInfoMediator<SkillMediator>.Instance.GetLearnableSkills();
                SkillPopulator.InitTableView(skillIDList);
            }
            else
            {
                ArrayList skillIDList = BasePlayerInfoMediator<SkillMediator>.Instance.GetShowableSkills();
                ArrayList skillUsableIDList = BasePlayerInfoMediator<SkillMediator>.Instance.GetUsableSkills();
                ArrayList skillEquipableIDList = new ArrayList();
                // Keeps the showable order while filtering by membership in the usable list; for
                // example showable [5, 7, 9] and usable [9, 5] give [5, 9].
                for(int i=0;i<skillIDList.Count;i++)
                {
                    if(skillUsableIDList.Contains(skillIDList[i]))
                    {
                        skillEquipableIDList.Add(skillIDList[i]);
                    }
                }
                SkillPopulator.InitTableView(skillEquipableIDList);
                if(SkillCellSetController != null)
                {
                    SkillCellSetController.CloseTab();
                }
            }
        }
    }

    public class UIObjSkillPageButtons : UIObject 
    {
        public void OnPlayerAttrBtnClicked()
        {
            Manager.Change("PlayerInfoPage");
        }
        
        public void OnSkillInfoBtnClicked()
        {
            Manager.Change("SkillInfoPage");
        }
        
        public void OnSkillSlotBtnClicked()
        {
			Manager.Change("SkillSlotPage1");
        }
        
        public void OnExmemoryBtnClicked()
        {
            Manager.Change("Exmemory");
        }

        /// <summary>
        /// Back from the second slot group goes to the first one; from the first slot group or any
        /// other group it goes to MainPage.
        /// </summary>
        public void OnReturnBtnPressed()
        {
            if (Manager.NowGroup == "SkillSlotPage2") {
                Manager.Change ("SkillSlotPage1");
            }else if(Manager.NowGroup == "SkillSlotPage1") {
                Manager.Change("MainPage");
            }else
                Manager.Change ("MainPage");
        }
        
       
    }
}
