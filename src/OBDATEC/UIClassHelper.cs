/*
 * Static helpers for the guild ("class") and rank screens. They write labels, sprites, colours and
 * slider values from raw server values such as rank flags, rank deltas, guild positions and
 * last-quit times. Most setters skip a null widget, several of them logging an error.
 * SetLoginStatus reads a LoginParams and, for offline members, falls through to SetLastLoginTime,
 * which uses the static _loginTime list as scratch space. GetMemberDictList and
 * GetSortedMemberList work as a pair: the first puts the named player at index 0, and the second
 * sorts everything after it.
 */
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using UnityEngine;
using OBDATEC;
using System;
using System.Collections.Generic;
using OBDATEC.Common;
using OBDATEC.Group.Utility;

namespace OBDATEC
{
    public static class UIClassHelper
    {
        #region Const

        /// <summary>
        /// Keys into the dictionaries that hold a member's or guild's server data; guildPos and
        /// guildName are read in this file and in UIClassJoinList.
        /// </summary>
        public const string guildJoinTime = "guild_join_time";
        public const string guildRp = "guild_rp";
        public const string personalRp = "personal_rp";
        public const string personalTotalRp = "personal_total_rp";
        public const string rankStatus = "rank_status";
        public const string guildName = "guild_name";
        public const string thisrank = "thisrank";
        public const string guildPos = "guild_pos";
        public const string isonline = "is_online";
        public const string mapSerial = "map_serial";
        public const string lastQuit = "last_quit";
        public const string roleCareer = "role_career";
        public const string roleLevel = "role_level";
        public const string roleName = "role_name";
        /// <summary>
        /// Prefix of the online text built in SetLoginStatus.
        /// </summary>
        public const string Online = "Online";
        public const string WarriorSpriteName = "mainUI_baitie_01";
        public const string MageSpriteName = "mainUI_hamo_01";
        public const string RpResource = "RPResource";
        public const string NotJoinClass = "NotJoinClass";
        public const string ClassMain = "ClassMain";
        public const string AnimationLoadingName = "AnimationUI_ClassLoading";
        /// <summary>
        /// Days of RP income that fill the progress bar in SetProgressBarValue.
        /// </summary>
        public const int WeekDay = 7;
        /// <summary>
        /// Days a member counts as new.
        /// </summary>
        public const int OneWeek = 7;
        /// <summary>
        /// A member's guild_pos values (Protocol.GuildPosition).
        /// </summary>
        public const int MemberRank = (int)global::Protocol.GuildPosition.Member;
        public const int AdvanceMemberRank = (int)global::Protocol.GuildPosition.SubLeader;
        public const int LeaderRank = (int)global::Protocol.GuildPosition.Leader;
        /// <summary>
        /// The join settings' toggles, indexed by their Protocol.GuildApplySetting.
        /// </summary>
        public const int FirstJoinSetting = (int)global::Protocol.GuildApplySetting.NeedApply;
        public const int SecondJoinSetting = (int)global::Protocol.GuildApplySetting.AutoJoin;
        public const int ThirdJoinSetting = (int)global::Protocol.GuildApplySetting.Deny;
        /// <summary>
        /// GuildData.SystemGuild of a class the game runs, which nobody manages.
        /// </summary>
        public const int SysGuild = 1;

        private const int _billboardTopThreeNameFontSize = 45;
        /// <summary>
        /// Rank deltas at or above this value count as unchanged and show no number; see
        /// GetRankStatusKey and GetStatusText.
        /// </summary>
        private const int _rankStatusMax = 99999;
        /// <summary>
        /// Sprite names for the top-three rank icons, used through _rankToIconSpriteNameDict.
        /// </summary>
        private const string _first = "60670010";
        private const string _secend = "60670011";
        private const string _third = "60670012";
        private const string _upstatusName = "rankUI_Up";
        private const string _downStatusName = "rankUI_Down";
        private const string _unchangeStatusName = "rankUI_Unchange";

        #endregion

        #region Enum

        /// <summary>
        /// Values of a member's online status; any other value means offline and leads to the
        /// last-quit display.
        /// </summary>
        private enum OnlineStatus
        {
            Raid = -1,
            Online = 1,
        }

        /// <summary>
        /// Order matters: each value is also the index into _loginTime, which SetLastLoginTime
        /// fills as days, hours, minutes, seconds.
        /// </summary>
        private enum TimeDisplayType
        {
            Day = 0,
            Hour,
            Min,
            Sec,
        }

        #endregion

        #region Field

