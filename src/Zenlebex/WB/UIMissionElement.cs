/*
 * Drives a Unity mission-selection panel that lists the chapters of one mission group, then the
 * quests of a chapter, and starts the chosen quest. A Click* handler runs the one-time Start setup
 * and calls Open, which looks up the group's opener in _groupTypeIndexToActionDict; the opener
 * goes through SetOpen to OpenChapterMenu, ClickSlot builds the quest list in OpenQuestMenu, and
 * ClickCheckedQuestBtn selects a quest by storing its ID in SceneSwitcher.Instance.NextMapID. The
 * shared _state field decides what the return and confirm buttons do, and OnCheckedPlay walks the
 * party and raid-ticket dialogs to a party type. SetPartySetting then plays the close tween with a
 * flag set, so OnTweenersFinished sends the quest RPC through AcceptQuest before OnCloseFinished
 * destroys the panel. Scenes the player has already seen are cached per player name and kept in
 * PlayerPrefs; they drive the new tags and the new-first sort orders.
 */
using Fabric;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using LitJson;
using Protocol;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using MissionGroupIndex = OBDATEC.Common.SceneMain.MissionGroupIndex;

namespace Zenlebex.WB
{
    /// <summary>
    /// All panel state lives in instance fields, so one instance serves one open panel at a time.
    /// Start and OnDestroy are virtual for derived classes, and SetOpen calls an extra page setup
    /// when the instance is a UIMissionPartyController.
    /// </summary>
    public class UIMissionElement : MonoBehaviour
    {
        /// <summary>
        /// Names, in order, the four slots of InfoText and of the four-entry string array handed to
        /// AbilityDisplayerPlus.Show in ClickCheckedQuestBtn.
        /// </summary>
        public enum InfoTextIndex
        {
            LV,
            AP,
            Goal,
            Desc
        }

        /// <summary>
        /// By position these match the first seven entries of ChapterInfoLocalization: index 4 is
        /// LeaderInMission, 5 is LeaderInRaid and 6 is NoLeader, the same literal indices that
        /// OpenChapterMenu and OpenQuestMenu use.
        /// </summary>
        public enum CpaterInfoLocalizeIndex
        {
            NODetect,
            NOTrain,
            NOMission,
            NODaily,
            LeaderInMission,
            LeaderInRaid,
            NoLeader
        }

        /// <summary>
        /// Held in _state. OnReturnBtn and OnConfirmBtn branch on it: Chapter while the chapter
        /// grid is built, Quest while the quest table shows, CheckedPlay once a quest is selected,
        /// and CheckedAutoParty while a party dialog is pending. OnConfirmBtn hides the panel in
        /// ConfirmBounce.
        /// </summary>
        public enum MissionState
        {
            Chapter,
            Quest,
            CheckedPlay,
            CheckedAutoParty,
            DetectMenuState,
            TrainMenuState,
            ConfirmBounce,
            Count
        }

        /// <summary>
        /// Localization keys for the message shown in place of a list. Indices 0 to 3 are reached
        /// through _groupTypeIndexToCapterInfoLocalizeIndexDict; 4, 5 and 6 are used directly for
        /// the team-leader cases.
        /// </summary>
        public static string[] ChapterInfoLocalization = { "645", "646", "647", "648", "673", "674", "679" };
        
        /// <summary>
        /// Indexed by the integer value of MissionGroupIndex in Open, so it needs an entry for
        /// every group value that can be opened; a value past the end throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static string[] TitleLocalize = { string.Empty, "177", "177", "621", "179", "687", "999", "766", "1061" };
        /// <summary>
        /// Maps a CanCreateQuest result to the quest-button builder used by ActionByResult.
        /// SetActionDict fills it with Success and CannotRepeat only, so scenes with any other
        /// result get no button.
        /// </summary>
        private System.Collections.Generic.Dictionary<CreateQuestResult, System.Action<bool, int>> _actionDictionary;
        /// <summary>
        /// Maps each mission group to the method that opens its chapter menu.
        /// CallSpecfictBusinessOpenAction uses it both for the first open and for the return
        /// button.
        /// </summary>
        protected Dictionary<MissionGroupIndex, Action> _groupTypeIndexToActionDict;
        /// <summary>
        /// Scene IDs in the listed chapters for which CanCreateQuest returned Success, kept without
        /// duplicates by SetPlayerCanCreateQuestList and cleared on every SetOpen.
        /// </summary>
        protected List<int> _curCanCreateQuestList;
        /// <summary>
        /// Group shown right now; the return handlers and OnUIVisiable reopen this group.
        /// </summary>
        protected MissionGroupIndex _group;
        protected MissionState _state;
        /// <summary>
        /// Set only by ClickRaidDailyBtn and ClickRaidBossBtn and otherwise left at its last value.
        /// It is passed as the raid kind to every CanCreateQuest call.
        /// </summary>
        protected RaidTypeIndex _raidType;
        /// <summary>
        /// Set by SetPlayerInfo. RefreshAP and OnReturnBtnMissionStateCheckedPlay test it for null;
        /// most other methods read it directly, so they need SetPlayerInfo to have found a
        /// PlayerInfo.
        /// </summary>
        protected PlayerInfo _curInfo;
        /// <summary>
        /// Last visibility applied through SetOpen or OnUIVisiable; OnUIVisiable acts only when a
        /// new value differs from it.
        /// </summary>
        protected bool _isVisible;
        /// <summary>
        /// When true, OnCloseFinished reopens the all-task menu after this panel closes. Paths that
        /// hand off to another screen clear it first; Open sets it back to true.
        /// </summary>
        protected bool _isOpenTalker = true;
        /// <summary>
        /// Suffix appended to the player name to build the PlayerPrefs key of the played list.
        /// </summary>
        private static string _playedPrefsName = "_PlayedList";
        /// <summary>
        /// Picks the ChapterInfoLocalization index that EmptyScrollViewDisplay shows for an empty
        /// list, for example Train maps to 1, so ChapterInfoLocalization[1] is used. A group
        /// missing here makes that lookup throw KeyNotFoundException.
        /// </summary>
        private static Dictionary<MissionGroupIndex, int> _groupTypeIndexToCapterInfoLocalizeIndexDict = new Dictionary<MissionGroupIndex, int>
        {
            { MissionGroupIndex.Detect, 0 },
            { MissionGroupIndex.Train, 1 },
            { MissionGroupIndex.SubEvent, 3 },
            { MissionGroupIndex.Total, 2 },
            { MissionGroupIndex.MainEvent, 2 },
            { MissionGroupIndex.RaidDaily, 2 },
            { MissionGroupIndex.RadiBoss, 2 },
            { MissionGroupIndex.Anomaly, 2 },
            { MissionGroupIndex.BossRush, 2 }
        };
        /// <summary>
        /// Tween of the quest button selected right now. ClickCheckedQuestBtn compares against it
        /// to tell a repeat click on the same button from a switch to another one.
        /// </summary>
        private UIPlayTween _prevTweenBtn;
        /// <summary>
        /// Button of the scene equal to the guide's next scene; OpenQuestMenu scrolls the table to
        /// it after building.
        /// </summary>
        private GameObject _nextMissionObj;
        /// <summary>
        /// True from Open until a close begins. It blocks a second Open from redoing setup, and
        /// OnCloseFinished destroys the panel only while it is false.
        /// </summary>
        private bool _isOpen;
        /// <summary>
        /// Passed to AcceptQuest as isAutoParty: 0 from AutoParty, 1 from NonAutoParty, and 2 when
        /// the player's team already has an AppName and a known scene.
        /// </summary>
        private int _partyType;
        /// <summary>
        /// Chapter key picked in ClickSlot and used by PlayableCarryoutAddButton; SetOpen resets it
        /// to 0.
        /// </summary>
        private int _chapterID;
        /// <summary>
        /// Set when the close tween is meant to start a quest. OnTweenersFinished then calls
        /// AcceptQuest, and OnClose ignores calls while it is set.
        /// </summary>
        private bool _isAddOnFinishedEvent;
        /// <summary>
        /// In-memory cache of played scene IDs keyed by player name. It is filled from a
        /// comma-separated PlayerPrefs string and holds at most the current player's entry, since
        /// every load clears it first.
        /// </summary>
        private Dictionary<string, List<int>> _playedList = new Dictionary<string, List<int>>();
        public UIPlayTween TweenerController;
        public UITableController Quest;
        public UIGridController Chapter;
        /// <summary>
        /// Overwritten in Start with the direct children of this transform, so whatever the
        /// inspector held is replaced. SetAllVisible toggles these objects.
        /// </summary>
        public GameObject[] Element;
        public GameObject ChapterPlayableSlot;
        public GameObject ChapterNonePlayableSlot;
        public GameObject StoryPlayableCarrout;
        public GameObject StoryNonePlayableCarrout;
        public GameObject QuestCheckedBtn;
        public GameObject QuestReturnBtn;
        public GameObject ChapterInfoObject;
        public UITexture BackgroundTexture;
        public UILabel ChapterInfo;
        public UILabel APLabel;
        public UILabel APCostLabel;
        public UISprite BtnCurrencyIcon;
        public UILabel BtnCurrencyFreeLabel;
        /// <summary>
        /// Icon shown beside the AP cost by default; ClickCheckedQuestBtn and setRaidConfirmBtn
        /// swap it for the raid ticket sprite.
        /// </summary>
        private const string spriteNameAP = "mainUI_AP_01";
        private const string spriteNameRaidFreeTicket = "62009008";
        private const string spriteNameRaidTicket = "62009008";
        public UILabel TitleLabel;
        /// <summary>
        /// Makes Start's setup run once; OnEnable reads it so that event subscriptions are added
        /// again only after the first Start has run.
        /// </summary>
        protected bool _startFlag = true;
        private const string _resourcePath = "ResourcesAB/UI/";
        /// <summary>
        /// Localization keys for the two-button dialogs. Each dialog passes the info key first and
        /// the title key second to Message2ButtonManager.Init.
        /// </summary>
        public static readonly string AutoPartyTitle = "468";
        public static readonly string AutoPartyInfoNoTeam = "469";
        public static readonly string AutoPartyInfoTeam = "470";
        public static readonly string RaidTicketTitle = "953";
        public static readonly string RaidTicketInfo = "954";
        public static readonly string RaidTicketBuyTitle = "955";
        public static readonly string RaidTicketBuyInfo = "956";
        
