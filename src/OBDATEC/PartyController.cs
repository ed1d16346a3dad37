/*
 * Drives the party panel shown in the Classroom scene. SetUpMatchData decodes a match JSON string,
 * puts the captain first, fills the PartyMemberCell array and looks up the quest's SceneMain row
 * for the info window. Ready-state events from the main UI mediator update per-member flags,
 * choose one of three button states and toggle the dismiss, leave, cancel, ready and start buttons
 * to match, with the captain seeing a different set. The party and info panels slide open
 * exclusively of each other, and type 0 visibility events hide both. Leave and ready go through a
 * two-button confirmation dialog before an RPC is sent.
 */
using Zenlebex.Framework.Logging;
using LitJson;
using Protocol;
using System;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;

namespace OBDATEC
{
    // 組隊訊息欄
    public class PartyController : MonoBehaviour
    {
        // 類型(副本類型或關卡類型)名稱Label
        [SerializeField]
        private UILabel _missionNameLabel;

        // 組隊人數Label
        [SerializeField]
        private UILabel _teammemberCountLabel;

        // 收合按鈕Object
        [SerializeField]
        private GameObject _arrowObject;

        // 隊員資訊Root Object
        [SerializeField]
        private GameObject _partyRootObject;

        // 關卡資訊Root Object
        [SerializeField]
        private GameObject _infoRootObject;

        // 脫離按鈕
        [SerializeField]
        private GameObject _leaveButton;

        // 解散按鈕
        [SerializeField]
        private GameObject _dismissButton;

        // 取消按鈕
        [SerializeField]
        private GameObject _cancelButton;

        // 準備按鈕
        [SerializeField]
        private GameObject _readyButton;

        // 開始按鈕
        [SerializeField]
        private GameObject _startButton;

        // 開關關卡資訊按鈕
        [SerializeField]
        private GameObject _infoButton;

        // 開關隊員資訊的Tweener
        [SerializeField]
        private UIPlayTween _teamUISlideTweener;

        // 開關關卡資訊的Tweener
        [SerializeField]
        private UIPlayTween _matchInfoTweener;

        // 隊員資訊Cell陣列
        [SerializeField]
        private PartyMemberCell[] _partyMemberCells;

        // 關卡資訊Display
        [SerializeField]
        private UIMissionPartyDisplay _infoWindow;

        // MatchData Json String
        private string _currentMatchDataString;

        // 自己的 MatchData (好友創的隊在室內則以其他順序呈現)
        private MatchData _orginalMatchData;

        // 顯示用的MatchData (依現在的順序負責顯示)
        private MatchData _currentMatchData;

        /// <summary>
        /// Row of the SceneMain table for _currentQuestID, passed to the info window.
        /// </summary>
        private SceneMain _currentSceneMain;

        // 關卡ID
        private Guid _currentGuid;

        // 任務ID
        private int _currentQuestID;

        // 是否為開啟狀態
        private bool _isOpened;

        // 是否正在開關(UIPlayTween)
        private bool _isTweenOn;

        // 視界內是否顯示
        private bool _isVisible;

        // 是否在開關關卡資訊
        private bool _isInfoOn;

        /// <summary>
        /// The local player, fetched lazily by SetCurrentPlayer and cached once found.
        /// </summary>
        private PlayerInfo _currentPlayer;

        /// <summary>
        /// Only SendQuestReadyResult writes this, and it always writes Ready.
        /// </summary>
        private MatchReadyState _currentReadyState;

        /// <summary>
        /// Decides which buttons SetUpButtonDisplay shows. Only OnPartyMemberSetReadyState changes
        /// it.
        /// </summary>
        private CurrentMatchState _currentButtonState;

        private static PartyController _instance = null;
        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so it is null before Awake and after destruction.
        /// </summary>
        public static PartyController Instance
        {
            get
            {
                return _instance;
            }
        }

        public void OnClickSlide()
        {
            // _isTweenOn mirrors whether the party panel is open, so each click flips it.
            PartyRootTween(!_isTweenOn);
        }

        public void OnClickOpenInfo()
        {
            InfoRootTween(!_isInfoOn);
        }

        public void OnClickReady()
        {
            // Opens a confirmation dialog. SendQuestReadyResult receives the answer and sends the
            // ready RPC only on confirm.
            Message2ButtonManager.Instance.Init(
                "883",
                "452",
                SendQuestReadyResult,
                string.Empty);
        }

        public void OnClickCancelReady()
        {
        }

        public void OnClickDismissTeam()
        {
            // Dismiss shares the leave path. OnClickLeaveTeam picks the captain's dialog text when
            // the local player leads the team.
            OnClickLeaveTeam();
        }

