/*
 * Runs the party and quest panel. TurnOn decodes a party data string into a MatchData and a quest
 * ID, then fills in the member list, the ready markers and the captain's buttons. TurnOff resets
 * that state and clears the per-player PlayerPrefs entries. Each button handler opens a two-button
 * confirmation through Message2ButtonManager, and the confirmed callback sends an RPC through the
 * current PlayerInfo, which CheckAndSetCurrentPlayerInfoInstance refreshes from
 * MainPlayerInfoComponent. Two PlayerPrefs keys, the player name followed by "CurQuestSceneIDKey"
 * or by "MatchData", carry the quest across scene loads, and OnUIVisible reads them to rebuild the
 * panel. After a quest ends, Update counts down the retention time and then sends the AssignBonus
 * request.
 */
using System;
using System.Collections.Generic;
using TouchScript;
using TouchScript.Layers;
using UnityEngine;
using System.Runtime.InteropServices;

using Protocol;
using Zenlebex.WB;
using OBDATEC.Protocol;
using OBDATEC.Common;
using OBDATEC.Protocol.EntityBase;

namespace OBDATEC
{
    /// <summary>
    /// 揪團系統UI主要功能.
    /// </summary>
    public class UIMissionPartyRootContriller : MonoBehaviour
    {
        /// <summary>
        /// Used only as the denominator of the member count label, so 3 members show as "3/4".
        /// Nothing here limits the member count to this value.
        /// </summary>
        private const int _questPartyMaxCount = 4;
        /// <summary>
        /// Static copy of this panel's depth, taken in Start. SetBlockingPanel places the blocking
        /// panel one level below it.
        /// </summary>
        private static int _panelDepth;
        /// <summary>
        /// Assigned in Start, not Awake, so Instance returns null until this component's Start has
        /// run.
        /// </summary>
        private static UIMissionPartyRootContriller _instance = null;
        public static UIMissionPartyRootContriller Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>戰鬥場景關卡資訊介面</summary>
        public UIMissionPartyDisplay QuestInfoInBattleScene;

        /// <summary>關卡與隊伍資訊TWEENER的根物件</summary>
        public UIPlayTween QuestTweener;

        /// <summary>關卡與隊伍資訊Anchor(用於網頁版適配UI比例使用)</summary>
        public UIAnchor QuestInfoAnchor;

        /// <summary>關卡資訊vs.隊伍資訊, 左側按鈕.</summary>
        public UIButton QuestInfoButtonInBattleScene;

        /// <summary>玩家離開任務按鈕(關卡已結束)</summary>
        public UIButton QuestFinishedLeaveButton;

        /// <summary>玩家放棄任務按鈕(關卡結束前)</summary>
        public UIButton QuestGiveUpButton;

        /// <summary>任務完成 保留畫面的提示文字</summary>
        public UILabel QuestFinishedLabel;

        /// <summary>防止滑動跑視窗範圍</summary>
        public UIScrollView WindowScrollView;

        /// <summary>隊伍成員資訊固定上TWEENER</summary>
        public TweenPosition PositionTweener;

        /// <summary>隊伍成員資訊的顯示元件, 包含使用CreatureID對應的模型擷取, 隊長與隊員的按鈕顯示, 與名稱根物件的動態生成.</summary>
        public UIMissionPartyMemberDisplay PartyMemberDisplayer;

        /// <summary>隊成員介面上開始任務的按鈕元件.</summary>
        public UIButton PartyStartQuestButton;

        /// <summary>隊伍成員介面上離開隊伍的按鈕元件.</summary>
        public UIButton PartyLeaveButton;

        /// <summary>隊伍成員介面上任務完成離開隊伍的按鈕元件.</summary>
        public UIButton PartyFinishLeaveButton;

        /// <summary>隊伍介面上按鈕是否準備元件.</summary>
        public UIButton PartySetReadyButton;

        /// <summary>設定狀態的大邊框</summary>
        public UIWidget PartySetReadyWidget;

        /// <summary> 按下後的狀態12xx118f↵按下前的狀態 </summary>
        public Color ReadyColor;

        /// <summary>按下準備後底色顏色</summary>
        public Color NonReadyColor;

        /// <summary> 按下準備後member上的小圖示</summary>
        public UISprite[] PartyMemberReadySprite;

        /// <summary>隊伍按鈕右方的切換箭頭箭頭</summary>
        public UISprite PartyMemberSprite;

        /// <summary>按下隊伍按鈕右方的加號圖示</summary>
        public UISprite PartySideBtnReadySprite;

        /// <summary>隊伍中任務成員人數(切換時顯示)</summary>
        public UILabel PartyMemberCount;

        /// <summary>準備狀態按鈕文字內容(取消準備/尚未準備)</summary>
        public UILabel PartyReadyLabel;

        /// <summary>離開隊伍與任務的文字敘述內容</summary>
        public UILabel PartyLeaveLabel;

        /// <summary>任務名稱. 透過從燈光晚蘭劇情中觸發任務的事件, 或隊伍資訊更新時(UIMissionPartyRootContriller.TurnOn)進行更新.</summary>
        public UILabel MissionName;

        private UIPanel              _panel;
        /// <summary>
        /// Decoded in TurnOn. OnPartyMemberSetReadyState changes its members' IsReady flags in
        /// place, so this object holds the latest ready states.
        /// </summary>
        private MatchData            _curMatchData;
        private SceneMain            _curSceneData;
        private Guid                 _curGuid;
        private OBDATEC.ClientPlugin.PlayerInfo _curInfo;
        /// <summary>
        /// The local player's ready state. It changes only in the ready button handlers and is
        /// reset to NonReady in TurnOff. It decides whether the leave button is visible, which
        /// ready label text is used and the widget color.
        /// </summary>
        private MatchReadyState      _curReadyState;
        private PartyUIType          _curPartyUIType;
        /// <summary>
        /// Set through the ref argument of MatchData.Decode. TurnOn resets it to -1, the value it
        /// treats as no quest.
        /// </summary>
        private int                  _curQuestID;