        /// <summary>
        /// The three training score keys; this array may use the consts declared further down
        /// because const values are fixed at compile time.
        /// </summary>
        private static string[] _trainDataKeyArray = new string[] { _killCount, _hitTimes, _doneSecs };
        /// <summary>
        /// Scratch list reused by every SetLastLoginTime call; being static, it is shared by all
        /// callers.
        /// </summary>
        private static List<int> _loginTime = new List<int>();
        private static Dictionary<int, string> _rankToIconSpriteNameDict = new Dictionary<int, string>()
        {
            {(int)global::Protocol.RankFlag.TopOne,_first},
            {(int)global::Protocol.RankFlag.TopTwo,_secend},
            {(int)global::Protocol.RankFlag.TopThree,_third}
        };
        /// <summary>
        /// Unit words are localized once, when the class's static fields are initialised, so these
        /// strings do not follow a later language change. The day, hour and minute words serve as
        /// format strings that take the count as argument.
        /// </summary>
        private static Dictionary<TimeDisplayType, string> _timeDisplayTypeToUnitWord = new Dictionary<TimeDisplayType, string>()
        {
            {TimeDisplayType.Day, Localization.Get("334")},
            {TimeDisplayType.Hour, Localization.Get("335")},
            {TimeDisplayType.Min, Localization.Get("336")},
            {TimeDisplayType.Sec, Localization.Get("337")},
        };
        /// <summary>
        /// First is listed only so SetMemberRank recognises it and hides the label; its word is
        /// never shown.
        /// </summary>
        private static Dictionary<global::Protocol.GuildPosition, string> _guildPosToRankWordDict = new Dictionary<global::Protocol.GuildPosition, string>()
        {
            {global::Protocol.GuildPosition.First, Localization.Get("346")},
            {global::Protocol.GuildPosition.SubLeader, Localization.Get("345")},
            {global::Protocol.GuildPosition.Leader, Localization.Get("344")},
        };
        private const string _killCount = "kill_count";
        private const string _hitTimes = "hit_times";
        private const string _doneSecs = "done_secs";

        #endregion

        #region Public Methods

        public static void SetMemberRank(UILabel label, int memberRank)
        {
            // Positions missing from the dictionary leave the label as it is, hidden or shown.
            global::Protocol.GuildPosition rankKey = (global::Protocol.GuildPosition)memberRank;
            if (_guildPosToRankWordDict.ContainsKey(rankKey))
            {
                if (memberRank != (int)global::Protocol.GuildPosition.First)
                {
                    label.gameObject.SetActive(true);
                    SetLabelText(label, _guildPosToRankWordDict[rankKey]);
                }
                else
                {
                    label.gameObject.SetActive(false);
                }
            }

        }

        public static void SetPlayerRp(UILabel label, int rp)
        {
            if (label != null)
            {
                // For example, rp 120 shows "120 pt".
                label.text = string.Format("{0} pt", rp);
            }
        }

        public static void SetCareerSprite(UISprite sprite, int career)
        {
            if (sprite != null)
            {
                // Any career other than Warrior gets the mage sprite.
                sprite.spriteName = career == (int)PlayerClass.Warrior ? WarriorSpriteName : MageSpriteName;
            }
            else
            {
                CommonLogger.Error("[UIClassHelper.SetCareerSprite] Sprite Is Null");
            }
        }

        public static void SetArrowRotation(GameObject arrow, Vector3 value)
        {
            if (arrow != null)
            {
                // Rotate is relative, so each call adds to the current rotation rather than
                // setting it.
                arrow.transform.Rotate(value);
            }
            else
            {
                CommonLogger.Error("[UIClassHelper.SetArrowRotation] GameObject Is Null");
            }
        }

        public static void SetLabelText(UILabel label, string text)
        {
            if (label != null)
            {
                label.text = text;
            }
            else
            {
                CommonLogger.Error("[UIClassHelper.SetLabelText] Label Is Null");
            }
        }

        public static void SetProgressBarValue(UISlider slider)
        {
            // The bar shows raid points against seven days of the RPResource constant's Value01:
            // with Value01 at 100 the total is 700, and 350 raid points give 0.5.
            float raidPoint = BasePlayerInfoMediator<MainUIMediator>.Instance.RaidPoint;
            float totalPoint = BaseData<string, Constant>.Data[RpResource].Value01 * WeekDay;
            slider.value = raidPoint / totalPoint;
        }