        public void OnClickLeaveTeam()
        {
            // Cleared before the dialog is shown, so the next SetUpMatchData call slides the panel
            // open again whatever the answer.
            _isOpened = false;

            // Captain status here comes from TeamData.CaptainName, while the button layout uses
            // the captain held in _currentMatchData.
            string message1ID = _currentPlayer.TeamData.CaptainName == _currentPlayer.PlayerName ? "598" : "596";
            string message2ID = _currentPlayer.TeamData.CaptainName == _currentPlayer.PlayerName ? "599" : "597";

            Message2ButtonManager.Instance.Init(
                message2ID,
                message1ID,
                SendLeaveTeamRequest,
                string.Empty);
        }

        public void OnClickStartQuest()
        {
        }

        public void SetUpMatchData(string matchData)
        {
            // Only the Classroom scene shows the panel. In any other scene the whole object is
            // switched off and the data is ignored.
            if (Zenlebex.Framework.Singleton<Zenlebex.Framework.SceneManager>.Instance.CurrentSceneType == Zenlebex.Framework.SceneType.Classroom)
            {
                _currentMatchDataString = matchData;

                if (_currentMatchDataString != null)
                {
                    // Decode fills _currentQuestID and _currentGuid through ref. With a null
                    // string, both keep their previous values, as do both MatchData copies.
                    _orginalMatchData = MatchData.Decode(_currentMatchDataString, ref _currentQuestID, ref _currentGuid);

                    SetSortedMatchData();
                }

                // Every cell is refilled on each call, and cells past the member count are
                // cleared.
                SetCellData();

                // First open only: slide the party panel in and keep the info panel closed. The
                // root is then shown only if type 0 visibility is also on.
                if (!_isOpened)
                {
                    PartyRootTween(true);

                    InfoRootTween(false);

                    _isOpened = true;

                    UIUtility.TurnAll(_partyRootObject, (_isVisible && _isOpened), this);
                }

                // Uses whatever quest ID the latest Decode left behind.
                _currentSceneMain = BaseData<int, SceneMain>.Data[_currentQuestID];

                _infoWindow.SetQuestPartyInfo(null, _currentSceneMain);
            }
            // 在室外直接關閉
            else
            {
                UIUtility.ObjectSetActive(this.gameObject, false, this);
            }
        }

        private void Awake()
        {
            // Registered in Awake so that visibility changes are tracked even before Start runs.
            _instance = this;

            Zenlebex.Framework.Singleton<Zenlebex.Framework.UserInputManager>.Instance.UIEvent.AddUIVisiableEvent(OnUIVisible);
        }

        private void Start()
        {
            // Subscribed in Start and removed in OnDestroy, alongside the visibility handler added
            // in Awake.
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnPartyMemberSetReady += OnPartyMemberSetReadyState;
        }

        private void OnDestroy()
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnPartyMemberSetReady -= OnPartyMemberSetReadyState;

            Zenlebex.Framework.Singleton<Zenlebex.Framework.UserInputManager>.Instance.UIEvent.RemoveUIVisiableEvent(OnUIVisible);

            _instance = null;
        }

        private void OnUIVisible(int type, bool isVisible, string callerName)
        {
            // Other visibility types are ignored.
            if (type == 0)
            {
                _isVisible = isVisible;

                // Cells are notified only when hiding; showing again relies on the TurnAll calls
                // below.
                if (!_isVisible)
                {
                    for (int i = 0; i < _partyMemberCells.Length; i++)
                    {
                        _partyMemberCells[i].SetUIVisible(_isVisible && _isOpened);
                    }
                }

                // Both roots follow the same rule: they are shown only when the UI is visible and
                // the panel has been opened, so visible true with _isOpened false keeps them
                // hidden.
                UIUtility.TurnAll(_partyRootObject, _isVisible && _isOpened, this);

                UIUtility.TurnAll(_infoRootObject, _isVisible && _isOpened, this);
            }
        }

