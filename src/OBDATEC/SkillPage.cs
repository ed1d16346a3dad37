/*
 * Runs the skill tutorial step. When turned on it hides the HUD and plays a drama group, then
 * shows a step window whose button callback _onSkillTask reveals the blocking panel, glow, speech
 * bubble and a single skill button. SetUPSkillBtn picks the skill for the player's class, fills in
 * the button from the skill and icon tables, and registers _onSkillSlot and _onSkillSlotState with
 * the UI input events once per component. The first button event that matches the chosen skill or
 * its group starts a timed delay, after which _onFinish restores action HUD input, sends a quest
 * message and ends the page. _skillTaskFlag limits the task setup to one run per drama.
 */
using Zenlebex.Framework;
using Zenlebex.WB;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol.EntityBase;
using UnityEngine;

namespace OBDATEC
{
    /// <summary>
    /// 900200-4 技能教學
    /// </summary>
    public class SkillPage : BaseEventPage
    {
        public UISprite SkillIcon;
        /// <summary>
        /// Set once the button handlers are registered. It is public and never cleared in this
        /// class, so later TurnOn calls do not register the handlers again.
        /// </summary>
        public bool SkillIconFlag = false;
        public UILabel DialogueBubble02;
        /// <summary>
        /// Drama group played by _onDisplayStandPainting, with _stepInfo passed as its callback.
        /// </summary>
        public int DramaID = 91200080;
        /// <summary>
        /// Localization keys for the event title, the step window text and the speech bubble text.
        /// </summary>
        public string EventTitleID = "90000523-1";
        public string WindowTextID = "90000523-2";
        public string BubbleTextID = "90000523-3";
        /// <summary>
        /// Passed to EventRegister to reposition the player and turn them toward this offset while
        /// the drama is set up.
        /// </summary>
        public Vector3 TargetOffset = new Vector3(0f, 0f, 0f);
        /// <summary>
        /// Seconds between the first matching skill button event and the call to _onFinish.
        /// </summary>
        public float FinishDelayTime = 1.0f;

        int skillTaskMobID;
        /// <summary>
        /// Skill IDs read from the TutorialPara constant row; the one for the player's class
        /// becomes _skillID.
        /// </summary>
        int warriorSkillID;
        int mageSkillID;

        private PanelBlocking _panelBlocking;
        private UISprite glowSprite;
        private bool _uiactiveFlag = false;
        /// <summary>
        /// Counts matching button events since the task began; only the step from 0 to 1 starts the
        /// finish delay.
        /// </summary>
        private int _stepState = 0;
        /// <summary>
        /// _skillID and _groupID are the values _onSkillSlotState compares against, and a match on
        /// either one counts.
        /// </summary>
        private int _skillID;
        private int _groupID;
        /// <summary>
        /// True from the drama start until _onSkillTask runs, so a repeated step-window callback
        /// does nothing.
        /// </summary>
        private bool _skillTaskFlag = false;
        /// <summary>
        /// Set when the finish coroutine starts, so _onFinish is scheduled at most once per TurnOn.
        /// </summary>
        private bool _isFinishDelay = false;

        public override void TurnOn()
        {
            base.TurnOn();
            if (EventTitle != null)
            {
                // GetComponentInParent returns the label's own Transform first, so this activates
                // the label's direct parent container.
                EventTitle.gameObject.GetComponentInParent<Transform>().parent.gameObject.SetActive(true);
                EventTitle.text = Localization.Get(EventTitleID);
            }
            _panelBlocking = gameObject.GetComponent<PanelBlocking>();
            if (_panelBlocking != null)
            {
                _panelBlocking.SetPanelActive(false);
            }
            // The null check only covers a missing UISprite; the glow_Sprite child itself must
            // exist, or Find returns null and GetComponent throws.
            glowSprite = gameObject.transform.FindChild("glow_Sprite").GetComponent<UISprite>();
            if (glowSprite != null)
            {
                glowSprite.gameObject.SetActive(false);
            }
            // When no label is assigned, this falls back to the DialogueBubble_02/Label child. Any
            // missing level leaves the field null, and every later bubble step is then skipped.
            if (DialogueBubble02 == null)
            {
                Transform dialogueBubble_02 = gameObject.transform.FindChild("DialogueBubble_02");
                if (dialogueBubble_02 != null)
                {
                    dialogueBubble_02 = dialogueBubble_02.FindChild("Label");
                    if (dialogueBubble_02 != null)
                    {
                        DialogueBubble02 = dialogueBubble_02.GetComponent<UILabel>();
                    }
                }
            }
            if (DialogueBubble02 != null)
            {
                DialogueBubble02.text = Localization.Get(BubbleTextID);
            }
            if (DialogueBubble02 != null)
            {
                // The bubble's parent stays hidden until _onSkillTask shows it.
                DialogueBubble02.gameObject.transform.parent.gameObject.SetActive(false);
            }
            skillTaskMobID = BaseData<string, Constant>.Data["TutorialPara"].Value05;
            // Sets _skillID and _groupID before the drama starts, since the button events are
            // later matched against them.
            SetUPSkillBtn();
            _skillTaskFlag = false;
            _uiactiveFlag = true;
            _stepState = 0;
            _isFinishDelay = false;
            UserInputManager.Instance.UIEvent.UIVisiable((int)GUIStatus.Whole, false, "SkillPage.TurnOn");
            _onDisplayStandPainting();
        }