        /// <summary>隊伍介面開關</summary>
        private bool                 _isOpenInfo;

        /// <summary>上次隊伍介面開關狀態</summary>
        private bool                 _isOpenInfoLastTime;

        /// <summary>關卡結束後保留的自動退出timer計時器開關</summary>
        private bool                 _isOpenTimer;

        /// <summary>隊伍介面的Tweener開關</summary>
        private bool                 _isStartTweenerOnce;

        /// <summary>關卡開關</summary>
        private bool                 _isQuestTweenState;

        /// <summary>匹配結束後開啟任務</summary>
        private bool                 _isOnMatchStart;

        /// <summary>任務已結束(只因需要保留畫面短暫時間)</summary>
        private bool                 _isQuestFinished;

        /// <summary>隊伍偵開關切換</summary>
        private bool                 _isTweenOn;

        /// <summary>任務清單開關切換</summary>
        private bool                 _isInfoOn;

        /// <summary>
        /// Seconds accumulated since the retention timer started. Update resets it to 0 once it
        /// reaches _exitTime.
        /// </summary>
        private float                _timeCounter;

        /// <summary>關卡結束後保留時間</summary>
        private float                _exitTime;

        /// <summary>次關卡的獎勵數值 (Captain結束關卡後會發送此關卡獎勵值給隊員)</summary>
        private string               _curQuestRewardData;

        /// <summary>隊伍資訊Protocol (BasePlayerInfoMediator.OnPartyUIState傳入的資料)</summary>
        private string               _curPartyData;

        /// <summary>
        /// 清除隊伍資料的結果.
        /// </summary>
        [ContextMenu("Execute")]
        public void Clear()
        {
            // 玩安頻按右上X, Link場景頻右上角X, 離開Question頻LEAVE, 側面按鈕離開
            TurnOff(PartyUIType.AutoParty);
        }

        /// <summary>
        /// 展開隊伍側個的按鈕事件.
        /// </summary>
        public void OnPartyMemberSideClicked()
        {
            // Closes the quest info panel first, so the party panel and the quest info panel are
            // never expanded together.
            if(_isInfoOn)
            {
                _isInfoOn = false;
                _isQuestTweenState = _isInfoOn;
                QuestTweener.Play(_isInfoOn);
            }

            // Flips the stored open state and passes it to SetTweeners. This is separate from
            // _isTweenOn, which tracks which way PositionTweener last played.
            _isOpenInfo = !_isOpenInfo;
            SetTweeners(_isOpenInfo);

            // Each click flips _isTweenOn and plays PositionTweener in the matching direction:
            // forward expands the member panel and reverse collapses it.
            if(_isTweenOn)
            {
                PositionTweener.PlayReverse();
                _isTweenOn = false;
            }
            else
            {
                PositionTweener.PlayForward();
                _isTweenOn = true;
            }

            // The arrow sprite faces forward while expanded and is turned 180 degrees on Y while
            // collapsed. The member count label is shown only while collapsed.
            if(_isTweenOn) PartyMemberSprite.transform.eulerAngles = Vector3.zero;
            else PartyMemberSprite.transform.eulerAngles = new Vector3(0, 180, 0);

            PartyMemberCount.gameObject.SetActive(!_isTweenOn);
        }

        /// <summary>
        /// 準備按鈕事件.
        /// </summary>
        public void OnReadyButtonClicked()
        {
            // Becoming ready needs confirmation, and SendQuestReadyResult sets Ready only when the
            // player confirms. Cancelling ready takes effect at once with no dialog.
            if(_curReadyState == MatchReadyState.NonReady)
            {
                Message2ButtonManager.Instance.Init("883", "452", SendQuestReadyResult, new object[] { string.Empty });
            }
            else
            {
                // The payload is a one-element list holding the quest ID, encoded with
                // NormalListCodec. SendQuestReadyResult sends the same format.
                List<object> fakeData = new List<object>();
                fakeData.Add(_curQuestID);
                string data = NormalListCodec.Encode(fakeData);
                // The state is changed before the RPC is sent. The leave button, label and color
                // pick it up the next time RefreshMemberInfo or TurnOn runs.
                _curReadyState = MatchReadyState.NonReady;
                _curInfo.SendRPCSetMatchReady(_curReadyState, data);
            }
        }

        /// <summary>
        /// 開始任務結果.
        /// </summary>
        public void OnPartyStartQuestClicked()
        {
            // The start request is sent only from the confirmed callback SendStartQuestReuslt.
            Message2ButtonManager.Instance.Init("870", "165", SendStartQuestReuslt, new object[] { string.Empty });
        }

        /// <summary>
        /// 離開當前隊伍按鈕事件.
        /// </summary>
        public void OnLeaveTeamClicked()
        {
            // The captain and the members get different localization keys for the dialog. Both
            // dialogs confirm into the same SendLeaveTeamRequest.
            string title = _curInfo.TeamData.CaptainName == _curInfo.PlayerName ? "598" : "596";
            string desciption = _curInfo.TeamData.CaptainName == _curInfo.PlayerName ? "599" : "597";
            Message2ButtonManager.Instance.Init(desciption, title, SendLeaveTeamRequest, new object[] { string.Empty });
        }

