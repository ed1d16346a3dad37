using System;
using System.Collections.Generic;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
using Player;
using UnityEngine;
using Xunit;
using Zenlebex.Framework;

namespace Game.Tests
{
    /// <summary>
    /// The community side of the player (J10): search, moods and chat through the game-server
    /// stand-in and back through PlayerInfo's handlers and ChatMediator.
    /// </summary>
    [Collection("Tables")]
    public class SocialTests : TownSession
    {
        public SocialTests()
            : base("social-test")
        {
        }

        public override void Dispose()
        {
            // ChatMediator lets go of the ResourceManager in OnDestroy; it goes first, while that
            // one is still there (else the teardown would make a new, unready one for the next test).
            if (BasePlayerInfoMediator<ChatMediator>.IsExistInstance)
            {
                UnityEngine.Object.DestroyImmediate(BasePlayerInfoMediator<ChatMediator>.Instance);
            }
            base.Dispose();
        }

        [Fact]
        public void ChatLineComesBackThroughTheChatMediator()
        {
            PlayerInfo player = TownSession.EnterTown("talker", 2, "listener");
            List<string> lines = new List<string>();
            BasePlayerInfoMediator<ChatMediator>.Instance.NewChatCallback += (channel, talker, target, text) =>
                lines.Add(channel + "|" + talker + "|" + target + "|" + text);

            // As BattleChatList sends a line on the channel the player chose.
            player.SendRPC((byte)PlayerInfoRPC.ChatCmd, (byte)ChatChannel.General, "hello", string.Empty);
            // A whisper to a role that is not in the game reaches nobody.
            player.SendRPC((byte)PlayerInfoRPC.ChatCmd, (byte)ChatChannel.SecretFrom, "psst", "listener");
            FrameLoop.RunFrames(15);

            Assert.Equal(new List<string> { (byte)ChatChannel.General + "|talker||hello" }, lines);
        }

        [Fact]
        public void SearchFindsARoleByNameButNotTheAskerOrAnUnknownName()
        {
            PlayerInfo player = TownSession.EnterTown("seeker", 2, "hidden");
            List<FriendData> found = new List<FriendData>();
            player.SearchCallBack += found.Add;

            player.SendRPCSeacch("hidden");
            player.SendRPCSeacch("seeker");
            player.SendRPCSeacch("nobody");
            FrameLoop.RunFrames(15);

            Assert.Equal(3, found.Count);
            Assert.Equal("hidden", found[0].Name);
            Assert.Equal(1, found[0].Level);
            Assert.Equal(2, found[0].Career);
            Assert.False(found[0].IsOnline);
            Assert.Null(found[1]);
            Assert.Null(found[2]);
        }

        [Fact]
        public void EditedMoodBecomesTheOwnMoodAndOthersAskForIt()
        {
            PlayerInfo player = TownSession.EnterTown("moody", 2, "calm");
            List<string> moods = new List<string>();
            player.SearchGetMood += data => moods.Add(data.Name + ":" + data.Mood);

            player.SendRPCEdit("sunny");
            player.SendRPCGetMood("calm");
            FrameLoop.RunFrames(15);

            Assert.Equal("sunny", player.Mood);
            Assert.Equal(new List<string> { "moody:sunny", "calm:" }, moods);
        }

        /// <summary>
        /// As UIClassJoinButton creates a class: the client's check first, then the server's
        /// answer and the class's data, read by Protocol.GuildData.
        /// </summary>
        private static bool CreateClass(PlayerInfo player, string name)
        {
            if (StringValidationWB.isValidString((int)SpaceChk.NOSPACE, name) != (int)StringValidationWB.buildResult.SUCCESS
                || string.IsNullOrEmpty(name))
            {
                return false;
            }
            player.SendRPCGuildCreate(name);
            FrameLoop.RunFrames(15);
            return true;
        }