        public static void SetRankIcon(int classRank, UISprite classRankIcon)
        {
            if (classRankIcon != null)
            {
                // A rank outside the top three hides the icon; a matching rank only sets the
                // sprite name and leaves the icon's active state unchanged.
                if (_rankToIconSpriteNameDict.ContainsKey(classRank))
                {
                    classRankIcon.spriteName = _rankToIconSpriteNameDict[classRank];
                }
                else
                {
                    classRankIcon.gameObject.SetActive(false);
                }
            }
        }

        public static void SetStatusIcon(int rankStatus, UISprite statusIcon, UILabel statusLabel)
        {
            if (statusIcon != null && statusLabel != null)
            {
                // Only the icon and the label's colour change here; the label's text is not set.
                int statusKey = GetRankStatusKey(rankStatus);
                switch (statusKey)
                {
                    case (int)RankBillboardData.Status.Upward:
                        statusIcon.spriteName = _upstatusName;
                        statusLabel.color = Color.green;
                        break;
                    case (int)RankBillboardData.Status.Downward:
                        statusIcon.spriteName = _downStatusName;
                        statusLabel.color = Color.red;
                        break;
                    case (int)RankBillboardData.Status.Unchange:
                        statusIcon.spriteName = _unchangeStatusName;
                        statusLabel.color = Color.gray;
                        break;
                }
            }
        }

        public static void SetSelfCellColor(string value, string selfValue, UISprite cellSprite, Color color)
        {
            // Only the row whose value equals the player's own is recoloured; other rows are left
            // untouched.
            if (value == selfValue)
            {
                if (cellSprite == null)
                {
                    CommonLogger.Error("[UIClassHelper.SetSelfCellColor] CellSprite Is Null");
                    return;
                }
                cellSprite.color = color;
            }
        }

        public static void SetTrainingScore(Dictionary<string, object> trainRankDataDict, UILabel label)
        {
            if (label == null)
            {
                CommonLogger.Error("[UIClassHelper.SetTrainingScore] Label Is Null");
                return;
            }
            // Each key found overwrites the label, so the last present key, in kill_count,
            // hit_times, done_secs order, is the one shown.
            for (int i = 0; i < _trainDataKeyArray.Length; i++)
            {
                if (trainRankDataDict.ContainsKey(_trainDataKeyArray[i]))
                {
                    label.text = trainRankDataDict[_trainDataKeyArray[i]].ToString();
                }
            }
        }

        public static void SetTheFirstThreeLabel(int rank, int size, UILabel label)
        {
            if (label != null)
            {
                // Only top-three ranks get the given font size; other labels keep theirs.
                if (rank == (int)global::Protocol.RankFlag.TopOne || rank == (int)global::Protocol.RankFlag.TopTwo || rank == (int)global::Protocol.RankFlag.TopThree)
                {
                    label.fontSize = size;
                }
            }
        }

        public static void SetRpPresentCareerGroupList(out List<RpPresentData> groupList, OBDATEC.ClientPlugin.PlayerInfo info)
        {
            // Gender and class pick one of four career types: Warrior maps to the Light variant
            // and any other class to Dark.
            RpCareerType rpCareerKey;
            if (info.PlayerGender == (byte)PlayerGender.Male)
            {
                rpCareerKey = info.PlayerClass == (int)PlayerClass.Warrior ? RpCareerType.MaleLight : RpCareerType.MaleDark;
            }
            else
            {
                rpCareerKey = info.PlayerClass == (int)PlayerClass.Warrior ? RpCareerType.FemaleLight : RpCareerType.FemaleDark;
            }
            // The list comes straight from the static group data for
            // CareerRankBillboardManager.RpPresentGroupID, looked up by that career type.
            groupList = BaseData<int, RpPresentGroupData>.Data[OBDATEC.ClientPlugin.CareerRankBillboardManager.RpPresentGroupID].CareerGroupDict[(byte)rpCareerKey].RpCareerList;
        }

        public static void SetLoginStatus(LoginParams loginParms, UILabel memberReroute, UILabel memberOnline)
        {
            // Online members show "Online", localized text 333 and the map serial in green, so map
            // 5 ends in " 5"; raid members show nothing; all others show the time since their last
            // quit.
            if (loginParms.OnlineStatus == (int)OnlineStatus.Online)
            {
                SetLabelText(memberOnline, string.Empty);
                SetLabelText(memberReroute, Online + " " + Localization.Get("333") + " " + loginParms.MapSerial);
                memberOnline.color = Color.green;
                memberReroute.color = Color.green;
            }
            else if (loginParms.OnlineStatus == (int)OnlineStatus.Raid)
            {
                SetLabelText(memberOnline, string.Empty);
                SetLabelText(memberReroute, string.Empty);
            }
            else
            {
                SetLastLoginTime(loginParms.LastQuitTime, memberReroute, memberOnline);
            }
        }