        /// <summary>
        /// InfoText localize
        /// LV        array index(0)
        /// AP        array index(1)
        /// Goal      array index(2)
        /// Desc      array index(3)
        /// </summary>
        public static string[] InfoText = { "173", "180", "172", "174" };
        /// <summary>
        /// ContextMenu lets this run from the inspector. It deletes only the stored string;
        /// _playedList keeps any entry already loaded, so lookups answer from memory until the
        /// cache is reloaded.
        /// </summary>
        [ContextMenu("ClearPlayedList")]
        public void ClearPlayedList()
        {
            PlayerPrefs.DeleteKey(GetQueryName());
        }

        /// <summary>
        /// Builds the same key as GetQueryName, so a player's stored list can be removed without an
        /// instance or a loaded PlayerInfo.
        /// </summary>
        public static void RemovePlayedList(string playerName)
        {
            string key = playerName + UIMissionElement._playedPrefsName;
            PlayerPrefs.DeleteKey(key);
        }

        public override string ToString()
        {
            return "UIAllTaskController";
        }

        /// <summary>
        /// Each Click* entry point calls Start first, so Element, the dictionaries and _curInfo
        /// exist even if Unity has not run Start yet; Start does nothing after its first run.
        /// </summary>
        public void ClickMainQuestBtn()
        {
            this.Start();
            this.Open(MissionGroupIndex.MainEvent);
        }

        public void ClickDetectBtn()
        {
            this.Start();
            this.Open(MissionGroupIndex.Detect);
        }

        public void ClickTrainBtn()
        {
            this.Start();
            this.Open(MissionGroupIndex.Train);
        }

        /// <summary>
        /// Clearing _isOpenTalker stops OnCloseFinished from reopening the task menu, because the
        /// billboard opens in its place with a state controller that points back to
        /// UIAllTaskMenuController.
        /// </summary>
        public void ClickTrainBillBoardBtn()
        {
            this._isOpenTalker = false;
            this.OnClose();
            BillboardController.TurnOn(BillBoardType.NewAtkTraining, new UIStateController(BillboardEntryPoint.AllTaskMenuController, null, null, UIAllTaskMenuController.Instance, null));
        }

        /// <summary>
        /// _raidType is set before Open because Open leads through SetOpen to OpenChapterMenu,
        /// which evaluates CanCreateQuest with it.
        /// </summary>
        public void ClickRaidDailyBtn()
        {
            this.Start();
            this._raidType = RaidTypeIndex.Daily;
            this.Open(MissionGroupIndex.RaidDaily);
        }

        public void ClickRaidBossBtn()
        {
            this.Start();
            this._raidType = RaidTypeIndex.Boss;
            this.Open(MissionGroupIndex.RadiBoss);
        }

        public void ClickRaidBillboardBtn()
        {
            this._isOpenTalker = false;
            this.OnClose();
            BillboardController.TurnOn(BillBoardType.BossRank, new UIStateController(BillboardEntryPoint.AllTaskMenuController, null, null, UIAllTaskMenuController.Instance, null));
        }

        /// <summary>
        /// Opens the SubEvent group, so the title uses TitleLocalize at SubEvent's integer value.
        /// </summary>
        public void ClickDailyBtn()
        {
            this.Start();
            this.Open(MissionGroupIndex.SubEvent);
        }

        public void ClickBranchBtn()
        {
            this.Start();
            this.Open(MissionGroupIndex.Anomaly);
        }

        public void ClickBossRushBtn()
        {
            this.Start();
            this.Open(MissionGroupIndex.BossRush);
        }

        /// <summary>
        /// Passes false as visibility, but OpenChapterMenu calls SetAllVisible(true) afterwards, so
        /// the panel still shows; only _isVisible ends up false.
        /// </summary>
        public void OnMainQuestBtn()
        {
            this.SetOpen(false, MissionGroupIndex.MainEvent);
        }

        public void OnCommonQuestBtn()
        {
            this.SetOpen(false, MissionGroupIndex.SubEvent);
        }

        /// <summary>
        /// The state set here is replaced by Chapter in OpenChapterMenu; it stays only if SetOpen
        /// returns early on a missing SceneMain entry.
        /// </summary>
        public void OpenDetect()
        {
            this._state = MissionState.DetectMenuState;
            this.SetOpen(true, MissionGroupIndex.Detect);
        }

        public void OpenTrain()
        {
            this._state = MissionState.TrainMenuState;
            this.SetOpen(true, MissionGroupIndex.Train);
        }

        /// <summary>
        /// Like the other openers, the Quest state set here is normally replaced by Chapter once
        /// SetOpen reaches OpenChapterMenu.
        /// </summary>
        public void OpenRaid()
        {
            this._state = MissionState.Quest;
            this.SetOpen(true, MissionGroupIndex.RadiBoss);
        }

        public void OpenDaily()
        {
            this._state = MissionState.Quest;
            this.SetOpen(true, MissionGroupIndex.RaidDaily);
        }

        public void OpenBranch()
        {
            this._state = MissionState.Quest;
            this.SetOpen(true, MissionGroupIndex.Anomaly);
        }

        public void OpenBossRush()
        {
            this._state = MissionState.Quest;
            this.SetOpen(true, MissionGroupIndex.BossRush);
        }

        /// <summary>
        /// From a quest list it goes back to the group's chapter menu, from a selected quest it
        /// undoes the selection, and from any other state it closes the panel.
        /// </summary>
        public void OnReturnBtn()
        {
            switch (this._state)
            {
                case MissionState.Quest:
                    this.OnReturnBtnMissionStateQuest();
                    break;
                case MissionState.CheckedPlay:
                    this.OnReturnBtnMissionStateCheckedPlay();
                    break;
                default:
                    this.OnClose();
                    break;
            }
        }

        /// <summary>
        /// States other than CheckedPlay and ConfirmBounce ignore the confirm button, which is why
        /// the dialog callbacks set CheckedPlay again when the player cancels.
        /// </summary>
        public void OnConfirmBtn()
        {
            switch (this._state)
            {
                case MissionState.CheckedPlay:
                    this.OnCheckedPlay();
                    break;
                case MissionState.ConfirmBounce:
                    this.SetAllVisible(false);
                    break;
            }
        }

        /// <summary>
        /// While a quest-start close is pending, calling SetTweenersActive(false, false) would
        /// clear _isAddOnFinishedEvent and drop the queued AcceptQuest, so the call is skipped.
        /// </summary>
        public void OnClose()
        {
            if (!this._isAddOnFinishedEvent)
            {
                this.SetTweenersActive(false, false);
            }
        }

        /// <summary>
        /// Runs at the end of a close; if Open ran again in the meantime, _isOpen is true and the
        /// panel is kept. Otherwise it restores multi-touch, reopens the task menu when
        /// _isOpenTalker is set, drops the UIStateRecorder entry added in SetOpen and destroys this
        /// object through UIPrefabManager.
        /// </summary>
        public void OnCloseFinished()
        {
            if (!this._isOpen)
            {
                UICamera.eventHandler.allowMultiTouch = true;
                if (this._isOpenTalker)
                {
                    UIAllTaskMenuController.Instance.Open(null, UIAllTaskMenuController.OpenType.UIMissionElement);
                }
                UIStateRecorder.Instance.Remove(base.gameObject.name);
                UIPrefabManager.Instance.DestroyPrefabObj(base.gameObject);
            }
        }

