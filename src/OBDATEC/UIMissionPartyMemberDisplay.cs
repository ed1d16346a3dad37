/*
 * Shows up to four member slots for a party: name, level, class icon, and a waiting label in empty
 * slots. Kick buttons are visible only to the captain, and only for other members. TurnOn
 * subscribes the kick handler, copies the match with the captain moved to slot 0, and fills the
 * slots from that copy; TurnOff unsubscribes. A kick goes through a confirm dialog and sends a
 * team RPC naming the player shown in the clicked slot.
 */
using Zenlebex.Framework.Logging;
using Zenlebex.WB.Common;
using LitJson;
using Protocol;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;

namespace OBDATEC
{
    public class UIMissionPartyMemberDisplay : MonoBehaviour
    {
        /// <summary>
        /// Slot count. Every Member* array must hold at least this many entries, because the loops
        /// index them from 0 to 3.
        /// </summary>
        private const int _questPartyMaxCount = 4;
        /// <summary>
        /// Maps a class id to an icon sprite. A class not listed here leaves the slot's icon sprite
        /// as it was.
        /// </summary>
        private static Dictionary<int, string> _careerTypeToCareerIconNameDict = new Dictionary<int, string>() {
            { 1 , "mainUI_baitie_01"},
            { 2 , "mainUI_hamo_01"}
        };

        #region Inspector Setting Data
        #region Component
        /// <summary>
        /// 成員顯示
        /// </summary>
        public UIGrid MemberListGrid = null;
        /// <summary>
        /// 成員顯示
        /// </summary>
        public GameObject[] MemberCell = null;
        /// <summary>
        /// 成員職業
        /// </summary>
        public UISprite[] MemberCareer = null;
        /// <summary>
        /// 成員狀態
        /// </summary>
        public UISprite[] MemberReady = null;
        /// <summary>
        /// 成員名稱
        /// </summary>
        public UILabel[] MemberName = null;
        /// <summary>
        /// 成員等級
        /// </summary>
        public UILabel[] MemberLevel = null;
        /// <summary>
        /// 成員等待
        /// </summary>
        public UILabel[] MemberWaiting = null;
        public UIButton[] MemberKickButton = null;
        #endregion
        #endregion

        #region Field
        /// <summary>
        /// Player info captured in TurnOn and used by the kick checks and the RPC.
        /// </summary>
        ClientPlugin.PlayerInfo _curInfo;
        MatchData _dataAfterSortting;
        /// <summary>
        /// Carries the clicked slot from the kick click to the dialog answer, since the dialog
        /// callback receives only the answer.
        /// </summary>
        int _curBtnIndex;
        #endregion

        #region Unity Methods
        #endregion
        #region Event Handlers
        #endregion
        #region Public Methods
        /// <summary>
        /// 初始化。
        /// </summary>
        public void TurnOn(MatchData matchData)
        {
            // Removing before adding keeps a single subscription when TurnOn runs more than once.
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMemberKickButtonClicked -= OnKickQuestPartyMember;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMemberKickButtonClicked += OnKickQuestPartyMember;
            _curInfo = MainPlayerInfoComponent.Current.Info as ClientPlugin.PlayerInfo;
            SetSortedMatchData(matchData);
            SetQuestPartyRootInfo(_dataAfterSortting);
            SetQuestPartyCommonMemberInfo(_dataAfterSortting);
            this.gameObject.SetActive(true);
        }