        public static void SetLastLoginTime(long lastQuit, UILabel memberReroute, UILabel memberOnline)
        {
            TimeDisplayType timeDisplayKey = TimeDisplayType.Sec;
            // lastQuit is a DateTime binary value, compared here with local now.
            TimeSpan offlineTime = DateTime.Now - DateTime.FromBinary(lastQuit);
            _loginTime.Clear();
            _loginTime.Add(offlineTime.Days);
            _loginTime.Add(offlineTime.Hours);
            _loginTime.Add(offlineTime.Minutes);
            _loginTime.Add(offlineTime.Seconds);
            // The first non-zero unit from days down wins: 2 days 3 hours gives the day word
            // formatted with 2. If every part is zero, the default Sec stays.
            foreach (TimeDisplayType value in Enum.GetValues(typeof(TimeDisplayType)))
            {
                if (_loginTime[(int)value] != 0)
                {
                    timeDisplayKey = value;
                    break;
                }
            }
            memberReroute.text = string.Empty;
            memberOnline.color = Color.white;
            if (_timeDisplayTypeToUnitWord.ContainsKey(timeDisplayKey))
            {
                // The seconds case shows its unit word alone, without a count.
                memberOnline.text = timeDisplayKey != TimeDisplayType.Sec ?
                    string.Format(_timeDisplayTypeToUnitWord[timeDisplayKey], _loginTime[(int)timeDisplayKey]) : _timeDisplayTypeToUnitWord[timeDisplayKey];
            }
        }

        public static List<Dictionary<string, object>> GetMemberDictList(global::Protocol.GuildData guildData, string playerName)
        {
            List<Dictionary<string, object>> memberDictList = new List<Dictionary<string, object>>();
            // The named player's entry goes first and the others follow in the dictionary's
            // enumeration order; GetSortedMemberList relies on this by keeping index 0 in place.
            memberDictList.Add(guildData.MemberDict[playerName]);
            foreach (string targetName in guildData.MemberDict.Keys)
            {
                if (targetName != playerName)
                {
                    memberDictList.Add(guildData.MemberDict[targetName]);
                }
            }
            return memberDictList;
        }

        public static System.Collections.ArrayList GetSortedMemberList(List<Dictionary<string, object>> memberDictList, IComparer<Dictionary<string, object>> instance)
        {
            System.Collections.ArrayList memberList = new System.Collections.ArrayList();
            // This removes the first entry from the caller's list and sorts that list in place, so
            // memberDictList is changed by the call. For example, [self, C, A, B] with an
            // alphabetical comparer gives [self, A, B, C].
            memberList.Add(memberDictList[0]);
            memberDictList.RemoveAt(0);
            memberDictList.Sort(instance);
            for (int i = 0; i < memberDictList.Count; i++)
            {
                memberList.Add(memberDictList[i]);
            }
            return memberList;
        }

        public static bool IsCurrentPlayerGuildPositionMatchValue(global::Protocol.GuildData guildData, string targetName, string posValue)
        {
            if (guildData != null)
            {
                string memberPos = string.Empty;
                foreach (KeyValuePair<string, Dictionary<string, object>> member in guildData.MemberDict)
                {
                    // Position values are compared as strings; a name not in the guild leaves
                    // memberPos empty.
                    if (member.Key.Equals(targetName))
                    {
                        memberPos = member.Value[guildPos].ToString();
                    }
                }
                return memberPos.Equals(posValue) ? true : false;
            }
            return false;
        }

        public static string GetStatusText(int status)
        {
            // Gives the size of the change without its sign, so -3 becomes "3"; TopNull and values
            // at or above 99999 give an empty string.
            return status != (int)global::Protocol.RankFlag.TopNull && status < _rankStatusMax ? Math.Abs(status).ToString() : string.Empty;
        }

        #endregion

        #region Private Methods

        private static int GetRankStatusKey(int rankStatus)
        {
            // Positive deltas below 99999 are upward and negative ones downward; zero and 99999 or
            // more count as unchanged.
            if (rankStatus > 0 && rankStatus < _rankStatusMax)
            {
                return (int)RankBillboardData.Status.Upward;
            }
            if (rankStatus < 0)
            {
                return (int)RankBillboardData.Status.Downward;
            }
            return (int)RankBillboardData.Status.Unchange;
        }

        #endregion
    }
}