        /// <summary>
        /// Chooses how the selected quest starts. Raid quests and single-player scenes start at
        /// once with party type 1. A missing or short team gets a dialog (for example MaxPlayer 4
        /// with two members), a full team with an AppName and a known scene starts with type 2, and
        /// any other full team is asked whether to start immediately.
        /// </summary>
        public void OnCheckedPlay()
        {
            if (!SceneMain.Data.ContainsKey(SceneSwitcher.Instance.NextMapID))
            {
                CommonLogger.Error("[UIMissionElement.OnCheckedPlay] SceneMain Data not contain key [" + SceneSwitcher.Instance.NextMapID + "]");
                return;
            }
            SceneMain sceneMain = SceneMain.Data[SceneSwitcher.Instance.NextMapID];
            if (sceneMain.SceneType == (int)SceneMainType.RaidQuest || sceneMain.MaxPlayer == 1)
            {
                this.NonAutoParty();
            }
            else if (this._curInfo.TeamData == null || this._curInfo.TeamData.MemberList.Count < sceneMain.MaxPlayer)
            {
                this._state = MissionState.CheckedAutoParty;
                if (this.IsWorldBoss(sceneMain))
                {
                    // Free-play limit, 3 unless the LargeRaid constant supplies Value03.
                    // RaidFreeTicket is -1 until the server answers, and -1 >= 3 is false, so the
                    // auto-party dialog is shown until then.
                    int num = 3;
                    if (global::OBDATEC.Common.BaseData<string, global::OBDATEC.Common.Constant>.Data.ContainsKey("LargeRaid"))
                    {
                        num = global::OBDATEC.Common.BaseData<string, global::OBDATEC.Common.Constant>.Data["LargeRaid"].Value03;
                    }
                    if (AvatarHelper.Instance.RaidFreeTicket >= num)
                    {
                        Message2ButtonManager.Instance.Init(UIMissionElement.RaidTicketInfo, UIMissionElement.RaidTicketTitle, new OnClickEvt(this.RaidTicketConfirm), new object[]
                        {
                            string.Empty
                        });
                    }
                    else
                    {
                        Message2ButtonManager.Instance.Init((this._curInfo.TeamData == null) ? UIMissionElement.AutoPartyInfoNoTeam : UIMissionElement.AutoPartyInfoTeam, UIMissionElement.AutoPartyTitle, new OnClickEvt(this.OnSelectNonAutoParty), new object[]
                        {
                            string.Empty
                        });
                    }
                }
                else
                {
                    Message2ButtonManager.Instance.Init((this._curInfo.TeamData == null) ? UIMissionElement.AutoPartyInfoNoTeam : UIMissionElement.AutoPartyInfoTeam, UIMissionElement.AutoPartyTitle, new OnClickEvt(this.OnSelectNonAutoParty), new object[]
                    {
                        string.Empty
                    });
                }
            }
            else if (!string.IsNullOrEmpty(this._curInfo.TeamData.AppName) && SceneMain.Data.ContainsKey(this._curInfo.TeamData.SceneMainID))
            {
                this.SetPartySetting(2);
            }
            else
            {
                Message2ButtonManager.Instance.Init("870", "165", new OnClickEvt(this.IsStartQuestImmediately), new object[]
                {
                    string.Empty
                });
            }
        }

        /// <summary>
        /// Only the first call before a close does anything. It hides other UI with UIVisiable(0,
        /// false), shows the frame with both lists hidden, sets the title, and then lets the group
        /// opener build the chapter list.
        /// </summary>
        public void Open(MissionGroupIndex type)
        {
            if (!this._isOpen)
            {
                UICamera.eventHandler.allowMultiTouch = true;
                UserInputManager.Instance.UIEvent.UIVisiable(0, false, "UIMissionElement.Open");
                BusinessMenu.SetOpen();
                this.SetAllVisible(true);
                this.SetSubPanelInvisible();
                this.TitleLabel.text = Localization.Get(UIMissionElement.TitleLocalize[(int)type]);
                this._isOpenTalker = true;
                this._isOpen = true;
                this.CallSpecfictBusinessOpenAction(type);
            }
        }

        /// <summary>
        /// Acts only in Chapter state. The button's name is the chapter ID set in AddButton, so
        /// int.Parse throws FormatException on any other name.
        /// </summary>
        public void ClickSlot(GameObject btn)
        {
            if (this._state == MissionState.Chapter)
            {
                this._chapterID = int.Parse(btn.name);
                this.OpenQuestMenu(this._group);
            }
        }

        /// <summary>
        /// Selects or deselects a quest. The clicked button's grandparent is the list entry, named
        /// with the SceneMain ID by AddButton. The ID is checked through SceneMain, SceneOrderSet,
        /// SceneGroup and MissionElement; a failed lookup logs and returns with NextMapID already
        /// set and _state unchanged.
        /// </summary>
        public void ClickCheckedQuestBtn(GameObject btn)
        {
            if (this._prevTweenBtn != null)
            {
                // A second click on the selected button reverses the selection: the table returns
                // to its position, the confirm button hides, NextMapID becomes -1 and the state
                // goes back to Quest.
                if (this._prevTweenBtn == btn.GetComponent<UIPlayTween>())
                {
                    this.Quest.ReturnPosition(btn.transform.parent.parent);
                    this.QuestCheckedBtn.SetActive(false);
                    SceneSwitcher.Instance.NextMapID = -1;
                    this._state = MissionState.Quest;
                    this._prevTweenBtn = null;
                    return;
                }
                // A different button was selected before, so its tween is reversed before the new
                // one is taken.
                this._prevTweenBtn.Play(false);
                this._prevTweenBtn = null;
            }
            SceneSwitcher.Instance.NextMapID = int.Parse(btn.transform.parent.parent.name);
            if (!global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data.ContainsKey(SceneSwitcher.Instance.NextMapID))
            {
                UnityEngine.Debug.LogError("[UIMissionElement.ClickCheckedQuestBtn] invalid SceneOrderID in SceneOrderSet. SceneOrderID: " + SceneSwitcher.Instance.NextMapID);
                return;
            }
            global::OBDATEC.Common.SceneMain sceneMain = global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data[SceneSwitcher.Instance.NextMapID];
            if (!global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneOrderSet>.Data.ContainsKey(sceneMain.ID))
            {
                UnityEngine.Debug.LogError(string.Concat(new object[]
                {
                    "[UIMissionElement.ClickCheckedQuestBtn] invalid SceneMainID in SceneOrderSet. SceneMainID: ",
                    sceneMain.ID,
                    ", SceneOrderID: ",
                    SceneSwitcher.Instance.NextMapID
                }));
                return;
            }
            global::OBDATEC.Common.SceneOrderSet sceneOrderSet = global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneOrderSet>.Data[sceneMain.ID];
            // Uses the last level group of the order set; an empty LevelGroups list throws
            // ArgumentOutOfRangeException.
            int sceneGroupID = sceneOrderSet.LevelGroups[sceneOrderSet.LevelGroups.Count - 1];
            if (!global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneGroup>.Data.ContainsKey(sceneGroupID))
            {
                UnityEngine.Debug.LogError(string.Concat(new object[]
                {
                    "[UIMissionElement.ClickCheckedQuestBtn] invalid SceneGroupID in SceneGroup. SceneGroupID: ",
                    sceneGroupID,
                    ", SceneMainID: ",
                    sceneMain.ID,
                    " SceneOrderID: ",
                    SceneSwitcher.Instance.NextMapID
                }));
                return;
            }
            global::OBDATEC.Common.SceneGroup sceneGroup = global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneGroup>.Data[sceneGroupID];
            // Takes the MissionElementID of the last random sample; an empty sample list throws
            // ArgumentOutOfRangeException.
            int missionElementID = sceneGroup.RandomDataSamples[sceneGroup.RandomDataSamples.Count - 1].MissionElementID;
            if (!global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.MissionElement>.Data.ContainsKey(missionElementID))
            {
                UnityEngine.Debug.LogError(string.Concat(new object[]
                {
                    "[UIMissionElement.ClickCheckedQuestBtn] invalid MissionElementID in MissionElement. MissionElementID: ",
                    missionElementID,
                    ", SceneGroupID: ",
                    sceneGroupID,
                    ", SceneMainID: ",
                    sceneMain.ID,
                    " SceneOrderID: ",
                    SceneSwitcher.Instance.NextMapID
                }));
                return;
            }
            global::OBDATEC.Common.MissionElement missionElement = global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.MissionElement>.Data[missionElementID];
            // All lookups succeeded, so the confirm button appears and OnConfirmBtn will act in
            // CheckedPlay.
            this.QuestCheckedBtn.SetActive(true);
            this._state = MissionState.CheckedPlay;
            AbilityDisplayerPlus abilityDisplayer = btn.transform.parent.parent.GetComponent<AbilityDisplayerPlus>();
            string[] args;
            // Both arrays follow the InfoText order LV, AP, Goal, Desc. A world boss shows the
            // literal "Time:Time" and blank LV and AP slots.
            if (this.IsWorldBoss(sceneMain))
            {
                args = new string[]
                {
                    "Time:Time",
                    string.Empty,
                    string.Empty,
                    Localization.Get(sceneMain.MissionDesc)
                };
            }
            else
            {
                // Builds labels such as the LV text, a colon and RecommendedLV, for example ":30"
                // after the label for level 30, then the AP text with the AP cost for this scene.
                args = new string[]
                {
                    Localization.Get(UIMissionElement.InfoText[0]) + ":" + sceneMain.RecommendedLV,
                    Localization.Get(UIMissionElement.InfoText[1]) + ":" + MainPlayerInfoComponent.Current.PlayerInfo.GetConsumeAP(sceneMain.ID),
                    string.Empty,
                    Localization.Get(sceneMain.MissionDesc)
                };
            }
            if (abilityDisplayer != null)
            {
                abilityDisplayer.Show(args);
            }
            UICarryoutReward carryoutReward = btn.transform.parent.parent.GetComponent<UICarryoutReward>();
            if (carryoutReward != null)
            {
                carryoutReward.SetUpReward(SceneSwitcher.Instance.NextMapID);
            }
            // The icon starts as AP and becomes the raid ticket sprite only for a world boss whose
            // AP and APFirstTime are both 0.
            if (this.BtnCurrencyIcon != null)
            {
                this.BtnCurrencyIcon.spriteName = UIMissionElement.spriteNameAP;
                if (this.IsWorldBoss(sceneMain) && sceneMain.AP == 0 && sceneMain.APFirstTime == 0)
                {
                    this.BtnCurrencyIcon.spriteName = UIMissionElement.spriteNameRaidTicket;
                }
            }
            // The free label stays hidden until setRaidConfirmBtn sees a count below the free-play
            // limit.
            if (this.BtnCurrencyFreeLabel != null)
            {
                this.BtnCurrencyFreeLabel.gameObject.SetActive(false);
            }
            if (this.APCostLabel != null)
            {
                // Shows the AP cost first; the world-boss branch below replaces it with the owned
                // ticket count.
                this.APCostLabel.text = MainPlayerInfoComponent.Current.PlayerInfo.GetConsumeAP(sceneMain.ID).ToString();
                // -1 marks the free-play count as unknown until the RPC below answers.
                // setRaidConfirmBtn ignores negative values, so the button keeps the ticket count
                // meanwhile. For a quest that is not a world boss, no RPC is sent and the value
                // stays -1. The polling Update is told too, so that an answer equal to the last
                // one (within the frame) still refreshes the label.
                AvatarHelper.Instance.RaidFreeTicket = -1;
                this._raidFreePlayCounterCache = -1;
                // A world boss with no AP cost shows how many ticket items the player owns
                // (LargeRaid Value02, or 20009005 without it) and asks the server for the
                // free-play count of NextMapID; Update picks up the answer.
                if (this.IsWorldBoss(sceneMain) && sceneMain.AP == 0 && sceneMain.APFirstTime == 0)
                {
                    int itemID = 20009005;
                    if (global::OBDATEC.Common.BaseData<string, global::OBDATEC.Common.Constant>.Data.ContainsKey("LargeRaid"))
                    {
                        itemID = global::OBDATEC.Common.BaseData<string, global::OBDATEC.Common.Constant>.Data["LargeRaid"].Value02;
                    }
                    this.APCostLabel.text = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(itemID, ItemFilterType.All).ToString();
                    MainPlayerInfoComponent.Current.PlayerInfo.SendRPCGetRaidBossFreeTicket(SceneSwitcher.Instance.NextMapID);
                }
            }
            // Remembers the tween for the toggle logic above and scrolls the table to the selected
            // entry.
            this._prevTweenBtn = btn.GetComponent<UIPlayTween>();
            this.Quest.SetPosition(btn.transform.parent.parent);
        }