        /// <summary>
        /// 任務資訊按鈕事件.
        /// </summary>
        public void OnQuestInfoButtonClicked()
        {
            // The scene and element IDs from UIMissionInformation are applied only when both are
            // non-zero. Otherwise the quest info keeps whatever it showed before.
            if(UIMissionInformation.Instance.Option.SceneID != 0
                && UIMissionInformation.Instance.Option.MissionElementIndex != 0)
            {
                SetQuestInfoSetting(UIMissionInformation.Instance.Option.SceneID, UIMissionInformation.Instance.Option.MissionElementIndex);
            }

            // Collapses the member panel before the quest info opens, so only one of the two
            // panels is expanded.
            if(_isTweenOn)
            {
                // 隊伍控制器與關卡控制器只會下開一個
                PositionTweener.PlayReverse();
                _isTweenOn = false;
            }

            // Puts the arrow and the member count label into their collapsed state, the same way
            // OnPartyMemberSideClicked does.
            if(PartyMemberDisplayer != null)
            {
                if(_isTweenOn) PartyMemberSprite.transform.eulerAngles = Vector3.zero;
                else PartyMemberSprite.transform.eulerAngles = new Vector3(0, 180, 0);
                PartyMemberCount.gameObject.SetActive(!_isTweenOn);
            }

            // Toggles the quest info. While it is open, a blocking panel sits behind it, so a
            // click outside raises OnClickedMissionInfoButton, which calls this method again to
            // close it.
            _isInfoOn = !_isInfoOn;
            _isQuestTweenState = _isInfoOn;

            if(_panel != null)
                SetBlockingPanel(_isInfoOn);

            // Resets the scroll position each time the panel is toggled, so the content always
            // opens at its start.
            if(WindowScrollView != null)
                WindowScrollView.SetDragAmount(0, 0, false);

            if(QuestTweener != null)
                QuestTweener.Play(_isInfoOn);
        }

        /// <summary>
        /// 關卡結束後離開隊伍的按鈕事件.
        /// </summary>
        public void OnQuestFinishedButtonClicked()
        {
            // The leave request goes out only if the player confirms, through
            // SendQuestFinishedResult.
            Message2ButtonManager.Instance.Init("872", "861", SendQuestFinishedResult, new object[] { string.Empty });
        }

        /// <summary>
        /// 關卡中放棄任務按鈕事件.
        /// </summary>
        public void OnGiveUpQuestClicked()
        {
            // The give-up request goes out only if the player confirms, through
            // SendGiveUpQuestRequest.
            Message2ButtonManager.Instance.Init("871", "860", SendGiveUpQuestRequest, new object[] { string.Empty });
        }

