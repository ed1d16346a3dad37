using System;
using LitJson;
using OBDATEC.Protocol.EntityBase;
using UnityEngine;

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// The player's quest party (match) as the server's answers leave it: its members and their
    /// ready flags, kept under the player's name ("&lt;name&gt;MatchData") so that the party screens
    /// can rebuild it after a scene change.
    /// </summary>
    public partial class PlayerInfo
    {
        /// <summary>
        /// The party the player is in; null when none.
        /// </summary>
        public global::Protocol.MatchData CurMatchData { get; set; }

        /// <summary>
        /// The party's members, captain first.
        /// </summary>
        private void OnMatchedMembers(long[] args, string matchData)
        {
            int questID = 0;
            Guid guid = Guid.Empty;
            CurMatchData = global::Protocol.MatchData.Decode(matchData, ref questID, ref guid);
            PlayerPrefs.SetString(PlayerName + "MatchData", matchData);
        }

        /// <summary>
        /// A member's ready flag (1 ready, else not ready) with the member's name, kept in the saved
        /// party too (the party panel rebuilds from it when the HUD shows again).
        /// </summary>
        private void OnMatchedMemberSetReady(long[] args, string memberName)
        {
            if (CurMatchData == null || args == null || args.Length == 0)
            {
                return;
            }
            global::Protocol.MatchMemberData member = CurMatchData.MemberList.Find(m => m.PlayerName == memberName);
            if (member != null)
            {
                member.IsReady = args[0] == 1;
            }
            string saved = PlayerPrefs.GetString(PlayerName + "MatchData");
            if (!string.IsNullOrEmpty(saved))
            {
                JsonData json = JsonMapper.ToObject(saved);
                for (int i = 0; json.ContainsKey("MemberList") && i < json["MemberList"].Count; i++)
                {
                    if ((string)json["MemberList"][i]["PlayerName"] == memberName)
                    {
                        json["MemberList"][i]["IsReady"] = args[0] == 1;
                    }
                }
                PlayerPrefs.SetString(PlayerName + "MatchData", json.ToJson());
            }
        }

        /// <summary>
        /// The player has left the party (or was kicked).
        /// </summary>
        private void OnMatchDataClear(long[] args, string jsonData)
        {
            CurMatchData = null;
            PlayerPrefs.SetString(PlayerName + "MatchData", string.Empty);
        }
    }
}