        /// <summary>
        /// Called when the close tween ends. If SetPartySetting started that close, the quest for
        /// NextMapID is sent with the stored party type and no match ID; OnCloseFinished then
        /// destroys the panel because _isOpen is already false.
        /// </summary>
        public void OnTweenersFinished()
        {
            if (this._isAddOnFinishedEvent)
            {
                this.AcceptQuest(SceneSwitcher.Instance.NextMapID, this._partyType, string.Empty, true);
            }
            this.OnCloseFinished();
        }

        /// <summary>
        /// One-time setup, guarded by _startFlag and reachable from Unity, the Click* handlers and
        /// OnSpawned. SetPlayerInfo runs before RefreshAP because RefreshAP needs _curInfo, and
        /// SetActionDict must run before any Open dispatches through the dictionaries.
        /// </summary>
        protected virtual void Start()
        {
            if (this._startFlag)
            {
                this._startFlag = false;
                this.Element = new GameObject[base.transform.childCount];
                for (int i = 0; i < base.transform.childCount; i++)
                {
                    this.Element[i] = base.transform.GetChild(i).gameObject;
                }
                if (this._curCanCreateQuestList == null)
                {
                    this._curCanCreateQuestList = new System.Collections.Generic.List<int>();
                }
                this._curCanCreateQuestList.Clear();
                // These subscriptions are removed in OnDisable and added again in OnEnable after
                // the first Start.
                UserInputManager.Instance.UIEvent.AddUIVisiableEvent(new System.Action<int, bool, string>(this.OnUIVisiable));
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnAPUpdated += new System.Action(this.RefreshAP);
                this.SetPlayerInfo();
                this.RefreshAP();
                this.SetActionDict();
                this.SetAllVisible(false);
                this._isOpen = false;
            }
        }

        /// <summary>
        /// Virtual hook for derived classes; it does nothing here.
        /// </summary>
        protected virtual void OnDestroy()
        {
        }

        /// <summary>
        /// Builds the chapter grid for a group. A team member who is not the captain gets message 6
        /// if the team's scene is unknown, or message 4 or 5 (5 for a raid boss scene) if the team
        /// has no AppName. With an AppName and a matching group, the quest menu opens and the
        /// chapter build still follows.
        /// </summary>
        protected void OpenChapterMenu(MissionGroupIndex type)
        {
            this._state = MissionState.Chapter;
            this.SetAllVisible(true);
            this.Chapter.Grid.gameObject.SetActive(true);
            this.Chapter.ClearButton();
            if (this._curInfo.TeamData != null)
            {
                if (this._curInfo.TeamData.CaptainName.CompareTo(this._curInfo.PlayerName) != 0 && !SceneMain.Data.ContainsKey(this._curInfo.TeamData.SceneMainID))
                {
                    this.ChapterInfo.text = Localization.Get(UIMissionElement.ChapterInfoLocalization[6]);
                    return;
                }
                if (this._curInfo.TeamData.CaptainName.CompareTo(this._curInfo.PlayerName) != 0 && SceneMain.Data.ContainsKey(this._curInfo.TeamData.SceneMainID))
                {
                    SceneMain sceneMain = SceneMain.Data[this._curInfo.TeamData.SceneMainID];
                    if (!string.IsNullOrEmpty(this._curInfo.TeamData.AppName))
                    {
                        if (sceneMain.MissionGroup == (int)type)
                        {
                            this.OpenQuestMenu(type);
                        }
                    }
                    else
                    {
                        this.ChapterInfo.text = Localization.Get(UIMissionElement.ChapterInfoLocalization[(sceneMain.MissionGroup != (int)MissionGroupIndex.RadiBoss) ? 4 : 5]);
                        return;
                    }
                }
            }
            // Two passes put every playable chapter before the non-playable ones, since the first
            // pass adds only Success chapters and the second only CannotRepeat chapters.
            if (SceneMain.SceneGroupTypes.ContainsKey((int)type))
            {
                this.ChapterPlayableSlotAddButton((int)type, this._curInfo, true);
                this.ChapterPlayableSlotAddButton((int)type, this._curInfo, false);
            }
            this.Chapter.Reposition();
            // Counts the grid's children after building, so an empty grid shows the group's
            // message instead.
            this.EmptyScrollViewDisplay(this.Chapter.Grid.transform.childCount, type);
        }

        /// <summary>
        /// Starts a quest. If the guide has a pending scene (nonzero) and this scene is not it, a
        /// system message is shown and, when isVisible, the blocking panel and task menu close.
        /// Data[sceneID] throws KeyNotFoundException for an unknown scene.
        /// </summary>
        protected void AcceptQuest(int sceneID, int isAutoParty, string partyID = "", bool isVisible = true)
        {
            global::OBDATEC.Common.SceneMain main = global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data[sceneID];
            if (main.ID != AvatarHelper.Instance.NextGuideSceneGroupID && AvatarHelper.Instance.NextGuideSceneGroupID != 0)
            {
                MessageManager.Instance.SendMessage(SystemMessageType.NotAbleToQuest, null);
                if (isVisible)
                {
                    this._isOpenTalker = false;
                    BlockingPanel.Instance.TurnOff(BlockingPanel.BlockingType.UIAllTaskMenuController);
                    UIAllTaskMenuController.Instance.OnClose();
                }
                return;
            }
            PlayerInfo info = MainPlayerInfoComponent.Current.Info as PlayerInfo;
            info.CloseTalkQuestUI();
            PlayedListUtility.AddSceneToPlayedList(sceneID, string.Empty);
            // The RPC is sent only while MissionElementID is -1, so the JSON always carries -1
            // there; otherwise a warning is shown and nothing is sent.
            if (AvatarHelper.Instance.MissionElementID == -1)
            {
                JsonData jsonData = new JsonData();
                jsonData["SceneMainID"] = sceneID;
                jsonData["IsAutoParty"] = isAutoParty;
                jsonData["MatchID"] = partyID;
                jsonData["MissionElementID"] = AvatarHelper.Instance.MissionElementID;
                this._curInfo.SendRPCQuest(new long[]
                {
                    7L
                }, jsonData.ToJson());
            }
            else
            {
                UIWarningInfo.Instance.Show("SYS000355", "188", null, null);
            }
            if (isVisible)
            {
                UIAllTaskMenuController.Instance.OnClose();
            }
        }

        /// <summary>
        /// Uses the as-cast, so an Info that is not a PlayerInfo leaves _curInfo null without
        /// logging.
        /// </summary>
        protected void SetPlayerInfo()
        {
            if (MainPlayerInfoComponent.Current == null || MainPlayerInfoComponent.Current.Info == null)
            {
                CommonLogger.Error("[UIMissionElement.SetPlayerInfo] MainPlayerInfoComponent Current is null");
                return;
            }
            this._curInfo = (MainPlayerInfoComponent.Current.Info as PlayerInfo);
        }

