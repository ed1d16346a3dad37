using System;
using System.Collections;
using System.Collections.Generic;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
using Zenlebex.Framework.SyncEntityFramework;

namespace OBDATEC.Protocol.EntityBase
{
    /// <summary>
    /// The client's and the server's community calls on the player: the friend list
    /// request, and the answers to search, profile view, mood and chat.
    /// </summary>
    public abstract partial class PlayerInfoBase<TPeer, TView>
    {
        [EntityRPC(ID = (byte)PlayerInfoRPC.GetAllFriendList)]
        protected void RPC_ToServer_GetAllFriendList()
        {
        }

        [EntityRPC(ID = (byte)PlayerInfoRPC.InviteCmd)]
        protected void RPC_ToServer_InviteCmd(int inviteType, string targetName)
        {
        }

        [EntityRPC(ID = (byte)PlayerInfoRPC.ReplyCmd)]
        protected void RPC_ToServer_ReplyCmd(int inviteType, string inviterName, int reply)
        {
        }

        [EntityRPC(ID = (byte)PlayerInfoRPC.BlackListAdd)]
        protected void RPC_ToServer_BlackListAdd(string targetName)
        {
        }

        [EntityRPC(ID = (byte)PlayerInfoRPC.FriendListClient)]
        protected void RPC_ToServer_FriendListClient(string targetName)
        {
        }

        [EntityRPC(ID = (byte)PlayerInfoRPC.BlackListClient)]
        protected void RPC_ToServer_BlackListClient(string targetName)
        {
        }

        [EntityRPC(ID = (byte)PlayerInfoRPC.ReceiveInvite)]
        public abstract void RPC_FromServer_ReceiveInvite(int inviteType, string inviterName);
        [EntityRPC(ID = (byte)PlayerInfoRPC.ReceiveInviteResult)]
        public abstract void RPC_FromServer_ReceiveInviteResult(int inviteType, string targetName, int reply);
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
    /// The player's community side: friend and block lists, own mood, and the callbacks the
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

        /// <summary>
        /// What a player's action button asks the server to do with another player.
        /// </summary>
        public enum SocialConfirmType
        {
            FriendConfirm,
            FriendDelConfirm,
            BlackConfirm,
            BlackDelConfirm,
            TeamInviteConfirm,
            TeamKickConfirm,
            TeamLeaveConfirm,
            TeamDisposeConfirm,
            TradeConfirm
        }

        /// <summary>
        /// Asks the player to confirm the action on targetName (a two-button dialog: the question
        /// naming the player, "SOCIAL_" and the type, and the action's label on its button), then
        /// sends it.
        /// </summary>
        public void OnClickInviteSocialConfirm(string targetName, SocialConfirmType type)
        {
            Message2ButtonManager.Instance.Init("SOCIAL_" + type, SocialConfirmLabel(type), result =>
            {
                if (result)
                {
                    SendSocialCommand(targetName, type);
                }
            }, targetName);
        }

        /// <summary>
        /// Invitations (friend, team, trade) go to the other player through the server; the
        /// others act on the player's own lists and team. Team removals go out as the team
        /// command with the action in its number and the player in its text.
        /// </summary>
        public void SendSocialCommand(string targetName, SocialConfirmType type)
        {
            switch (type)
            {
                case SocialConfirmType.FriendConfirm:
                    SendRPC((byte)PlayerInfoRPC.InviteCmd, (int)InviteType.Friend, targetName);
                    break;
                case SocialConfirmType.TeamInviteConfirm:
                    SendRPC((byte)PlayerInfoRPC.InviteCmd, (int)InviteType.Team, targetName);
                    break;
                case SocialConfirmType.TradeConfirm:
                    SendRPC((byte)PlayerInfoRPC.InviteCmd, (int)InviteType.Trade, targetName);
                    break;
                case SocialConfirmType.FriendDelConfirm:
                    SendRPC((byte)PlayerInfoRPC.FriendListClient, targetName);
                    break;
                case SocialConfirmType.BlackConfirm:
                    SendRPC((byte)PlayerInfoRPC.BlackListAdd, targetName);
                    break;
                case SocialConfirmType.BlackDelConfirm:
                    SendRPC((byte)PlayerInfoRPC.BlackListClient, targetName);
                    break;
                default:
                    SendRPCTeam(new long[] { (long)type }, targetName);
                    break;
            }
        }

        private static string SocialConfirmLabel(SocialConfirmType type)
        {
            switch (type)
            {
                case SocialConfirmType.FriendConfirm: return "317";
                case SocialConfirmType.FriendDelConfirm: return "514";
                case SocialConfirmType.BlackConfirm: return "524";
                case SocialConfirmType.BlackDelConfirm: return "515";
                case SocialConfirmType.TeamInviteConfirm: return "318";
                case SocialConfirmType.TeamKickConfirm: return "516";
                case SocialConfirmType.TradeConfirm: return "316";
                default: return "517";
            }
        }

        /// <summary>
        /// Another player invites this one: the player is asked ("INVITE_" and the invitation's
        /// type, naming the inviter; Accept), and the answer goes back.
        /// </summary>
        public override void RPC_FromServer_ReceiveInvite(int inviteType, string inviterName)
        {
            Message2ButtonManager.Instance.Init("INVITE_" + (InviteType)inviteType, "972", result =>
            {
                SendRPCInviteReply(inviteType, inviterName, result ? InviteReplyType.Yes : InviteReplyType.No);
            }, inviterName);
        }

        public void SendRPCInviteReply(int inviteType, string inviterName, InviteReplyType reply)
        {
            SendRPC((byte)PlayerInfoRPC.ReplyCmd, inviteType, inviterName, (int)reply);
        }

        /// <summary>
        /// The answer to this player's invitation: a new friend brings the lists again.
        /// </summary>
        public override void RPC_FromServer_ReceiveInviteResult(int inviteType, string targetName, int reply)
        {
            if (inviteType == (int)InviteType.Friend && reply == (int)InviteReplyType.Yes)
            {
                SendGetAllFriendList();
            }
        }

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