        [Fact]
        public void ClassIsCreatedWithAValidNameRankedOnTheBillboardAndLeftByItsLastMember()
        {
            PlayerInfo player = TownSession.EnterTown("founder", 2, "other");
            List<long> created = new List<long>();
            string guildData = null;
            player.SetMiscAckHandler(PlayerInfoRPC_MiscAck.GuildCreate, (args, name) => created.Add(args[0]));
            player.SetMiscAckHandler(PlayerInfoRPC_MiscAck.GuildDataRetrieveAck, (args, data) => guildData = data);

            Assert.False(CreateClass(player, "Night Owls"));
            Assert.True(CreateClass(player, "Owls"));
            Assert.True(CreateClass(player, "Larks"));

            Assert.Equal(new List<long> { (long)global::Protocol.GuildCreateAck.Success, (long)global::Protocol.GuildCreateAck.HAS_GUILD }, created);
            global::Protocol.GuildData guild = global::Protocol.GuildData.Decode(guildData);
            Assert.Equal("Owls", guild.GuildName);
            Assert.Equal((int)global::Protocol.GuildPosition.Leader, (int)guild.MemberDict["founder"]["guild_pos"]);
            Assert.Equal((int)global::Protocol.GuildApplySetting.NeedApply, guild.GuildApplySetting);

            // The class billboard, as BillboardController asks for it and BillboardModel reads it.
            string board = null;
            player.SetMiscAckHandler(PlayerInfoRPC_MiscAck.NewBillboardDataGet, (args, data) => board = data);
            player.SendRPCGetNewBillboardData(global::Protocol.BillBoardType.NewBillboardGuildRP);
            FrameLoop.RunFrames(15);
            GuildBillboard billboard = BillboardCodec.DecodeGuildBillboard(board);
            Dictionary<string, object> top = NormalDictCodec.Decode(billboard.Top);
            Dictionary<string, object> first = (Dictionary<string, object>)NormalListCodec.Decode((string)top["content"])[0];
            Assert.Equal("Owls", first["guild_name"]);
            Assert.Equal(1, first["rank"]);
            Assert.Equal("Owls", NormalDictCodec.Decode(billboard.New)["guild_name"]);
            Assert.Equal(string.Empty, billboard.Last);

            player.SendRPCGuildLeave();
            FrameLoop.RunFrames(15);
            Assert.Empty(global::Protocol.GuildData.Decode(guildData).MemberDict);
        }
    }

    /// <summary>
    /// The client's check of the class texts (J11) against blanks and the bad-word tables.
    /// </summary>
    [Collection("Tables")]
    public class ClassTextTests
    {
        [Fact]
        public void ClassTextsAreCheckedForBlanksAndBadWordsBeforeTheyAreSent()
        {
            DataUtility.ForceInit(global::Common.ResourceModeType.Resource);
            BaseData.RegisterLoader(new ClientFileLoaderFromResource());
            BaseData<int, DisableWord>.Load();
            BaseData<int, DisableWordName>.Load();
            const int success = (int)StringValidationWB.buildResult.SUCCESS;

            // A class name (UIClassJoinButton): no blanks, no word of the tables ("admin" is one).
            Assert.Equal(success, StringValidationWB.isValidString((int)SpaceChk.NOSPACE, "Knights"));
            Assert.NotEqual(success, StringValidationWB.isValidString((int)SpaceChk.NOSPACE, "Night Owls"));
            Assert.NotEqual(success, StringValidationWB.isValidString((int)SpaceChk.NOSPACE, "theadmins"));
            // The notice (1) may hold spaces but no line break; the description (2) both.
            Assert.Equal(success, StringValidationWB.isValidString(1, "meet at noon"));
            Assert.NotEqual(success, StringValidationWB.isValidString(1, "meet\nat noon"));
            Assert.Equal(success, StringValidationWB.isValidString(2, "meet\nat noon"));
            Assert.NotEqual(success, StringValidationWB.isValidString(2, "no badword here"));
            // Empty text is left to the callers' own check.
            Assert.Equal(success, StringValidationWB.isValidString((int)SpaceChk.NOSPACE, string.Empty));
        }
    }
}