        public override void TurnOff()
        {
            base.TurnOff();
            if (_panelBlocking != null)
            {
                _panelBlocking.SetPanelActive(false);
            }
            if (glowSprite != null)
            {
                glowSprite.gameObject.SetActive(false);
            }
            if (DialogueBubble02 != null)
            {
                DialogueBubble02.gameObject.transform.parent.gameObject.SetActive(false);
            }
            // The icon is hidden here only while SkillIconFlag is false. Once SetUPSkillBtn has
            // run with an icon assigned, the flag is true and the icon keeps the state that
            // _onFinish or _onDisplayStandPainting gave it.
            if (SkillIcon != null && !SkillIconFlag)
            {
                SkillIcon.gameObject.SetActive(false);
            }
            if (_uiactiveFlag)
            {
                _uiactiveFlag = false;
            }
        }

        /// <summary>
        /// Only hotkey slot 1 acts. The player is turned toward the target first, so the forward
        /// vector sent with the skill-use RPC is read after that turn.
        /// </summary>
        public void _onSkillSlot(int soltID)
        {
            if (soltID == (int)ActionButtonSlot.ACTION_BUTTON_HOTKEYSLOT1)
            {
                MainPlayerInfoComponent.Current.CheckAndFaceToTarget();
                MainPlayerInfoComponent.Current.Info.SendRPCUseItem((int)ItemSlotListEnum.IL_SKILL, (int)ItemListEnum.SKILL, MainPlayerInfoComponent.Current.transform.forward, string.Empty, true);
            }
        }