        /// <summary>
        /// 設定關卡結束後關卡結算面板開啟後的行為.
        /// </summary>
        /// <param name="rewardData">次關卡的獎勵數值.</param>
        /// <param name="sceneID">關卡SceneMainID</param>
        public void SetQuestFinishedSetting(string rewardData, int sceneID)
        {
            // Closes the quest info slide before the finished state is shown.
            if (_isQuestTweenState)
            {
                _isQuestTweenState = false;
                QuestTweener.Play(false);
            }

            // A scene with ScenePreserveTime 0 keeps no finished screen: the bonus RPC is sent at
            // once and the method returns. A sceneID that is not in SceneMain falls through to the
            // timer path below.
            if(SceneMain.Data.ContainsKey(sceneID))
            {
                SceneMain sceneData = SceneMain.Data[sceneID];
                if(sceneData.ScenePreserveTime == 0)
                {
                    // Reads the main player directly here, without the null checks done in
                    // CheckAndSetCurrentPlayerInfoInstance.
                    _curInfo = MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo;
                    _curInfo.SendRPCQuest(new long[1] { (long)MissionStateIndex.AssignBonus }, rewardData);
                    return;
                }
            }
            // Starts the countdown in Update. The reward data is kept for the end of the timer or
            // for an earlier confirmed leave in SendQuestFinishedResult. The quest info button is
            // swapped for the finished leave button.
            _isOpenTimer = true;
            _isQuestFinished = true;
            _curQuestRewardData = rewardData;
            QuestFinishedLabel.gameObject.SetActive(true);
            QuestInfoButtonInBattleScene.gameObject.SetActive(false);
            QuestFinishedLeaveButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// 設定QUEST資訊UI.
        /// </summary>
        /// <param name="curSceneID">關卡SceneMain ID</param>
        /// <param name="missionElementID">若為戰鬥場景關卡, 則需傳入任務任務ID號碼.</param>
        public void SetQuestInfoSetting(int curSceneID, int missionElementID = -1)
        {
            // An unknown scene ID hides the ready button and the quest info button, then logs an
            // error.
            if(!SceneMain.Data.ContainsKey(curSceneID))
            {
                UIUtility.ObjectSetActive(PartySetReadyButton, false);
                UIUtility.ObjectSetActive(QuestInfoButtonInBattleScene, false);
                Debug.LogError("[UIMissionPartyRootContriller.SetQuestInfoSetting] Invalid SceneID in SceneMain. curSceneID: " + curSceneID, gameObject);
            }
            else
            {
                _curSceneData = SceneMain.Data[curSceneID];
                // Fills in the scene part of the quest display. The goal and description are
                // filled in below only on a battle map.
                QuestInfoInBattleScene.SetQuestPartyInfo(null, _curSceneData);

                //如果是大世界場景，則不需要設置目標跟描述
                if(!Zenlebex.Framework.Singleton<Zenlebex.Framework.SceneManager>.Instance.IsBattleMap())
                    return;

                // missionElementID defaults to -1, so on a battle map a caller must pass a real
                // MissionElement key or an error is logged. TurnOn passes only the scene ID, but
                // it returns before this call on battle maps, so its calls always stop at the
                // world-map return above.
                if(!MissionElement.Data.ContainsKey(missionElementID))
                {
                    Debug.LogError("[UIMissionPartyRootContriller.SetQuestInfoSetting] Invalid missionElementID in MissionElement. missionElementID: " + missionElementID, gameObject);
                }
                else
                {
                    MissionElement curMissionElement = MissionElement.Data[missionElementID];
                    // A Goal of "0" means the element has no goal key of its own. In that case the
                    // start text from UIMissionInformation is shown in its place.
                    if(curMissionElement.Goal != "0")
                    {
                        QuestInfoInBattleScene.
                            SetQuestGoalAndDescription(
                                Localization.Get(curMissionElement.Goal),
                                curMissionElement.Desc);
                    }
                    else
                    {
                        QuestInfoInBattleScene.
                            SetQuestGoalAndDescription(
                                UIMissionInformation.Instance.Option.StartMissionInfo,
                                curMissionElement.Desc);
                    }
                }
            }
        }

        /// <summary>
        /// 成功進入匹配狀態的結果.
        /// </summary>
        /// <param name="argLongArray">PartyInfoMediator.OnSuccessIntoMatch傳入的玩家數值</param>
        /// <param name="argString">PartyInfoMediator.OnSuccessIntoMatch傳入的敘述內容</param>
        public void SuccessIntoMatch(long[] argLongArray, string argString)
        {
            // Stores the quest scene ID under a key per player name; 0 stands for no quest. TurnOn
            // shows the ready button only if this ID is a SceneMain key. OnUIVisible treats any
            // non-zero value as an open AutoParty quest. argLongArray must hold at least one value.
            // The panel may have started before the main player was made, so the player is looked up here.
            CheckAndSetCurrentPlayerInfoInstance();
            PlayerPrefs.SetInt(_curInfo.PlayerName + "CurQuestSceneIDKey", (int)argLongArray[0]);
        }

        /// <summary>
        /// 初始化隊伍UI介面.
        /// </summary>
        /// <param name="curPartyData">當前隊伍資訊</param>
        /// <param name="type">隊伍資訊UI類型</param>
        public void TurnOn(string curPartyData, PartyUIType type)
        {
            // Clears the mission name first, so the early returns below leave the label empty
            // rather than stale.
            UIUtility.SetLabelText(MissionName, string.Empty, this);
            // Clearing this flag lets OnUIVisible call TurnOn again in the Classroom scene.
            _isOnMatchStart = false;
            _curPartyData = curPartyData;
            _curPartyUIType = type;
            // -1 is the no-quest value checked after decoding.
            _curQuestID = -1;

            if(Camera.main == null)
            {
                // 避免任務未開放的狀態下刷新/重生20levle陣亡, 導致在登入場景打開戰鬥場景的問題(.CurMatchData會不見).
                //Camera找不到主攝影機(代表還在Login場景)
                return;
            }

            // Null party data hides the member display and stops. _curMatchData keeps its previous
            // value.
            if(curPartyData != null)
            {
                _curMatchData = MatchData.Decode(curPartyData, ref _curQuestID, ref _curGuid);
                SetMissionName();
            }
            else
            {
                PartyMemberDisplayer.TurnOff();
                return;
            }

            // With no quest, or on a battle map, only the member display is hidden. The ready
            // state, captain buttons and ready-event subscription below are left as they were.
            if(_curQuestID == -1
                || Zenlebex.Framework.Singleton<Zenlebex.Framework.SceneManager>.Instance.IsBattleMap())
            {
                if(PartyMemberDisplayer != null)
                {
                    PartyMemberDisplayer.TurnOff();
                }
                return;
            }
            // Refreshes _curInfo. If no main player exists yet, it keeps its previous value.
            CheckAndSetCurrentPlayerInfoInstance();

            // For AutoParty the quest info button is shown and filled from the decoded quest ID.
            // The give-up button follows the battle-map check.
            if(type == PartyUIType.AutoParty)
            {
                // 避免自動開啟任務無法找到當前任務資訊的狀況
                AvatarHelper.Instance.MissionSceneMainID = _curQuestID;
                QuestInfoButtonInBattleScene.gameObject.SetActive(true);
                QuestGiveUpButton.gameObject.SetActive(Zenlebex.Framework.Singleton<Zenlebex.Framework.SceneManager>.Instance.IsBattleMap() ? true : false);
                SetQuestInfoSetting(_curQuestID);
            }

            if(_curInfo.TeamData == null)
                // 避免Info.TeamData為NULL的狀況下繼續執行.
                return;


            PartyMemberDisplayer.TurnOn(_curMatchData);
            // Shows the current member count against the capacity, for example "2/4".
            PartyMemberCount.text = _curMatchData.MemberList.Count + "/" + _questPartyMaxCount.ToString();
            PartyMemberCount.gameObject.SetActive(!_isTweenOn);
            // Members may leave only while not ready. The label key also depends on whether this
            // player is the captain.
            PartyLeaveButton.gameObject.SetActive(_curReadyState == MatchReadyState.NonReady ? true : false);
            PartyLeaveLabel.text = Localization.Get(_curInfo.TeamData.CaptainName == _curInfo.PlayerName ? "598" : "860");
            PartyReadyLabel.text = Localization.Get(_curReadyState == MatchReadyState.NonReady ? "452" : "882");
            PartySetReadyWidget.color = _curReadyState == MatchReadyState.NonReady ? NonReadyColor : ReadyColor;
            // Ready markers and captain buttons are both built from the IsReady flags just
            // decoded.
            SetMemberCurrentStateAndIndex(_curMatchData);
            RefreshCaptainButton(GetMemberReadyCount(_curMatchData));

            // The ready button is shown only when the saved quest scene ID is a SceneMain key.
            // SuccessIntoMatch writes that ID, and an AutoParty TurnOff resets it to 0. GetInt
            // returns 0 when the key is missing.
            if(OBDATEC.Common.BaseData<int, SceneMain>.Data.ContainsKey(PlayerPrefs.GetInt(_curInfo.PlayerName + "CurQuestSceneIDKey")))
            {
                UIUtility.ObjectSetActive(PartySetReadyButton, true);
            }
            else
            {
                UIUtility.ObjectSetActive(PartySetReadyButton, false);
            }

            // Runs on the first TurnOn after Start or after an AutoParty TurnOff. Forcing
            // _isTweenOn to false makes OnPartyMemberSideClicked flip it to true and play
            // PositionTweener forward, so the member panel opens expanded. That call also flips
            // _isOpenInfo.
            if(!_isStartTweenerOnce)
            {
                _isStartTweenerOnce = true;
                SetTweeners(_isOpenInfo);
                _isTweenOn = false;
                if(!_isTweenOn)
                    OnPartyMemberSideClicked();

            }
            // Sets the mission name again after the setup above.
            SetMissionName();

            // Message
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnPartyMemberSetReady -= OnPartyMemberSetReadyState;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnPartyMemberSetReady += OnPartyMemberSetReadyState;
        }

        /// <summary>
        /// 關閉隊伍UI介面(離開隊伍,離開任務等).
        /// </summary>
        /// <param name="type">隊伍資訊UI類型</param>
        public void TurnOff(PartyUIType type)
        {
            // Clears the mission name.
            UIUtility.SetLabelText(MissionName, string.Empty, this);
            // Refreshes _curInfo when a main player exists; otherwise it keeps its previous value.
            CheckAndSetCurrentPlayerInfoInstance();

            // AutoParty resets the once flag, so the next TurnOn expands the member panel again.
            // Other types keep the flag as it was.
            _isStartTweenerOnce = type == PartyUIType.AutoParty ? false : _isStartTweenerOnce;
            if(MainPlayerInfoComponent.Current != null)
            {
                _curInfo = MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo;
                // Drops the match data held on the player info.
                _curInfo.CurMatchData = null;
            }
            // Resets the local ready state and the mission scene ID to their no-party values.
            _curReadyState = MatchReadyState.NonReady;
            AvatarHelper.Instance.MissionSceneMainID = -1;
            // Message
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnPartyMemberSetReady -= OnPartyMemberSetReadyState;

            if(PartyMemberDisplayer != null)
            {
                PartyMemberDisplayer.TurnOff();
            }

            // Puts the buttons back in the member layout: the ready button is shown, and the start
            // button and plus sprite are hidden.
            if(PartySetReadyButton != null)
            {
                PartySetReadyButton.gameObject.SetActive(true);
            }

            if(PartyStartQuestButton != null)
            {
                PartyStartQuestButton.gameObject.SetActive(false);
            }

            if(PartySideBtnReadySprite != null)
            {
                PartySideBtnReadySprite.gameObject.SetActive(false);
            }

            if(QuestInfoButtonInBattleScene != null)
            {
                QuestInfoButtonInBattleScene.gameObject.SetActive(false);
            }

            //ifPartyUIType.AutoParty是副本關卡同樣會刪除資料, 只是當前任務開始後才重新存取.
            if(type == PartyUIType.AutoParty)
            {
                // Once both keys are cleared, OnUIVisible no longer treats a quest as open, and
                // IfClientHasQuestDataThenShowQuestMemberUI stops at the empty string.
                PlayerPrefs.SetString(_curInfo.PlayerName + "MatchData", string.Empty);
                PlayerPrefs.SetInt(_curInfo.PlayerName + "CurQuestSceneIDKey", 0);
            }

            // Closes the quest info slide if it is open.
            if(_isInfoOn)
            {
                _isInfoOn = false;
                _isQuestTweenState = _isInfoOn;
                QuestTweener.Play(_isInfoOn);
            }
        }

        /// <summary>
        /// 保障在匹配成功後可以開啟任務UI(會有Current Instance of Player Name為NULL的Log, 但是可以開啟任務).
        /// </summary>
        public void OnMatchStartQuestCountDown()
        {
            // While set, OnUIVisible does not call TurnOn in the Classroom scene. The next TurnOn
            // clears it.
            _isOnMatchStart = true;
        }

        /// <summary>
        /// 設定隊員的ready內容檢查.
        /// </summary>
        /// <param name="curData">當前隊伍資訊</param>
        private void SetMemberCurrentStateAndIndex(MatchData curData)
        {
            // One marker per slot, shown when the member in that slot is ready. Slots past the
            // member count are hidden. For example, with 4 sprites and members [ready, not ready],
            // only sprite 0 is shown. Because the loop runs over the sprite array, members beyond
            // the sprite count get no marker.
            for(int i = 0; i < PartyMemberReadySprite.Length; i++)
            {
                PartyMemberReadySprite[i].gameObject.SetActive(
                    (i >= curData.MemberList.Count ? 0 : (curData.MemberList[i].IsReady ? 1 : 0)) == 0 ? false : true);
            }
        }

        /// <summary>
        /// 於場景動畫過後開啟任務(隊伍)介面.
        /// </summary>
        private void OpenPartyInfoAfterIntroCamera()
        {
            // Replays TurnOn with the party data and UI type stored by the last TurnOn or
            // OnUIVisible.
            TurnOn(_curPartyData, _curPartyUIType);
        }

        /// <summary>
        /// 設定當前玩家資訊實體的instance
        /// </summary>
        /// <param name="isShowMessage">判斷是否會有當前玩家資訊實體為NULL的錯誤訊息Log產生</param>
        /// <returns>回傳是否成功設定當前玩家資訊實體</returns>
        private bool CheckAndSetCurrentPlayerInfoInstance(bool isShowMessage = false)
        {
            // Returns false and leaves _curInfo unchanged when there is no main player or no Info.
            // The error is logged only when the caller asks for it.
            if(MainPlayerInfoComponent.Current == null
                || MainPlayerInfoComponent.Current.Info == null)
            {
                if(isShowMessage)
                {
                    Zenlebex.Framework.Logging.CommonLogger.Error("[UIMissionPartyRootContriller.SendGiveUpQuestRequest] CurInfo is null");
                }
                return false;
            }

            _curInfo = MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo;
            return true;
        }

        /// <summary>
        /// 關卡與隊員資訊下推的TWEENR動畫開關.
        /// </summary>
        /// <param name="isOpenInfo">是否開啟關卡與隊員情報</param>
        private void SetTweeners(bool isOpenInfo)
        {
        }


        /// <summary>
        /// 若當前玩家資訊instance的隊員資訊與ready資訊在場景LINK過後遺失, 則以客戶端記錄的資料建立Instance.
        /// </summary>
        /// <param name="isVisible">顯示狀態(前面的UI打開的聯動, 後邊的UI應關閉)</param>
        private void IfClientHasQuestDataThenShowQuestMemberUI(bool isVisible)
        {
            // Acts only in the Classroom scene and only when a MatchData key is saved. An empty
            // saved string, as written by TurnOff or the give-up request, stops here.
            if(Zenlebex.Framework.Singleton<Zenlebex.Framework.SceneManager>.Instance.CurrentSceneType == Zenlebex.Framework.SceneType.Classroom
                && PlayerPrefs.HasKey(_curInfo.PlayerName + "MatchData"))
            {
                string data = PlayerPrefs.GetString(_curInfo.PlayerName + "MatchData");
                if(string.IsNullOrEmpty(data))
                    return;

                _curInfo = MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo;
                // The decoded data is stored on the player info, and TurnOn then decodes the same
                // string again for the panel.
                _curInfo.CurMatchData = MatchData.Decode(data, ref _curQuestID, ref _curGuid);
                TurnOn(data, _curPartyUIType);
            }
        }

        /// <summary>
        /// 刷新隊長按鈕.
        /// </summary>
        /// <param name="curReadyCount">隊員準備計數器</param>
        private void RefreshCaptainButton(int curReadyCount)
        {
            // Only the captain's layout changes. Members keep the layout set in TurnOff.
            if(_curInfo.TeamData.CaptainName != _curInfo.PlayerName)
                return;

            // When every member is ready, the ready button moves left and narrows to 122 to make
            // room for the start button. For example, 3 of 3 ready shows the start button, while 2
            // of 3 hides it and restores width 172 at x 75.
            if(curReadyCount == _curMatchData.MemberList.Count)
            {
                // 開始準備狀態
                PartySetReadyButton.transform.localPosition = new Vector3(-100, -250, 0);
                PartySetReadyButton.transform.FindChild("Bt_sprite").GetComponent<UISprite>().SetDimensions(122, 42);
                PartySideBtnReadySprite.gameObject.SetActive(true);
                PartyStartQuestButton.gameObject.SetActive(true);
            }
            else
            {
                // 隊伍人數未齊全狀態
                PartySetReadyButton.transform.localPosition = new Vector3(75, -250, 0);
                PartySetReadyButton.transform.FindChild("Bt_sprite").GetComponent<UISprite>().SetDimensions(172, 42);
                PartySideBtnReadySprite.gameObject.SetActive(false);
                PartyStartQuestButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 刷新隊員按鈕資訊.
        /// </summary>
        private void RefreshMemberInfo()
        {
            // Applies the same three ready-state rules that TurnOn applies, without rebuilding the
            // member list.
            PartyLeaveButton.gameObject.SetActive(_curReadyState == MatchReadyState.NonReady ? true : false);
            PartySetReadyWidget.color = _curReadyState == MatchReadyState.NonReady ? NonReadyColor : ReadyColor;
            PartyReadyLabel.text = Localization.Get(_curReadyState == MatchReadyState.NonReady ? "452" : "882");
        }

        /// <summary>
        /// 計算隊伍中有幾人是準備狀態.
        /// </summary>
        /// <param name="matchData">當前隊伍資訊</param>
        /// <returns> 回傳準備狀態人數. </returns>
        private int GetMemberReadyCount(MatchData matchData)
        {
            // Counts members whose IsReady flag is set. An empty list gives 0.
            int memberCount = 0;
            for(int i = 0; i < matchData.MemberList.Count; i++)
            {
                if(matchData.MemberList[i].IsReady)
                {
                    memberCount++;
                }
            }
            return memberCount;
        }

        /// <summary>
        /// Subscribes here and unsubscribes in OnDestroy.
        /// </summary>
        private void Awake()
        {
            Zenlebex.Framework.Singleton<Zenlebex.Framework.UserInputManager>.Instance.UIEvent.AddUIVisiableEvent(OnUIVisible);
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnClickBlockingPanel += OnClickedMissionInfoButton;
        }

        /// <summary>
        /// Starts with _isOpenInfo true and every timer, finished and once flag cleared.
        /// </summary>
        private void Start()
        {
            _isOpenTimer = false;
            _isOpenInfo = true;
            _isStartTweenerOnce = false;
            _isQuestFinished = false;
            _instance = this;
            // Retention time in seconds, read from the Constant table's Value01. The dictionary
            // indexer throws if the key is absent.
            _exitTime = OBDATEC.Common.BaseData<string, Constant>.Data["MultiplayerMissionRetainedTime"].Value01;
            _panel = GetComponent<UIPanel>();
            // Caches the depth only when a UIPanel is present. Otherwise _panelDepth stays 0 and
            // the blocking panel gets depth -1.
            if(_panel != null)
                _panelDepth = _panel.depth;

            if(MainPlayerInfoComponent.Current != null)
            {
                _curInfo = MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo;
            }
        }

        private void Update()
        {
            // The label shows the whole seconds left. For example, with _exitTime 10 and
            // _timeCounter 3.7, it shows 10 - 3 = 7.
            if(_isOpenTimer)
            {
                _timeCounter += Time.deltaTime;
                QuestFinishedLabel.text = string.Format(Localization.Get("880"), (_exitTime - (int)_timeCounter));
                // At expiry the timer stops and resets. The bonus RPC is sent and the label hidden
                // only if a main player is found; otherwise nothing is sent and the label stays.
                if(_timeCounter >= _exitTime)
                {
                    _isOpenTimer = false;
                    _timeCounter = 0;
                    if(CheckAndSetCurrentPlayerInfoInstance())
                    {
                        QuestFinishedLabel.gameObject.SetActive(false);
                        _curInfo.SendRPCQuest(new long[1] { (long)MissionStateIndex.AssignBonus }, _curQuestRewardData);
                    }
                }
            }
        }

        /// <summary>
        /// Removes all three handlers added in Awake and TurnOn.
        /// </summary>
        private void OnDestroy()
        {
            Zenlebex.Framework.Singleton<Zenlebex.Framework.UserInputManager>.Instance.UIEvent.RemoveUIVisiableEvent(OnUIVisible);
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnClickBlockingPanel -= OnClickedMissionInfoButton;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnPartyMemberSetReady -= OnPartyMemberSetReadyState;
        }

        private void OnUIVisible(int type, bool isVisible, string callerName)
        {
            // Only UI type 0 is handled here; other types are ignored.
            if(type == 0)
            {
                if(PositionTweener != null)
                {
                    // The member panel object follows the visibility change even when there is no
                    // main player yet.
                    UIUtility.TurnAll(PositionTweener.gameObject, isVisible, null);
                }

                if(MainPlayerInfoComponent.Current == null
                    || MainPlayerInfoComponent.Current.Info == null)
                {
                    return;
                }

                // Clears the quest tween state for the new visibility.
                _isQuestTweenState = false;
                _curInfo = MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo;
                bool currentIsBattleScene = Zenlebex.Framework.Singleton<Zenlebex.Framework.SceneManager>.Instance.IsBattleMap();
                // A non-zero saved scene ID means an open quest. That sets the UI type to
                // AutoParty; otherwise it is Invalid.
                bool currentIsQuestOpen = PlayerPrefs.GetInt(_curInfo.PlayerName + "CurQuestSceneIDKey") == 0 ? false : true;
                _curPartyUIType = currentIsQuestOpen ? PartyUIType.AutoParty : PartyUIType.Invalid;

                QuestGiveUpButton.gameObject.SetActive(currentIsBattleScene ? true : false);
                // The info button stays hidden after a quest has finished. On a battle map it
                // follows visibility; elsewhere it follows visibility only while a quest is open.
                QuestInfoButtonInBattleScene.gameObject.SetActive(_isQuestFinished ? false : (currentIsBattleScene ? isVisible : (currentIsQuestOpen ? isVisible : false)));
                // _isQuestTweenState was set to false above, so this line always deactivates the
                // quest display.
                QuestInfoInBattleScene.gameObject.SetActive(_isQuestTweenState ? isVisible : false);

                // 是否要開啟隊伍資訊?
                if(_curPartyUIType == PartyUIType.AutoParty && isVisible)
                // 從其他UI關閉後開啟Quest UI, 或從戰鬥場景進入抓取隊伍資訊
                {
                    // Rebuilds the panel from the saved PlayerPrefs data, for example after coming
                    // back from a battle scene.
                    IfClientHasQuestDataThenShowQuestMemberUI(isVisible);
                }
                else if(Zenlebex.Framework.Singleton<Zenlebex.Framework.SceneManager>.Instance.CurrentSceneType == Zenlebex.Framework.SceneType.Classroom
                    && isVisible
                    && !_isOnMatchStart)
                {
                    // Shows the panel again with the stored party data, except after
                    // OnMatchStartQuestCountDown.
                    TurnOn(_curPartyData, _curPartyUIType);
                }

                // When the UI is hidden, an open quest info is closed through its own toggle,
                // which also turns off the blocking panel.
                if(!isVisible && _isInfoOn)
                {
                    OnQuestInfoButtonClicked();
                }
            }
        }

        /// <summary>
        /// 隊員的準備狀態設定.
        /// </summary>
        /// <param name="memberName">隊員名稱</param>
        /// <param name="isReady">是否準備 (1. READY, 2. NOT READY)</param>
        private void OnPartyMemberSetReadyState(string memberName, long isReady)
        {
            // Updates the named member's flag, then counts every ready member, including unchanged
            // ones. For example, with A already ready and B becoming ready out of 3 members, the
            // count is 2 and the start button stays hidden. An isReady of 1 means ready; any other
            // value means not ready.
            int curReadyCount = 0;
            for(int i = 0; i < _curMatchData.MemberList.Count; i++)
            {
                if(memberName == _curMatchData.MemberList[i].PlayerName)
                {
                    _curMatchData.MemberList[i].IsReady = isReady == 1 ? true : false;
                    // Uses the member index as the sprite index, so the sprite array must be at
                    // least as long as the member list.
                    PartyMemberReadySprite[i].gameObject.SetActive(isReady == 1 ? true : false);
                }
                if(_curMatchData.MemberList[i].IsReady)
                {
                    curReadyCount++;
                }
            }
            RefreshMemberInfo();
            RefreshCaptainButton(curReadyCount);
        }

        private void SetBlockingPanel(bool isOpen)
        {
            if(isOpen)
            {
                // The blocking panel is placed one depth level below this panel, so it catches
                // clicks everywhere except on this panel.
                Zenlebex.Framework.Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.MissionPartyQuestInfo, _panelDepth - 1);
            }
            else
            {
                Zenlebex.Framework.Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.MissionPartyQuestInfo);
            }
        }

        /// <summary>
        /// 發送準備狀態.
        /// </summary>
        /// <param name="result">是否進入匹配狀態之要求</param>
        private void SendQuestReadyResult(bool result)
        {
            // On confirmation, sets Ready and sends the quest ID in the same list format used when
            // cancelling.
            if(result)
            {
                List<object> fakeData = new List<object>();
                fakeData.Add(_curQuestID);
                string data = NormalListCodec.Encode(fakeData);
                _curReadyState = MatchReadyState.Ready;
                _curInfo.SendRPCSetMatchReady(_curReadyState, data);
            }
        }

        /// <summary>
        /// 隊長通知隊員開始副本戰鬥的請求.
        /// </summary>
        /// <param name="result">關卡開始要求(判斷方式需要在Protocol中說明, 目前是以隊長的角度)</param>
        private void SendStartQuestReuslt(bool result)
        {
            if(result)
            {
                // Decodes the stored party data again only to refresh _curQuestID; the returned
                // MatchData is not used. The RPC payload is a dictionary whose "questID" key holds
                // that ID.
                MatchData.Decode(_curPartyData, ref _curQuestID, ref _curGuid);
                Dictionary<string, object> dictQuestID = new Dictionary<string, object>();
                dictQuestID["questID"] = _curQuestID;
                _curInfo.SendRPCSetMatchStartQuest(MatchReadyState.Ready, NormalDictCodec.Encode(dictQuestID));
            }
        }

        /// <summary>
        /// 關卡結束後離開副本的請求
        /// </summary>
        /// <param name="result">要求離開副本確認</param>
        private void SendQuestFinishedResult(bool result)
        {
            // Sends the saved reward data on confirmation, the same request the timer in Update
            // sends when it runs out.
            if(result && CheckAndSetCurrentPlayerInfoInstance(true))
            {
                _curInfo.SendRPCQuest(new long[1] { (long)MissionStateIndex.AssignBonus }, _curQuestRewardData);
            }
        }

        /// <summary>
        /// 關卡中放棄任務的請求
        /// </summary>
        /// <param name="result">放棄任務確認</param>
        private void SendGiveUpQuestRequest(bool result)
        {
            // Clears both saved keys before sending the give-up RPC, so OnUIVisible no longer sees
            // an open quest.
            if(result && CheckAndSetCurrentPlayerInfoInstance(true))
            {
                QuestTweener.Play(false);
                PlayerPrefs.SetString(_curInfo.PlayerName + "MatchData", string.Empty);
                PlayerPrefs.SetInt(_curInfo.PlayerName + "CurQuestSceneIDKey", 0);
                _curInfo.SendRPCQuest(new long[] { 5 }, string.Empty);
            }
        }

        /// <summary>
        /// 離開隊伍請求(隊長與隊員可以共用同一個要求).
        /// </summary>
        /// <param name="result">離開隊伍確認</param>
        private void SendLeaveTeamRequest(bool result)
        {
            if(result)
            {
                // The payload is a JSON object holding this player's name, sent with the LeaveTeam
                // command whether the sender is the captain or a member.
                var json = new LitJson.JsonData();
                json["PlayerName"] = _curInfo.PlayerName;
                _curInfo.SendRPCTeam(new long[] { (long)TeamCmdIndex.LeaveTeam }, json.ToJson());
            }
        }

        /// <summary>
        /// 在關卡結束前設定當前隊伍任務的名稱.
        /// </summary>
        private void SetMissionName()
        {
            // Shows the localized SceneMain name, or an empty label when the quest ID is not a
            // key, such as -1.
            if(BaseData<int, SceneMain>.Data.ContainsKey(_curQuestID))
            {
                UIUtility.SetLabelText(MissionName, Localization.Get(BaseData<int, SceneMain>.Data[_curQuestID].Name), this);
            }
            else
            {
                UIUtility.SetLabelText(MissionName, string.Empty, this);
            }
        }

        /// <summary> 點擊空白處關閉系統資訊. </summary>
        private void OnClickedMissionInfoButton(BlockingPanel.BlockingType type)
        {
            // Reacts only to its own blocking type and toggles the quest info, which closes it
            // because the blocking panel is up only while the info is open.
            if(type == BlockingPanel.BlockingType.MissionPartyQuestInfo)
            {
                OnQuestInfoButtonClicked();
            }
        }
    }
}
