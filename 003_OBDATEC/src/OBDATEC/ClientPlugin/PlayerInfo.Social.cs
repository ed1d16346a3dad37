using System;
using System.Collections;
using System.Collections.Generic;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
using Zenlebex.Framework.SyncEntityFramework;

namespace OBDATEC.Protocol.EntityBase
{
    /// <summary>
    /// The client's and the server's community calls on the player (J10): the friend list
    /// request, and the answers to search, profile view, mood and chat.
    /// </summary>
    public abstract partial class PlayerInfoBase<TPeer, TView>
    {
        [EntityRPC(ID = (byte)PlayerInfoRPC.GetAllFriendList)]
        protected void RPC_ToServer_GetAllFriendList()
        {
        }

        [EntityRPC(ID = (byte)PlayerInfoRPC.View)]
        public abstract void RPC_FromServer_View(string playerData);
        [EntityRPC(ID = (byte)PlayerInfoRPC.PeopleViewFromServer)]
        public abstract void RPC_FromServer_PeopleViewFromServer(string playerData);
        [EntityRPC(ID = (byte)PlayerInfoRPC.MoodUpdate)]
        public abstract void RPC_FromServer_MoodUpdate(string playerName, string mood);
        [EntityRPC(ID = (byte)PlayerInfoRPC.ChatRecv)]
        public abstract void RPC_FromServer_ChatRecv(byte channel, string talker, string targetName, string text);
    }
}

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// The player's community side (J10): friend and block lists, own mood, and the callbacks the
    /// community screens hang on the server's answers.
    /// A player as the server sends him is a NormalDictCodec dictionary with the keys role_name,
    /// role_level, role_career, guild_name, mood_msg, is_online (0/1), flow and last_quit.
    /// </summary>
    public partial class PlayerInfo
    {
        public ArrayList MyFriendList = new ArrayList();
        public ArrayList MyBlcakList = new ArrayList();
        /// <summary>
        /// The player's own mood line; never null.
        /// </summary>
        public string Mood = string.Empty;

        /// <summary>
        /// A search answer: the player found, or null when no player has the name.
        /// </summary>
        public Action<FriendData> SearchCallBack = _ => { };
        public Action RefreshSearch = () => { };
        /// <summary>
        /// A profile (SendRPCPeopleView), as the server's NormalDictCodec text.
        /// </summary>
        public Action<string> PeopleViewCallBack = _ => { };
        /// <summary>
        /// A mood answer (SendRPCGetMood): Name and Mood are set.
        /// </summary>
        public Action<FriendData> SearchGetMood = _ => { };

        public void SendGetAllFriendList()
        {
            SendRPC((byte)PlayerInfoRPC.GetAllFriendList);
        }

        public override void RPC_FromServer_View(string playerData)
        {
            SearchCallBack(string.IsNullOrEmpty(playerData) ? null : ToFriendData(NormalDictCodec.Decode(playerData)));
        }

        public override void RPC_FromServer_PeopleViewFromServer(string playerData)
        {
            PeopleViewCallBack(playerData);
        }

        public override void RPC_FromServer_MoodUpdate(string playerName, string mood)
        {
            if (playerName == PlayerName)
            {
                Mood = mood ?? string.Empty;
            }
            FriendData data = new FriendData();
            data.Name = playerName;
            data.Mood = mood;
            SearchGetMood(data);
        }

        public override void RPC_FromServer_ChatRecv(byte channel, string talker, string targetName, string text)
        {
            BasePlayerInfoMediator<ChatMediator>.Instance.ReceiveNewChat(channel, talker, targetName, text);
        }

        /// <summary>
        /// Each entry of the server's list (NormalListCodec text) as FriendData, added to list.
        /// </summary>
        private static void AddFriendData(ArrayList list, string listData)
        {
            foreach (object entry in NormalListCodec.Decode(listData))
            {
                Dictionary<string, object> dict = entry as Dictionary<string, object>;
                if (dict != null)
                {
                    list.Add(ToFriendData(dict));
                }
            }
        }

        private static FriendData ToFriendData(Dictionary<string, object> dict)
        {
            FriendData data = new FriendData();
            data.Name = (string)dict["role_name"];
            data.Level = Convert.ToInt32(dict["role_level"]);
            data.Career = Convert.ToInt32(dict["role_career"]);
            data.GuildName = dict.ContainsKey("guild_name") ? (string)dict["guild_name"] : string.Empty;
            data.Mood = dict.ContainsKey("mood_msg") ? (string)dict["mood_msg"] : string.Empty;
            data.IsOnline = dict.ContainsKey("is_online") && Convert.ToInt32(dict["is_online"]) != 0;
            data.Flow = dict.ContainsKey("flow") ? Convert.ToInt32(dict["flow"]) : 0;
            data.LastQuit = dict.ContainsKey("last_quit") ? Convert.ToInt64(dict["last_quit"]) : 0;
            return data;
        }
    }
}
