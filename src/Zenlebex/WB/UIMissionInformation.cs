/*
 * Drives the mission panel. The Instance getter builds a temporary instance at once, loads the
 * real prefab in the background, and in SelfCallback hands the temporary instance's Option state
 * to the loaded copy. Server JSON arrives through OnStarted, OnChecked and the position handlers.
 * Condition entries are dispatched by their Type string to QuestComponent formatters, which
 * usually hide the other target widgets, fill one through setMissionTargetOn and set
 * StartMissionInfo. Their returned strings are stored in the success or fail table and joined into
 * Option.Process. LateUpdate ticks the timers from Option.State and CloseDateTime, and
 * OnResetUIObject pushes the recorded visibility flags onto the scene objects.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using OBDATEC;
using OBDATEC.Protocol;
using OBDATEC.Common;
using LitJson;
using Zenlebex.Framework;
using OBDATEC.ClientPlugin;

namespace Zenlebex.WB
{
    /// <summary>
    /// The current instance lives in the static _instance. Only the component on the loaded prefab
    /// has IsReady set. Until that flag is set, the methods that drive child widgets and label
    /// objects return early or only record state in Option.
    /// </summary>
    public class UIMissionInformation : MonoBehaviour
    {        
        /// <summary>
        /// Positions shared by InformationLabel, TextObject and Option.TextVisible; Count (4) sizes
        /// the visibility array that Init allocates.
        /// </summary>
        public enum LabelIndex
        {
            MissionName,
            Process,
            RemainTime,
            WaitStartTime,
            Count
        }

        /// <summary>
        /// Only RemainTime and Talk are read here, as the pass argument of the DateTime overload of
        /// QuestComponentTimeCondition. Talk selects one translation key and any other value
        /// selects the other; LateUpdate passes RemainTime for the success timer and Talk for the
        /// fail timer.
        /// </summary>
        public enum TimeType
        {            
            WaitStart,
            RemainTime,
            Talk,
            None
        }

        public enum MissionType
        {
            KillAllMob = 1,
            KillSpecialMob = 2
        }

        public enum TriggerTypeIndex
        { 
            Player = 1,
            NPC,
            Mob
        }

        public enum StratUIType
        { 
            Area = 0,
            LastTarget,
            Boss
        }

        public enum FinishUIType
        {         
            Clear = 0,
            Complet,
            Retreat
        }

        /// <summary>
        /// Selects the branch in OpenMessage that sets State and label visibility. It also decides
        /// whether OnStartButtonPress sends a request, which only Leader and StandPainting do.
        /// </summary>
        public enum InformationType
        {            
            Leader,
            Common,
            Remain,
            StandPainting,
            QuestStart
        }
        
        
        /// <summary>
        /// Holds all displayed mission state apart from the scene objects. This lets the temporary
        /// instance collect it before the prefab exists, and lets ResetOption copy it onto the
        /// loaded instance.
        /// </summary>
        public class InformationOption
        { 
            /// <summary>
            /// IsVisible, BtnVisible and TextVisible only record what should show; OnResetUIObject
            /// is what applies them to the scene objects.
            /// </summary>
            public bool IsVisible;
            public bool BtnVisible;
            /// <summary>
            /// Deadline for the timers drawn in LateUpdate for States 0 and 1; set from TotalSecond
            /// in OnStarted or from SetCountDownTime.
            /// </summary>
            public DateTime CloseDateTime { get; set; }
            /// <summary>
            /// Deadlines read every frame by LateUpdate, but only when the matching
            /// SuccessTimeConditionSecond or FailTimeConditionSecond is above zero.
            /// </summary>
            public DateTime SuccessConditionDateTime { get; set; }
            public DateTime FailConditionDateTime { get; set; }
            public bool[] TextVisible;
            /// <summary>
            /// Set by RaidBossCondition: true only when the last message it read carried
            /// AllBossData.
            /// </summary>
            public bool IsWorldBoss;
            /// <summary>
            /// Maps boss ID to HP and is updated in place, so bosses missing from a later message
            /// keep their previous HP.
            /// </summary>
            public Dictionary<int, int> WorldBossHPTable;

            public InformationType Type;
            /// <summary>
            /// A value above zero turns on the per-frame time condition text in LateUpdate; nothing
            /// here reads the number beyond that test.
            /// </summary>
            public int SuccessTimeConditionSecond;
            public int FailTimeConditionSecond;
            /// <summary>
            /// 0 makes LateUpdate show the wait-start timer. 1 runs the remaining-time branch with
            /// minute cues. 2 is set by OpenTalkQuest and has no timer branch. 3 is the idle value
            /// from Init and the StandPainting path, and ResetOption and SelfCallback refuse to
            /// copy an option in that state.
            /// </summary>
            public int State;
            public string MissionName;
            /// <summary>
            /// Joined text of all stored condition strings, rebuilt by OnUpdateCondition and copied
            /// into the Process label by OnResetUIObject.
            /// </summary>
            public string Process;
            /// <summary>
            /// Keyed by the entry's Type string, so a later entry of the same type replaces the
            /// earlier value.
            /// </summary>
            public Dictionary<string, string> SuccessCondition = new Dictionary<string, string>();
            public Dictionary<string, string> FailCondition = new Dictionary<string, string>();

            /// <summary>
            /// Count marks that no target widget has been chosen yet; ResetOption replays the
            /// widget only when the type differs from it.
            /// </summary>
            public BaseMissionTargetController.MissionTargetType TargetType = BaseMissionTargetController.MissionTargetType.Count;
            /// <summary>
            /// Copy of the parameters last given to setMissionTargetOn, kept so the same widget can
            /// be rebuilt on the loaded instance.
            /// </summary>
            public List<object> TargetParaObj;
            /// <summary>
            /// Translated description written by the formatters; whichever formatter ran last
            /// decides its content.
            /// </summary>
            public string StartMissionInfo = string.Empty;
            public int MissionElementIndex;
            public int SceneID;
            /// <summary>
            /// When nonzero, only condition entries whose QuestCompontID equals it are processed,
            /// and OnUpdateCondition leaves Process empty. OnStarted sets it from the mission's
            /// PromptGOCondition.
            /// </summary>
            public int ConditionID;
           
            /// <summary>
            /// Only this constructor allocates WorldBossHPTable; the copy constructor below does
            /// not chain to it.
            /// </summary>
            public InformationOption()
            { 
                WorldBossHPTable = new Dictionary<int, int>();
            }

            /// <summary>
            /// Copies the collections into new ones so each owner can change its own tables;
            /// elements of TargetParaObj are shared references. Fields not assigned here, such as
            /// SuccessTimeConditionSecond, FailTimeConditionSecond and StartMissionInfo, keep their
            /// defaults in the copy.
            /// </summary>
            public InformationOption(InformationOption option)
            {
                this.State = option.State;
                this.Type = option.Type;
                this.IsVisible = option.IsVisible;
                this.BtnVisible = option.BtnVisible;
                this.CloseDateTime = option.CloseDateTime;
                this.SuccessConditionDateTime = option.SuccessConditionDateTime;
                this.FailConditionDateTime = option.FailConditionDateTime;
                this.IsWorldBoss = option.IsWorldBoss;
                this.MissionName = option.MissionName;
                this.Process = option.Process;
                this.TargetType = option.TargetType;
                this.MissionElementIndex = option.MissionElementIndex;
                this.SceneID = option.SceneID;
                this.ConditionID = option.ConditionID;
                if (option.TargetParaObj != null)
                {
                    this.TargetParaObj = new List<object>();
                    for (int i = 0; i < option.TargetParaObj.Count; ++i)
                    {
                        this.TargetParaObj.Add(option.TargetParaObj[i]);
                    }
                }

                if (option.WorldBossHPTable != null)
                {
                    // Always true here, because this constructor does not run the parameterless
                    // one that allocates the table.
                    if (this.WorldBossHPTable == null) 
                    {
                        this.WorldBossHPTable = new Dictionary<int, int>();
                    }
                    Dictionary<int, int>.Enumerator iter = option.WorldBossHPTable.GetEnumerator();
                    while (iter.MoveNext()) 
                    {
                        // Add cannot meet a duplicate key here, because the target table starts
                        // empty and the source keys are unique.
                        this.WorldBossHPTable.Add(iter.Current.Key, iter.Current.Value);
                    }
                }
                if (option.TextVisible != null) 
                {
                    // Clone gives a separate array, so visibility changes on the copy do not reach
                    // the source.
                    this.TextVisible = (bool[])option.TextVisible.Clone();
                }                

                if (option.SuccessCondition != null) 
                {
                    // Replaces the dictionary from the field initializer with a fresh one holding
                    // the source entries.
                    this.SuccessCondition = new Dictionary<string, string>();
                    Dictionary<string, string>.Enumerator iter = option.SuccessCondition.GetEnumerator();
                    while (iter.MoveNext())
                    {
                        this.SuccessCondition[iter.Current.Key] = iter.Current.Value;
                    }
                }
                if (option.FailCondition != null)
                {
                    this.FailCondition = new Dictionary<string, string>();
                    Dictionary<string, string>.Enumerator iter = option.FailCondition.GetEnumerator();
                    while (iter.MoveNext())
                    {
                        this.FailCondition[iter.Current.Key] = iter.Current.Value;
                    }
                }
            }
        }

        public delegate string ConditionCallbackFunc(JsonData data);

        const int _countDownThirtyLastSecond = 3;


        /// <summary>
        /// Set only in SelfCallback on the loaded prefab's component; the temporary instance built
        /// by Instance leaves it false.
        /// </summary>
        [HideInInspector]
        public bool IsReady = false;
        /// <summary>
        /// Copied from the MissionID of the last start message.
        /// </summary>
        [HideInInspector]
        public int MissionElementID = 0;
        public InformationOption Option;
        /// <summary>
        /// Indexed by LabelIndex; LateUpdate writes the timer texts and OnResetUIObject writes the
        /// name and process texts.
        /// </summary>
        public UILabel[] InformationLabel;
        public GameObject WaitStart;
        /// <summary>
        /// Indexed by LabelIndex like InformationLabel, and needs at least LabelIndex.Count
        /// entries, because OnResetUIObject walks the whole visibility array.
        /// </summary>
        public GameObject[] TextObject;
        public UIButton StartButton;
        /// <summary>
        /// Purpose and WaitMsg are re-anchored in InitUIObject; FlashEffect is switched by
        /// showFlashEffect.
        /// </summary>
        public UIWidget Purpose;
        public UIWidget WaitMsg;
        public GameObject FlashEffect;

        /// <summary>
        /// Localization keys; LateUpdate indexes this array by Option.State, which only happens
        /// while State is 0.
        /// </summary>
        public string[] TimeTextKey = {
            "694",
            "170"
        };

        public string[] QuestProcess = {
            "168",
            "169"
        };

        /// <summary>
        /// First holds the temporary instance from the getter, then the loaded prefab's component
        /// that replaces it.
        /// </summary>
        static UIMissionInformation _instance;

        [HideInInspector]
        static public bool IsInitSelf = false;

        /// <summary>
        /// Creates the component on first use: an empty GameObject gets this component and is
        /// initialised at once, so callers can store state in Option straight away, while InitSelf
        /// loads the real prefab. Once _instance is set, the getter only returns it, so callers
        /// keep getting the temporary instance until SelfCallback swaps it.
        /// </summary>
        static public UIMissionInformation Instance
        {
            get
            {
                if (_instance == null && IsInitSelf == false)
                {
                    IsInitSelf = true;
                    //just do once for inactiveprefab, for first time use
                    GameObject go = new GameObject();
                    if (go != null)
                    {                        
                        _instance = go.AddComponent<UIMissionInformation>();
                        _instance.Init();
                        _instance.InitSelf();
                        // The temporary instance also registers for visibility events;
                        // SelfCallback removes this registration before the object is destroyed.
                        if(UserInputManager.IsExistInstance)
                            UserInputManager.Instance.UIEvent.AddUIVisiableEvent(_instance.OnUIVisiable);
                    }
                }
                return _instance;
            }
        }
       
        /// <summary>
        /// Tears down the ready instance: it unhooks widget and visibility events, hands the object
        /// back to the prefab manager and clears _instance, so the next Instance access builds a
        /// new one. It does nothing on the temporary instance or once _instance is null.
        /// </summary>
        public void OnFinish()
        {
            if (_instance != null && this.IsReady)
            {
                removeAllMissionTargetVisiableEvent();
                if (UserInputManager.IsExistInstance)
                    UserInputManager.Instance.UIEvent.RemoveUIVisiableEvent(OnUIVisiable);
                Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(this.gameObject, false);
                _instance = null;
            }
        }

        private GameObject _startBtnObject = null;
        /// <summary>
        /// Maps a condition's Type string to its formatter; built once by InitCallbackFunc.
        /// </summary>
        private Dictionary<string, ConditionCallbackFunc> _callbackCoditionFunc = null;
        /// <summary>
        /// Target widget object per MissionTargetType value, filled by setupMissionTargetObj.
        /// </summary>
        private Dictionary<int, GameObject> _missionTargetObj = new Dictionary<int, GameObject>();
        /// <summary>
        /// Set on the first OnDisplayTouchPosition call; nothing in this class clears it.
        /// </summary>
        private bool _istouchPointCreate = false;
        /// <summary>
        /// Cached seconds-countdown object, kept by countDownSecondCallback after the first load.
        /// </summary>
        private GameObject _countDownSecondObj;
        /// <summary>
        /// Last whole second seen by LateUpdate, so the minute cues fire once per second change
        /// rather than on every frame.
        /// </summary>
        private int _lastTime;
        /// <summary>
        /// Seconds left in the coroutine countdown; CountAnimation decrements it once per second.
        /// </summary>
        private int _remainSecond;

        /// <summary>
        /// Runs from the start button and as the completion callback of the drama group started in
        /// OpenMessage. Leader sends the start request with an empty payload. StandPainting
        /// restores the battle UI and sends the skip request with the local player's actor ID.
        /// Other types only hide the button and refresh.
        /// </summary>
        public void OnStartButtonPress()
        {
            SetButtonVisable(false);
            if (Option.Type == InformationType.Leader)
            {
                Singleton<NetworkManager>.Instance.Services.View.ViewInfo.SendRPC((byte)MapView.RPCCode.Setup, (byte)MapView.SetupMask.LastQuestComponentStart, string.Empty);
            }
            else if (Option.Type == InformationType.StandPainting)
            {
                int id = global::OBDATEC.MainPlayerInfoComponent.Current.Info.ActorInfoID;
                JsonData jsonData = new JsonData();
                // The payload becomes {"PlayerID": id} once serialised by ToJson.
                jsonData["PlayerID"] = id;
                SetBattleUIVisible(true);
                
                Singleton<NetworkManager>.Instance.Services.View.ViewInfo.SendRPC((byte)MapView.RPCCode.Setup, (byte)MapView.SetupMask.DramaSkip, jsonData.ToJson());
            }
            OnResetUIObject();
        }       

        /// <summary>
        /// Sets Option.Type and IsVisible, then picks State and label flags for each type. Only the
        /// final OnResetUIObject pushes those flags to the scene. For example, Leader sets State 0,
        /// shows the button and only the wait-start label, and LateUpdate then fills that label
        /// from CloseDateTime.
        /// </summary>
        public void OpenMessage(InformationType type, int missionElementIndex)
        {
            Option.Type = type;
            Option.IsVisible = true;
            if (Option.Type == InformationType.Leader)
            {
                Option.State = 0;
                SetButtonVisable(true);
                SetTextVisible((int)LabelIndex.MissionName, false);
                SetTextVisible((int)LabelIndex.Process, false);
                SetTextVisible((int)LabelIndex.RemainTime, false);
                SetTextVisible((int)LabelIndex.WaitStartTime, true);
            }
            else if (Option.Type == InformationType.Common)
            {
                // Common matches Leader except that the start button stays hidden.
                Option.State = 0;
                SetButtonVisable(false);
                SetTextVisible((int)LabelIndex.MissionName, false);
                SetTextVisible((int)LabelIndex.Process, false);
                SetTextVisible((int)LabelIndex.RemainTime, false);
                SetTextVisible((int)LabelIndex.WaitStartTime, true);
            }
            else if (Option.Type == InformationType.Remain)
            {
                // State 1 makes LateUpdate run its remaining-time branch.
                Option.State = 1;
                SetButtonVisable(false);
                SetTextVisible((int)LabelIndex.MissionName, false);
                SetTextVisible((int)LabelIndex.Process, false);
                SetTextVisible((int)LabelIndex.RemainTime, true);
                SetTextVisible((int)LabelIndex.WaitStartTime, false);
            }
            else if (Option.Type == InformationType.StandPainting)
            {
                // State 3 leaves both timer branches of LateUpdate idle while the drama or the
                // start request runs.
                Option.State = 3;

                // A nonzero StartStandPainting is passed to DramaManager.SetGroup as the group to
                // play. The battle UI is hidden while it plays, and OnStartButtonPress runs at the
                // end, which shows the battle UI again and sends the skip request.
                if (global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.MissionElement>.Data[missionElementIndex].StartStandPainting != 0)
                {
                    SetTextVisible((int)LabelIndex.MissionName, false);
                    SetTextVisible((int)LabelIndex.Process, false);
                    SetTextVisible((int)LabelIndex.RemainTime, false);
                    SetTextVisible((int)LabelIndex.WaitStartTime, false);
                    SetBattleUIVisible(false);
                    DramaManager.DelayTurnOffTime = 0.01f;
                    DramaManager.Instance.SetGroup(global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.MissionElement>.Data[missionElementIndex].StartStandPainting, OnStartButtonPress, true);
                }
                else
                {
                    // Without a drama group, the start step runs immediately.
                    OnStartButtonPress();
                }
            }
            else if (Option.Type == InformationType.QuestStart)
            { 
                Option.State = 1;
                SetButtonVisable(false);
                SetTextVisible((int)LabelIndex.MissionName, true);
                SetTextVisible((int)LabelIndex.Process, true);
                SetTextVisible((int)LabelIndex.RemainTime, true);
                SetTextVisible((int)LabelIndex.WaitStartTime, false);
                
                // When the mission element is unknown, all four labels are hidden again,
                // overriding the flags just set.
                if (!global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.MissionElement>.Data.ContainsKey(missionElementIndex))
                {
                    SetTextVisible((int)LabelIndex.MissionName, false);
                    SetTextVisible((int)LabelIndex.Process, false);
                    SetTextVisible((int)LabelIndex.RemainTime, false);
                    SetTextVisible((int)LabelIndex.WaitStartTime, false);
                }
            }
            OnResetUIObject();
        }
        
        /// <summary>
        /// Shows a talk mission for the mission element held by AvatarHelper. It sets State 2,
        /// shows the battle UI, fills the name and process strings and sends title, goal and NPC ID
        /// to the Guide widget. It then hides every label and the button and asks UIMissionAzimuth
        /// to set its target scene group.
        /// </summary>
        public void OpenTalkQuest()
        {
            Option.IsVisible = true;

            Option.State = 2;
            SetBattleUIVisible(true);
            if (global::OBDATEC.Common.BaseData<int, MissionElement>.Data.ContainsKey(AvatarHelper.Instance.MissionElementID))
            {
                MissionElement missionElementData = global::OBDATEC.Common.BaseData<int, MissionElement>.Data[AvatarHelper.Instance.MissionElementID];
                // MissionName and Process take the element's texts, although all labels are hidden
                // further down, so at that point only Option and the hidden Process label hold
                // them.
                Option.MissionName = Localization.Get(missionElementData.Title);
                Option.Process = Localization.Get(missionElementData.Goal);
                string title = Localization.Get(missionElementData.Title);
                string goal = Localization.Get(missionElementData.Goal);
                int npcID = 0;

                // Scans every execute condition; the Param[1] of the last one whose Value is 101
                // is used, and npcID stays 0 when none match.
                for (int i = 0; i < missionElementData.ExcuteConditions.Count; i++)
                { 
                    MissionElement.ExcuteCondition excuteCondition = missionElementData.ExcuteConditions[i];
                    if (excuteCondition.Value == 101)
                    {
                        npcID = excuteCondition.Param[1];                         
                    }
                }
                // With 0, the Guide widget is still made visible, but setMissionTargetOn then
                // skips SetNpcID.
                if (npcID == 0)
                {
                    Debug.LogWarning("[UIMissionInformation.OpenTalkQuest] TalkQuest npcID is 0. MissionElementID: " + AvatarHelper.Instance.MissionElementID, this.gameObject);
                }

                List<object> paraObj = new List<object>();
                paraObj.Add(title);
                paraObj.Add(goal);
                paraObj.Add(npcID);

                // Guide is the one type for which setMissionTargetOn does not start the flash
                // effect.
                setMissionTargetOn(BaseMissionTargetController.MissionTargetType.Guide, paraObj);
            }
            else
            {
                Debug.LogError("[UIMissionInformation.OpenTalkQuest] Invalid MissionElementID in MissionElement. AvatarHelper.Instance.MissionElementID: " + AvatarHelper.Instance.MissionElementID, this.gameObject);
            }

            SetButtonVisable(false);
            SetTextVisible((int)LabelIndex.MissionName, false);
            SetTextVisible((int)LabelIndex.Process, false);
            SetTextVisible((int)LabelIndex.RemainTime, false);
            SetTextVisible((int)LabelIndex.WaitStartTime, false);
            UIMissionAzimuth.Instance.SetTargetSceneGroup();
            OnResetUIObject();
        }

        /// <summary>
        /// Handles the start message. It copies area and scene values into AvatarHelper, sets the
        /// deadline and State 1, formats the Success entries, copies the mission's UI settings,
        /// reads world boss data and finally shows the battle UI. The table lookup comes before the
        /// Success loop because the loop filters by the ConditionID found there.
        /// </summary>
        public void OnStarted(string jsonData)
        {
            Option.IsVisible = false;
            JsonData data = JsonMapper.ToObject(jsonData);
            AvatarHelper.Instance.TotalArea = (int)data["TotalArea"];
            // Stored one above the received value, so a CurrArea of 0 becomes 1.
            AvatarHelper.Instance.CurrArea = (int)data["CurrArea"] + 1;
            int totalTime = (int)data["TotalSecond"];
            Option.MissionElementIndex = (int)data["MissionID"];
            MissionElementID = Option.MissionElementIndex;
            Option.SceneID = (int)data["SceneMainID"];
            AvatarHelper.Instance.SceneID = Option.SceneID;
            // For example, a TotalSecond of 300 puts the deadline five minutes from now, and
            // LateUpdate counts down to it.
            Option.CloseDateTime = System.DateTime.Now.AddSeconds(totalTime);
            Option.State = 1;
            // Reset before the lookup, so a mission without a PromptGOCondition processes every
            // Success entry.
            Option.ConditionID = 0;

            if (global::OBDATEC.Common.BaseData<int, MissionElement>.Data.ContainsKey(Option.MissionElementIndex))
            {
                MissionElement missionData = global::OBDATEC.Common.BaseData<int, MissionElement>.Data[Option.MissionElementIndex];
                // Only a positive PromptGOCondition narrows processing; 0 or a negative value
                // keeps ConditionID at 0.
                if (missionData.PromptGOCondition > 0)
                    Option.ConditionID = missionData.PromptGOCondition;
            }
            else
            {
                Debug.LogError("[UIMissionInformation.OnStarted] Invalid missionElementIndex in MissionElement. missionElementIndex: " + Option.MissionElementIndex, this.gameObject);
            }

            // Entries that do not match a nonzero ConditionID are skipped, and unknown Type
            // strings are logged and skipped. Each result overwrites the value stored under its
            // Type, and entries already in SuccessCondition from earlier calls stay.
            JsonData questObj = data["Success"];
            for (int i = 0; i < questObj.Count; ++i)
            {
                JsonData quest = questObj[i];
                int _questComponentID = (int)quest["QuestCompontID"];

                if (Option.ConditionID != 0)
                {
                    if (Option.ConditionID != _questComponentID)
                        continue;
                }

                string key = (string)quest["Type"];
                if (!this._callbackCoditionFunc.ContainsKey(key))
                {
                    Debug.LogError("[UIMissionInformation.OnStarted] No this key:" + key, this.gameObject);
                    continue;
                }
                string value = _callbackCoditionFunc[key](quest);
                Option.SuccessCondition[key] = value;
            }

            if (global::OBDATEC.Common.BaseData<int, MissionElement>.Data.ContainsKey(Option.MissionElementIndex))
            {
                MissionElement missionData = global::OBDATEC.Common.BaseData<int, MissionElement>.Data[Option.MissionElementIndex];
                if (missionData.ExcuteConditions.Count > 0)
                {                    
                    // Replaces MissionName with the localised Goal when the mission has execute
                    // conditions.
                    Option.MissionName = Localization.Get(missionData.Goal);
                }
                AvatarHelper.Instance.StartUIShowType = missionData.StartUIShowType;
                AvatarHelper.Instance.StartUIShowPara = missionData.StartUIShowPara;
                AvatarHelper.Instance.FinishUIShowCondition = missionData.FinishUIShowCondition;
                AvatarHelper.Instance.FinishUIShowType = missionData.FinishUIShowType;
                // Cleared at each start; OnDisplayPosition sets it later from the server's
                // message.
                AvatarHelper.Instance.LastCompleteQuestComponent = 0;
                PromptGO.Instance.SetupPromptGO(Option.MissionElementIndex);
            }
          
            // Receives the whole start message, so boss HP is read only when AllBossData sits at
            // its top level.
            RaidBossCondition(data);

            SetBattleUIVisible(true);
            SetButtonVisable(false);
            SetTextVisible((int)LabelIndex.MissionName, true);
            SetTextVisible((int)LabelIndex.Process, true);
            SetTextVisible((int)LabelIndex.RemainTime, true);
            SetTextVisible((int)LabelIndex.WaitStartTime, false);
            // Process has to be rebuilt before OnResetUIObject copies it into the label.
            OnUpdateCondition();
            OnResetUIObject();
            global::OBDATEC.MainPlayerInfoComponent.Current.OnDisplayBattleUI(true);
            global::OBDATEC.MainPlayerInfoComponent.Current.OnCloseOtherUI();
        }

        /// <summary>
        /// Applies a progress update, which is a JSON array of condition entries. RaidBossCondition
        /// entries update boss HP. Other entries are filtered by ConditionID, formatted, and stored
        /// as fail text when Pass is 2 and as success text otherwise. A null or empty string skips
        /// parsing and only rebuilds Process and the labels, which is how LateUpdate redraws its
        /// time conditions.
        /// </summary>
        public void OnChecked(string jsonData)
        {
            if (!string.IsNullOrEmpty(jsonData))
                {
                    JsonData data = JsonMapper.ToObject(jsonData);
                    for (int i = 0; i < data.Count; ++i)
                    {
                        JsonData quest = data[i];
                        string key = (string)quest["Type"];

                        // Handled before the table lookup, because this Type has no formatter
                        // entry.
                        if (key.CompareTo("RaidBossCondition") == 0)
                        {
                            RaidBossCondition(quest);
                            continue;
                        }
                        if (!this._callbackCoditionFunc.ContainsKey(key))
                        {
                            Debug.LogError("[UIMissionInformation.OnStarted] No this key:" + key, this.gameObject);
                            continue;
                        }

                        // The JsonData is viewed as an IDictionary so Contains can test for Pass
                        // before it is read.
                        IDictionary idict = quest;
                        int _questComponentID = (int)quest["QuestCompontID"];

                        if (Option.ConditionID != 0)
                        {
                            if (Option.ConditionID != _questComponentID)
                                continue;
                        }

                        // Entries without Pass are always stored as success text.
                        if (idict.Contains("Pass"))
                        {
                            if ((int)quest["Pass"] == 2)
                            {
                                Option.FailCondition[key] = _callbackCoditionFunc[key](quest);
                                if (Option.ConditionID != 0)
                                {
                                    if (Option.ConditionID != _questComponentID)
                                        Option.FailCondition[key] = string.Empty;
                                }
                            }
                            else
                            {
                                Option.SuccessCondition[key] = _callbackCoditionFunc[key](quest);
                                if (Option.ConditionID != 0)
                                {
                                    if (Option.ConditionID != _questComponentID)
                                        Option.SuccessCondition[key] = string.Empty;
                                }
                            }
                        }
                        else
                        {
                            Option.SuccessCondition[key] = _callbackCoditionFunc[key](quest);
                            if (Option.ConditionID != 0)
                            {
                                if (Option.ConditionID != _questComponentID)
                                    Option.SuccessCondition[key] = string.Empty;
                            }
                        }
                    }
                }
            OnUpdateCondition();
            // Passing IsVisible keeps a hidden panel hidden instead of re-showing the recorded
            // flags.
            OnResetUIObject(Option.IsVisible);
        }

        /// <summary>
        /// Places the next-scene teleport at the received X and Z. Y stays 0 for
        /// CreateTeleportPoint to correct from the navmesh. Entering the teleport calls
        /// OnTriggerEnter, which sends the arrival request.
        /// </summary>
        public void OnDisplayPosition(string jsonData)
        {
            JsonData data = JsonMapper.ToObject(jsonData);
            Vector3 targetPosition = Vector3.zero;
            targetPosition.x = (float)(double)data["Position_X"];
            targetPosition.z = (float)(double)data["Position_Z"];
            AvatarHelper.Instance.LastCompleteQuestComponent = (int)data["LastCompleteQuestComponent"];
            CreateTeleportPoint(targetPosition, global::OBDATEC.Common.TeleportData.TeleportType.Teleport_NextScene, OnTriggerEnter);
        }

        /// <summary>
        /// Creates one touch point per entry of Positions on the first call only. The flag is set
        /// before the loop, and touch points get an empty trigger callback, so entering one does
        /// nothing from this class.
        /// </summary>
        public void OnDisplayTouchPosition(string jsonData)
        {
            if (!_istouchPointCreate)
            {
                JsonData data = JsonMapper.ToObject(jsonData);

                JsonData positions = data["Positions"];
                _istouchPointCreate = true;
                for (int i = 0; i < positions.Count; ++i)
                {
                    Vector3 targetPosition = Vector3.zero;
                    targetPosition.x = (float)(double)positions[i]["X"];
                    targetPosition.z = (float)(double)positions[i]["Z"];
                    CreateTeleportPoint(targetPosition, global::OBDATEC.Common.TeleportData.TeleportType.Touch_Point, (other) => { });
                }
            }
        }

        /// <summary>
        /// Builds a standalone GameObject with a TeleportController of the given type, moved in
        /// height onto the navmesh. Example: (10, 0, 20) with a navmesh surface at height 3.2
        /// within range becomes (10, 3.2, 20); with no surface in range, the Y stays as given.
        /// </summary>
        public void CreateTeleportPoint(Vector3 position, global::OBDATEC.Common.TeleportData.TeleportType type, Action<Collider> callback)
        {
            //calibration position

            UnityEngine.NavMeshHit hit;
            hit = new NavMeshHit();
            // Searches within 5 units in all navmesh areas (mask -1); only the Y of the hit is
            // used, so X and Z keep the values passed in.
            UnityEngine.NavMesh.SamplePosition(position, out hit, 5.0f, -1);
            if (hit.hit)
            {
              position.y = hit.position.y;
            }
            

            // Named "Teleport_" followed by the enum member name, for example
            // Teleport_Touch_Point.
            GameObject teleportGameObject = new GameObject(string.Concat("Teleport_",type.ToString()));
            TeleportController teleportController = teleportGameObject.AddComponent<TeleportController>();
            teleportController.Type = (int)type;
            teleportController.ApplyModel();
            teleportGameObject.transform.position = position;
            teleportController.OnTriggerEnterEvent = callback;
        }

        //should run in only one scene at same time
        public void SetCountDownTime(int second)
        {
            // Restarts the per-second countdown from second and moves CloseDateTime to match. The
            // same iterator object is reused: stopping it and starting it again resumes the loop
            // after its last wait, so it carries on with the new _remainSecond instead of adding a
            // second loop.
            _remainSecond = second;
            Option.CloseDateTime = System.DateTime.Now.AddSeconds(second);
            if (_countCor == null)
            {
                _countCor = CountAnimation();
            }
            else
            {
                StopCoroutine(_countCor);
            }
            StartCoroutine(_countCor);
        }

        /// <summary>
        /// The single countdown iterator, created by the first SetCountDownTime call.
        /// </summary>
        private IEnumerator _countCor = null;
        /// <summary>
        /// Set by setMissionTargetOn for the Time widget; once set, CountAnimation draws through it
        /// instead of the seconds prefab.
        /// </summary>
        private MissionTargetTimeController _timeController = null;

        /// <summary>
        /// Shows _remainSecond + 1, then decrements and waits one second, so SetCountDownTime(10)
        /// shows 11 at once and 10 a second later. The loop has no exit and keeps counting into
        /// negative values until StopCoroutine ends it or the object is deactivated or destroyed.
        /// </summary>
        private IEnumerator CountAnimation()
        {
            while (true)
            {
                if (_timeController != null)
                {
                    _timeController.ChangeTime(_remainSecond + 1);
                }
                else
                {
                    this.setCountDownSecond(_remainSecond + 1);
                }

                --_remainSecond;
                yield return new WaitForSeconds(1.0f);
            }
        }
        /// <summary>
        /// Empty; OnSpawned calls it.
        /// </summary>
        void Start()
        {
        }

        /// <summary>
        /// Loads a fresh minute-countdown prefab under UI Root on every call and passes the minute
        /// value to the callback through paraObj.
        /// </summary>
        private void setCountDownMinute(int mins)
        {
            List<object> paraObj = new List<object>();
            paraObj.Add(mins);

            StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(this.gameObject, countDownMinuteCallback, paraObj, "ResourcesAB/AnimationUI/AnimationUI_CountDown_Minute", "UI Root", true));
        }

        /// <summary>
        /// Shows one line: the text of the first key, then the minute count, then the text of the
        /// second key. A missing AbilityDisplayerPlus leaves the object without text.
        /// </summary>
        private void countDownMinuteCallback(GameObject downloadedGameObject, List<object> paraObj)
        {
            if (downloadedGameObject != null)
            {
                int mins = (int)paraObj[0];
                AbilityDisplayerPlus displayer = downloadedGameObject.GetComponent<AbilityDisplayerPlus>();
                if (displayer != null)
                {
                    string[] displayText = new string[1];
                    displayText[0] = string.Concat(Localization.Get("170"), mins.ToString(), Localization.Get("476"));
                    displayer.Show(displayText);
                }
            }
        }

        /// <summary>
        /// Reuses the cached seconds object when it exists; otherwise it starts a load and lets the
        /// callback show the value.
        /// </summary>
        private void setCountDownSecond(int secs)
        {
            if (_countDownSecondObj != null)
            {
                showCountDownSecond(secs);
            }
            else
            {
                List<object> paraObj = new List<object>();
                paraObj.Add(secs);

                StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(this.gameObject, countDownSecondCallback, paraObj, "ResourcesAB/AnimationUI/AnimationUI_CountDown_Second", "UI Root", true));
            }
        }

        /// <summary>
        /// If several loads were started before the first finished, only the first loaded object is
        /// kept and later ones are destroyed. Each callback still shows its own second value on the
        /// kept object.
        /// </summary>
        private void countDownSecondCallback(GameObject downloadedGameObject, List<object> paraObj)
        {
            if (downloadedGameObject != null)
            {
                int secs = (int)paraObj[0];
                if (_countDownSecondObj == null)
                {
                    _countDownSecondObj = downloadedGameObject;
                }
                else
                {
                    Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(downloadedGameObject, false);
                }

                showCountDownSecond(secs);
            }
        }

        /// <summary>
        /// Plays the ten-second sound on each value from 10 down to 1, and the thirty-second sound
        /// on 30, 29 and 28. Zero, negatives and other values are silent; for example, 29 plays the
        /// thirty-second sound.
        /// </summary>
        private void showCountDownSecond(int secs)
        {
            if (_countDownSecondObj != null)
            {
                MissionCountDownSecondController countDownController = _countDownSecondObj.GetComponent<MissionCountDownSecondController>();
                if (countDownController == null)
                {
                    Debug.LogError("[UIMissionInformation.showCountDownSecond] not found MissionCountDownSecondController", _countDownSecondObj);
                    return;
                }

                countDownController.ShowCountDownSecond(secs);

                if (secs <= 10 && secs > 0)
                {
                    AudioPrefabController.Instance.PlayAudio("S_UI_Countdown_10_Seconds", AudioPrefabController.AudioType.Sound, false);
                }
                else if (secs <= 30 && secs > 27)
                {
                    AudioPrefabController.Instance.PlayAudio("S_UI_Countdown_30_Seconds", AudioPrefabController.AudioType.Sound, false);
                }
            }
        }

        /// <summary>
        /// Per-frame timers. State 1 handles the remaining-time deadline and minute cues, and State
        /// 0 writes the wait-start text. Afterwards, any enabled time condition is reformatted from
        /// its deadline and pushed through OnChecked.
        /// </summary>
        void LateUpdate()
        {
            if (Option.State == 1)
            {
                // Clamped at zero, so a passed deadline yields zero components rather than a
                // negative span.
                TimeSpan timer = Option.CloseDateTime - System.DateTime.Now;
                if (timer.TotalSeconds < 0)
                {
                    timer = TimeSpan.Zero;
                }
                if (InformationLabel != null && InformationLabel[(int)LabelIndex.RemainTime] != null)
                {
                    // The remaining-time label is blanked every frame in this state; this method
                    // writes no time into it.
                    InformationLabel[(int)LabelIndex.RemainTime].text = string.Empty;
                }

                // Truncates, so 180.7 seconds becomes 180; comparing with _lastTime lets the cue
                // checks below run once per whole second.
                int diffTimerSeconds = (int)timer.TotalSeconds;
                if (_lastTime != diffTimerSeconds) 
                {
                    _lastTime = diffTimerSeconds;

                    // countDownMinute 
                    if (timer.Minutes == 3 && timer.Seconds == 0)
                    {
                        // Minutes and Seconds are components of the span, so 3:00 left matches and
                        // so would 1:03:00. The minute animation is started at three minutes and
                        // at one minute.
                        this.setCountDownMinute(timer.Minutes);
                    }
                    else if (timer.Minutes == 1 && timer.Seconds == 0)
                    {
                        this.setCountDownMinute(timer.Minutes);
                    }
                }
            }
            else if (Option.State == 0)
            {
                TimeSpan timer = Option.CloseDateTime - System.DateTime.Now;
                if (timer.TotalSeconds < 0)
                {
                    timer = TimeSpan.Zero;
                }
                // The key is picked by State, which is 0 in this branch, and the text is formatted
                // with hours, minutes and seconds as arguments 0, 1 and 2.
                string timerText = Localization.Get(TimeTextKey[Option.State]);
                if (InformationLabel != null && InformationLabel[(int)LabelIndex.WaitStartTime] != null)
                {
                    InformationLabel[(int)LabelIndex.WaitStartTime].text = string.Format(timerText, timer.Hours, timer.Minutes, timer.Seconds);
                }
            }

            // Each enabled time condition is recomputed from its deadline, and
            // OnChecked(string.Empty) then rebuilds Process and the labels without parsing
            // anything. With both conditions enabled, this happens twice per frame.
            if (Option.SuccessTimeConditionSecond > 0)
            {
                Option.SuccessCondition["QuestComponentTimeCondition"] = QuestComponentTimeCondition((int)TimeType.RemainTime, Option.SuccessConditionDateTime);
                OnChecked(string.Empty);
            }
            if (Option.FailTimeConditionSecond > 0)
            {
                // TimeType.Talk selects the other translation key, which is used for the fail
                // side.
                Option.FailCondition["QuestComponentTimeCondition"] = QuestComponentTimeCondition((int)TimeType.Talk, Option.FailConditionDateTime);
                OnChecked(string.Empty);
            }
        }

        /// <summary>
        /// Unhooks widget and visibility events and marks the panel hidden; OnDespawned also routes
        /// here.
        /// </summary>
        void OnDisable()
        {
            removeAllMissionTargetVisiableEvent();
            if (UserInputManager.IsExistInstance)
                UserInputManager.Instance.UIEvent.RemoveUIVisiableEvent(OnUIVisiable);
            Option.IsVisible = false;
        }

        /// <summary>
        /// Resets to the idle State 3 with everything hidden, then binds UI objects, builds the
        /// formatter table, pushes the hidden flags and registers child widgets. TextVisible is
        /// allocated before the loop that clears it. InitUIObject runs before OnResetUIObject so
        /// the start button object is known. Runs on the temporary instance, where the
        /// IsReady-gated steps do nothing, and again on the loaded prefab.
        /// </summary>
        private void Init()
        {
            Option = new InformationOption();
            Option.State = 3;
            // The deadline starts at now, so a timer read before any later deadline is set shows
            // zero.
            Option.CloseDateTime = System.DateTime.Now;
            Option.IsVisible = false;
            flashVisible = false;
            SetButtonVisable(false);
            Option.TextVisible = new bool[(int)LabelIndex.Count];
            for (int i = 0; i < Option.TextVisible.Length; ++i)
            {
                SetTextVisible(i, false);
            }

            InitUIObject();
            InitCallbackFunc();
            OnResetUIObject();
            setupMissionTargetObj();
        }

        /// <summary>
        /// Runs only on the ready instance: it caches the start button object and re-anchors
        /// Purpose and WaitMsg to the UI root. If Purpose or its root is missing, WaitMsg is left
        /// unchanged as well.
        /// </summary>
        private void InitUIObject()
        {
            if (IsReady)
            {
                _startBtnObject = StartButton.gameObject;
                if (this.Purpose == null || this.Purpose.root == null)
                {
                    return;
                }
                
                // Each Set takes a relative position on the root and a pixel offset. Purpose spans
                // the root's full width with 1 pixel extra on each side, and its bottom and top
                // both sit at the root's top edge, 1 pixel below and 1 above it.
                this.Purpose.SetAnchor(this.Purpose.root.transform);
                this.Purpose.leftAnchor.Set(0, -1);
                this.Purpose.rightAnchor.Set(0, 1);
                this.Purpose.bottomAnchor.Set(1, -1);
                this.Purpose.topAnchor.Set(1, 1);
                this.Purpose.ResetAnchors();
                this.Purpose.UpdateAnchors();

                // WaitMsg is centred horizontally and 686 pixels wide (-343 to +343), and it runs
                // from 280 to 154 pixels below the root's top, so it is 126 pixels tall.
                this.WaitMsg.SetAnchor(this.WaitMsg.root.transform);
                this.WaitMsg.leftAnchor.Set(0.5f, -343);
                this.WaitMsg.rightAnchor.Set(0.5f, 343);
                this.WaitMsg.bottomAnchor.Set(1, -280);
                this.WaitMsg.topAnchor.Set(1, -154);
                this.WaitMsg.ResetAnchors();
                this.WaitMsg.UpdateAnchors();               
            }
        }

        /// <summary>
        /// Builds the Type-to-formatter table once; later calls keep the existing table. The
        /// QuestComponentTimeCondition entry binds the JsonData overload, because that is the one
        /// matching the delegate signature.
        /// </summary>
        private void InitCallbackFunc()
        {
            if (_callbackCoditionFunc == null)
            {
                _callbackCoditionFunc = new Dictionary<string, ConditionCallbackFunc>();
                _callbackCoditionFunc["QuestComponentTrainAttack"] = QuestComponentTrainAttack;
                _callbackCoditionFunc["QuestComponentKillAllMobs"] = QuestComponentKillAllMobs;
                _callbackCoditionFunc["QuestComponentKillSpecialMob"] = QuestComponentKillSpecialMob;
                _callbackCoditionFunc["QuestComponentKillMobCount"] = QuestComponentKillMobCount;
                _callbackCoditionFunc["QuestComponentNPCReceiveDamage"] = QuestComponentNPCReceiveDamage;
                _callbackCoditionFunc["QuestComponentPlayerReciveDamage"] = QuestComponentPlayerReciveDamage;
                _callbackCoditionFunc["QuestComponentKillSpecialMobReceiveItem"] = QuestComponentKillSpecialMobReceiveItem;
                _callbackCoditionFunc["QuestComponentKillMobReceiveItem"] = QuestComponentKillMobReceiveItem;
                _callbackCoditionFunc["QuestComponentTimeCondition"] = QuestComponentTimeCondition;
                _callbackCoditionFunc["QuestComponentTouchPoint"] = QuestComponentTouchPoint;
                _callbackCoditionFunc["QuestComponentInteractiveCount"] = QuestComponentInteractiveCount;
                _callbackCoditionFunc["QuestComponentMobExist"] = QuestComponentMobExist;
                _callbackCoditionFunc["QuestComponentFinalMobAlive"] = QuestComponentFinalMobAlive;
                _callbackCoditionFunc["QuestComponentPVP"] = QuestComponentPVP;
                _callbackCoditionFunc["QuestComponentRaidBoss"] = QuestComponentRaidBoss;
            }
        }

        /// <summary>
        /// Only calls Start, which is empty.
        /// </summary>
        void OnSpawned()
        {
            this.Start();
        }

        /// <summary>
        /// Removes widget events, then OnDisable removes them again, unregisters the visibility
        /// handler and hides the panel.
        /// </summary>
        void OnDespawned()
        {
            removeAllMissionTargetVisiableEvent();
            this.OnDisable();            
        }

        /// <summary>
        /// Concatenates every success value, then every fail value, in dictionary enumeration order
        /// and without separators. For example, success values "" and "A" with fail value "B" give
        /// "AB". With a nonzero ConditionID the joined text is dropped and Process is emptied.
        /// </summary>
        private void OnUpdateCondition()
        {
            System.Text.StringBuilder condition = new System.Text.StringBuilder();

            Dictionary<string, string>.Enumerator iter = Option.SuccessCondition.GetEnumerator();
            while (iter.MoveNext())
            {
                condition.Append(iter.Current.Value);
            }
            iter = Option.FailCondition.GetEnumerator();
            while (iter.MoveNext())
            {
                condition.Append(iter.Current.Value);
            }

            if (Option.ConditionID != 0)
            {
                Option.Process = string.Empty;
            }
            else
            {
                Option.Process = condition.ToString();
            }
        }

        /// <summary>
        /// Feeds the ComboKill widget State, Score, ContinuousKills, ScoreBonus and ComboTimeLimit
        /// in that order. setMissionTargetOn reads them back by position as int, int, int, double,
        /// double, so both order and types must stay.
        /// </summary>
        private string QuestComponentTrainAttack(JsonData data)
        {
            int questCompontID = (int)data["QuestCompontID"];
            int pass = (int)data["Pass"];
            int value = (int)data["Value"];
            int score = (int)data["Score"];
            int state = (int)data["State"];
            int continuousKills = (int)data["ContinuousKills"];
            double scoreBonus = (double)data["ScoreBonus"];
            double comboTimeLimit = (double)data["ComboTimeLimit"];                         

            setAllMissionTargetOff(BaseMissionTargetController.MissionTargetType.ComboKill);
            List<object> paraObj = new List<object>();
            paraObj.Add(state);
            paraObj.Add(score);
            paraObj.Add(continuousKills);
            paraObj.Add(scoreBonus);
            paraObj.Add(comboTimeLimit);

            setMissionTargetOn(BaseMissionTargetController.MissionTargetType.ComboKill, paraObj);             

            // The key is "Q" followed by the component ID and the pass written as decimal text, so
            // ID 12 with pass 3 gives "Q123"; the other formatters build their keys the same way.
            this.Option.StartMissionInfo = string.Format(Localization.Get("Q" + questCompontID + pass), value);  
            return string.Empty;
        }

        /// <summary>
        /// The Kill widget gets the remaining count first: Max 20 and Value 5 send 15 and 20, and
        /// the description uses the same pair.
        /// </summary>
        private string QuestComponentKillAllMobs(JsonData data)
        {
            int questCompontID = (int)data["QuestCompontID"];
            int pass = (int)data["Pass"];
            int value = (int)data["Value"];
            int max = (int)data["Max"];
            
            setAllMissionTargetOff(BaseMissionTargetController.MissionTargetType.Kill);
            List<object> paraObj = new List<object>();
            paraObj.Add(max - value);
            paraObj.Add(max);

            setMissionTargetOn(BaseMissionTargetController.MissionTargetType.Kill, paraObj);
            this.Option.StartMissionInfo = string.Format(Localization.Get("Q" + questCompontID + pass), (max - value), max);

            return string.Empty;
        }

        /// <summary>
        /// Chooses the widget by the mob's MobType: 0 uses Enemy, 1 and 2 use Boss, 3 uses Box, and
        /// other types are logged. Every case gets the same list (Value, Max, ID); Boss and Box
        /// read the first two as count and max, while Enemy reads all three by position.
        /// </summary>
        private string QuestComponentKillSpecialMob(JsonData data)
        {
            int questCompontID = (int)data["QuestCompontID"];
            int pass = (int)data["Pass"];
            int id = (int)data["ID"];
            int value = (int)data["Value"];
            int max = (int)data["Max"];

            List<object> paraObj = new List<object>();
            paraObj.Add(value);
            paraObj.Add(max);
            paraObj.Add(id);

            if (!global::OBDATEC.Common.BaseData<int, MobMainData>.Data.ContainsKey(id))
            {
                Debug.LogError("[UIMissionInformation.QuestComponentKillSpecialMob] Invalid mobID in MobMainData. mobID: " + id, this.gameObject);
            }
            else
            {
                global::OBDATEC.Common.MobMainData mobData = global::OBDATEC.Common.BaseData<int, MobMainData>.Data[id];
                switch (mobData.MobType)
                {
                    case 0:
                        setAllMissionTargetOff(BaseMissionTargetController.MissionTargetType.Enemy);
                        setMissionTargetOn(BaseMissionTargetController.MissionTargetType.Enemy, paraObj);                        
                        break;
                    case 1:
                        setAllMissionTargetOff(BaseMissionTargetController.MissionTargetType.Boss);
                        setMissionTargetOn(BaseMissionTargetController.MissionTargetType.Boss, paraObj);                        
                        break;
                    case 2:
                        setAllMissionTargetOff(BaseMissionTargetController.MissionTargetType.Boss);
                        setMissionTargetOn(BaseMissionTargetController.MissionTargetType.Boss, paraObj);
                        break;
                    case 3:                        
                        setAllMissionTargetOff(BaseMissionTargetController.MissionTargetType.Box);
                        setMissionTargetOn(BaseMissionTargetController.MissionTargetType.Box, paraObj);
                        break;
                    case 4:                        
                        Debug.LogError("[UIMissionInformation.QuestComponentKillSpecialMob] Invalid mobData.MobType. mobData.MobType: " + mobData.MobType + ",mobID: " + id, this.gameObject);
                        break;
                    default:                        
                        Debug.LogError("[UIMissionInformation.QuestComponentKillSpecialMob] Invalid mobData.MobType. mobData.MobType: " + mobData.MobType + ",mobID: " + id, this.gameObject);
                        break;
                }
            }

            // The mob name is looked up again for the description and stays empty for an unknown
            // ID; the description arguments are name, Max and Value.
            string mobName = string.Empty;
            if (!global::OBDATEC.Common.BaseData<int, MobMainData>.Data.ContainsKey(id))
            {
                Debug.LogError("[UIMissionInformation.QuestComponentKillSpecialMob] Invalid mobID in MobMainData. mobID: " + id, this.gameObject);
            }
            else
            {
                global::OBDATEC.Common.MobMainData mobData = global::OBDATEC.Common.BaseData<int, MobMainData>.Data[id];
                mobName = Localization.Get(mobData.MobName);
            }

            this.Option.StartMissionInfo = string.Format(Localization.Get("Q" + questCompontID + pass), mobName, max, value);
            return string.Empty;
        }

        /// <summary>
        /// Unlike KillAllMobs, this passes Value and Max to the Kill widget as they are, not the
        /// remaining count.
        /// </summary>
        private string QuestComponentKillMobCount(JsonData data)
        {
            int questCompontID = (int)data["QuestCompontID"];
            int pass = (int)data["Pass"];
            int value = (int)data["Value"];
            int max = (int)data["Max"];
            setAllMissionTargetOff(BaseMissionTargetController.MissionTargetType.Kill);
            List<object> paraObj = new List<object>();
            paraObj.Add(value);
            paraObj.Add(max);

            setMissionTargetOn(BaseMissionTargetController.MissionTargetType.Kill, paraObj);
            this.Option.StartMissionInfo = string.Format(Localization.Get("Q" + questCompontID + pass), max, value);
            return string.Empty;
        }

        /// <summary>
        /// Pass 1 and 2 decide how the target is shown. With pass 1, condition type 1 shows the
        /// damage percentage and types 2 and 3 show the NPC without distance. With pass 2, types 2
        /// and 3 show the NPC with distance. Other combinations are logged and leave the widgets
        /// unchanged.
        /// </summary>
        private string QuestComponentNPCReceiveDamage(JsonData data)
        {
            int questCompontID = (int)data["QuestCompontID"];
            int pass = (int)data["Pass"];
            int id = (int)data["ID"];
            int conditionType = (int)data["ConditionType"];
            int value = (int)data["Value"];
            int max = (int)data["Max"];

            List<object> paraObj = new List<object>();
            bool showDistance = true;
            switch (pass)
            {
                case 1:
                    showDistance = false;
                    switch (conditionType)
                    {
                        case 1:
                            setAllMissionTargetOff(BaseMissionTargetController.MissionTargetType.Damage);
                            // Float division then truncation: Value 37 and Max 50 give 0.74 and so
                            // 74.
                            float p = ((float)value / (float)max);
                            int percentage = (int)(p * 100);
                            paraObj.Add(percentage);
                            setMissionTargetOn(BaseMissionTargetController.MissionTargetType.Damage, paraObj);
                            break;
                        case 2:
                            setAllMissionTargetOff(BaseMissionTargetController.MissionTargetType.Npc);
                            paraObj.Add(id);
                            paraObj.Add(showDistance);
                            setMissionTargetOn(BaseMissionTargetController.MissionTargetType.Npc, paraObj);
                            break;
                        case 3:
                            setAllMissionTargetOff(BaseMissionTargetController.MissionTargetType.Npc);
                            paraObj.Add(id);
                            paraObj.Add(showDistance);
                            setMissionTargetOn(BaseMissionTargetController.MissionTargetType.Npc, paraObj);
                            break;
                        default:
                            Debug.LogError("[UIMissionInformation.QuestComponentNPCReceiveDamage] Invalid conditionType. conditionType: " + conditionType + ", PassType: " + pass, this.gameObject);
                            break;
                    }
                    break;
                case 2:
                    showDistance = true;
                    switch (conditionType)
                    {
                        case 1:
                            Debug.LogError("[UIMissionInformation.QuestComponentNPCReceiveDamage] Invalid conditionType. conditionType: " + conditionType + ", PassType: " + pass, this.gameObject);
                            break;
                        case 2:
                            setAllMissionTargetOff(BaseMissionTargetController.MissionTargetType.Npc);
                            paraObj.Add(id);
                            paraObj.Add(showDistance);
                            setMissionTargetOn(BaseMissionTargetController.MissionTargetType.Npc, paraObj);
                            break;
                        case 3:
                            setAllMissionTargetOff(BaseMissionTargetController.MissionTargetType.Npc);
                            paraObj.Add(id);
                            paraObj.Add(showDistance);
                            setMissionTargetOn(BaseMissionTargetController.MissionTargetType.Npc, paraObj);
                            break;
                        default:
                            Debug.LogError("[UIMissionInformation.QuestComponentNPCReceiveDamage] Invalid conditionType. conditionType: " + conditionType + ", PassType: " + pass);
                            break;
                    }
                    break;
                case 3:
                    Debug.LogError("[UIMissionInformation.QuestComponentNPCReceiveDamage] Invalid PassType. PassType: " + pass, this.gameObject);
                    break;
                case 4:
                    Debug.LogError("[UIMissionInformation.QuestComponentNPCReceiveDamage] Invalid PassType. PassType: " + pass, this.gameObject);
                    break;
                default:
                    Debug.LogError("[UIMissionInformation.QuestComponentNPCReceiveDamage] Invalid PassType. PassType: " + pass);
                    break;
            }

            // The ID is looked up as a mob for the description on every path, including the
            // damage-percentage one.
            string mobName = string.Empty;
            if (!global::OBDATEC.Common.BaseData<int, MobMainData>.Data.ContainsKey(id))
            {
                Debug.LogError("[UIMissionInformation.QuestComponentNPCReceiveDamage] Invalid mobID in MobMainData. mobID: " + id, this.gameObject);
            }
            else
            {
                global::OBDATEC.Common.MobMainData mobData = global::OBDATEC.Common.BaseData<int, MobMainData>.Data[id];
                mobName = Localization.Get(mobData.MobName);
            }
            this.Option.StartMissionInfo = string.Format(Localization.Get("Q" + questCompontID + pass), mobName, max, value);
            return string.Empty;
        }

        /// <summary>
        /// Touches no widget. It returns a translated line with Max and Value, using the first key
        /// for pass 1 and the second for any other pass, so this text ends up in Process.
        /// </summary>
        private string QuestComponentPlayerReciveDamage(JsonData data)
        {
            int questCompontID = (int)data["QuestCompontID"];
            int pass = (int)data["Pass"];
            int value = (int)data["Value"];
            int max = (int)data["Max"];
            string formatTranslationString = "Q2051";
            if (pass != 1)
                formatTranslationString = "Q2052";

            this.Option.StartMissionInfo = string.Format(Localization.Get("Q" + questCompontID + pass), max, value);
            return string.Format(Localization.Get(formatTranslationString), max, value);
        }

        /// <summary>
        /// Item names come from the key "N" followed by the item ID, for example "N40" for item 40.
        /// The description and the returned Process text both take mob name, item name, Max and
        /// Value in that order.
        /// </summary>
        private string QuestComponentKillSpecialMobReceiveItem(JsonData data)
        {
            int questCompontID = (int)data["QuestCompontID"];
            int pass = (int)data["Pass"];
            int mobID = (int)data["MobID"];
            int itemID = (int)data["ItemID"];
            int value = (int)data["Value"];
            int max = (int)data["Max"];

            string mobName = string.Empty;
            if (!global::OBDATEC.Common.BaseData<int, MobMainData>.Data.ContainsKey(mobID))
            {
                Debug.LogError("[UIMissionInformation.QuestComponentNPCReceiveDamage] Invalid mobID in MobMainData. mobID: " + mobID, this.gameObject);
            }
            else
            {
                global::OBDATEC.Common.MobMainData mobData = global::OBDATEC.Common.BaseData<int, MobMainData>.Data[mobID];
                mobName = Localization.Get(mobData.MobName);
            }

            this.Option.StartMissionInfo = string.Format(Localization.Get("Q" + questCompontID + pass), mobName, Localization.Get("N" + itemID), max, value);
            return string.Format(Localization.Get("Q2061"), mobName, Localization.Get("N" + itemID), max, value);
        }
        
        /// <summary>
        /// The description receives the item name twice. For the returned text, the item name is
        /// appended to the translated format string before formatting, so it follows that text
        /// while Max and Value fill the placeholders.
        /// </summary>
        private string QuestComponentKillMobReceiveItem(JsonData data)
        {
            int questCompontID = (int)data["QuestCompontID"];
            int pass = (int)data["Pass"];
            int itemID = (int)data["ItemID"];
            int value = (int)data["Value"];
            int max = (int)data["Max"];

            this.Option.StartMissionInfo = string.Format(Localization.Get("Q" + questCompontID + pass), Localization.Get("N" + itemID), Localization.Get("N" + itemID), max, value);
            return string.Format(Localization.Get("Q2071") + Localization.Get("N" + itemID), max, value);
        }

        /// <summary>
        /// Starts the Time widget with Second, which also makes that widget the drawer for the
        /// coroutine countdown. The description shows the time as mm:ss from the span's minute and
        /// second components, so hours are dropped and a span of 1:02:05 reads 02:05.
        /// </summary>
        private string QuestComponentTimeCondition(JsonData data)
        {
            int id = (int)data["QuestCompontID"];
            int pass = (int)data["Pass"];
            int second = (int)data["Second"];
            
            setAllMissionTargetOff(BaseMissionTargetController.MissionTargetType.Time);
            List<object> paraObj = new List<object>();
            paraObj.Add(second);
            setMissionTargetOn(BaseMissionTargetController.MissionTargetType.Time, paraObj);

            TimeSpan timer = TimeSpan.Zero;
            timer = System.DateTime.Now.AddSeconds(second) - System.DateTime.Now;
            if (timer.TotalSeconds < 0)
            {
                timer = TimeSpan.Zero;
            }

            this.Option.StartMissionInfo = string.Format(Localization.Get("Q" + id + pass), (string.Format("{0:00}:{1:00}", timer.Minutes, timer.Seconds)));
            return string.Empty;
        }

        /// <summary>
        /// Called every frame from LateUpdate. Talk picks the second key and anything else the
        /// first. The time left until limitTime is clamped at zero and shown as mm:ss, with hours
        /// dropped.
        /// </summary>
        private string QuestComponentTimeCondition(int pass, DateTime limitTime)
        {
            string formatTranslationKey = string.Empty;
            if (pass == (int)TimeType.Talk)
            {
                formatTranslationKey = "Q2092";
            }
            else
            {
                formatTranslationKey = "Q2091";
            }

            TimeSpan timer = limitTime - System.DateTime.Now;
            if (timer.TotalSeconds < 0)
            {
                timer = TimeSpan.Zero;
            }
            
            return string.Format(Localization.Get(formatTranslationKey), (string.Format("{0:00}:{1:00}", timer.Minutes, timer.Seconds)));
        }

        /// <summary>
        /// Pass 1 with trigger type 1 shows the Telepoint widget with no parameters, and with type
        /// 2 the NpcProtect widget without distance. Pass 2 with type 2 or 3 shows NpcStop with
        /// distance. The description is the translated key itself, with no arguments.
        /// </summary>
        private string QuestComponentTouchPoint(JsonData data)
        {
            int questCompontID = (int)data["QuestCompontID"];
            int pass = (int)data["Pass"];
            int triggerType = (int)data["TriggerType"];
            int triggerID = (int)data["TriggerID"];

            List<object> paraObj = new List<object>();
            bool showDistance = true;
            switch (pass)
            {
                case 1:
                    showDistance = false;
                    switch (triggerType)
                    {
                        case 1:
                            setAllMissionTargetOff(BaseMissionTargetController.MissionTargetType.Telepoint);
                            setMissionTargetOn(BaseMissionTargetController.MissionTargetType.Telepoint, new List<object>());
                            break;
                        case 2:
                            setAllMissionTargetOff(BaseMissionTargetController.MissionTargetType.NpcProtect);
                            paraObj.Add(triggerID);
                            paraObj.Add(showDistance);
                            setMissionTargetOn(BaseMissionTargetController.MissionTargetType.NpcProtect, paraObj);                            
                            break;
                        case 3:
                            Debug.LogError("[UIMissionInformation.QuestComponentTouchPoint] Invalid triggerType. triggerType: " + triggerType + ", PassType: " + pass, this.gameObject);
                            break;
                        default:
                            Debug.LogError("[UIMissionInformation.QuestComponentTouchPoint] Invalid triggerType. triggerType: " + triggerType + ", PassType: " + pass, this.gameObject);
                            break;
                    }
                    break;
                case 2:
                    showDistance = true;
                    switch (triggerType)
                    {
                        case 1:
                            Debug.LogError("[UIMissionInformation.QuestComponentTouchPoint] Invalid triggerType. triggerType: " + triggerType + ", PassType: " + pass, this.gameObject);
                            break;
                        case 2:
                            setAllMissionTargetOff(BaseMissionTargetController.MissionTargetType.NpcStop);
                            paraObj.Add(triggerID);
                            paraObj.Add(showDistance);
                            setMissionTargetOn(BaseMissionTargetController.MissionTargetType.NpcStop, paraObj);
                            break;
                        case 3:
                            setAllMissionTargetOff(BaseMissionTargetController.MissionTargetType.NpcStop);
                            paraObj.Add(triggerID);
                            paraObj.Add(showDistance);
                            setMissionTargetOn(BaseMissionTargetController.MissionTargetType.NpcStop, paraObj);
                            break;
                        default:
                            Debug.LogError("[UIMissionInformation.QuestComponentTouchPoint] Invalid triggerType. triggerType: " + triggerType + ", PassType: " + pass, this.gameObject);
                            break;
                    }
                    break;
                case 3:
                    Debug.LogError("[UIMissionInformation.QuestComponentTouchPoint] Invalid PassType. PassType: " + pass, this.gameObject);
                    break;
                case 4:
                    Debug.LogError("[UIMissionInformation.QuestComponentTouchPoint] Invalid PassType. PassType: " + pass, this.gameObject);
                    break;
                default:
                    Debug.LogError("[UIMissionInformation.QuestComponentTouchPoint] Invalid PassType. PassType: " + pass, this.gameObject);
                    break;
            }
            this.Option.StartMissionInfo = Localization.Get("Q" + questCompontID + pass);
            return string.Empty;
        }

        /// <summary>
        /// Reads LocalID rather than QuestCompontID and Pass, so the key is "Q" plus LocalID. A
        /// MobID of 0 skips the name lookup and formats with an empty name. The same formatted text
        /// goes to the Task widget and to the description.
        /// </summary>
        private string QuestComponentInteractiveCount(JsonData data)
        {
            int mobID = (int)data["MobID"];
            int value = (int)data["Value"];
            int max = (int)data["Max"];
            int localID = (int)data["LocalID"];

            string mobName = string.Empty;
            if (mobID != 0)
            {
                if (!global::OBDATEC.Common.BaseData<int, MobMainData>.Data.ContainsKey(mobID))
                {
                    Debug.LogError("[UIMissionInformation.QuestComponentInteractiveCount] Invalid mobID in MobMainData. mobID: " + mobID, this.gameObject);
                }
                else
                {
                    global::OBDATEC.Common.MobMainData mobData = global::OBDATEC.Common.BaseData<int, MobMainData>.Data[mobID];
                    mobName = Localization.Get(mobData.MobName);
                }
            }
            

            List<object> paraObj = new List<object>();
            setAllMissionTargetOff(BaseMissionTargetController.MissionTargetType.Task);
            string process = string.Format(Localization.Get("Q" + localID), mobName);
            paraObj.Add(process);
            paraObj.Add(value);
            paraObj.Add(max);
            setMissionTargetOn(BaseMissionTargetController.MissionTargetType.Task, paraObj);                        

            this.Option.StartMissionInfo = string.Format(Localization.Get("Q" + localID), mobName);
            return string.Empty;
        }

        /// <summary>
        /// Sends Value, Max, Info, ID and Pass to the NPCAlive widget, which uses "Q" plus Info as
        /// its label and is only shown when ID is a known mob.
        /// </summary>
        private string QuestComponentMobExist(JsonData data)
        {
            int questCompontID = (int)data["QuestCompontID"];
            int pass = (int)data["Pass"];
            int value = (int)data["Value"];
            int max = (int)data["Max"];
            int info = (int)data["Info"];
            int id = (int)data["ID"];

            setAllMissionTargetOff(BaseMissionTargetController.MissionTargetType.NPCAlive);
            List<object> paraObj = new List<object>();
            paraObj.Add(value);
            paraObj.Add(max);
            paraObj.Add(info);
            paraObj.Add(id);
            paraObj.Add(pass);
            setMissionTargetOn(BaseMissionTargetController.MissionTargetType.NPCAlive, paraObj);

            this.Option.StartMissionInfo = string.Format(Localization.Get("Q" + questCompontID + pass), max, value);
            return string.Empty;
        }

        /// <summary>
        /// Only passes 3 and 4 show the NpcLeft widget, without and with distance respectively. The
        /// widget and the description both use Max - Value, so Max 6 and Value 2 give 4.
        /// </summary>
        private string QuestComponentFinalMobAlive(JsonData data)
        {
            int questCompontID = (int)data["QuestCompontID"];
            int pass = (int)data["Pass"];
            int value = (int)data["Value"];
            int max = (int)data["Max"];

            List<object> paraObj = new List<object>();
            paraObj.Add(value);
            paraObj.Add(max);
            
            bool showDistance = true;
            switch (pass)
            {
                case 1:
                    Debug.LogError("[UIMissionInformation.QuestComponentFinalMobAlive] Invalid PassType. PassType: " + pass, this.gameObject);
                    break;
                case 2:
                    Debug.LogError("[UIMissionInformation.QuestComponentFinalMobAlive] Invalid PassType. PassType: " + pass, this.gameObject);
                    break;
                case 3:
                    setAllMissionTargetOff(BaseMissionTargetController.MissionTargetType.NpcLeft);
                    showDistance = false;
                    paraObj.Add(showDistance);
                    setMissionTargetOn(BaseMissionTargetController.MissionTargetType.NpcLeft, paraObj);
                    break;
                case 4:
                    setAllMissionTargetOff(BaseMissionTargetController.MissionTargetType.NpcLeft);
                    showDistance = true;
                    paraObj.Add(showDistance);
                    setMissionTargetOn(BaseMissionTargetController.MissionTargetType.NpcLeft, paraObj);
                    break;
                default:
                    Debug.LogError("[UIMissionInformation.QuestComponentFinalMobAlive] Invalid PassType. PassType: " + pass, this.gameObject);
                    break;
            }

            this.Option.StartMissionInfo = string.Format(Localization.Get("Q" + questCompontID + pass), max - value);
            return string.Empty;
        }

        /// <summary>
        /// Clears IsWorldBoss first, so any message without AllBossData turns the flag off while
        /// the HP table keeps its entries. Otherwise it sets the flag and writes each ID's HP,
        /// adding new IDs and overwriting known ones.
        /// </summary>
        private void RaidBossCondition(JsonData data)
        {
            IDictionary idict = data;
            Option.IsWorldBoss = false;
            if (!idict.Contains("AllBossData"))
            {
                return;
            }

            if (Option.WorldBossHPTable == null)
            {
                Option.WorldBossHPTable = new Dictionary<int, int>();
            }
            Option.IsWorldBoss = true;
            JsonData bossArray = data["AllBossData"];
            for (int i = 0; i < bossArray.Count; ++i)
            {
                int id = (int)bossArray[i]["ID"];
                int hp = (int)bossArray[i]["HP"];
                Option.WorldBossHPTable[id] = hp;
            }
        }

        /// <summary>
        /// Score is a NormalDictCodec string keyed by player name. The local player's value becomes
        /// the point shown, and 0 is used when the string is empty or has no entry for this player.
        /// The decoded value is unboxed straight to int. Without a PlayerInfo, the method returns
        /// before touching any widget.
        /// </summary>
        private string QuestComponentRaidBoss(JsonData data)
        {
            int questCompontID = (int)data["QuestCompontID"];
            int pass = (int)data["Pass"];
            int second = (int)data["Second"];

            string score = (string)data["Score"];
            global::OBDATEC.ClientPlugin.PlayerInfo playerInfo = global::OBDATEC.MainPlayerInfoComponent.Current.Info as global::OBDATEC.ClientPlugin.PlayerInfo;
            if (playerInfo == null)
            {
                return string.Empty;
            }

            int point = 0;
            if (string.IsNullOrEmpty(score) == false)
            {
                Dictionary<string, object> dataDict = global::OBDATEC.Protocol.NormalDictCodec.Decode(score);
                if (dataDict.ContainsKey(playerInfo.PlayerName))
                {
                    point = (int)dataDict[playerInfo.PlayerName];
                }
            }
            setAllMissionTargetOff(BaseMissionTargetController.MissionTargetType.Raid);
            List<object> paraObj = new List<object>();
            paraObj.Add(second);
            paraObj.Add(point);
            setMissionTargetOn(BaseMissionTargetController.MissionTargetType.Raid, paraObj);

            // Time and point fill the description's two arguments; the mm:ss text uses the span's
            // components, as in the time condition.
            TimeSpan timer = System.DateTime.Now.AddSeconds(second) - System.DateTime.Now;
            if (timer.TotalSeconds < 0)
            {
                timer = TimeSpan.Zero;
            }
            this.Option.StartMissionInfo = string.Format(Localization.Get("Q" + questCompontID + pass), (string.Format("{0:00}:{1:00}", timer.Minutes, timer.Seconds)), point);
            return string.Empty;
        }

        /// <summary>
        /// Splits the decoded team score and team count tables into own and enemy values by
        /// comparing each key with the local team UID as text. With no team data the UID is
        /// Guid.Empty, so every entry counts as enemy unless a key equals the empty GUID text. With
        /// more than one other team, the last one enumerated wins. Example: {A: 10, B: 7} with own
        /// team A gives 10 and 7.
        /// </summary>
        private string QuestComponentPVP(JsonData data)
        {
            global::OBDATEC.ClientPlugin.PlayerInfo playerInfo = global::OBDATEC.MainPlayerInfoComponent.Current.Info as global::OBDATEC.ClientPlugin.PlayerInfo;
            if (playerInfo == null)
            {
                return string.Empty;
            }

            int questCompontID = (int)data["QuestCompontID"];
            int pass = (int)data["Pass"];
            int second = (int)data["Second"];
            int feverSecond = (int)data["FeverSecond"];
            string killText = (string)data["KillText"];
            string teamPoint = (string)data["TeamScore"];
            string teamCount = (string)data["TeamCount"];

            int myTeamPoint = 0;
            int enemyTeamPoint = 0;
            int myTeamCount = 0;
            int enemyTeamCount = 0;
            Guid selfTeamUID = Guid.Empty;
            if (playerInfo.TeamData != null)
            {
                selfTeamUID = playerInfo.TeamData.TeamUID;
            }
            if (string.IsNullOrEmpty(teamPoint) == false)
            {
                Dictionary<string, object> dataDict = NormalDictCodec.Decode(teamPoint);
                Dictionary<string, object>.Enumerator dataIter = dataDict.GetEnumerator();
                while (dataIter.MoveNext())
                {
                    if (dataIter.Current.Key == selfTeamUID.ToString())
                    {
                        myTeamPoint = (int)dataDict[dataIter.Current.Key];
                    }
                    else
                    {
                        enemyTeamPoint = (int)dataDict[dataIter.Current.Key];
                    }
                }
            }

            if (string.IsNullOrEmpty(teamCount) == false)
            {
                Dictionary<string, object> dataDict = NormalDictCodec.Decode(teamCount);
                Dictionary<string, object>.Enumerator dataIter = dataDict.GetEnumerator();
                while (dataIter.MoveNext())
                {
                    if (dataIter.Current.Key == selfTeamUID.ToString())
                    {
                        myTeamCount = (int)dataDict[dataIter.Current.Key];
                    }
                    else
                    {
                        enemyTeamCount = (int)dataDict[dataIter.Current.Key];
                    }
                }
            }

            setAllMissionTargetOff(BaseMissionTargetController.MissionTargetType.PVP);
            // SetPVPInfo receives this list as is, so its order is the contract: Second, own
            // points, enemy points, FeverSecond, KillText, own count, enemy count.
            List<object> paraObj = new List<object>();
            paraObj.Add(second);
            paraObj.Add(myTeamPoint);
            paraObj.Add(enemyTeamPoint);
            paraObj.Add(feverSecond);
            paraObj.Add(killText);
            paraObj.Add(myTeamCount);
            paraObj.Add(enemyTeamCount);
            setMissionTargetOn(BaseMissionTargetController.MissionTargetType.PVP, paraObj);

            TimeSpan timer = System.DateTime.Now.AddSeconds(second) - System.DateTime.Now;
            if (timer.TotalSeconds < 0)
            {
                timer = TimeSpan.Zero;
            }
            this.Option.StartMissionInfo = string.Format(Localization.Get("Q" + questCompontID + pass), (string.Format("{0:00}:{1:00}", timer.Minutes, timer.Seconds)), myTeamPoint);

            return string.Empty;
        }

        /// <summary>
        /// Clears the description and returns no text; the formatter table has no entry for it.
        /// </summary>
        private string QuestComponentEmpty(JsonData data)
        {
            this.Option.StartMissionInfo = string.Empty;
            return string.Empty;
        }

        /// <summary>
        /// Broadcasts the Battle UI visibility through the UI event mediator, naming this method as
        /// the caller.
        /// </summary>
        private void SetBattleUIVisible(bool visible)
        {            
            UserInputManager.Instance.UIEvent.UIVisiable((int)BaseUIEventMeditaor.UIType.Battle, visible, "UIMissionInformation.SetBattleUIVisible");
        }

       
        /// <summary>
        /// Only records the flag; OnResetUIObject applies it. The index must be below
        /// LabelIndex.Count.
        /// </summary>
        private void SetTextVisible(int index, bool isVisable)
        {
            Option.TextVisible[index] = isVisable;
        }

        /// <summary>
        /// Only records the flag; OnResetUIObject applies it to both the start button and the
        /// WaitStart object.
        /// </summary>
        private void SetButtonVisable(bool isVisable)
        {
            Option.BtnVisible = isVisable;
        }

        /// <summary>
        /// Reacts only to Battle visibility changes that differ from the recorded state, and not
        /// while the prefab is still loading. It then shows or hides the panel and updates the
        /// flash effect.
        /// </summary>
        void OnUIVisiable(int type , bool isVisible, string callerName)
        {
            if (type == (int)BaseUIEventMeditaor.UIType.Battle && IsInitSelf == false && Option.IsVisible != isVisible)
            {
                Option.IsVisible = isVisible;
                this.OnResetUIObject(isVisible);
                showFlashEffect();
            }
            
        }

        /// <summary>
        /// Copies a non-idle option from the temporary instance and replays its last target widget
        /// on this instance; options in State 3 are ignored.
        /// </summary>
        private void ResetOption(InformationOption option)
        {
            if (option.State != 3)
            {
                Option = new InformationOption(option);
                if (Option.TargetType != BaseMissionTargetController.MissionTargetType.Count)
                {
                    setMissionTargetOn(Option.TargetType, Option.TargetParaObj);
                }
            }
        }
        /// <summary>
        /// Reacts only to colliders carrying MainPlayerInfoComponent, and sends that player's actor
        /// ID and X, Z position as the arrival request.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            MainPlayerInfoComponent clientPlayerInfo = other.GetComponent<MainPlayerInfoComponent>();

            if (clientPlayerInfo != null)
            {
                // raise event

                JsonData data = new JsonData();
                data["ActorInfoID"] = clientPlayerInfo.Info.ActorInfoID;
                data["Position_X"] = clientPlayerInfo.transform.position.x;
                data["Position_Z"] = clientPlayerInfo.transform.position.z;

                Singleton<NetworkManager>.Instance.Services.View.ViewInfo.SendRPC((byte)MapView.RPCCode.Setup, (byte)MapView.SetupMask.ArriveFirstTargetSite, data.ToJson());

            }
        }

        /// <summary>
        /// When visible, pushes the recorded flags to the scene; otherwise hides the button, the
        /// wait panel and every label object. In both cases the mission name label is blanked and
        /// the process label gets Option.Process. Nothing happens before IsReady is set.
        /// </summary>
        private void OnResetUIObject(bool visible = true)
        {
            if (IsReady)
            {
                if (visible)
                {
                    _startBtnObject.SetActive(Option.BtnVisible);
                    WaitStart.SetActive(Option.BtnVisible);
                    for (int i = 0; i < Option.TextVisible.Length; ++i)
                    {
                        TextObject[i].SetActive(Option.TextVisible[i]);
                    }
                }
                else
                {
                    _startBtnObject.SetActive(visible);
                    WaitStart.SetActive(visible);

                    for (int i = 0; i < Option.TextVisible.Length; ++i)
                    {
                        TextObject[i].SetActive(visible);
                    }
                }

                InformationLabel[(int)LabelIndex.MissionName].text = string.Empty;
                InformationLabel[(int)LabelIndex.Process].text = Option.Process;
            }
        }

        /// <summary>
        /// Runs only on the temporary instance built by Instance; the formatter table is ensured
        /// before the load starts.
        /// </summary>
        private void InitSelf()
        {
            InitCallbackFunc();
            StartCoroutine(LoadSelf());
        }

        private IEnumerator LoadSelf()
        {
            yield return StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(this.gameObject, SelfCallback, "ResourcesAB/CommonUINew/MissionInformation", "UI Root", true));
        }
        /// <summary>
        /// Runs on the temporary instance when the prefab arrives. The loaded component is made
        /// ready and initialised, then takes the flash flag and, unless the temporary instance is
        /// idle, its Option and visibility. The old handler is then removed, the temporary object
        /// destroyed, and the new component stored and registered. On a failed load only IsInitSelf
        /// is cleared and the temporary instance stays as _instance, so the getter starts no
        /// further load.
        /// </summary>
        private void SelfCallback(GameObject downloadedGameObject, List<object> paraObj)
        {
            if (downloadedGameObject != null)
            {
                IsInitSelf = false;
                UIMissionInformation ui = downloadedGameObject.GetComponent<UIMissionInformation>();
                ui.IsReady = true;
                ui.Init();
                // Carries the flash state over, since Init has just reset it to false.
                ui.flashVisible = _instance.flashVisible;

                if(_instance.Option.State != 3)
                {
                    ui.ResetOption(_instance.Option);
                    // Restores the recorded visibility rather than the default shown state.
                    ui.OnResetUIObject(_instance.Option.IsVisible);
                }
                if (UserInputManager.IsExistInstance)
                    UserInputManager.Instance.UIEvent.RemoveUIVisiableEvent(OnUIVisiable);
                if (_instance != null && _instance.gameObject != null)
                {
                    Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(_instance.gameObject, false);
                }
                _instance = ui;

                if (UserInputManager.IsExistInstance)
                    UserInputManager.Instance.UIEvent.AddUIVisiableEvent(_instance.OnUIVisiable);
                
            }
            else
            {
                IsInitSelf = false;
            }
        }

        /// <summary>
        /// Indexes every BaseMissionTargetController among the children, inactive ones included, by
        /// its Type. Count is skipped, and for a duplicate Type the first object found is kept and
        /// a warning is logged.
        /// </summary>
        private void setupMissionTargetObj()
        {
            BaseMissionTargetController[] baseMissionTarget = this.gameObject.GetComponentsInChildren<BaseMissionTargetController>(true);
            _missionTargetObj.Clear();
            for (int i = 0; i < baseMissionTarget.Length; i++)
            {
                if (baseMissionTarget[i].Type != BaseMissionTargetController.MissionTargetType.Count)
                {
                    if (_missionTargetObj.ContainsKey((int)baseMissionTarget[i].Type) == true)
                    {
                        Debug.LogWarning("[UIMissionInformation.setUpMissionTargetGameObject] Duplicate TargetType on different Obj. Type: " + baseMissionTarget[i].Type +
                            ", _missionTargetObj[i].name: " + _missionTargetObj[(int)baseMissionTarget[i].Type].name + ", baseMissionTarget[i].name: " + baseMissionTarget[i].gameObject.name);
                    }
                    else
                    { 
                        _missionTargetObj.Add((int)baseMissionTarget[i].Type, baseMissionTarget[i].gameObject);
                    }
                }
            }            
        }

        /// <summary>
        /// Returns null with a warning for a type that has no registered widget.
        /// </summary>
        private GameObject getMissionTargetObj(int typeID)
        {
            if (_missionTargetObj.ContainsKey(typeID) == false)
            {
                Debug.LogWarning("[UIMissionInformation.getMissionTargetObj] TargetObj not content Type. typeID: " + typeID);
                return null;
            }
            return _missionTargetObj[typeID];
        }

        /// <summary>
        /// Records the target type and a copy of the parameters in Option, starting the flash
        /// effect when the type changes to anything other than Guide; on the temporary instance it
        /// stops there. On the ready instance it reads the current Battle visibility, defaulting to
        /// visible when no flag exists, and configures the one widget for the type from parameters
        /// read by position. Most formatters hide the other widgets first through
        /// setAllMissionTargetOff.
        /// </summary>
        private void setMissionTargetOn(BaseMissionTargetController.MissionTargetType targetType, List<object> paraObj)
        {
            if (Option.TargetType != targetType)
            {
                if (targetType != BaseMissionTargetController.MissionTargetType.Guide)
                {
                    _setFlashEffect(true);
                }
                Option.TargetType = targetType;
            }
            
            // A null list keeps the previously stored parameters.
            if (paraObj != null)
            {
                Option.TargetParaObj = new List<object>();
                for (int i = 0; i < paraObj.Count; ++i)
                {   
                    Option.TargetParaObj.Add(paraObj[i]);
                }
            }

            if (IsReady == false)
            {
                return;
            }

            GameObject targetObj = null;
            int count = 0;
            int max = 0;
            int id = 0;
            bool showDistance = true;
            bool missionTargetIsVisiable = true;

            if (UserInputManager.Instance.UIEvent.UIVisiableFlags.ContainsKey((int)BaseUIEventMeditaor.UIType.Battle) == true)
            {
                missionTargetIsVisiable = UserInputManager.Instance.UIEvent.UIVisiableFlags[(int)BaseUIEventMeditaor.UIType.Battle];
            }

            switch (targetType)
            {
                case BaseMissionTargetController.MissionTargetType.Telepoint:             
                    targetObj = getMissionTargetObj((int)BaseMissionTargetController.MissionTargetType.Telepoint);
                    if (targetObj != null)
                    {
                        MissionTargetTelepointController targetController = targetObj.GetComponent<MissionTargetTelepointController>();
                        if (targetController != null)
                        {
                            targetController.OnUIVisiable((int)BaseUIEventMeditaor.UIType.Battle, missionTargetIsVisiable, "setMissionTargetOn");
                            targetController.SetUp();
                        }
                    }
                    else
                    {
                        Debug.LogError("[UIMissionInformation.setMissionTargetOn] MissionTargetObj[(int)MissionTargetType.Telepoint] is null, type: " + targetType, this.gameObject);
                    }
                    break;
                case BaseMissionTargetController.MissionTargetType.Time:                    
                    targetObj = getMissionTargetObj((int)BaseMissionTargetController.MissionTargetType.Time);

                    // Also makes this widget the drawer that CountAnimation uses from now on.
                    int second = (int)paraObj[0];
                    if (targetObj != null)
                    {
                        MissionTargetTimeController targetController = targetObj.GetComponent<MissionTargetTimeController>();
                        if (targetController != null)
                        {
                            targetController.OnUIVisiable((int)BaseUIEventMeditaor.UIType.Battle, missionTargetIsVisiable, "setMissionTargetOn");
                            targetController.SetTime(second);
                            _timeController = targetController;
                        }
                    }
                    else
                    {
                        Debug.LogError("[UIMissionInformation.setMissionTargetOn] MissionTargetObj[(int)MissionTargetType.Time] is null, type: " + targetType, this.gameObject);
                    }
                    break;
                case BaseMissionTargetController.MissionTargetType.Kill:
                    targetObj = getMissionTargetObj((int)BaseMissionTargetController.MissionTargetType.Kill);

                    count = (int)paraObj[0];
                    max = (int)paraObj[1];

                    if (targetObj != null)
                    {
                        MissionTargetKillController targetController = targetObj.GetComponent<MissionTargetKillController>();
                        if (targetController != null)
                        {
                            targetController.OnUIVisiable((int)BaseUIEventMeditaor.UIType.Battle, missionTargetIsVisiable, "setMissionTargetOn");
                            targetController.SetCount(count, max);
                        }
                    }
                    else
                    {
                        Debug.LogError("[UIMissionInformation.setMissionTargetOn] MissionTargetObj[(int)MissionTargetType.Kill] is null, type: " + targetType, this.gameObject);
                    }
                    break;
                case BaseMissionTargetController.MissionTargetType.Npc:
                    targetObj = getMissionTargetObj((int)BaseMissionTargetController.MissionTargetType.Npc);
                    id = (int)paraObj[0];
                    showDistance = (bool)paraObj[1];
                    
                    if (targetObj != null)
                    {
                        MissionTargetNPCController targetController = targetObj.GetComponent<MissionTargetNPCController>();
                        if (targetController == null)
                        {                            
                            return;
                        }

                        if (!global::OBDATEC.Common.BaseData<int, MobMainData>.Data.ContainsKey(id))
                        {
                            Debug.LogError("[UIMissionInformation.setMissionTargetOn] Invalid mobID in MobMainData. mobID: " + id + ", type: " + targetType, this.gameObject);
                        }
                        else
                        {
                            // Scans every spawned object for a mob with this MobID. Each match
                            // sets the widget again, so with several matches the last one
                            // enumerated is kept; with no match the widget is left untouched.
                            foreach (KeyValuePair<int, GameObject> iter in Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects)
                            {
                                GameObject spawnedObj = iter.Value;

                                if (spawnedObj == null)
                                    continue;

                                global::OBDATEC.MobInfoComponent mobInfo = spawnedObj.GetComponent<global::OBDATEC.MobInfoComponent>();
                                if (mobInfo == null)
                                    continue;

                                global::OBDATEC.ClientPlugin.MobInfo info = mobInfo.Info as global::OBDATEC.ClientPlugin.MobInfo;

                                if (info == null)
                                    continue;

                                if (info.MobID == id)
                                {
                                    targetController.OnUIVisiable((int)BaseUIEventMeditaor.UIType.Battle, missionTargetIsVisiable, "setMissionTargetOn");
                                    targetController.SetNPC(mobInfo, Localization.Get(global::OBDATEC.Common.BaseData<int, MobMainData>.Data[id].MobName), showDistance);
                                }
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError("[UIMissionInformation.setMissionTargetOn] MissionTargetObj[(int)MissionTargetType.Box] is null, type: " + targetType, this.gameObject);
                    }
                    break;
                case BaseMissionTargetController.MissionTargetType.Box:                    
                    targetObj = getMissionTargetObj((int)BaseMissionTargetController.MissionTargetType.Box);

                    count = (int)paraObj[0];
                    max = (int)paraObj[1];

                    if (targetObj != null)
                    {
                        MissionTargetBoxController targetController = targetObj.GetComponent<MissionTargetBoxController>();
                        if (targetController != null)
                        {
                            targetController.OnUIVisiable((int)BaseUIEventMeditaor.UIType.Battle, missionTargetIsVisiable, "setMissionTargetOn");
                            targetController.SetCount(count, max);
                        }
                    }
                    else
                    {
                        Debug.LogError("[UIMissionInformation.setMissionTargetOn] MissionTargetObj[(int)MissionTargetType.Box] is null, type: " + targetType, this.gameObject);
                    }
                    break;
                case BaseMissionTargetController.MissionTargetType.Boss:
                    
                    targetObj = getMissionTargetObj((int)BaseMissionTargetController.MissionTargetType.Boss);

                    
                    count = (int)paraObj[0];
                    max = (int)paraObj[1];

                    if (targetObj != null)
                    {
                        MissionTargetBossController targetController = targetObj.GetComponent<MissionTargetBossController>();
                        if (targetController != null)
                        {
                            targetController.OnUIVisiable((int)BaseUIEventMeditaor.UIType.Battle, missionTargetIsVisiable, "setMissionTargetOn");
                            targetController.SetCount(count, max);
                        }
                    }
                    else
                    {
                        Debug.LogError("[UIMissionInformation.setMissionTargetOn] MissionTargetObj[(int)MissionTargetType.Boss] is null, type: " + targetType, this.gameObject);
                    }
                    break;
                case BaseMissionTargetController.MissionTargetType.ComboKill:
                    targetObj = getMissionTargetObj((int)BaseMissionTargetController.MissionTargetType.ComboKill);
                    int combo = (int)paraObj[0];
                    int score = (int)paraObj[1];
                    int continuousKills = (int)paraObj[2];
                    double scoreBonus = (double)paraObj[3];
                    double comboTimeLimit = (double)paraObj[4];
                    if (targetObj != null)
                    {
                        MissionTargetComboKillController targetController = targetObj.GetComponent<MissionTargetComboKillController>();
                        if (targetController != null) 
                        {
                            targetController.OnUIVisiable((int)BaseUIEventMeditaor.UIType.Battle, missionTargetIsVisiable, "setMissionTargetOn");
                            targetController.SetCombe(combo, score, continuousKills, scoreBonus, comboTimeLimit);
                        }
                    }
                    else
                    {
                        Debug.LogError("[UIMissionInformation.setMissionTargetOn] MissionTargetObj[(int)MissionTargetType.ComboKill] is null, type: " + targetType, this.gameObject);
                    }
                    break;
                case BaseMissionTargetController.MissionTargetType.NpcFind:
                    // No widget exists for this type; only a warning is logged.
                    Debug.LogWarning("[UIMissionInformation.setMissionTargetOn] non-define type. type: " + targetType);
                    break;
                case BaseMissionTargetController.MissionTargetType.NpcProtect:
                    targetObj = getMissionTargetObj((int)BaseMissionTargetController.MissionTargetType.NpcProtect);
                    id = (int)paraObj[0];
                    showDistance = (bool)paraObj[1];

                    if (targetObj != null)
                    {
                        MissionTargetNpcProtectController targetController = targetObj.GetComponent<MissionTargetNpcProtectController>();
                        if (targetController == null)
                        {
                            return;
                        }

                        if (!global::OBDATEC.Common.BaseData<int, MobMainData>.Data.ContainsKey(id))
                        {
                            Debug.LogError("[UIMissionInformation.setMissionTargetOn] Invalid mobID in MobMainData. mobID: " + id + ", type: " + targetType, this.gameObject);
                        }
                        else
                        {
                            foreach (KeyValuePair<int, GameObject> iter in Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects)
                            {
                                GameObject spawnedObj = iter.Value;

                                if (spawnedObj == null)
                                    continue;

                                global::OBDATEC.MobInfoComponent mobInfo = spawnedObj.GetComponent<global::OBDATEC.MobInfoComponent>();
                                if (mobInfo == null)
                                    continue;

                                global::OBDATEC.ClientPlugin.MobInfo info = mobInfo.Info as global::OBDATEC.ClientPlugin.MobInfo;

                                if (info == null)
                                    continue;

                                if (info.MobID == id)
                                {
                                    targetController.OnUIVisiable((int)BaseUIEventMeditaor.UIType.Battle, missionTargetIsVisiable, "setMissionTargetOn");
                                    targetController.SetNPCProtect(mobInfo, Localization.Get(global::OBDATEC.Common.BaseData<int, MobMainData>.Data[id].MobName), showDistance);
                                }
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError("[UIMissionInformation.setMissionTargetOn] MissionTargetObj[(int)MissionTargetType.NpcProtect] is null, type: " + targetType, this.gameObject);
                    }
                    break;
                case BaseMissionTargetController.MissionTargetType.NpcStop:
                    targetObj = getMissionTargetObj((int)BaseMissionTargetController.MissionTargetType.NpcStop);
                    id = (int)paraObj[0];
                    showDistance = (bool)paraObj[1];

                    if (targetObj != null)
                    {
                        MissionTargetNpcStopController targetController = targetObj.GetComponent<MissionTargetNpcStopController>();
                        if (targetController == null)
                        {
                            return;
                        }

                        if (!global::OBDATEC.Common.BaseData<int, MobMainData>.Data.ContainsKey(id))
                        {
                            Debug.LogError("[UIMissionInformation.setMissionTargetOn] Invalid mobID in MobMainData. mobID: " + id + ", type: " + targetType, this.gameObject);
                        }
                        else
                        {
                            foreach (KeyValuePair<int, GameObject> iter in Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects)
                            {
                                GameObject spawnedObj = iter.Value;

                                if (spawnedObj == null)
                                    continue;

                                global::OBDATEC.MobInfoComponent mobInfo = spawnedObj.GetComponent<global::OBDATEC.MobInfoComponent>();
                                if (mobInfo == null)
                                    continue;

                                global::OBDATEC.ClientPlugin.MobInfo info = mobInfo.Info as global::OBDATEC.ClientPlugin.MobInfo;

                                if (info == null)
                                    continue;

                                if (info.MobID == id)
                                {
                                    targetController.OnUIVisiable((int)BaseUIEventMeditaor.UIType.Battle, missionTargetIsVisiable, "setMissionTargetOn");
                                    targetController.SetNPCStop(mobInfo, Localization.Get(global::OBDATEC.Common.BaseData<int, MobMainData>.Data[id].MobName), showDistance);
                                }
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError("[UIMissionInformation.setMissionTargetOn] MissionTargetObj[(int)MissionTargetType.NpcStop] is null, type: " + targetType, this.gameObject);
                    }
                    break;
                case BaseMissionTargetController.MissionTargetType.NpcLeft:
                    targetObj = getMissionTargetObj((int)BaseMissionTargetController.MissionTargetType.NpcLeft);

                    count = (int)paraObj[0];
                    max = (int)paraObj[1];
                    showDistance = (bool)paraObj[2];

                    if (targetObj != null)
                    {
                        MissionTargetNpcLeftController targetController = targetObj.GetComponent<MissionTargetNpcLeftController>();
                        if (targetController == null)
                        {
                            return;
                        }

                        targetController.OnUIVisiable((int)BaseUIEventMeditaor.UIType.Battle, missionTargetIsVisiable, "setMissionTargetOn");
                        // The widget receives the remaining count: count 2 and max 6 give 4.
                        targetController.SetNpcLeft(max - count, showDistance);
                    }
                    else
                    {
                        Debug.LogError("[UIMissionInformation.setMissionTargetOn] MissionTargetObj[(int)MissionTargetType.NpcLeft] is null, type: " + targetType, this.gameObject);
                    }
                    break;
                case BaseMissionTargetController.MissionTargetType.Damage:
                    targetObj = getMissionTargetObj((int)BaseMissionTargetController.MissionTargetType.Damage);

                    int percentage = (int)paraObj[0];

                    if (targetObj != null)
                    {
                        MissionTargetDamageController targetController = targetObj.GetComponent<MissionTargetDamageController>();
                        if (targetController != null)
                        {
                            targetController.OnUIVisiable((int)BaseUIEventMeditaor.UIType.Battle, missionTargetIsVisiable, "setMissionTargetOn");
                            targetController.SetDamage(percentage);
                        }
                    }
                    else
                    {
                        Debug.LogError("[UIMissionInformation.setMissionTargetOn] MissionTargetObj[(int)MissionTargetType.Damage] is null, type: " + targetType, this.gameObject);
                    }
                    break;
                case BaseMissionTargetController.MissionTargetType.Guide:
                    targetObj = getMissionTargetObj((int)BaseMissionTargetController.MissionTargetType.Guide);
                    string title = (string)paraObj[0];
                    string goal = (string)paraObj[1];
                    int npcID = (int)paraObj[2];

                    if (targetObj != null)
                    {
                        MissionTargetGuide targetController = targetObj.GetComponent<MissionTargetGuide>();
                        if (targetController != null)
                        {
                            targetController.OnUIVisiable((int)BaseUIEventMeditaor.UIType.Battle, missionTargetIsVisiable, "setMissionTargetOn");
                            
                            if (npcID != 0)
                            {
                                targetController.SetNpcID(title, goal, npcID);
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError("[UIMissionInformation.setMissionTargetOn] MissionTargetObj[(int)MissionTargetType.Guide] is null, type: " + targetType, this.gameObject);
                    }
                    break;
                case BaseMissionTargetController.MissionTargetType.NPCAlive:
                    targetObj = getMissionTargetObj((int)BaseMissionTargetController.MissionTargetType.NPCAlive);

                    count = (int)paraObj[0];
                    max = (int)paraObj[1];
                    int type = (int)paraObj[2];
                    id = (int)paraObj[3];
                    int pass = (int)paraObj[4];

                    if (targetObj != null)
                    {
                        MissionTargetNPCAlive targetController = targetObj.GetComponent<MissionTargetNPCAlive>();
                        if (targetController != null)
                        {
                            // An unknown mob ID ends the method before the widget is shown.
                            if (!global::OBDATEC.Common.BaseData<int, MobMainData>.Data.ContainsKey(id))
                            {
                                Debug.LogError("[UIMissionInformation.setMissionTargetOn] Invalid mobID in MobMainData. mobID: " + id + ", type: " + targetType, this.gameObject);
                                return;
                            }

                            targetController.OnUIVisiable((int)BaseUIEventMeditaor.UIType.Battle, missionTargetIsVisiable, "setMissionTargetOn");
                            targetController.SetNPCAlive(count, max, Localization.Get("Q" + type), Localization.Get(global::OBDATEC.Common.BaseData<int, MobMainData>.Data[id].MobName), pass);
                        }
                    }
                    else
                    {
                        Debug.LogError("[UIMissionInformation.setMissionTargetOn] MissionTargetObj[(int)MissionTargetType.Kill] is null, type: " + targetType, this.gameObject);
                    }
                    break;
                case BaseMissionTargetController.MissionTargetType.Enemy:
                    targetObj = getMissionTargetObj((int)BaseMissionTargetController.MissionTargetType.Enemy);

                    // Positions 0 to 2 come from KillSpecialMob as Value, Max and mob ID.
                    int rank = (int)paraObj[0];
                    int enemyCount = (int)paraObj[1];
                    int totalCount = (int)paraObj[2];

                    if(targetObj != null)
                    {
                        MissionTargetEnemyController targetController = targetObj.GetComponent<MissionTargetEnemyController>();
                        if (targetController != null)
                        {
                            targetController.OnUIVisiable((int)BaseUIEventMeditaor.UIType.Battle, missionTargetIsVisiable, "setMissionTargetOn");
                            targetController.SetEnemyCount(rank, enemyCount, totalCount);
                        }
                    }
                    else
                    {
                        Debug.LogError("[UIMissionInformation.setMissionTargetOn] MissionTargetObj[(int)MissionTargetType.Enemy] is null, type: " + targetType, this.gameObject);
                    }
                    break;
                case BaseMissionTargetController.MissionTargetType.Raid:
                    targetObj = getMissionTargetObj((int)BaseMissionTargetController.MissionTargetType.Raid);

                    int leftSecond = (int)paraObj[0];
                    int point = (int)paraObj[1];
                    if (targetObj != null)
                    {
                        MissionTargetRaidController targetController = targetObj.GetComponent<MissionTargetRaidController>();
                        if (targetController != null)
                        {
                            targetController.OnUIVisiable((int)BaseUIEventMeditaor.UIType.Battle, missionTargetIsVisiable, "setMissionTargetOn");
                            targetController.SetRaidInfo(leftSecond, point);
                        }
                    }
                    else
                    {
                        Debug.LogError("[UIMissionInformation.setMissionTargetOn] MissionTargetObj[(int)MissionTargetType.Raid] is null, type: " + targetType, this.gameObject);
                    }
                    break;
                case BaseMissionTargetController.MissionTargetType.Task:
                    targetObj = getMissionTargetObj((int)BaseMissionTargetController.MissionTargetType.Task);
                                        
                    string taskProcess = (string)paraObj[0];
                    int taskValue = (int)paraObj[1];
                    int taskMax = (int)paraObj[2];
                    if (targetObj != null)
                    {
                        MissionTargetTaskController targetController = targetObj.GetComponent<MissionTargetTaskController>();
                        if (targetController != null)
                        {
                            targetController.OnUIVisiable((int)BaseUIEventMeditaor.UIType.Battle, missionTargetIsVisiable, "setMissionTargetOn");
                            targetController.SetInteractiveCountInfo(taskProcess, taskValue, taskMax);
                        }
                    }
                    else
                    {
                        Debug.LogError("[UIMissionInformation.setMissionTargetOn] MissionTargetObj[(int)MissionTargetType.InteractiveCount] is null, type: " + targetType, this.gameObject);
                    }
                    break;
                case BaseMissionTargetController.MissionTargetType.PVP:
                    targetObj = getMissionTargetObj((int)BaseMissionTargetController.MissionTargetType.PVP);

                    if (targetObj != null)
                    {
                        MissionTargetPVPController targetController = targetObj.GetComponent<MissionTargetPVPController>();
                        if (targetController != null)
                        {
                            targetController.OnUIVisiable((int)BaseUIEventMeditaor.UIType.Battle, missionTargetIsVisiable, "setMissionTargetOn");
                            // The whole list is handed over; QuestComponentPVP defines its order.
                            targetController.SetPVPInfo(paraObj);
                        }
                    }
                    else
                    {
                        Debug.LogError("[UIMissionInformation.setMissionTargetOn] MissionTargetObj[(int)MissionTargetType.InteractiveCount] is null, type: " + targetType, this.gameObject);
                    }
                    break;
                default:
                    Debug.LogError("[UIMissionInformation.setMissionTargetOn] Non-define Type, type: " + targetType, this.gameObject);
                    break;
            }
        }

        /// <summary>
        /// Hides every widget except the one registered for exceptionType.
        /// </summary>
        private void setAllMissionTargetOff(BaseMissionTargetController.MissionTargetType exceptionType)
        {
            setAllMissionTargetOff((int)exceptionType);
        }

        /// <summary>
        /// With the default Count, no widget is excepted and all are hidden. Widgets are hidden by
        /// calling their visibility handler with false. The excepted widget is left as it is, for
        /// setMissionTargetOn to show. Only the ready instance does anything here.
        /// </summary>
        private void setAllMissionTargetOff(int exceptionType = (int)BaseMissionTargetController.MissionTargetType.Count)
        {
            if (IsReady)
            {
                BaseMissionTargetController basController = null;
                GameObject exceptionObj = null;
                if (exceptionType != (int)BaseMissionTargetController.MissionTargetType.Count)
                {
                    exceptionObj = getMissionTargetObj(exceptionType);
                }

                foreach (KeyValuePair<int, GameObject> iter in _missionTargetObj)
                {
                    GameObject targetObj = iter.Value;

                    if (exceptionObj != null && exceptionObj == targetObj)
                    {
                        continue;
                    }

                    if (targetObj != null)
                    {
                        basController = targetObj.GetComponent<BaseMissionTargetController>();
                        if (basController != null)
                        {
                            basController.OnUIVisiable((int)BaseUIEventMeditaor.UIType.Battle, false, "setAllMissionTargetOff");
                        }
                        else
                        {
                            Debug.LogError("[UIMissionInformation.setAllMissionTargetOff] baseController(Component) is null. gameObject.name" + targetObj.name, this.gameObject);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Detaches every registered widget from its visibility events; called when the panel is
        /// finished, disabled or despawned.
        /// </summary>
        private void removeAllMissionTargetVisiableEvent()
        {
            if (IsReady)
            {
                BaseMissionTargetController basController = null;
                foreach (KeyValuePair<int, GameObject> iter in _missionTargetObj)
                {
                    GameObject targetObj = iter.Value;
                    if (targetObj != null)
                    {
                        basController = targetObj.GetComponent<BaseMissionTargetController>();
                        if (basController != null)
                        {
                            basController.RemoveVisiableEvent();
                        }
                        else
                        {
                            Debug.LogError("[UIMissionInformation.removeAllMissionTargetVisiableEvent] baseController(Component) is null. gameObject.name" + targetObj.name, this.gameObject);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wanted flash state. In this class only Init (false) and _setFlashEffect (true, from
        /// setMissionTargetOn) write it, and SelfCallback copies it to the loaded instance.
        /// </summary>
        private bool flashVisible;

        /// <summary>
        /// Acts only on a change, so repeated target updates do not reapply the effect.
        /// </summary>
        private void _setFlashEffect(bool visible)
        {
            if (flashVisible == visible)
                return;

            flashVisible = visible;
            showFlashEffect();
        }

        /// <summary>
        /// The effect is active only when both flashVisible and Option.IsVisible are true; a hidden
        /// panel always turns it off.
        /// </summary>
        private void showFlashEffect()
        {
            if (FlashEffect != null)
            {
                if (Option.IsVisible)
                {
                    FlashEffect.gameObject.SetActive(flashVisible);
                }
                else
                {
                    FlashEffect.gameObject.SetActive(Option.IsVisible);
                }
            }
        }
    }
}