        /// <summary>
        /// Unity calls OnEnable before the first Start, and Start subscribes on its own, so the
        /// _startFlag test keeps the first enable from adding the handlers twice.
        /// </summary>
        private void OnEnable()
        {
            if (!this._startFlag)
            {
                UserInputManager.Instance.UIEvent.AddUIVisiableEvent(new System.Action<int, bool, string>(this.OnUIVisiable));
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnAPUpdated += new System.Action(this.RefreshAP);
            }
        }

        /// <summary>
        /// Skips unsubscribing when the input manager no longer exists. The new delegate instances
        /// still remove the earlier ones because delegates with the same target and method compare
        /// equal. _isOpen is reset so the next Open runs its setup.
        /// </summary>
        private void OnDisable()
        {
            if (UserInputManager.IsExistInstance)
            {
                UserInputManager.Instance.UIEvent.RemoveUIVisiableEvent(new System.Action<int, bool, string>(this.OnUIVisiable));
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnAPUpdated -= new System.Action(this.RefreshAP);
            }
            this._isOpen = false;
        }

        /// <summary>
        /// Polls the free-play count each frame. The cache starts at -2, which RaidFreeTicket does
        /// not hold after ClickCheckedQuestBtn sets it to -1, so the first frame always calls
        /// setRaidConfirmBtn.
        /// </summary>
        private void Update()
        {
            if (this._raidFreePlayCounterCache != AvatarHelper.Instance.RaidFreeTicket)
            {
                this.setRaidConfirmBtn(AvatarHelper.Instance.RaidFreeTicket);
                this._raidFreePlayCounterCache = AvatarHelper.Instance.RaidFreeTicket;
            }
        }

        private int _raidFreePlayCounterCache = -2;

        /// <summary>
        /// Negative counts are ignored. At or above the limit (3 unless LargeRaid gives Value03)
        /// the label shows the owned ticket count. Below it the free label is shown with remaining
        /// over limit, for example limit 3 and count 1 gives "2/3". Both branches set the ticket
        /// sprite.
        /// </summary>
        private void setRaidConfirmBtn(int freePlayCounter)
        {
            if (freePlayCounter >= 0)
            {
                int num = 3;
                if (global::OBDATEC.Common.BaseData<string, global::OBDATEC.Common.Constant>.Data.ContainsKey("LargeRaid"))
                {
                    num = global::OBDATEC.Common.BaseData<string, global::OBDATEC.Common.Constant>.Data["LargeRaid"].Value03;
                }
                if (freePlayCounter >= num)
                {
                    if (this.BtnCurrencyIcon != null)
                    {
                        this.BtnCurrencyIcon.spriteName = UIMissionElement.spriteNameRaidTicket;
                    }
                    if (this.BtnCurrencyFreeLabel != null)
                    {
                        this.BtnCurrencyFreeLabel.gameObject.SetActive(false);
                    }
                    if (this.APCostLabel != null)
                    {
                        int itemID = 20009005;
                        if (global::OBDATEC.Common.BaseData<string, global::OBDATEC.Common.Constant>.Data.ContainsKey("LargeRaid"))
                        {
                            itemID = global::OBDATEC.Common.BaseData<string, global::OBDATEC.Common.Constant>.Data["LargeRaid"].Value02;
                        }
                        this.APCostLabel.text = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(itemID, ItemFilterType.All).ToString();
                    }
                }
                else
                {
                    if (this.BtnCurrencyIcon != null)
                    {
                        this.BtnCurrencyIcon.spriteName = UIMissionElement.spriteNameRaidTicket;
                    }
                    if (this.BtnCurrencyFreeLabel != null)
                    {
                        this.BtnCurrencyFreeLabel.gameObject.SetActive(true);
                    }
                    if (this.APCostLabel != null)
                    {
                        this.APCostLabel.text = (num - freePlayCounter).ToString() + "/" + num;
                    }
                }
            }
        }

        /// <summary>
        /// A scene counts as a world boss when its QuestBehavior equals 7; the free-ticket logic
        /// keys on this.
        /// </summary>
        private bool IsWorldBoss(global::OBDATEC.Common.SceneMain main)
        {
            return main.QuestBehavior == 7;
        }

        /// <summary>
        /// Routes to Start, which does nothing after its first run.
        /// </summary>
        private void OnSpawned()
        {
            this.Start();
        }

        /// <summary>
        /// Routes to OnDisable, so the event handlers are removed and _isOpen resets.
        /// </summary>
        private void OnDespawned()
        {
            this.OnDisable();
        }

        /// <summary>
        /// Reacts only to visibility events of type 1 and only when the value changes; showing
        /// reopens _group, and hiding closes the panel.
        /// </summary>
        private void OnUIVisiable(int type, bool isVisible, string callerName)
        {
            if (type == 1 && this._isVisible != isVisible)
            {
                this._isVisible = isVisible;
                if (this._isVisible)
                {
                    this.Open(this._group);
                }
                else
                {
                    this.OnClose();
                }
            }
        }

        /// <summary>
        /// Coroutine that waits for the TrainingRank prefab to load under "UI Root" and hands it to
        /// TrainingRankAsyncCallback.
        /// </summary>
        private System.Collections.IEnumerator TrainingRankAsync()
        {
            yield return base.StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(base.gameObject, new ResourceManager.GameObjectCallback(this.TrainingRankAsyncCallback), "ResourcesAB/CommonUINew/TrainingRank", "UI Root", true));
            yield break;
        }

        /// <summary>
        /// A null load leaves BusinessMenu untouched. Otherwise the menu is opened and
        /// BusinessMenu.Close is attached to its closed event.
        /// </summary>
        private void TrainingRankAsyncCallback(GameObject downloadedGameObject, System.Collections.Generic.List<object> paraObj)
        {
            if (downloadedGameObject != null)
            {
                BusinessMenu.MenuObject = downloadedGameObject;
                BusinessMenu.IsInPool = false;
                BusinessMenu.MenuObject.GetComponent<UIMgrMenu>().Open();
                BusinessMenu.MenuObject.GetComponent<UIMgrMenu>().OnMenuClosed += new UIMgrMenu.OnMenuClosedEvent(BusinessMenu.Close);
                BusinessMenu.SetOpen();
            }
        }

        /// <summary>
        /// From a raid boss list the return button closes the panel; from any other group it
        /// rebuilds the chapter menu.
        /// </summary>
        private void OnReturnBtnMissionStateQuest()
        {
            if (this._group == MissionGroupIndex.RadiBoss)
            {
                this.OnClose();
                return;
            }
            this.CallSpecfictBusinessOpenAction(this._group);
        }

        /// <summary>
        /// Reverses the selected button's tween. A team member who is not the captain starts a
        /// close, yet the chapter menu is rebuilt right after in both cases.
        /// </summary>
        private void OnReturnBtnMissionStateCheckedPlay()
        {

            if (this._prevTweenBtn != null)
            {
                this._prevTweenBtn.Play(false);
                this._prevTweenBtn = null;
            }
            if (this._curInfo != null && this._curInfo.TeamData != null && this._curInfo.TeamData.CaptainName.CompareTo(this._curInfo.PlayerName) != 0)
            {
                this.OnClose();
            }
            this.QuestCheckedBtn.SetActive(false);
            this.CallSpecfictBusinessOpenAction(this._group);
        }

        /// <summary>
        /// Runs when a chapter has a Success scene. Only the playable pass adds its button, named
        /// with the chapter ID that ClickSlot parses and labelled "CH" plus the ID, with a new tag
        /// when the chapter holds an unplayed creatable scene.
        /// </summary>
        private void OnChapterPlayableSlotAddButtonQuestResultSuccess(bool isPlayable, int chapter, int type, int questID)
        {
            if (isPlayable)
            {
                this.SetPlayerCanCreateQuestList(type, chapter);
                GameObject chapterButton = this.Chapter.AddButton(this.ChapterPlayableSlot, new UIEventListener.VoidDelegate(this.ClickSlot), chapter.ToString(), "CH" + chapter.ToString());
                UIObjectController objectController = chapterButton.GetComponent<UIObjectController>();
                if (objectController != null)
                {
                    objectController.ShowNewTag((this.CheckNewQuestInChapter(chapter, type, (int)this._raidType)) ? true : false);
                }
            }
        }

        private void OnChapterPlayableSlotAddButtonQuestResultCannotRepeat()
        {
        }

        private void OnChapterPlayableSlotAddButtonQuestResultRaidNotStart()
        {
        }

        /// <summary>
        /// Builder for Success results, active only in the playable pass. Unknown scene IDs are
        /// skipped. Raid boss scenes use AddRaidButton and set up their RaidMissionBtnController;
        /// the others show the LV line. The button name is the scene ID that ClickCheckedQuestBtn
        /// parses back.
        /// </summary>
        private void AddPlayableButton(bool isPlayable, int sceneMainID)
        {
            if (isPlayable)
            {
                if (!global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data.ContainsKey(sceneMainID))
                {
                    return;
                }
                // A scene counts as new until it appears in the player's played list.
                bool isNew = !this.CheckSceneInPlayedList(sceneMainID);
                GameObject button = null;
                int missionGroup = global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data[sceneMainID].MissionGroup;
                if (missionGroup != (int)MissionGroupIndex.RadiBoss)
                {
                    button = this.Quest.AddButton(this.StoryPlayableCarrout, new UIEventListener.VoidDelegate(this.ClickCheckedQuestBtn), sceneMainID.ToString(), global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data[sceneMainID].Name, Localization.Get(UIMissionElement.InfoText[0]) + ":" + global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data[sceneMainID].RecommendedLV);
                }
                else
                {
                    button = this.Quest.AddRaidButton(this.StoryPlayableCarrout, new UIEventListener.VoidDelegate(this.ClickCheckedQuestBtn), sceneMainID.ToString(), global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data[sceneMainID].Name, sceneMainID);
                    if (button.GetComponent<RaidMissionBtnController>() != null)
                    {
                        RaidMissionBtnController raidButton = button.GetComponent<RaidMissionBtnController>();
                        raidButton.SetupAllInfo(sceneMainID);
                        raidButton.SceneMainID = sceneMainID;
                    }
                }
                UIObjectController objectController = button.GetComponent<UIObjectController>();
                objectController.ShowNewTag(isNew);
                // Remembers the button of the guide's next scene so OpenQuestMenu can scroll to
                // it.
                if (this.IsNextMission(sceneMainID))
                {
                    this._nextMissionObj = button;
                }
            }
        }