        private void SetUpButtonDisplay()
        {
            // Captain status is judged from _currentMatchData, so SetUpMatchData must have run
            // first. NotRaedy: the captain gets dismiss and ready, others get leave and ready.
            // Raedy: only cancel. AllReady: cancel for everyone, plus start for the captain.
            switch ((CurrentMatchState)_currentButtonState)
            {
                case CurrentMatchState.NotRaedy:
                    if (_currentMatchData.CaptainData.PlayerName == _currentPlayer.PlayerName)
                    {
                        UIUtility.ObjectSetActive(_dismissButton, true, this);

                        UIUtility.ObjectSetActive(_leaveButton, false, this);

                        UIUtility.ObjectSetActive(_cancelButton, false, this);

                        UIUtility.ObjectSetActive(_readyButton, true, this);

                        UIUtility.ObjectSetActive(_startButton, false, this);
                    }
                    else
                    {
                        UIUtility.ObjectSetActive(_dismissButton, false, this);

                        UIUtility.ObjectSetActive(_leaveButton, true, this);

                        UIUtility.ObjectSetActive(_cancelButton, false, this);

                        UIUtility.ObjectSetActive(_readyButton, true, this);

                        UIUtility.ObjectSetActive(_startButton, false, this);
                    }
                    break;

                case CurrentMatchState.Raedy:
                    UIUtility.ObjectSetActive(_dismissButton, false, this);

                    UIUtility.ObjectSetActive(_leaveButton, false, this);

                    UIUtility.ObjectSetActive(_cancelButton, true, this);

                    UIUtility.ObjectSetActive(_readyButton, false, this);

                    UIUtility.ObjectSetActive(_startButton, false, this);
                    break;

                case CurrentMatchState.AllReady:
                    if (_currentMatchData.CaptainData.PlayerName == _currentPlayer.PlayerName)
                    {
                        UIUtility.ObjectSetActive(_dismissButton, false, this);

                        UIUtility.ObjectSetActive(_leaveButton, false, this);

                        UIUtility.ObjectSetActive(_cancelButton, true, this);

                        UIUtility.ObjectSetActive(_readyButton, false, this);

                        UIUtility.ObjectSetActive(_startButton, true, this);
                    }
                    else
                    {
                        UIUtility.ObjectSetActive(_dismissButton, false, this);

                        UIUtility.ObjectSetActive(_leaveButton, false, this);

                        UIUtility.ObjectSetActive(_cancelButton, true, this);

                        UIUtility.ObjectSetActive(_readyButton, false, this);

                        UIUtility.ObjectSetActive(_startButton, false, this);
                    }
                    break;

                default:
                    break;
            }
        }

        private void SetCellData()
        {
            // Cell i shows MemberList[i], so after SetSortedMatchData, cell 0 holds the captain.
            for (int i = 0; i < _partyMemberCells.Length; i++)
            {
                if (i < _currentMatchData.MemberList.Count)
                {
                    _partyMemberCells[i].SetupPlayerData(_currentMatchData.MemberList[i]);

                    // Kick buttons appear only when the local player is found and is the captain,
                    // and never on the captain's own cell. SetCurrentPlayer short-circuits the
                    // test when no player is available.
                    if (SetCurrentPlayer() && _currentPlayer.PlayerName == _currentMatchData.CaptainData.PlayerName
                        && _currentPlayer.PlayerName != _currentMatchData.MemberList[i].PlayerName)
                    {
                        _partyMemberCells[i].SetKickButton(true);
                    }
                }
                else
                {
                    _partyMemberCells[i].ClearPlayerData();
                }
            }
        }

        private void SetSortedMatchData()
        {
            // Builds a new display copy instead of reordering _orginalMatchData. The member
            // objects are shared, so later IsReady changes show through both copies.
            _currentMatchData = new MatchData();

            _currentMatchData.MemberList = new List<MatchMemberData>();

            // Pre-sizes the list so that slots can be assigned by index.
            for (int i = 0; i < _orginalMatchData.MemberList.Count; i++)
            {
                _currentMatchData.MemberList.Add(new MatchMemberData());
            }

            _currentMatchData.TeamID = _orginalMatchData.TeamID;

            _currentMatchData.CaptainData = _orginalMatchData.CaptainData;

            // The captain goes to slot 0 and everyone else keeps their relative order from slot 1,
            // so A, B (captain), C becomes B, A, C. This expects exactly one member with the
            // captain's name. With none, the last write lands past the end of the list and throws;
            // with two, the later one overwrites slot 0 and the last slot keeps a blank
            // MatchMemberData.
            int j = 1;

            for (int i = 0; i < _orginalMatchData.MemberList.Count; i++)
            {
                if (_orginalMatchData.MemberList[i].PlayerName == _orginalMatchData.CaptainData.PlayerName)
                {
                    _currentMatchData.MemberList[0] = _orginalMatchData.MemberList[i];
                }
                else
                {
                    _currentMatchData.MemberList[j] = _orginalMatchData.MemberList[i];

                    j++;
                }
            }
        }

