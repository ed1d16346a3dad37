/*
 * One row in the party panel. PartyController fills it with a member's name, level and class icon,
 * or clears it to a waiting hint, and toggles its ready marker and kick button. The local player
 * is resolved lazily and cached. A kick click asks for confirmation, and only on confirm sends a
 * team RPC naming this row's member.
 */
using Zenlebex.Framework.Logging;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.ClientPlugin;
using Protocol;

namespace OBDATEC
{
    public class PartyMemberCell : MonoBehaviour
    {
        // 準備顯示用Object
        [SerializeField]
        private GameObject _readyHint;

        // 等待加入顯示用Object
        [SerializeField]
        private GameObject _waittingHint;

        // 踢出按鈕Object
        [SerializeField]
        private GameObject _kickObject;

        // 該隊員等級
        [SerializeField]
        private UILabel _levelLabel;

        // 該隊員名稱
        [SerializeField]
        private UILabel _nameLabel;

        // 該隊員職業
        [SerializeField]
        private UISprite _careerSprite;

        // [<職業Type, UISprite名稱>, ...]
        private static Dictionary<int, string> _careerTypeToCareerIconNameDict = new Dictionary<int, string>()
        {
            {1, "mainUI_baitie_01"},
            {2, "mainUI_hamo_01"},
        };

        // 當前登入者
        private PlayerInfo _currentPlayer;

        // 此Cell對應的隊員資料
        private MatchMemberData _currentMatchMemberData;

        // 準備狀態
        private bool _isReady;

        /// <summary>
        /// The level text is the level after "Lv.", so 12 becomes Lv.12. Only class values 1 and 2
        /// have icons; any other value makes the dictionary indexer throw KeyNotFoundException
        /// before the waiting hint is hidden.
        /// </summary>
        public void SetupPlayerData(MatchMemberData matchMemberData)
        {
            SetCurrentPlayer();

            _currentMatchMemberData = matchMemberData;

            UIUtility.SetLabelText(_nameLabel, matchMemberData.PlayerName, this);

            UIUtility.ObjectSetActive(_nameLabel.gameObject, true, this);

            UIUtility.SetLabelText(_levelLabel, "Lv." + matchMemberData.PlayerLevel, this);

            UIUtility.ObjectSetActive(_levelLabel.gameObject, true, this);

            UIUtility.SetSprite(_careerSprite, _careerTypeToCareerIconNameDict[(int)matchMemberData.PlayerClass], this);

            UIUtility.ObjectSetActive(_careerSprite.gameObject, true, this);

            UIUtility.ObjectSetActive(_waittingHint, false, this);
        }

        public void SetReady(bool isReady)
        {
            _isReady = isReady;

            UIUtility.ObjectSetActive(_readyHint, _isReady, this);
        }

        public void ClearPlayerData()
        {
            SetCurrentPlayer();

            UIUtility.ObjectSetActive(_nameLabel.gameObject, false, this);

            UIUtility.ObjectSetActive(_levelLabel.gameObject, false, this);

            UIUtility.ObjectSetActive(_waittingHint, true, this);

            UIUtility.ObjectSetActive(_careerSprite.gameObject, false, this);
        }

        public void SetKickButton(bool isOpen)
        {
            UIUtility.ObjectSetActive(_kickObject, isOpen, this);
        }

        public void SetUIVisible(bool isVisible)
        {
        }

        public void OnClickKickButton()
        {
            // Three gates apply: a resolved local player, existing TeamData (an error is logged if
            // it is missing), and the local player being the captain.
            if (SetCurrentPlayer())
            {
                if (_currentPlayer.TeamData == null)
                {
                    CommonLogger.Error("[UIMissionPartyMemberDisplay.OnKickQuestPartyMember] TeamData is null");
                    return;
                }

                if (_currentPlayer.TeamData.CaptainName != _currentPlayer.PlayerName)
                    return;

                // The member's name is passed as the dialog's last argument.
                Message2ButtonManager.Instance.Init(
                    "595",
                    "594",
                    KickQuestPartyMemberResult,
                    _currentMatchMemberData.PlayerName);
            }
        }

        /// <summary>
        /// Resolves the player early; SetupPlayerData and ClearPlayerData retry in case it was not
        /// available yet.
        /// </summary>
        private void Start()
        {
            SetCurrentPlayer();
        }

        private bool SetCurrentPlayer()
        {
            // Same lazy cache as PartyController.SetCurrentPlayer: returns false only while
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

        // 踢人的Reqeust
        private void KickQuestPartyMemberResult(bool result)
        {
            // Reads _currentMatchMemberData at confirmation time, so the name sent is whichever
            // member the cell holds then. The team key is 0 here, against 1 for leaving in
            // PartyController.
            if (result)
            {
                JsonData playerNameData = new JsonData();

                playerNameData["PlayerName"] = (string)_currentMatchMemberData.PlayerName;

                _currentPlayer.SendRPCTeam(new long[] { 0 }, playerNameData.ToJson());
            }
        }
    }
}