        /// <summary>
        /// Builder for CannotRepeat results, active only in the non-playable pass; the button gets
        /// no click handler.
        /// </summary>
        private void AddNonPlayableButton(bool isPlayable, int sceneMainID)
        {
            if (!isPlayable)
            {
                this.Quest.AddButton(this.StoryNonePlayableCarrout, null, sceneMainID.ToString(), global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data[sceneMainID].Name);
            }
        }

        /// <summary>
        /// Appends the scene and rewrites the whole list as IDs each followed by a comma, for
        /// example [101, 102] plus 103 gives "101,102,103,". With no cached entry it loads the
        /// stored list and calls itself once; the entry now exists, so the second call takes the
        /// first branch. Duplicates are not checked.
        /// </summary>
        private void AddSceneToPlayedList(int sceneID)
        {
            System.Collections.Generic.List<int> playedScenes;
            this._playedList.TryGetValue(this._curInfo.PlayerName, out playedScenes);
            if (playedScenes != null)
            {
                string saved = string.Empty;
                playedScenes.Add(sceneID);
                for (int i = 0; i < playedScenes.Count; i++)
                {
                    saved = saved + playedScenes[i].ToString() + ",";
                }
                PlayerPrefs.SetString(this.GetQueryName(), saved);
                return;
            }
            this.CheckPlayedListDataThenExecuteAction(new System.Collections.Generic.List<int>());
            this.AddSceneToPlayedList(sceneID);
        }

        /// <summary>
        /// Clears the entire cache, then adds the current player's entry, empty when nothing is
        /// stored and parsed from PlayerPrefs otherwise.
        /// </summary>
        private void CheckPlayedListDataThenExecuteAction(System.Collections.Generic.List<int> sceneIDList)
        {
            this._playedList.Clear();
            if (string.IsNullOrEmpty(this.GetPlayedListData()))
            {
                this._playedList.Add(this._curInfo.PlayerName, sceneIDList);
            }
            else
            {
                this.SetPlayedList(this.GetPlayedListData(), sceneIDList);
            }
        }

        /// <summary>
        /// RemoveEmptyEntries drops the trailing comma that AddSceneToPlayedList writes. A
        /// non-numeric entry makes int.Parse throw, and Add relies on the caller having cleared the
        /// cache.
        /// </summary>
        private void SetPlayedList(string playedList, System.Collections.Generic.List<int> sceneIDList)
        {
            string[] entries = playedList.Split(new string[]
            {
                ","
            }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < entries.Length; i++)
            {
                sceneIDList.Add(int.Parse(entries[i]));
            }
            this._playedList.Add(this._curInfo.PlayerName, sceneIDList);
        }

        private bool IsNextMission(int sceneID)
        {
            return sceneID == AvatarHelper.Instance.NextGuideSceneGroupID;
        }

        /// <summary>
        /// Answers from the cache when the player's entry is loaded. Otherwise it loads; with no
        /// stored data it returns false, and with stored data the recursive call finds the entry
        /// just loaded.
        /// </summary>
        private bool CheckSceneInPlayedList(int sceneID)
        {
            System.Collections.Generic.List<int> playedScenes;
            this._playedList.TryGetValue(this._curInfo.PlayerName, out playedScenes);
            if (playedScenes != null)
            {
                return playedScenes.Contains(sceneID) ? true : false;
            }
            this.CheckPlayedListDataThenExecuteAction(new System.Collections.Generic.List<int>());
            return string.IsNullOrEmpty(this.GetPlayedListData()) ? false : this.CheckSceneInPlayedList(sceneID);
        }

        private string GetPlayedListData()
        {
            string @string = PlayerPrefs.GetString(this.GetQueryName());
            return @string;
        }

        /// <summary>
        /// Key is the player name plus the suffix, for example "P1" gives "P1_PlayedList".
        /// </summary>
        private string GetQueryName()
        {
            return this._curInfo.PlayerName + UIMissionElement._playedPrefsName;
        }

        /// <summary>
        /// Resets the group, chapter, visibility flag and creatable list, and needs Start to have
        /// created that list. If the character is already on a mission of another group, it shows
        /// key "679" in Chapter state and builds nothing. Otherwise it records a state entry whose
        /// action closes without reopening the task menu, then builds the chapter menu.
        /// </summary>
        private void SetOpen(bool isVisible, MissionGroupIndex group)
        {
            this._group = group;
            this._chapterID = 0;
            this._isVisible = isVisible;
            this._curCanCreateQuestList.Clear();
            this.SetAllVisible(isVisible);
            this.SetSubPanelInvisible();
            this.QuestReturnBtn.SetActive(true);
            if (this is UIMissionPartyController)
            {
                (this as UIMissionPartyController).SetMissionUIPage();
            }
            if (AvatarHelper.Instance.MissionSceneMainID != -1)
            {
                int missionSceneMainID = AvatarHelper.Instance.MissionSceneMainID;
                if (!SceneMain.Data.ContainsKey(missionSceneMainID))
                {
                    CommonLogger.Error("[UIMissionElement.SetOpen] SceneMain not contain key [" + missionSceneMainID + "]");
                    return;
                }
                global::OBDATEC.Common.SceneMain sceneMain = SceneMain.Data[missionSceneMainID];
                if ((int)group != sceneMain.MissionGroup)
                {
                    this._state = MissionState.Chapter;
                    this.ChapterInfo.text = Localization.Get("679");
                    this.SetAllVisible(true);
                    return;
                }
            }

            Action action = delegate
            {
                this._isOpenTalker = false;
                this.OnClose();
            };
            UIStateRecorder.Instance.Add(new UIStateRecord(this.gameObject.name, action));
            this.OpenChapterMenu(group);
        }

        /// <summary>
        /// Safe to call again, since both dictionaries are cleared and refilled. No opener is
        /// registered for Total, so dispatching that group only logs an error.
        /// </summary>
        private void SetActionDict()
        {
            if (this._groupTypeIndexToActionDict == null)
            {
                this._groupTypeIndexToActionDict = new Dictionary<MissionGroupIndex, Action>();
            }
            if (this._actionDictionary == null)
            {
                this._actionDictionary = new Dictionary<CreateQuestResult, Action<bool, int>>();
            }
            this._groupTypeIndexToActionDict.Clear();
            this._groupTypeIndexToActionDict.Add(MissionGroupIndex.RaidDaily, new Action(this.OpenDaily));
            this._groupTypeIndexToActionDict.Add(MissionGroupIndex.RadiBoss, new Action(this.OpenRaid));
            this._groupTypeIndexToActionDict.Add(MissionGroupIndex.Train, new Action(this.OpenTrain));
            this._groupTypeIndexToActionDict.Add(MissionGroupIndex.Detect, new Action(this.OpenDetect));
            this._groupTypeIndexToActionDict.Add(MissionGroupIndex.SubEvent, new Action(this.OnCommonQuestBtn));
            this._groupTypeIndexToActionDict.Add(MissionGroupIndex.MainEvent, new Action(this.OnMainQuestBtn));
            this._groupTypeIndexToActionDict.Add(MissionGroupIndex.Anomaly, new Action(this.OpenBranch));
            this._groupTypeIndexToActionDict.Add(MissionGroupIndex.BossRush, new Action(this.OpenBossRush));
            this._actionDictionary.Clear();
            this._actionDictionary.Add(CreateQuestResult.Success, new Action<bool, int>(this.AddPlayableButton));
            this._actionDictionary.Add(CreateQuestResult.CannotRepeat, new Action<bool, int>(this.AddNonPlayableButton));
        }

        /// <summary>
        /// A group without an entry logs an error and leaves the panel as it is.
        /// </summary>
        private void CallSpecfictBusinessOpenAction(MissionGroupIndex type)
        {
            if (!this._groupTypeIndexToActionDict.ContainsKey(type))
            {
                CommonLogger.Error("[UIMissionElement.CallSpecfictAction] _groupTypeIndexToActionDict not contain key [" + type.ToString() + "]");
                return;
            }
            this._groupTypeIndexToActionDict[type].Invoke();
        }

        /// <summary>
        /// Results without a builder (anything but Success and CannotRepeat) add no button.
        /// </summary>
        private void ActionByResult(CreateQuestResult result, bool isPlayable, int sceneMainID)
        {
            if (!this._actionDictionary.ContainsKey(result))
            {
                return;
            }
            this._actionDictionary[result].Invoke(isPlayable, sceneMainID);
        }

