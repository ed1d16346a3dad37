/*
 * Drives the party half of the mission menu. It switches between the quest list and a scrollable
 * list of joinable parties, and it opens a detail panel for one party with a confirm button and a
 * boss HP bar. Party lists arrive as encoded text through a mediator event; they are flattened
 * into one list, each entry tagged with its scene id, and handed to the populator. Clicking a
 * party cell stores that match, team id and scene, requests raid ticket and boss HP data, and
 * starts a coroutine. The coroutine waits on two ready flags, set by mediator callbacks, before it
 * shows the panel. The _partyCarryoutOpening flag blocks a second open until the coroutine
 * finishes or StopPartyCarryoutCoroutine clears it.
 */
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.WB;
using Zenlebex.WB.Common;
using LitJson;
using Protocol;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
    /// <summary>
    /// 隊伍介面。
    /// </summary>
    public class UIMissionPartyController : UIMissionElement
    {
        /// <summary>
        /// Passed as the finish delay of the loading animation in OnRefreshButtonClicked, so the
        /// input block outlasts the animation's own end.
        /// </summary>
        private const float _animationDuration = 0.5f;
        private const string spriteNameRaidFreeTicket = "62009008";
        private const string spriteNameRaidTicket = "62009008";

        #region Inspector Setting Data
        #region Component
        /// <summary>
        /// 組隊介面開關動畫
        /// </summary>
        public UIPlayTween PartyQuestTweener = null;
        /// <summary>
        /// 隊伍資訊
        /// </summary>
        public UIMissionPartyDisplay PartyDisplayer = null;
        /// <summary>
        /// 隊伍成員資訊
        /// </summary>
        public UIMissionPartyMemberDisplay PartyMemberDisplayer = null;
        public UIScrollView MissionScrollView = null;
        /// <summary>
        /// 隊伍資訊ScrollView
        /// </summary>
        public UIScrollView PartyScrollView = null;
        /// <summary>
        /// 當地圖設定為Party相關的地圖時的 Cell
        /// </summary>
        public InfiniteListPopulator ItemPopulator = null;
        /// <summary>
        /// 當地圖設定為Party相關的地圖時的 StackPanel
        /// </summary>
        public UITable ItemTable = null;
        /// <summary>
        /// 取消隊伍顯示，返回主要畫面 按鈕
        /// </summary>
        public GameObject PartyReturnButton = null;
        public UIButton QuestButton = null;
        public UIButton PartyButton = null;
        /// <summary>
        /// 重新整理按鈕
        /// </summary>
        public UIButton RefreshButton = null;
        /// <summary>
        /// 打開成員資料按鈕
        /// </summary>
        public UIButton MemberListButton = null;
        /// <summary>
        /// 組隊決定按鈕
        /// </summary>
        public UIButton PartyDecisionButton = null;
        /// <summary>
        /// 組隊決定按鈕的花費
        /// </summary>
        public UILabel PartyDecisionAP = null;
        /// <summary>
        /// 組隊決定按鈕的花費
        /// </summary>
        public UILabel PartyDecisionFreeLabel = null;
        /// <summary>
        /// 組隊決定按鈕的Icon
        /// </summary>
        public UISprite PartyDecisionBtnIcon = null;
        /// <summary>
        /// Tab visuals. SetElementPageSetting picks the enable or disable colour for each tab and
        /// turns its collider on or off.
        /// </summary>
        public UISprite QuestBackground = null;
        public UISprite PartyBackground = null;
        public BoxCollider QuestCollider = null;
        public BoxCollider PartyCollider = null;
        public Color QuestEnableColor;
        public Color QuestDisableColor;
        public Color PartyEnableColor;
        public Color PartyDisableColor;
        /// <summary>
        /// 組隊血條
        /// </summary>
        public UISprite PartyProgressBar = null;
        /// <summary>
        /// 組隊血量
        /// </summary>
        public UILabel PartyProgressValue = null;
        /// <summary>
        /// 組隊血量
        /// </summary>
        public UILabel PartyProgressPercent = null;
        #endregion
        #endregion

        #region Property
        #endregion

        #region Filed
        /// <summary>
        /// Flat list of party entries, created by InitField and rebuilt by OnPartyDataUpdate. Each
        /// element is a decoded dictionary with an added SceneMainID entry.
        /// </summary>
        ArrayList _curAllCanCreateQuestPartyList = null;
        /// <summary>
        /// Match, scene and team id of the party last opened by OnPartyQuestCellClicked. Joining,
        /// the AP check, the cost label and the member list read them, so a party must have been
        /// opened first. SetTeamDataExistPage also sets _curMatchData.
        /// </summary>
        MatchData _curMatchData = null;
        SceneMain _curSceneMain = null;
        /// <summary>
        /// Filled through the ref arguments of MatchData.Decode in SetTeamDataExistPage.
        /// </summary>
        Guid _curQuestGuid;
        /// <summary>
        /// Handle of the WaitRaidDataReady run, kept so StopPartyCarryoutCoroutine can cancel it.
        /// </summary>
        Coroutine _loadPartyCarryoutCoroutine = null;
        int _curQuestID;
        string _curPartyUID;
        /// <summary>
        /// Set by the mediator callbacks when each raid reply arrives. They are reset before each
        /// request and after each panel build, so a stale reply cannot satisfy the next wait.
        /// </summary>
        bool _raidBossHPReady = false;
        bool _raidFreeTicketReady = false;
        /// <summary>
        /// Busy guard that is true from a cell click until the panel is built or the load is
        /// stopped.
        /// </summary>
        bool _partyCarryoutOpening = false;
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns the IsReady flag of the first member whose PlayerName equals selfName. It
        /// returns false when the match is null or no member matches. For example, members [A,
        /// B(ready)] with selfName B give true.
        /// </summary>
        public static bool IsSelfOnReady(MatchData curMatchData, string selfName)
        {
            if (curMatchData == null)
            {
                return false;
            }
            for (int i = 0; i < curMatchData.MemberList.Count; i++)
            {
                if (curMatchData.MemberList[i].PlayerName != selfName)
                {
                    continue;
                }
                return curMatchData.MemberList[i].IsReady ? true : false;
            }
            return false;
        }
        #endregion

        #region Event Handlers
        public void OnJoinSelectQuestParty()
        {
            // Compares current AP with the AP the selected scene consumes. When the player is
            // short, it only posts a message. Otherwise it opens a two-button dialog with the
            // first member's name as its argument, and OnSelectJoinInstance handles the answer.
            if(BasePlayerInfoMediator<MainUIMediator>.Instance.AP < (MainPlayerInfoComponent.Current.Info as ClientPlugin.PlayerInfo).GetConsumeAP(_curSceneMain.ID))
            {
                MessageManager.Instance.SendMessage(SystemMessageType.APNotEnough);
                return;
            }
            Message2ButtonManager.Instance.Init("866", "865", new OnClickEvt(OnSelectJoinInstance), new object[] { _curMatchData.MemberList[0].PlayerName });
        }
        /// <summary>
        /// 打開組隊成員資料
        /// </summary>
        public void OnMemberListButtonClicked()
        {
            PartyMemberDisplayer.SetQuestPartyCommonMemberInfo(_curMatchData);
        }
        /// <summary>
        /// 離開隊伍顯示畫面
        /// </summary>
        public void OnPartyPageReturnClicked()
        {
            // Any pending panel load is stopped whenever player info exists. The close tween plays
            // only when the player has no team or the team is not matched to a quest (MatchQuestID
            // -1); a matched team keeps the panel open.
            ClientPlugin.PlayerInfo curInfo = MainPlayerInfoComponent.Current.Info as ClientPlugin.PlayerInfo;
            if (curInfo != null)
            {
                StopPartyCarryoutCoroutine();
                if (curInfo.TeamData == null)
                {
                    // Input is blocked during the close tween. OnPartyPageReturnFinished is queued
                    // on the tweener to restore the list buttons and lift the block.
                    Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.UITweening);
                    PartyQuestTweener.onFinished.Add(new EventDelegate(OnPartyPageReturnFinished));
                    PartyQuestTweener.Play(false);
                }
                else if (curInfo.TeamData.MatchQuestID == -1)
                {
                    Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.UITweening);
                    PartyQuestTweener.onFinished.Add(new EventDelegate(OnPartyPageReturnFinished));
                    PartyQuestTweener.Play(false);
                }
            }
        }
        public void OnQuestButtonClicked()
        {
            // If the party panel is visible, its scale tween is rewound to its starting values
            // instead of playing the close tween.
            if (PartyQuestTweener.gameObject.activeSelf)
            {
                TweenScale tweener = PartyQuestTweener.gameObject.GetComponentInChildren<TweenScale>();
                tweener.tweenFactor = 0f;
                tweener.ResetToBeginning();
            }

            // Back to the quest page: the chapter grid is shown, the quest table is hidden, any
            // pending party load is stopped, and the list buttons are restored much as
            // OnPartyPageReturnFinished does.
            SetElementPageSetting(ElementPage.Mission);
            Quest.Table.gameObject.SetActive(false);
            Chapter.Grid.gameObject.SetActive(true);
            StopPartyCarryoutCoroutine();

            PartyReturnButton.SetActive(false);
            MemberListButton.gameObject.SetActive(false);
            PartyDisplayer.gameObject.SetActive(false);
            PartyDecisionButton.gameObject.SetActive(false);
            QuestReturnBtn.gameObject.SetActive(true);
            QuestButton.gameObject.SetActive(true);
            PartyButton.gameObject.SetActive(true);

            ItemTable.gameObject.SetActive(true);

            // Rebuilds the list by running the action the base element registered for this._group.
            _groupTypeIndexToActionDict[this._group]();
        }
        public void OnPartyButtonClicked()
        {
            // Switches to the party page and asks the server for the party list. The reply comes
            // back through OnPartyDataUpdate, which fills the party scroll view.
            SetElementPageSetting(ElementPage.Party);
            Quest.Table.gameObject.SetActive(true);
            Chapter.Grid.gameObject.SetActive(false);

            QuestCheckedBtn.gameObject.SetActive(false);
            PartyDecisionButton.gameObject.SetActive(false);

            _curInfo.SendRPCToGetQuestPartyList(MissionStateIndex.GetMatchList, _curCanCreateQuestList, GetEmptyJsonData());
        }
        /// <summary>
        /// 重新整理任務隊伍資訊
        /// </summary>
        public void OnRefreshButtonClicked()
        {
            // Blocks all input and plays the loading animation. OnAnimationFinished lifts the
            // block once the animation reports finished, with _animationDuration as its finish
            // delay. The same party list request as the Party tab follows.
            Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.ALLType);
            UIAnimationPlayer.Instance.SetFinishCallBack(UIAnimationPlayer.UIAnimationType.AnimationUI_Loading, OnAnimationFinished);
            UIAnimationPlayer.Instance.SetDelatFinishTime(UIAnimationPlayer.UIAnimationType.AnimationUI_Loading, _animationDuration);
            UIAnimationPlayer.Instance.PlayAnimation("AnimationUI_ClassLoading", UIAnimationPlayer.UIAnimationType.AnimationUI_Loading);
            _curInfo.SendRPCToGetQuestPartyList(MissionStateIndex.GetMatchList, _curCanCreateQuestList, GetEmptyJsonData());
        }
        /// <summary>
        /// 點選隊伍的決定出擊
        /// </summary>
        public void OnPartyCarryoutClicked()
        {
            // Acts only while the party panel is showing, and then closes it exactly as the return
            // button does.
            if (PartyDisplayer.gameObject.activeSelf)
            {
                OnPartyPageReturnClicked();
                return;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// MissionUIController設定Display所有Element介面的調用方法
        /// </summary>
        public void SetMissionUIPage()
        {
            // Reopening the saved party page needs three things: TeamData, a saved match string
            // and a non-zero saved scene id, both keyed by player name. If any one is missing, the
            // plain mission page is shown.
            bool notNewUser = string.IsNullOrEmpty(PlayerPrefs.GetString(_curInfo.PlayerName + "MatchData")) == false;
            bool hasSceneMain = PlayerPrefs.GetInt(_curInfo.PlayerName + "CurQuestSceneIDKey") != 0;
            if (_curInfo.TeamData == null || notNewUser == false || hasSceneMain == false)
            {
                SetElementPageSetting(ElementPage.Mission);
            }
            else
            {
                SetTeamDataExistPage();
            }

        }
        #endregion

        #region Unity Callback Methods
        protected override void Start()
        {
            // The four mediator events are subscribed only when _startFlag is set. Fields and
            // player info are prepared before the base Start runs.
            if (_startFlag)
            {
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnGetPartyMissionData += OnPartyDataUpdate;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnPartyQuestCellClicked += OnPartyQuestCellClicked;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnRaidFreeTicketUpdate += OnRaidFreeTicketUpdate;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnRaidBossHPUpdate += OnRaidBossHpUpdate;
                InitField();
                SetPlayerInfo();
                base.Start();
            }
        }

        protected override void OnDestroy()
        {
            // Unsubscribes without checking _startFlag. Removing a handler that was never added
            // leaves a C# event unchanged.
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnGetPartyMissionData -= OnPartyDataUpdate;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnPartyQuestCellClicked -= OnPartyQuestCellClicked;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnRaidFreeTicketUpdate -= OnRaidFreeTicketUpdate;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnRaidBossHPUpdate -= OnRaidBossHpUpdate;
            base.OnDestroy();
        }
        #endregion

        #region Private Methods
        protected void SetElementPageSetting(ElementPage curPage)
        {
            // The active tab gets its enable colour and a disabled collider, so it cannot be
            // clicked again. The two raid pages enable both tabs and hide the party list. Both
            // button sets are cleared after every page, including an unknown one that only logs.
            switch (curPage)
            {
                case ElementPage.Mission:
                    {
                        QuestBackground.color = QuestEnableColor;
                        PartyBackground.color = PartyDisableColor;
                        QuestCollider.enabled = false;
                        PartyCollider.enabled = true;
                        RefreshButton.gameObject.SetActive(false);
                        MissionScrollView.gameObject.SetActive(true);
                        PartyScrollView.gameObject.SetActive(false);
                    }
                    break;
                case ElementPage.Party:
                    {
                        QuestBackground.color = QuestDisableColor;
                        PartyBackground.color = PartyEnableColor;
                        QuestCollider.enabled = true;
                        PartyCollider.enabled = false;
                        RefreshButton.gameObject.SetActive(true);
                        MissionScrollView.gameObject.SetActive(false);
                        PartyScrollView.gameObject.SetActive(true);
                    }
                    break;
                case ElementPage.RaidRule:
                    {
                        QuestBackground.color = QuestEnableColor;
                        PartyBackground.color = PartyEnableColor;
                        QuestCollider.enabled = true;
                        PartyCollider.enabled = true;
                        RefreshButton.gameObject.SetActive(false);
                        MissionScrollView.gameObject.SetActive(false);
                        PartyScrollView.gameObject.SetActive(false);
                    }
                    break;
                case ElementPage.RaidReward:
                    {
                        QuestBackground.color = QuestEnableColor;
                        PartyBackground.color = PartyEnableColor;
                        QuestCollider.enabled = true;
                        PartyCollider.enabled = true;
                        RefreshButton.gameObject.SetActive(false);
                        MissionScrollView.gameObject.SetActive(true);
                        PartyScrollView.gameObject.SetActive(false);
                    }
                    break;
                default:
                    Debug.LogError("[UIMissionPartyController.SetElementPageSetting]non-define ElementPage type. curPage: " + curPage.ToString());
                    break;
            }
            Quest.ClearButton();
            Chapter.ClearButton();
        }
        private void InitField()
        {
            // Creates the list once and empties it on each call, so a repeated Start reuses the
            // same instance.
            if (_curAllCanCreateQuestPartyList == null)
            {
                _curAllCanCreateQuestPartyList = new ArrayList();
            }
            _curAllCanCreateQuestPartyList.Clear();
        }

        private void OnPartyQuestCellClicked(string teamUID, MatchData matchData, SceneMain sceneMainData)
        {
            // Clicks are ignored while a panel is loading. Both ready flags are reset before the
            // two requests go out, so the coroutine waits for fresh replies.
            if (_partyCarryoutOpening)
            {
                return;
            }

            _partyCarryoutOpening = true;
            _curPartyUID = teamUID;
            _curMatchData = matchData;
            _curSceneMain = sceneMainData;
            _raidFreeTicketReady = false;
            _raidBossHPReady = false;
            MainPlayerInfoComponent.Current.PlayerInfo.SendRPCGetRaidBossFreeTicket(sceneMainData.ID);
            MainPlayerInfoComponent.Current.PlayerInfo.SendRPCGetRaidBossHp(sceneMainData.ID);
            _loadPartyCarryoutCoroutine = StartCoroutine(WaitRaidDataReady(teamUID, matchData, sceneMainData));
        }
        private void OnPartyDataUpdate(string partyData)
        {
            // Expects an outer dictionary keyed by scene id, whose values each encode a list of
            // party dictionaries. The list is cleared first, so each update replaces the previous
            // one.
            if (partyData == null)
            {
                CommonLogger.Error("[UIMissionPartyController.OnPartyDataUpdate] PartyData is null");
                return;
            }
            _curAllCanCreateQuestPartyList.Clear();
            Dictionary<string, object> dict = NormalDictCodec.Decode(partyData);
            foreach(var value in dict)
            {
                List<Dictionary<string, object>> hello = ListOfDictCodec.Decode(value.Value.ToString());
                for (int i = 0; i < hello.Count; i++)
                {
                    // The key is parsed as the scene id and added to every party under it. For
                    // example, key 101 holding two parties adds two entries, each with SceneMainID
                    // 101. A non-numeric key makes int.Parse throw.
                    int reds = int.Parse(value.Key);
                    hello[i].Add("SceneMainID", reds);
                    _curAllCanCreateQuestPartyList.Add(hello[i]);
                }
            }
            ItemPopulator.InitTableView(_curAllCanCreateQuestPartyList);
        }

        /// <summary>
        /// 選取任務結果
        /// </summary>
        /// <param name="result">是否OK</param>
        private void OnSelectJoinInstance(bool result)
        {
            // On confirm, accepts the quest for the stored scene and team id with the fixed
            // arguments 2 and false, then closes this menu and the all-task menu. A declined
            // dialog does nothing.
            if (result == true)
            {
                _isOpenTalker = false;
                AcceptQuest(_curSceneMain.ID, 2, _curPartyUID, false);
                OnClose();
                UIAllTaskMenuController.Instance.OnClose();
            }
        }
        /// <summary>
        /// 組隊資訊離開倒頭後的任務選單隱藏
        /// </summary>
        private void OnPartyPageReturnFinished()
        {
            // Detaches this handler from the tweener, then shows the list view controls again.
            PartyQuestTweener.onFinished.Remove(new EventDelegate(OnPartyPageReturnFinished));
            PartyReturnButton.SetActive(false);
            MemberListButton.gameObject.SetActive(false);
            PartyDisplayer.gameObject.SetActive(false);
            PartyDecisionButton.gameObject.SetActive(false);
            QuestReturnBtn.gameObject.SetActive(true);
            QuestButton.gameObject.SetActive(true);
            PartyButton.gameObject.SetActive(true);
            RefreshButton.gameObject.SetActive(true);
            ItemTable.gameObject.SetActive(true);
            // Lifts the UITweening block set by OnPartyPageReturnClicked.
            Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.UITweening);
        }
        private void OnAnimationFinished()
        {
            Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.ALLType);
        }

        private void SetTeamDataExistPage()
        {
            // Both preference keys must exist. The saved scene id must also be a key of the
            // SceneMain table; otherwise the method logs and leaves the page untouched.
            if (PlayerPrefs.HasKey(_curInfo.PlayerName + "MatchData") == false || PlayerPrefs.HasKey(_curInfo.PlayerName + "CurQuestSceneIDKey") == false)
            {
                CommonLogger.Error("[UIMissionPartyController.SetTeamDataExistPage] PlayerPrefs not has key [" + _curInfo.PlayerName + "MatchData] Or [" + _curInfo.PlayerName + "CurQuestSceneIDKey]");
                return;
            }
            int questId = PlayerPrefs.GetInt(_curInfo.PlayerName + "CurQuestSceneIDKey");
            if (BaseData<int, SceneMain>.Data.ContainsKey(questId) == false)
            {
                CommonLogger.Error("[UIMissionPartyController.SetTeamDataExistPage] SceneMain not contain key [" + questId + "]");
                return;
            }
            string savedMatch = PlayerPrefs.GetString(_curInfo.PlayerName + "MatchData");
            // Decoding also fills _curQuestID and _curQuestGuid through the ref arguments.
            MatchData matchData = MatchData.Decode(savedMatch, ref _curQuestID, ref _curQuestGuid);
            SceneMain sceneMainData = BaseData<int, SceneMain>.Data[questId];

            // The panel opens only when the saved scene belongs to this element's mission group.
            // The tabs are hidden and the party scroll view shown in either case.
            if (sceneMainData.MissionGroup == (int)this._group)
            {
                PartyDisplayer.TurnOn(matchData, sceneMainData);
                _curMatchData = matchData;
                MemberListButton.gameObject.SetActive(true);
                PartyQuestTweener.Play(true);
            }

            QuestButton.gameObject.SetActive(false);
            PartyButton.gameObject.SetActive(false);
            RefreshButton.gameObject.SetActive(false);
            MissionScrollView.gameObject.SetActive(false);
            PartyScrollView.gameObject.SetActive(true);
        }

        private string GetEmptyJsonData()
        {
            // Payload for list requests that has both filter keys present but empty.
            JsonData jd = new JsonData();
            jd["SceneMainID"] = string.Empty;
            jd["IsAutoParty"] = string.Empty;
            return jd.ToJson();
        }

        /// <summary>
        /// Sets the confirm button's icon and cost text in three cases. A scene that is not a raid
        /// boss shows its AP cost. A raid boss with freePlayCounter at or above the cap shows how
        /// many ticket items the player holds. Otherwise it shows the remaining free plays over the
        /// cap and the free label; for example, a cap of 3 and a counter of 1 give 2/3.
        /// </summary>
        private void SetPartyDecisionBtn(int freePlayCounter)
        {
            // The cap defaults to 3, or is the LargeRaid constant's Value03 when that constant
            // exists.
            int maxPlayCount = 3;
            if (BaseData<string, Constant>.Data.ContainsKey("LargeRaid"))
            {
                maxPlayCount = BaseData<string, Constant>.Data["LargeRaid"].Value03;
            }
            bool needFreeCount = (_curSceneMain.QuestBehavior == (int)BattleTypeCode.RaidBoss);

            if (needFreeCount == false)
            {
                if (PartyDecisionBtnIcon != null)
                {
                    PartyDecisionBtnIcon.spriteName = spriteNameRaidTicket;
                }
                if (PartyDecisionFreeLabel != null)
                {
                    PartyDecisionFreeLabel.gameObject.SetActive(false);
                }
                if (PartyDecisionAP != null)
                {
                    PartyDecisionAP.text = (MainPlayerInfoComponent.Current.Info as ClientPlugin.PlayerInfo).GetConsumeAP(_curSceneMain.ID).ToString();
                }
            }
            else if (freePlayCounter >= maxPlayCount)
            {
                if (PartyDecisionBtnIcon != null)
                {
                    PartyDecisionBtnIcon.spriteName = spriteNameRaidTicket;
                }
                if (PartyDecisionFreeLabel != null)
                {
                    PartyDecisionFreeLabel.gameObject.SetActive(false);
                }
                if (PartyDecisionAP != null)
                {
                    // The ticket item id comes from the LargeRaid constant's Value02 when present,
                    // else from this built-in default.
                    int largeRaid = 20009005;
                    if (BaseData<string, Constant>.Data.ContainsKey("LargeRaid"))
                    {
                        largeRaid = BaseData<string, Constant>.Data["LargeRaid"].Value02;
                    }
                    PartyDecisionAP.text = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(largeRaid, ItemFilterType.All).ToString();
                }
            }
            else
            {
                if (PartyDecisionBtnIcon != null)
                {
                    PartyDecisionBtnIcon.spriteName = spriteNameRaidFreeTicket;
                }
                if (PartyDecisionFreeLabel != null)
                {
                    PartyDecisionFreeLabel.gameObject.SetActive(true);
                }
                if (PartyDecisionAP != null)
                {
                    PartyDecisionAP.text = (maxPlayCount - freePlayCounter).ToString() + "/" + maxPlayCount.ToString();
                }
            }
        }

        private void SetPartyProgressBar(int curHP, int maxHp)
        {
            // Shows current/max, the truncated percent and the fill ratio. For example, 757 of
            // 1000 gives 757/1000, 75% and a fill of 0.757.
            float percentage = (float)curHP / (float)maxHp;
            UIUtility.SetLabelText(PartyProgressValue, curHP.ToString() + "/" + maxHp.ToString());
            UIUtility.SetLabelText(PartyProgressPercent, ((int)(percentage * 100)).ToString() + "%");
            if (PartyProgressBar != null)
            {
                PartyProgressBar.fillAmount = percentage;
            }
        }

        private IEnumerator WaitRaidDataReady(string teamUID, MatchData matchData, SceneMain sceneMainData)
        {
            // Scenes that are not raid bosses skip the wait and build the panel at once. For raid
            // bosses it polls every 0.01 s until both flags are true, giving up after about 200
            // polls. Each wait lasts at least one frame, so the limit is about 2 s or more. The
            // values come from AvatarHelper whether or not the replies arrived.
            int checkTime = 200;
            WaitForSeconds waitSeconds = new WaitForSeconds(0.01f);
            if (sceneMainData.QuestBehavior == (int)BattleTypeCode.RaidBoss)
            {
                // Input stays blocked while waiting for the raid replies.
                Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.RaidDataLoading);
                while (_raidFreeTicketReady == false || _raidBossHPReady == false)
                {
                    if (checkTime < 0) { break; }
                    checkTime--;
                    yield return waitSeconds;
                }
                Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.RaidDataLoading);
            }
            SetPartyDecisionBtn(AvatarHelper.Instance.RaidFreeTicket);
            SetPartyProgressBar(AvatarHelper.Instance.RaidBossHp, AvatarHelper.Instance.RaidBossHpMax);
            QuestReturnBtn.gameObject.SetActive(false);
            PartyReturnButton.SetActive(true);
            MemberListButton.gameObject.SetActive(true);
            PartyDecisionButton.gameObject.SetActive(true);
            PartyDisplayer.TurnOn(matchData, sceneMainData);
            PartyQuestTweener.Play(true);

            RefreshButton.gameObject.SetActive(false);
            ItemTable.gameObject.SetActive(false);
            // Clears the flags and the busy guard so the next cell click can open a panel.
            _raidFreeTicketReady = false;
            _raidBossHPReady = false;
            _partyCarryoutOpening = false;
        }

        private void OnRaidBossHpUpdate(int curHP, int maxHP)
        {
            // Only marks the reply as arrived; the bar reads AvatarHelper's values, not these
            // parameters.
            _raidBossHPReady = true;
        }

        private void OnRaidFreeTicketUpdate(int freeTicket)
        {
            _raidFreeTicketReady = true;
        }

        private void StopPartyCarryoutCoroutine()
        {
            // Cancels any pending panel load and clears the busy guard, so a later cell click is
            // accepted.
            if (_loadPartyCarryoutCoroutine != null)
            {
                StopCoroutine(_loadPartyCarryoutCoroutine);
            }
            _partyCarryoutOpening = false;
        }
        #endregion
    }
}