        /// <summary>
        /// An event counts when either its skill ID or its group ID matches. With FinishDelayTime
        /// at 1.0, the first match moves _stepState from 0 to 1 and starts the one-second delay; a
        /// second match moves it to 2 and changes nothing else.
        /// </summary>
        public void _onSkillSlotState(int skillID,int groupID,float time)
        {
            if (_skillID == skillID || _groupID == groupID)
            {
                _stepState++;
                if (_stepState == 1)
                {
                    if (!_isFinishDelay)
                    {
                        StartCoroutine(_onFinishDelay());
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the tutorial skill by player class and sets up SkillIcon's CDButton from
        /// SkillMainData, SkillDamageData and Icontable. The icon ends hidden until _onSkillTask
        /// shows it.
        /// </summary>
        public void SetUPSkillBtn()
        {
            mageSkillID = BaseData<string, Constant>.Data["TutorialPara"].Value03;
            warriorSkillID = BaseData<string, Constant>.Data["TutorialPara"].Value02;

            // Registration needs an assigned SkillIcon; without one, no click handlers are added
            // at all.
            if (SkillIcon != null && !SkillIconFlag)
            {
                SkillIconFlag = true;
                UISkills uiSkills = null;
                if (UIRootUISkillController.Instance)
                {
                    uiSkills = UIRootUISkillController.Instance.ActionUI;
                }
                if (uiSkills != null)
                {
                    // EventDelegate binds by method name, so a click on the icon is forwarded to
                    // ClickSkillSlot1 on the action UI.
                    SkillIcon.GetComponent<CDButton>().onClick.Add(new EventDelegate(uiSkills, "ClickSkillSlot1"));
                }
                UserInputManager.Instance.UIEvent.AddClickSkillSlotEvent(_onSkillSlot);
                UserInputManager.Instance.UIEvent.AddClickCDButtonEvent(_onSkillSlotState);
            }

            // A class other than warrior or mage logs an error and returns before the button is
            // set up, leaving _skillID and _groupID at their earlier values.
            if (MainPlayerInfoComponent.Current.Info.PlayerClass == (int)PlayerClass.Warrior)
            {
                _skillID = warriorSkillID;
            }
            else if (MainPlayerInfoComponent.Current.Info.PlayerClass == (int)PlayerClass.Mage)
            {
                _skillID = mageSkillID;
            }
            else
            {
                Debug.LogError("[SkillPage._onSkillTask] PlayerClass not found");
                return;
            }

            if (SkillIcon != null)
            {
                SkillIcon.gameObject.SetActive(true);
                CDButton skillBtn = null;
                skillBtn = SkillIcon.gameObject.GetComponent<CDButton>();
                if (skillBtn != null)
                {
                    if (BaseData<int, SkillMainData>.Data.ContainsKey(_skillID))
                    {
                        // 設定圖示
                        string id = BaseData<int, SkillMainData>.Data[_skillID].GroupID.ToString();
                        // Cooldown stays 0 when the skill has no damage row; otherwise FindParam
                        // resolves the CDTime entry against the equipment enchant table.
                        float cdTime = 0f;
                        if (BaseData<int, SkillDamageData>.Data.ContainsKey(_skillID))
                        {
                            cdTime = global::Common.SkillCommon.FindParam(BaseData<int, SkillDamageData>.Data[_skillID].CDTime, BasePlayerInfoMediator<EquipMediator>.Instance.EnchantTable);
                        }
                        // The group ID, as a string, is also the Icontable key, and it is the
                        // value _onSkillSlotState matches on.
                        _groupID = BaseData<int, SkillMainData>.Data[_skillID].GroupID;
                        if (BaseData<string, Icontable>.Data.ContainsKey(id))
                        {
                            string iconID = BaseData<string, Icontable>.Data[id].IconID;
                            string rim_iconID = BaseData<string, Icontable>.Data[id].RimID;
                            skillBtn.SetSkillName(_skillID, iconID, rim_iconID, cdTime, 0f);
                            if (SkillIcon != null)
                            {
                                SkillIcon.spriteName = iconID;
                            }

                            // "0" stands for no rim throughout this method, so in that case the
                            // CDBG sprite keeps its existing name.
                            if (SkillIcon.transform.Find("CDBG") != null && rim_iconID != "0")
                            {
                                SkillIcon.transform.Find("CDBG").GetComponent<UISprite>().spriteName = rim_iconID;
                            }
                        }
                        else
                        {
                            // Without an Icontable row, the group ID string itself becomes the
                            // sprite name and no rim is set.
                            skillBtn.SetSkillName(_skillID, id, "0", cdTime, 0f);
                            if (SkillIcon != null)
                            {
                                SkillIcon.spriteName = id;
                            }
                        }
                    }
                    else
                    {
                        // 設定圖示
                        skillBtn.SetSkillName(_skillID, "0", "0", 0f, 0f);
                        // An unknown skill gets zero cooldown and a placeholder sprite name.
                        if (SkillIcon != null)
                        {
                            SkillIcon.spriteName = "SkillMainData_ID_NonFound";
                        }
                    }
                    // The atlas is loaded for the sprite names set above, then the icon that was
                    // activated earlier in this method is hidden again.
                    UIAtlasLoader.LoadAtlas("UIicon_03", SkillIcon, this);
                    SkillIcon.gameObject.SetActive(false);
                }
            }
        }

        protected override void _refreshInfo()
        {
            base._refreshInfo();
        }

        /// <summary>
        /// Unregisters both input handlers, whether or not SetUPSkillBtn added them.
        /// </summary>
        void OnDestroy()
        {
            UserInputManager.Instance.UIEvent.RemoveClickSkillSlotEvent(_onSkillSlot);
            UserInputManager.Instance.UIEvent.RemoveClickCDButtonEvent(_onSkillSlotState);
        }

        /// <summary>
        /// The flag is set before the wait, so matching events during the delay cannot start a
        /// second run.
        /// </summary>
        IEnumerator _onFinishDelay()
        {
            _isFinishDelay = true;
            yield return new WaitForSeconds(FinishDelayTime);
            _onFinish();
        }
        /// <summary>
        /// Step-window button callback. It shows the task UI and leaves the dialogue, action,
        /// status and HUD text layers visible while hiding the rest and the quest HUD. It also
        /// disables ActionHUD input until _onFinish enables it again and sends a quest MiscCmd
        /// message.
        /// </summary>
        private void _onSkillTask()
        {
            if (_skillTaskFlag)
            {
                _skillTaskFlag = false;
                if (_panelBlocking != null)
                {
                    _panelBlocking.SetPanelActive(true);
                }
                if (glowSprite != null)
                {
                    glowSprite.gameObject.SetActive(true);
                }
                if (DialogueBubble02 != null)
                {
                    DialogueBubble02.gameObject.transform.parent.gameObject.SetActive(true);
                }
                if (SkillIcon != null)
                {
                    SkillIcon.gameObject.SetActive(true);
                }
                EventRegister.Instance.TriggerTitle.Invoke(true);
                // Matching button events are counted from here on.
                _stepState = 0;
                UserInputManager.Instance.UIEvent.UIVisiable((int)GUIStatus.Whole, false, "SkillPage.CloseAnime");
                UserInputManager.Instance.UIEvent.UIVisiable((int)GUIStatus.DialogueHUD, true, "SkillPage.CloseAnime");
                UserInputManager.Instance.UIEvent.UIVisiable((int)GUIStatus.ActionHUD, true, "SkillPage.CloseAnime");
                UserInputManager.Instance.UIEvent.UIVisiable((int)GUIStatus.StatusHUD, true, "SkillPage.CloseAnime");
                UserInputManager.Instance.UIEvent.UIVisiable((int)GUIStatus.HUDText, true, "SkillPage.CloseAnime");
                UserInputManager.Instance.UIEvent.UIVisiable((int)GUIStatus.QuestHUD, false, "SkillPage.CloseAnime");
                UserInputManager.Instance.UIEvent.UIEnable((int)GUIStatus.ActionHUD, false);
                SkillIcon.gameObject.SetActive(true);
                // _onFinish sends the same quest message again, with the same ID array and an
                // empty JSON object.
                long[] sids = { 11 };
                JsonData json = new JsonData();
                MainPlayerInfoComponent.Current.Info.SendRPC((byte)Protocol.EntityBase.PlayerInfoRPC.MiscCmd, (int)Protocol.EntityBase.PlayerInfoRPC_MiscCmd.Quest, sids, json.ToJson());

            }
        }
        /// <summary>
        /// 開啟立繪
        /// </summary>
        private void _onDisplayStandPainting()
        {
            if (_panelBlocking != null)
            {
                _panelBlocking.SetPanelActive(false);
            }
            if (glowSprite != null)
            {
                glowSprite.gameObject.SetActive(false);
            }
            if (DialogueBubble02 != null)
            {
                DialogueBubble02.gameObject.transform.parent.gameObject.SetActive(false);
            }
            if (SkillIcon != null)
            {
                SkillIcon.gameObject.SetActive(false);
            }
            // Hides the title, sets a short DelayTurnOffTime, then plays DramaID with _stepInfo as
            // its callback.
            EventRegister.Instance.TriggerTitle.Invoke(false);
            UserInputManager.Instance.UIEvent.UIVisiable((int)GUIStatus.Whole, false, "SkillPage._onDisplayStandPainting");
            DramaManager.DelayTurnOffTime = 0.01f;
            DramaManager.Instance.SetGroup(DramaID, _stepInfo, true);
            EventRegister.Instance.ResetPlayerPosition(TargetOffset);
            EventRegister.Instance.FaceToPosOffset(TargetOffset);
            // Arms _onSkillTask for exactly one run.
            _skillTaskFlag = true;
        }

        /// <summary>
        /// Opens the step window; its button, with text key 188, calls _onSkillTask.
        /// </summary>
        private void _stepInfo()
        {
            UIStepInfo.Instance.Show(Localization.Get(WindowTextID), Localization.Get("188"), _onSkillTask);
        }
        /// <summary>
        /// Ends the tutorial. It hides the icon, re-enables the ActionHUD input disabled in
        /// _onSkillTask, repeats the quest message and calls PageFinish.
        /// </summary>
        private void _onFinish()
        {
            if (SkillIcon != null)
            {
                SkillIcon.gameObject.SetActive(false);
            }
            UserInputManager.Instance.UIEvent.UIEnable((int)GUIStatus.ActionHUD, true);
            long[] sids = { 11 };
            JsonData json = new JsonData();
            MainPlayerInfoComponent.Current.Info.SendRPC((byte)Protocol.EntityBase.PlayerInfoRPC.MiscCmd, (int)Protocol.EntityBase.PlayerInfoRPC_MiscCmd.Quest, sids, json.ToJson());
            PageFinish();
        }
    }
}