        /// <summary>
        /// Lists the group's chapters; OpenChapterMenu checks that the group key exists first. For
        /// group values 1, 4 and 6, chapters with a new quest come first, then ascending ID: x = 3
        /// new and y = 1 not new gives 3 - 1 - 100000 = -99998, so 3 goes before 1.
        /// </summary>
        private void ChapterPlayableSlotAddButton(int type, PlayerInfo info, bool isPlayable)
        {
            System.Collections.Generic.List<int> chapterIDs = new System.Collections.Generic.List<int>(global::OBDATEC.Common.SceneMain.SceneGroupTypes[type].Keys);
            if (type == 1 || type == 6 || type == 4)
            {
                chapterIDs.Sort(delegate (int x, int y)
                {
                    int xNew = this.CheckNewQuestInChapter(x, type, (int)this._raidType) ? 1 : 0;
                    int yNew = this.CheckNewQuestInChapter(y, type, (int)this._raidType) ? 1 : 0;
                    int weight = (xNew > yNew) ? 100000 : ((xNew < yNew) ? -100000 : 0);
                    return x - y - weight;
                });
            }
            for (int j = 0; j < chapterIDs.Count; j++)
            {
                // Ends true when a CannotRepeat result was seen and no Success followed, which is
                // the condition for a grey chapter button in the non-playable pass.
                bool cannotRepeat = false;
                int chapter = chapterIDs[j];
                foreach (int current in global::OBDATEC.Common.SceneMain.SceneGroupTypes[type][chapterIDs[j]])
                {
                    CreateQuestResult createQuestResult = info.CanCreateQuest(current, (int)this._raidType);
                    switch (createQuestResult)
                    {
                        case CreateQuestResult.Success:
                            cannotRepeat = false;
                            this.OnChapterPlayableSlotAddButtonQuestResultSuccess(isPlayable, chapter, type, current);
                            break;
                        case CreateQuestResult.CannotRepeat:
                            cannotRepeat = true;
                            this.OnChapterPlayableSlotAddButtonQuestResultCannotRepeat();
                            break;
                        case CreateQuestResult.RaidNotStart:
                            this.OnChapterPlayableSlotAddButtonQuestResultRaidNotStart();
                            break;
                    }
                    // CannotRepeat and RaidNotStart move on to the chapter's next scene; Success
                    // or any other result stops the scan, so a chapter gets at most one playable
                    // button.
                    if (createQuestResult != CreateQuestResult.CannotRepeat)
                    {
                        if (createQuestResult != CreateQuestResult.RaidNotStart)
                        {
                            break;
                        }
                    }
                }
                if (cannotRepeat && !isPlayable)
                {
                    this.Chapter.AddButton(this.ChapterNonePlayableSlot, null, chapter.ToString(), "CH" + chapter.ToString());
                }
            }
        }

        /// <summary>
        /// Lists the scenes of _chapterID, which OpenQuestMenu checks exists. Group values 1, 4 and
        /// 6 sort unplayed scenes first; others sort by Order. Each known scene's CanCreateQuest
        /// result picks its builder through ActionByResult.
        /// </summary>
        private void PlayableCarryoutAddButton(int type, PlayerInfo info, bool isPlayable)
        {
            global::OBDATEC.Common.SceneMain.SceneGroupType sceneGroupType = global::OBDATEC.Common.SceneMain.SceneGroupTypes[type];
            System.Collections.Generic.List<int> sceneIDs = new System.Collections.Generic.List<int>(sceneGroupType[this._chapterID]);
            if (type == 1 || type == 6 || type == 4)
            {
                sceneIDs.Sort(new Comparison<int>(this._storyPlayableNewFirstSort));
            }
            else
            {
                sceneIDs.Sort(new Comparison<int>(this._storyPlayableSort));
            }
            for (int i = 0; i < sceneIDs.Count; i++)
            {
                int sceneMainID = sceneIDs[i];
                if (global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data.ContainsKey(sceneMainID))
                {
                    CreateQuestResult result = info.CanCreateQuest(sceneMainID, (int)this._raidType);
                    this.ActionByResult(result, isPlayable, sceneMainID);
                }
            }
        }

        /// <summary>
        /// Sorts ascending by Order, then by ID. Order 5 against 3 returns 10002, so A goes after
        /// B; equal Orders with IDs 12 and 10 return 2. An unknown ID logs and compares as equal.
        /// </summary>
        private int _storyPlayableSort(int sceneMainIDA, int sceneMainIDB)
        {
            int offset = 10000;
            if (!global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data.ContainsKey(sceneMainIDA))
            {
                UnityEngine.Debug.LogError("[UIMissionElement._storyPlayableSort] Invalid sceneMainIDA in SceneMain. sceneMainIDA: " + sceneMainIDA);
                return 0;
            }
            if (!global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data.ContainsKey(sceneMainIDB))
            {
                UnityEngine.Debug.LogError("[UIMissionElement._storyPlayableSort] Invalid sceneMainIDB in SceneMain. sceneMainIDB: " + sceneMainIDB);
                return 0;
            }
            if (global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data[sceneMainIDA].Order > global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data[sceneMainIDB].Order)
            {
                return offset + (global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data[sceneMainIDA].Order - global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data[sceneMainIDB].Order);
            }
            if (global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data[sceneMainIDA].Order == global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data[sceneMainIDB].Order)
            {
                return sceneMainIDA - sceneMainIDB;
            }
            return (offset + (global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data[sceneMainIDB].Order - global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data[sceneMainIDA].Order)) * -1;
        }

        /// <summary>
        /// Played scenes get +1 on Order and a 100000 weight that pushes them after unplayed ones.
        /// A unplayed with Order 2 against B played with Order 1: 2 + 0 equals 1 + 1, so the result
        /// is -100000 + (A - B), which is negative, and A comes first.
        /// </summary>
        private int _storyPlayableNewFirstSort(int sceneMainIDA, int sceneMainIDB)
        {
            int offset = 10000;
            int playedA = 0;
            int playedB = 0;
            if (!global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data.ContainsKey(sceneMainIDA))
            {
                UnityEngine.Debug.LogError("[UIMissionElement._storyPlayableSort] Invalid sceneMainIDA in SceneMain. sceneMainIDA: " + sceneMainIDA);
                return 0;
            }
            if (!global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data.ContainsKey(sceneMainIDB))
            {
                UnityEngine.Debug.LogError("[UIMissionElement._storyPlayableSort] Invalid sceneMainIDB in SceneMain. sceneMainIDB: " + sceneMainIDB);
                return 0;
            }
            playedA = ((!this.CheckSceneInPlayedList(sceneMainIDA)) ? 0 : 1);
            playedB = ((!this.CheckSceneInPlayedList(sceneMainIDB)) ? 0 : 1);
            int weight = (playedA > playedB) ? 100000 : ((playedA < playedB) ? -100000 : 0);
            if (global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data[sceneMainIDA].Order + playedA > global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data[sceneMainIDB].Order + playedB)
            {
                return offset + weight + (global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data[sceneMainIDA].Order - global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data[sceneMainIDB].Order);
            }
            if (global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data[sceneMainIDA].Order + playedA == global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data[sceneMainIDB].Order + playedB)
            {
                return weight + (sceneMainIDA - sceneMainIDB);
            }
            return weight + (offset + (global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data[sceneMainIDB].Order - global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data[sceneMainIDA].Order)) * -1;
        }
        /// <summary>
        /// Adds each Success scene of the chapter to _curCanCreateQuestList, skipping IDs already
        /// present.
        /// </summary>
        private void SetPlayerCanCreateQuestList(int type, int chapter)
        {
            global::OBDATEC.Common.SceneMain.SceneGroupType sceneGroupType = global::OBDATEC.Common.SceneMain.SceneGroupTypes[type];
            foreach (int current in sceneGroupType[chapter])
            {
                CreateQuestResult createQuestResult = this._curInfo.CanCreateQuest(current, (int)this._raidType);
                if (createQuestResult == CreateQuestResult.Success && !this._curCanCreateQuestList.Contains(current))
                {
                    this._curCanCreateQuestList.Add(current);
                }
            }
        }

        /// <summary>
        /// A nonzero child count hides the info text; zero shows the group's message, picked
        /// through the index map, which throws for an unmapped group.
        /// </summary>
        private void EmptyScrollViewDisplay(int childCount, MissionGroupIndex type)
        {
            if (childCount > 0)
            {
                this.ChapterInfoObject.SetActive(false);
            }
            else
            {
                this.ChapterInfoObject.SetActive(true);
                this.ChapterInfo.text = Localization.Get(UIMissionElement.ChapterInfoLocalization[UIMissionElement._groupTypeIndexToCapterInfoLocalizeIndexDict[type]]);
            }
        }