        public void TurnOff()
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMemberKickButtonClicked -= OnKickQuestPartyMember;
            this.gameObject.SetActive(false);
        }
        public void SetQuestPartyRootInfo(MatchData matchData)
        {
            // Hides every ready mark and kick button, then shows a kick button on each filled slot
            // except the player's own, and only when the player is the team captain. TeamData must
            // exist whenever the match has members.
            for (int i = 0; i < _questPartyMaxCount; i++)
            {
                MemberReady[i].gameObject.SetActive(false);
                MemberKickButton[i].gameObject.SetActive(false);
                if (matchData.MemberList.Count > i)
                {
                    if (_curInfo.TeamData.CaptainName != _curInfo.PlayerName)
                    {
                        continue;
                    }
                    if (matchData.MemberList[i].PlayerName == _curInfo.PlayerName)
                    {
                        continue;
                    }
                    MemberKickButton[i].gameObject.SetActive(true);
                }
            }
        }
        /// <summary>
        /// 設定玩家隊伍成員資訊
        /// </summary>
        public void SetQuestPartyCommonMemberInfo(MatchData matchData)
        {
            // Slots past the member count get an empty name and level, the waiting text and a
            // hidden class icon. For example, 3 members fill slots 0-2 and slot 3 shows the
            // waiting text.
            int curPartyCount = matchData.MemberList.Count;
            Debug.Log("[" + this + ".SetQuestPartyCommonMemberInfo]curPartyCount : " + curPartyCount);

            for (int i = 0; i < _questPartyMaxCount; i++)
            {
                MemberName[i].text = (i < curPartyCount) ? matchData.MemberList[i].PlayerName : string.Empty;
                MemberLevel[i].text = (i < curPartyCount) ? "Lv." + matchData.MemberList[i].PlayerLevel.ToString() : string.Empty;
                MemberWaiting[i].text = (i < curPartyCount) ? string.Empty : Localization.Get("867");
                MemberCareer[i].gameObject.SetActive((i < curPartyCount) ? true : false);
                if ((i < curPartyCount) && _careerTypeToCareerIconNameDict.ContainsKey(matchData.MemberList[i].PlayerClass))
                {
                    MemberCareer[i].spriteName = _careerTypeToCareerIconNameDict[matchData.MemberList[i].PlayerClass];
                }
            }
            gameObject.SetActive(true);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// 剔除玩家資訊
        /// </summary>
        private void OnKickQuestPartyMember(int buttonIndex)
        {
            // Only the captain may kick; a request from anyone else is dropped without a message.
            if (_curInfo.TeamData == null)
            {
                CommonLogger.Error("[UIMissionPartyMemberDisplay.OnKickQuestPartyMember] TeamData is null");
                return;
            }
            if (_curInfo.TeamData.CaptainName != _curInfo.PlayerName)
            {
                return;
            }
            _curBtnIndex = buttonIndex;
            // The dialog is shown with the name in the clicked slot.
            Message2ButtonManager.Instance.Init("595", "594", OnKickQuestPartyMemberResult, new object[] { MemberName[buttonIndex].text }); //進入的時候已經是checked
        }
        /// <summary>
        /// 剔除玩家資訊結果
        /// </summary>
        /// <param name="result">是否OK</param>
        private void OnKickQuestPartyMemberResult(bool result)
        {
            if (result == true)
            {
                // The kicked player is named by the slot label text, so that label must still show
                // the same member when the dialog closes.
                JsonData jd = new JsonData();
                jd["PlayerName"] = MemberName[_curBtnIndex].text;
                _curInfo.SendRPCTeam(new long[1], jd.ToJson());
            }
        }
        /// <summary>
        /// 將 matchData 的 MemberList 排序，隊長放到List[0]
        /// </summary>
        private void SetSortedMatchData(MatchData matchData)
        {
            // Builds a new match with the same team id, captain and member count. The captain's
            // entry goes to index 0 and the rest follow in their original order; for example, [B,
            // A(captain), C] becomes [A, B, C]. The matchData passed in is not changed.
            _dataAfterSortting = new MatchData();
            _dataAfterSortting.MemberList = new List<MatchMemberData>();
            for (int i = 0; i < matchData.MemberList.Count; i++)
            {
                _dataAfterSortting.MemberList.Add(new MatchMemberData());
            }
            _dataAfterSortting.TeamID = matchData.TeamID;
            _dataAfterSortting.CaptainData = matchData.CaptainData;
            int nameListIndex = 1;
            for (int i = 0; i < matchData.MemberList.Count; i++)
            {
                if (matchData.MemberList[i].PlayerName == matchData.CaptainData.PlayerName)
                {
                    _dataAfterSortting.MemberList[0] = matchData.MemberList[i];
                    continue;
                }
                _dataAfterSortting.MemberList[nameListIndex] = matchData.MemberList[i];
                nameListIndex++;
            }
        }
        #endregion
    }
}