        private bool SetCurrentPlayer()
        {
            // Caches the local player once, and returns false only while
            // MainPlayerInfoComponent.Current is null.
            if (_currentPlayer == null)
            {
                if (MainPlayerInfoComponent.Current != null)
                {
                    _currentPlayer = MainPlayerInfoComponent.Current.Info as PlayerInfo;

                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        // 開關隊伍資訊(Slide)
        private void PartyRootTween(bool isOn)
        {
            // When opening, also closes the info panel if it is open.
            _isTweenOn = isOn;

            _teamUISlideTweener.Play(_isTweenOn);

            // The nested InfoRootTween call passes false and so never calls back, which stops the
            // mutual closing after one step.
            if (isOn && _isInfoOn)
            {
                InfoRootTween(false);
            }

            // When open, the arrow sits at 0 degrees and the member count label is hidden. When
            // closed, the arrow turns 180 degrees about Y and the count is shown.
            if (_isTweenOn)
            {
                _arrowObject.transform.localEulerAngles = Vector3.zero;

                UIUtility.ObjectSetActive(_teammemberCountLabel.gameObject, false, this);
            }
            else
            {
                _arrowObject.transform.localEulerAngles = new Vector3(0, 180, 0);

                UIUtility.ObjectSetActive(_teammemberCountLabel.gameObject, true, this);
            }
        }

        // 開關關卡資訊(Slide)
        private void InfoRootTween(bool isOn)
        {
            // When opening, also collapses the party panel if it is open.
            _isInfoOn = isOn;

            _matchInfoTweener.Play(_isInfoOn);

            // Same one-step recursion as PartyRootTween: the nested call passes false and does not
            // call back.
            if (isOn && _isTweenOn)
            {
                PartyRootTween(false);
            }
        }

        private void SendQuestReadyResult(bool result)
        {
            if (result)
            {
                // The new state is only sent from here; the buttons change when the matching
                // OnPartyMemberSetReady event arrives.
                _currentReadyState = MatchReadyState.Ready;

                _currentPlayer.SendRPCSetMatchReady(_currentReadyState, string.Empty);
            }
        }

        // 送出離開隊伍的Request
        private void SendLeaveTeamRequest(bool result)
        {
            if (result)
            {
                JsonData playerNameData = new JsonData();

                // Sends the local player's own name with team key 1, whereas PartyMemberCell sends
                // key 0 with the kicked member's name.
                playerNameData["PlayerName"] = (string)_currentPlayer.PlayerName;

                _currentPlayer.SendRPCTeam(new long[] { 1 }, playerNameData.ToJson());
            }
        }

        private void RefreshMemberInfo()
        {
        }

        private void OnPartyMemberSetReadyState(string memberName, long isReady)
        {
            // Counts ready members across the whole list, including the one just updated.
            int readyNum = 0;

            for (int i = 0; i < _currentMatchData.MemberList.Count; i++)
            {
                if (memberName == _currentMatchData.MemberList[i].PlayerName)
                {
                    // Only a value of exactly 1 counts as ready.
                    _currentMatchData.MemberList[i].IsReady = isReady == 1;

                    // Cells are indexed like the sorted member list, the same pairing SetCellData
                    // uses.
                    _partyMemberCells[i].SetReady(isReady == 1);
                }

                // 若該隊員為已完成
                if (_currentMatchData.MemberList[i].IsReady)
                {
                    readyNum++;
                }
            }

            // Priority is: all ready, then the local player's own change, then falling back from
            // AllReady. Example: three members, all ready, with B as the local player. If C turns
            // 0, readyNum drops to 2 and C is not B, so the state falls from AllReady to Raedy
            // because B's entry is still ready. Events for other members while not everyone is
            // ready leave the state unchanged.
            if (readyNum >= _currentMatchData.MemberList.Count)
            {
                _currentButtonState = CurrentMatchState.AllReady;
            }
            else if (memberName == _currentPlayer.PlayerName && isReady == 1)
            {
                _currentButtonState = CurrentMatchState.Raedy;
            }
            else if (memberName == _currentPlayer.PlayerName && isReady == 0)
            {
                _currentButtonState = CurrentMatchState.NotRaedy;
            }
            else if (_currentButtonState == CurrentMatchState.AllReady)
            {
                _currentButtonState = _currentMatchData.MemberList.Exists(m => m.PlayerName == _currentPlayer.PlayerName && m.IsReady)
                    ? CurrentMatchState.Raedy : CurrentMatchState.NotRaedy;
            }

            SetUpButtonDisplay();
        }

        public enum TeamState
        {
            NoInTeam,
            InTeam
        }

        private enum CurrentMatchState
        {
            NotRaedy,
            Raedy,
            AllReady
        }
    }
}