        /// <summary>
        /// Shows the quest table for _chapterID. A team member who is not the captain gets message
        /// 6 for an unknown team scene; with an AppName, message 4 or 5 for another group,
        /// otherwise just the team's scene and a stop on other results. Captains and solo players
        /// get both build passes.
        /// </summary>
        private void OpenQuestMenu(MissionGroupIndex type)
        {
            this._state = MissionState.Quest;
            this.SetAllVisible(true);
            this.Chapter.Grid.gameObject.SetActive(false);
            this.Quest.Table.gameObject.SetActive(true);
            this.Quest.ClearButton();
            if (this._curInfo.TeamData != null)
            {
                if (this._curInfo.TeamData.CaptainName.CompareTo(this._curInfo.PlayerName) != 0 && !SceneMain.Data.ContainsKey(this._curInfo.TeamData.SceneMainID))
                {
                    this.ChapterInfo.text = Localization.Get(UIMissionElement.ChapterInfoLocalization[6]);
                    return;
                }
                if (this._curInfo.TeamData.CaptainName.CompareTo(this._curInfo.PlayerName) != 0 && !string.IsNullOrEmpty(this._curInfo.TeamData.AppName) && SceneMain.Data.ContainsKey(this._curInfo.TeamData.SceneMainID))
                {
                    global::OBDATEC.Common.SceneMain sceneMain = global::OBDATEC.Common.SceneMain.Data[this._curInfo.TeamData.SceneMainID];
                    if (sceneMain.MissionGroup != (int)type)
                    {
                        this.ChapterInfo.text = Localization.Get(UIMissionElement.ChapterInfoLocalization[(sceneMain.MissionGroup != (int)MissionGroupIndex.RadiBoss) ? 4 : 5]);
                        return;
                    }
                    switch (this._curInfo.CanCreateQuest(sceneMain.ID, (int)this._raidType))
                    {
                        case CreateQuestResult.Success:
                            this.Quest.AddButton(this.StoryPlayableCarrout, new UIEventListener.VoidDelegate(this.ClickCheckedQuestBtn), sceneMain.ID.ToString(), global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data[sceneMain.ID].Name, Localization.Get(UIMissionElement.InfoText[0]) + ":" + global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data[sceneMain.ID].RecommendedLV);
                            break;
                        case CreateQuestResult.CannotRepeat:
                            this.Quest.AddButton(this.StoryNonePlayableCarrout, null, sceneMain.ID.ToString(), global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data[sceneMain.ID].Name);
                            break;
                        default:
                            return;
                    }
                }
            }
            if (global::OBDATEC.Common.SceneMain.SceneGroupTypes.ContainsKey((int)type))
            {
                global::OBDATEC.Common.SceneMain.SceneGroupType sceneGroupType = global::OBDATEC.Common.SceneMain.SceneGroupTypes[(int)type];
                if (sceneGroupType.ContainsKey(this._chapterID))
                {
                    // Cleared before the build so a button from an earlier list is never used for
                    // the scroll.
                    this._nextMissionObj = null;
                    this.PlayableCarryoutAddButton((int)type, this._curInfo, true);
                    this.PlayableCarryoutAddButton((int)type, this._curInfo, false);
                }
            }
            this.Quest.Reposition();
            this.EmptyScrollViewDisplay(this.Quest.Table.transform.childCount, type);
            if (this._nextMissionObj != null)
            {
                this.Quest.SetPosition(this._nextMissionObj.transform);
            }
        }

        /// <summary>
        /// True as soon as one scene of the chapter is creatable and not yet played. A cache miss
        /// in CheckSceneInPlayedList reads PlayerPrefs, and the sorts call this for every
        /// comparison.
        /// </summary>
        private bool CheckNewQuestInChapter(int chapterID, int type, int raidType)
        {
            global::OBDATEC.Common.SceneMain.SceneGroupType sceneGroupType = global::OBDATEC.Common.SceneMain.SceneGroupTypes[type];
            foreach (int current in sceneGroupType[chapterID])
            {
                if (this._curInfo.CanCreateQuest(current, raidType) == CreateQuestResult.Success && !this.CheckSceneInPlayedList(current))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Needs Element, which Start fills; the info object follows the same visibility.
        /// </summary>
        private void SetAllVisible(bool visible)
        {
            for (int i = 0; i < this.Element.Length; i++)
            {
                this.Element[i].SetActive(visible);
            }
            this.ChapterInfoObject.SetActive(visible);
        }

        /// <summary>
        /// Hides both lists and both buttons; each caller turns back on the parts it needs.
        /// </summary>
        private void SetSubPanelInvisible()
        {
            this.Chapter.Grid.gameObject.SetActive(false);
            this.Quest.Table.gameObject.SetActive(false);
            this.QuestCheckedBtn.SetActive(false);
            this.QuestReturnBtn.SetActive(false);
        }

        /// <summary>
        /// Shows current AP over the maximum for the player's class and level, for example
        /// "45/120". Without a label or player info it does nothing; a missing class or level entry
        /// throws KeyNotFoundException.
        /// </summary>
        private void RefreshAP()
        {
            if (this.APLabel != null && this._curInfo != null)
            {
                int aP = BasePlayerInfoMediator<MainUIMediator>.Instance.AP;
                int actionPoint = CharAttrMainData.DataDict[(int)this._curInfo.PlayerClass][this._curInfo.PlayerLevel].ActionPoint;
                this.APLabel.text = aP.ToString() + "/" + actionPoint.ToString();
            }
        }

        private void AutoParty()
        {
            this.SetPartySetting(0);
        }

        private void NonAutoParty()
        {
            this.SetPartySetting(1);
        }

        /// <summary>
        /// On yes, zero ticket items (LargeRaid Value02, or 20009005 without it) lead to the
        /// purchase dialog, and any other count to the auto-party dialog. On no, the state returns
        /// to CheckedPlay so OnConfirmBtn reacts again.
        /// </summary>
        private void RaidTicketConfirm(bool result)
        {
            if (result)
            {
                int itemID = 20009005;
                if (global::OBDATEC.Common.BaseData<string, global::OBDATEC.Common.Constant>.Data.ContainsKey("LargeRaid"))
                {
                    itemID = global::OBDATEC.Common.BaseData<string, global::OBDATEC.Common.Constant>.Data["LargeRaid"].Value02;
                }
                int num = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(itemID, ItemFilterType.All);
                if (num == 0)
                {
                    Message2ButtonManager.Instance.Init(UIMissionElement.RaidTicketBuyInfo, UIMissionElement.RaidTicketBuyTitle, new OnClickEvt(this.buyTicket), new object[]
                    {
                        string.Empty
                    });
                }
                else
                {
                    Message2ButtonManager.Instance.Init((this._curInfo.TeamData == null) ? UIMissionElement.AutoPartyInfoNoTeam : UIMissionElement.AutoPartyInfoTeam, UIMissionElement.AutoPartyTitle, new OnClickEvt(this.OnSelectNonAutoParty), new object[]
                    {
                        string.Empty
                    });
                }
            }
            else
            {
                this._state = MissionState.CheckedPlay;
            }
        }

        /// <summary>
        /// On yes, opens the purchase page and closes this panel and the task menu without
        /// reopening the menu; on no, CheckedPlay is restored for the confirm button.
        /// </summary>
        private void buyTicket(bool result)
        {
            if (result)
            {
                BasePlayerInfoMediator<MainUIMediator>.Instance.OpenKakinPage(new System.Collections.Generic.List<object>());
                this._isOpenTalker = false;
                this.OnClose();
                UIAllTaskMenuController.Instance.OnClose();
            }
            else
            {
                this._state = MissionState.CheckedPlay;
            }
        }

        /// <summary>
        /// Yes starts with party type 0 through AutoParty; no asks whether to start immediately.
        /// </summary>
        private void OnSelectNonAutoParty(bool result)
        {
            if (result)
            {
                this.AutoParty();
            }
            else
            {
                Message2ButtonManager.Instance.Init("870", "165", new OnClickEvt(this.IsStartQuestImmediately), new object[]
                {
                    string.Empty
                });
            }
        }

        /// <summary>
        /// Yes starts with party type 1; no restores CheckedPlay so the confirm button works again.
        /// </summary>
        private void IsStartQuestImmediately(bool result)
        {
            if (result)
            {
                this.NonAutoParty();
            }
            else
            {
                this._state = MissionState.CheckedPlay;
            }
        }

        /// <summary>
        /// Hides the confirm button, keeps the task menu from reopening, stores the type and plays
        /// the close with the finished flag set, so OnTweenersFinished will call AcceptQuest.
        /// </summary>
        private void SetPartySetting(int partyType)
        {
            this.QuestCheckedBtn.SetActive(false);
            this._isOpenTalker = false;
            this._partyType = partyType;
            this.SetTweenersActive(false, true);
        }

        /// <summary>
        /// _isOpen and the flag are updated even when no TweenerController is assigned; in that
        /// case only an error is logged and no tween plays.
        /// </summary>
        private void SetTweenersActive(bool value, bool isAddOnFinishedEvent = false)
        {
            this._isOpen = value;
            this._isAddOnFinishedEvent = isAddOnFinishedEvent;
            if (this.TweenerController != null)
            {
                this.TweenerController.Play(value);
            }
            else
            {
                UnityEngine.Debug.LogError("[UIMissionElement.SetTweenersActive] TweenerController is null. gameObject.name: " + base.gameObject.name);
            }
        }

        /// <summary>
        /// True only when the scene exists and its ID equals the guide's next scene ID.
        /// </summary>
        private bool CheckGuideQuestTarget(int sceneMainID)
        {
            global::OBDATEC.Common.SceneMain sceneMain = null;
            if (global::OBDATEC.Common.BaseData<int, global::OBDATEC.Common.SceneMain>.Data.TryGetValue(sceneMainID, out sceneMain))
            {
                if (sceneMain.ID == AvatarHelper.Instance.NextGuideSceneGroupID)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        private void EmptyAction()
        {
        }
    }
}
