/*
 * Drives the town client end to end through its social features: chat, search and moods, classes
 * (guilds), the community and class pages, trades and the weekly RP rewards. Each test enters the
 * town with TownSession.EnterTown, acts through PlayerInfo's RPC senders, UI clicks or an
 * OtherClient, then advances FrameLoop so requests and answers are processed before it asserts on
 * UI labels and on the records kept behind Server. OtherClient is a second Photon peer that runs
 * the whole login, role creation and game entry in its constructor, so it is in the town as soon
 * as it exists. GameTables.Reload puts the data tables back to what the game loads, because other
 * tests point some of them elsewhere. Sends and frame runs must alternate: an assertion made
 * before frames have run sees the state from before the answer.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
using UnityEngine;
using Xunit;
using Zenlebex.Framework;
using CoinType = OBDATEC.Protocol.PlayerAccumulatePropBase.CoinType;

namespace Game.Tests
{
    /// <summary>
    /// The community side of the player: search, moods and chat through the game-server
    /// stand-in and back through PlayerInfo's handlers and ChatMediator.
    /// </summary>
    [Collection("Tables")]
    public class SocialTests : TownSession
    {
        /// <summary>
        /// Each test class passes TownSession its own label. The shared "Tables" collection makes
        /// xUnit run these classes one after another, not in parallel, so the process-wide tables
        /// and singletons are never used by two tests at once.
        /// </summary>
        public SocialTests()
            : base("social-test")
        {
        }

        [Fact]
        public void ChatLineComesBackThroughTheChatMediator()
        {
            // The whisper below is addressed to listener. The test expects it to reach nobody, so
            // only the General line should arrive.
            PlayerInfo player = TownSession.EnterTown("talker", 2, "listener");
            List<string> lines = new List<string>();
            // The channel is concatenated without a cast back to the enum, so it prints as its
            // byte value. The expected string at the assertion builds it the same way, from
            // (byte)ChatChannel.General.
            BasePlayerInfoMediator<ChatMediator>.Instance.NewChatCallback += (channel, talker, target, text) =>
                lines.Add(channel + "|" + talker + "|" + target + "|" + text);

            // As BattleChatList sends a line on the channel the player chose.
            player.SendRPC((byte)PlayerInfoRPC.ChatCmd, (byte)ChatChannel.General, "hello", string.Empty);
            // A whisper to a role that is not in the game reaches nobody.
            player.SendRPC((byte)PlayerInfoRPC.ChatCmd, (byte)ChatChannel.SecretFrom, "psst", "listener");
            // One batch of frames after both sends is enough to process both answers. Asserting
            // before it would see an empty list.
            FrameLoop.RunFrames(15);

            // List equality checks both count and order: exactly one line, the General one. The
            // empty target shows up as two pipes in a row, as in "talker||hello".
            Assert.Equal(new List<string> { (byte)ChatChannel.General + "|talker||hello" }, lines);
        }

        [Fact]
        public void SearchFindsARoleByNameButNotTheAskerOrAnUnknownName()
        {
            PlayerInfo player = TownSession.EnterTown("seeker", 2, "hidden");
            List<FriendData> found = new List<FriendData>();
            // SearchCallBack fires once per search, in the order the searches were sent, so the
            // indexes below line up with the three calls.
            player.SearchCallBack += found.Add;

            // The method name SendRPCSeacch is used exactly as the client declares it.
            player.SendRPCSeacch("hidden");
            player.SendRPCSeacch("seeker");
            player.SendRPCSeacch("nobody");
            FrameLoop.RunFrames(15);

            // A count of three shows the callback fires even when nothing is found; in that case
            // it passes null instead of skipping the call.
            Assert.Equal(3, found.Count);
            Assert.Equal("hidden", found[0].Name);
            // The role searched for is described as level 1, career 2 and offline. The hidden
            // role's level, career and presence are read from the found FriendData.
            Assert.Equal(1, found[0].Level);
            Assert.Equal(2, found[0].Career);
            Assert.False(found[0].IsOnline);
            // Searching for one's own name yields null, just like an unknown name. The asker is
            // never returned to himself.
            Assert.Null(found[1]);
            Assert.Null(found[2]);
        }

        [Fact]
        public void EditedMoodBecomesTheOwnMoodAndOthersAskForIt()
        {
            PlayerInfo player = TownSession.EnterTown("moody", 2, "calm");
            List<string> moods = new List<string>();
            // Each FriendData that reaches SearchGetMood is flattened to "name:mood", so an empty
            // mood ends in a bare colon.
            player.SearchGetMood += data => moods.Add(data.Name + ":" + data.Mood);

            // Editing the mood also raises SearchGetMood with the player's own data, which is why
            // "moody:sunny" comes first, ahead of the reply about calm.
            player.SendRPCEdit("sunny");
            player.SendRPCGetMood("calm");
            FrameLoop.RunFrames(15);

            Assert.Equal("sunny", player.Mood);
            // The second entry, "calm:", shows that a role who never set a mood is answered with
            // an empty mood, not skipped.
            Assert.Equal(new List<string> { "moody:sunny", "calm:" }, moods);
        }

        /// <summary>
        /// As UIClassJoinButton creates a class: the client's check first, then the server's
        /// answer and the class's data, read by Protocol.GuildData.
        /// </summary>
        private static bool CreateClass(PlayerInfo player, string name)
        {
            // The blank check runs before the empty check. ClassTextTests shows that isValidString
            // accepts an empty string, so the IsNullOrEmpty test is what rejects "". For "Night
            // Owls" the NOSPACE check fails and no RPC is sent.
            if (StringValidationWB.isValidString((int)SpaceChk.NOSPACE, name) != (int)StringValidationWB.buildResult.SUCCESS
                || string.IsNullOrEmpty(name))
            {
                // Returns false without touching the server, so a rejected name never produces a
                // GuildCreate acknowledgement.
                return false;
            }
            // Fifteen frames let the create answer and the class data that follows it reach the
            // handlers before the caller asserts.
            player.SendRPCGuildCreate(name);
            FrameLoop.RunFrames(15);
            return true;
        }

        [Fact]
        public void ClassIsCreatedWithAValidNameRankedOnTheBillboardAndLeftByItsLastMember()
        {
            PlayerInfo player = TownSession.EnterTown("founder", 2, "other");
            // The grant is well above the 10 coins that class creation takes in
            // AClassIsCreatedFromTheClassPageForItsCost, so money never decides the outcome here.
            Server.Shops.Grant(Server.FindRole("founder"), CoinType.GameCoin, 100);
            List<long> created = new List<long>();
            string guildData = null;
            // The first long of a GuildCreate acknowledgement is its result code. Each
            // acknowledgement adds one entry, so the list also counts how many creates the server
            // answered.
            player.SetMiscAckHandler(PlayerInfoRPC_MiscAck.GuildCreate, (args, name) => created.Add(args[0]));
            // Only the most recent GuildDataRetrieveAck is kept. Later data, such as the data
            // after leaving, overwrites it.
            player.SetMiscAckHandler(PlayerInfoRPC_MiscAck.GuildDataRetrieveAck, (args, data) => guildData = data);

            // Expected sequence: "Night Owls" is refused by the client (blank), "Owls" is created,
            // and "Larks" is sent but answered with HAS_GUILD because founder already leads Owls.
            Assert.False(CreateClass(player, "Night Owls"));
            Assert.True(CreateClass(player, "Owls"));
            Assert.True(CreateClass(player, "Larks"));

            // Exactly two codes appear, since the refused name never reached the server: Success
            // for Owls, then HAS_GUILD for Larks.
            Assert.Equal(new List<long> { (long)global::Protocol.GuildCreateAck.Success, (long)global::Protocol.GuildCreateAck.HAS_GUILD }, created);
            // The data still names Owls, which shows the refused Larks attempt left the existing
            // class unchanged.
            global::Protocol.GuildData guild = global::Protocol.GuildData.Decode(guildData);
            Assert.Equal("Owls", guild.GuildName);
            // MemberDict is keyed by role name and holds a field dictionary per member. guild_pos
            // is cast to int before it is compared with the enum.
            Assert.Equal((int)global::Protocol.GuildPosition.Leader, (int)guild.MemberDict["founder"]["guild_pos"]);
            // A new class starts out requiring applications (NeedApply), not open joining.
            Assert.Equal((int)global::Protocol.GuildApplySetting.NeedApply, guild.GuildApplySetting);

            // The class billboard, as BillboardController asks for it and BillboardModel reads it.
            string board = null;
            // The billboard handler is registered before the request so the single answer is
            // captured.
            player.SetMiscAckHandler(PlayerInfoRPC_MiscAck.NewBillboardDataGet, (args, data) => board = data);
            player.SendRPCGetNewBillboardData(global::Protocol.BillBoardType.NewBillboardGuildRP);
            FrameLoop.RunFrames(15);
            GuildBillboard billboard = BillboardCodec.DecodeGuildBillboard(board);
            // The board's Top is itself an encoded dictionary. Its "content" entry is an encoded
            // list whose first element is the top-ranked class's dictionary, so three decodes are
            // needed to reach the name and rank.
            Dictionary<string, object> top = NormalDictCodec.Decode(billboard.Top);
            Dictionary<string, object> first = (Dictionary<string, object>)NormalListCodec.Decode((string)top["content"])[0];
            Assert.Equal("Owls", first["guild_name"]);
            Assert.Equal(1, first["rank"]);
            // New holds the newest class as a single encoded dictionary. With only one class, that
            // is Owls again.
            Assert.Equal("Owls", NormalDictCodec.Decode(billboard.New)["guild_name"]);
            // Last is an empty string here, not an encoded dictionary.
            Assert.Equal(string.Empty, billboard.Last);

            // Leaving produces fresh class data through the same GuildDataRetrieveAck handler, so
            // guildData is overwritten before the next decode.
            player.SendRPCGuildLeave();
            FrameLoop.RunFrames(15);
            // The founder was the only member, so after he leaves the decoded member dictionary is
            // empty.
            Assert.Empty(global::Protocol.GuildData.Decode(guildData).MemberDict);
        }
    }

    /// <summary>
    /// The data tables as the game loads them (other tests point some at texts of their own for
    /// the rest of the run).
    /// </summary>
    internal static class GameTables
    {
        /// <summary>
        /// Registers the resource loader first, so the attribute load that follows reads the tables
        /// from the game's resources. Tests call this after EnterTown to undo tables that other
        /// tests replaced.
        /// </summary>
        public static void Reload()
        {
            BaseData.RegisterLoader(new ClientFileLoaderFromResource());
            DataUtility.LoadAllAttributes(global::Common.ResourceModeType.Resource);
        }
    }

    /// <summary>
    /// Another player's client in the same town, speaking the protocol raw as a game client does:
    /// it logs in, makes its role, enters the town and calls on its player.
    /// </summary>
    internal class OtherClient : IPhotonPeerListener
    {
        /// <summary>
        /// A single TCP peer per client. The peer is built with this object as its listener, so
        /// every event and status change for it arrives at the methods at the end of the class.
        /// </summary>
        private readonly PhotonPeer _peer;
        /// <summary>
        /// Set by OnEvent when the LoginTicket event arrives during the LoginToGame exchange, and
        /// read right after to build the GameLogin request. It stays null if that event never came.
        /// </summary>
        private string _ticket;
        /// <summary>
        /// Stays 0 until the AssurePlayerEntity event arrives. Post addresses every entity RPC with
        /// it, and the Teleport branch of OnEvent only answers once it is set.
        /// </summary>
        public int PlayerEntityID;

        /// <summary>The class's data the server last sent him (GuildDataRetrieveAck).</summary>
        public string ClassData;

        /// <summary>
        /// Runs the whole sign-in in one go: connect, log in, create a role in slot 0, choose that
        /// role, log into the game with the ticket, report the map loaded, and wait for the player
        /// entity. Each Send pumps, so each answer (the ticket above all) has arrived before the
        /// next request is built.
        /// </summary>
        public OtherClient(string name)
        {
            _peer = new PhotonPeer(this, ConnectionProtocol.Tcp);
            // Pumping right after Connect gives the connection time to be established before the
            // first operation is queued on it.
            _peer.Connect(ConfigManager.ServerIP + ":" + ConfigManager.Port, ConfigManager.AppName);
            Pump();
            Dictionary<string, object> account = new Dictionary<string, object>();
            // The account name doubles as the role name below, which is how tests later find this
            // client's role through Server.FindRole.
            account["account"] = name;
            RequestLogin login = new RequestLogin((byte)OpCode.Login);
            login.AccountInfo = NormalDictCodec.Encode(account);
            login.Password = "pw";
            Send(login);
            RequestLoginCreateRole create = new RequestLoginCreateRole((byte)OpCode.LoginCreateRole);
            // The avatar data is serialised through WBAvatarData.ToJson and then to text. Gender
            // and career are fixed at 1 for every client this class creates.
            create.CreateRoleStr = WBAvatarData.ToJson(new WBAvatarData { Name = name, Gender = 1, Career = 1, Weapon = 60090001 }).ToJson();
            create.NewRoleSlotStr = "0";
            Send(create);
            // Role index 0 is the slot the role was just created in (NewRoleSlotStr "0").
            RequestLoginToGame toGame = new RequestLoginToGame((byte)OpCode.LoginToGame);
            toGame.RoleIndex = 0;
            toGame.FlowIndex = 0;
            toGame.TutorialIndex = 0;
            Send(toGame);
            RequestGameLogin gameLogin = new RequestGameLogin((byte)OpCode.GameLogin);
            // Uses the ticket that the LoginTicket event stored while the previous Send was
            // pumping.
            gameLogin.Ticket = _ticket;
            Send(gameLogin);
            // Reports the map as loaded with no parameters. The Pump that follows lets the
            // AssurePlayerEntity event set PlayerEntityID.
            _peer.OpCustom((byte)OpCode.LoadMapDone, null, true);
            Pump();
            // Fails the test right here if the client never got an entity, rather than letting
            // later RPCs go out addressed to entity 0.
            Assert.NotEqual(0, PlayerEntityID);
        }

        private void Send(Zenlebex.Framework.ProtocolContract.ProtocolContractBase request)
        {
            // The request contract supplies both the operation code and its parameter dictionary.
            // The last argument asks Photon to send it reliably.
            _peer.OpCustom(request.Code, request.Parameters, true);
            Pump();
        }

        /// <summary>
        /// Service sends what is queued and dispatches what has arrived. The first call pushes
        /// requests out, the frames let the game and the server act on them, and the second call
        /// delivers their answers to OnEvent.
        /// </summary>
        internal void Pump()
        {
            _peer.Service();
            FrameLoop.RunFrames(15);
            _peer.Service();
        }

        /// <summary>
        /// Post followed by a full Pump: the caller sees the effects of the call, and of any
        /// answers to it, as soon as Call returns.
        /// </summary>
        public void Call(PlayerInfoRPC funcID, params object[] args)
        {
            Post(funcID, args);
            Pump();
        }

        /// <summary>
        /// Sends the call with no frames run, so calls posted back to back reach the others in
        /// one update.
        /// </summary>
        public void Post(PlayerInfoRPC funcID, params object[] args)
        {
            // The entity RPC layout is 0 the view type, 1 the entity id, 2 the RPC id and 3 the
            // argument array. OnEvent reads incoming RPCs by the same keys.
            _peer.OpCustom((byte)OpCode.SyncEntityRPC, new Dictionary<byte, object>
            {
                { 0, (int)ViewType.Game }, { 1, PlayerEntityID }, { 2, (byte)funcID }, { 3, args },
            }, true);
            // Only Service runs here, with no frames, so several Posts in a row all go out before
            // anything processes them.
            _peer.Service();
        }

        /// <summary>
        /// Misc commands travel as a MiscCmd RPC carrying the sub-code, the long arguments and a
        /// JSON string. Tests pass null for whichever of these a command does not need.
        /// </summary>
        public void MiscCmd(PlayerInfoRPC_MiscCmd subCode, long[] args, string jsonData)
        {
            Call(PlayerInfoRPC.MiscCmd, (int)subCode, args, jsonData);
        }

        public void Leave()
        {
            // Closing the peer ends this client's connection to the server.
            _peer.Disconnect();
        }

        public void OnEvent(EventData eventData)
        {
            // Only four events matter to this client; every other event is dropped.
            if (eventData.Code == (byte)EventCode.LoginTicket)
            {
                // The ticket arrives as a string under the login event's Data parameter.
                _ticket = (string)eventData.Parameters[(byte)LoginEventParam.Data];
            }
            else if (eventData.Code == (byte)EventCode.Teleport && PlayerEntityID != 0)
            {
                // Sent to another map once in the game (a quest's): it reports the map loaded.
                _peer.OpCustom((byte)OpCode.LoadMapDone, null, true);
            }
            else if (eventData.Code == (byte)EventCode.SyncEntityRPC && (byte)eventData.Parameters[2] == (byte)PlayerInfoRPC.AssurePlayerEntity)
            {
                // Parameter 1 of an entity RPC event is the entity id. AssurePlayerEntity is the
                // RPC that tells this client which entity is its player.
                PlayerEntityID = (int)eventData.Parameters[1];
            }
            else if (eventData.Code == (byte)EventCode.SyncEntityRPC && (byte)eventData.Parameters[2] == (byte)PlayerInfoRPC.MiscAck
                && (int)((object[])eventData.Parameters[3])[0] == (int)PlayerInfoRPC_MiscAck.GuildDataRetrieveAck)
            {
                // Element 2 of the argument array is the JSON text, the same slot that the data
                // parameter of SetMiscAckHandler receives on the player's side. Only the latest
                // one is kept.
                ClassData = (string)((object[])eventData.Parameters[3])[2];
            }
        }

        /// <summary>
        /// The listener interface requires these three callbacks. Connection problems show up
        /// instead as the PlayerEntityID assertion failing in the constructor.
        /// </summary>
        public void DebugReturn(DebugLevel level, string message)
        {
        }

        public void OnOperationResponse(OperationResponse operationResponse)
        {
        }

        public void OnStatusChanged(StatusCode statusCode)
        {
        }
    }

    /// <summary>
    /// The community page from the town's top bar: a player is found by name, asked to be
    /// a friend from his row's action button, says yes, and shows on the friend list.
    /// </summary>
    [Collection("Tables")]
    public class CommunityPageTests : TownSession
    {
        /// <summary>
        /// The label passed to TownSession is specific to this class, like the other test classes
        /// in the file.
        /// </summary>
        public CommunityPageTests()
            : base("community-test")
        {
        }

        /// <summary>
        /// The populator keeps a pool of cells and reuses them, so only the active ones are real
        /// rows. Their names are read in pool order.
        /// </summary>
        private static List<string> Shown(InfiniteListPopulator list)
        {
            return list.ItemBehaviorPool.FindAll(c => c.gameObject.activeSelf).ConvertAll(c => ((PlayerCellBehavior)c).PlayerName.text);
        }

        private static CommunityPageController OpenSearch()
        {
            // The top bar's social button opens the page and asks for the lists.
            TownSession.Press(UIRootTopInfomation.Instance, "BtnSocial");
            // Waits up to 300 frames for both the menu and its page controller to exist, because
            // the page is loaded after the button press, not during it.
            Assert.True(FrameLoop.RunUntil(() => CommunityMenu.Instance != null && CommunityMenu.Instance.GetComponentInParent<CommunityPageController>() != null, 300));
            // Extra frames let the page finish filling its lists before the tab is clicked.
            FrameLoop.RunFrames(15);
            CommunityPageController page = CommunityMenu.Instance.GetComponentInParent<CommunityPageController>();
            Click(page.transform.Find("SearchTab"));
            // Search by name.
            Click(CommunityMenu.Instance.Pages[(int)CommunityType.Search].GetComponent<UIObjPlayerInfoList>().AreaButton);
            return page;
        }

        private static PlayerInfoCellButton Search(string name)
        {
            // The input is set directly instead of typed. The search button then sends whatever
            // the input holds.
            UIObjPlayerInfoList search = CommunityMenu.Instance.Pages[(int)CommunityType.Search].GetComponent<UIObjPlayerInfoList>();
            search.Input.value = name;
            Click(search.transform.Find("SearchButton"));
            FrameLoop.RunFrames(15);
            // Asserts that exactly one row shows, carrying the searched name. For "pal" that list
            // is ["pal"].
            Assert.Equal(new List<string> { name }, Shown(search.ItemPopulator));
            // Returns the action buttons of that single active row, so later clicks act on the
            // player it shows.
            return search.ItemPopulator.ItemBehaviorPool.Find(c => c.gameObject.activeSelf).GetComponentInChildren<PlayerInfoCellButton>();
        }

        [Fact]
        public void AFoundPlayerAskedToBeAFriendShowsOnTheFriendList()
        {
            PlayerInfo player = TownSession.EnterTown("finder", 1);
            // The tables are reloaded after entering the town and before the other clients log in,
            // so the pages built from here on use the game's own tables.
            GameTables.Reload();
            // The client is not kept. It only has to be in the town so the nearby list starts with
            // mate's row.
            new OtherClient("mate");
            OtherClient pal = new OtherClient("pal");
            CommunityPageController page = OpenSearch();

            // The page opens on the players nearby (mate's row first); each search fills that row
            // again, and its buttons act on the player it shows.
            Search("mate");
            UIObjPlayerInfoList search = CommunityMenu.Instance.Pages[(int)CommunityType.Search].GetComponent<UIObjPlayerInfoList>();
            // The name is set without the Search helper because that helper asserts exactly one
            // row, and an unknown name must show none.
            search.Input.value = "nobody";
            Click(search.transform.Find("SearchButton"));
            Assert.Empty(Shown(search.ItemPopulator));
            // The warning is read straight from the spawned UIWarningInfo object's Info label.
            Assert.Equal("Nobody of that name was found.", GameObject.Find("UI Root/UIWarningInfo(Clone)/Info").GetComponent<UILabel>().text);
            PlayerInfoCellButton actions = Search("pal");

            // The row's profile button shows him as the server knows him.
            Click(actions.transform.Find("PlayerInfo"));
            FrameLoop.RunFrames(15);
            Assert.Equal("pal", CharacterInfoScript.Instance.Name.text);
            // The level label is text, so the new role's level 1 is compared as "1".
            Assert.Equal("1", CharacterInfoScript.Instance.Level.text);
            Click(CharacterInfoScript.Instance.transform.Find("ReturnButton"));

            // The row's friend button asks, after the player's yes in the dialog.
            Click(actions.transform.Find("InviteFriend"));
            // Message and dialog title are checked together as one array, so a wrong dialog fails
            // both at once.
            Assert.Equal(new[] { "Add pal as a friend?", "Add Friend" }, new[] { Message2ButtonManager.Instance.Message.text, Message2ButtonManager.Instance.Type.text });
            // Frames run after OK so the friend invite has reached pal's client before he answers.
            TownSession.Press(GameObject.Find("UI Root/DoubleButtonInfo(Clone)").transform, "OKButton");
            FrameLoop.RunFrames(15);
            // Answers with invite type, inviter name and reply, in the order the ReplyCmd RPC
            // takes them. Call pumps, so the answer has been processed when it returns.
            pal.Call(PlayerInfoRPC.ReplyCmd, (int)InviteType.Friend, "finder", (int)InviteReplyType.Yes);

            Click(page.transform.Find("FriendTab"));
            // Switching to the friend tab asks for the list, which needs frames to arrive.
            FrameLoop.RunFrames(15);
            UIObjFriendList friends = CommunityMenu.Instance.Pages[(int)CommunityType.Friend].GetComponent<UIObjFriendList>();
            Assert.Equal(new List<string> { "pal" }, Shown(friends.ItemPopulator));
            // Cell 0 of the pool is the row shown, since pal is the only friend.
            Assert.Equal("Online", ((PlayerCellBehavior)friends.ItemPopulator.ItemBehaviorPool[0]).IsOnLine.text);
        }

        [Fact]
        public void ARowsWhisperButtonOpensTheChatOnAWhisperToHim()
        {
            PlayerInfo player = TownSession.EnterTown("whisperer", 1);
            GameTables.Reload();
            new OtherClient("pal");
            CommunityPageController page = OpenSearch();
            List<string> lines = new List<string>();
            // Unlike SocialTests, this casts the channel back to the enum, so the expected line
            // reads "SecretFrom".
            BasePlayerInfoMediator<ChatMediator>.Instance.NewChatCallback += (channel, talker, target, text) =>
                lines.Add((ChatChannel)channel + "|" + talker + "|" + target + "|" + text);

            Click(Search("pal").transform.Find("Talk"));
            // The talk button hides the community page to make room for the chat panel.
            Assert.False(page.gameObject.activeSelf);
            UIInput input = GameObject.Find("UI Root/BattleChat/ChatMain/InputField/Input").GetComponent<UIInput>();
            TownSession.TypeAndEnter(input, "psst");

            // The whisper target field was filled in with the row's name by the talk button, not
            // typed.
            Assert.Equal("pal", GameObject.Find("UI Root/BattleChat/ChatMain/Whisper/Target").GetComponent<UIInput>().value);
            // The server tells the talker of a whisper it passed on; the chat panel and the town's
            // chat box show it to him.
            Assert.Equal(new List<string> { "SecretFrom|whisperer|pal|psst" }, lines);
            // "[-]" is NGUI's end-of-colour tag, so the check matches the end of the coloured last
            // line in each log.
            Assert.EndsWith("> pal:psst[-]", GameObject.Find("UI Root/BattleChat/ChatMain/Log").GetComponent<UITextList>().textLabel.text);
            Assert.EndsWith("> pal:psst[-]", GameObject.Find("UI Root/ChatList").GetComponent<ChatList>().Chatlist.textLabel.text);
        }

        [Fact]
        public void AWhisperFromTheMainMenusSearchRowClosesTheMenuForTheChat()
        {
            PlayerInfo player = TownSession.EnterTown("whisperer", 1);
            GameTables.Reload();
            new OtherClient("pal");
            TownMainPage main = new TownMainPage();
            // The same search reached from the main menu's community group instead of the top bar.
            main.Press("BtnCommunity");
            FrameLoop.RunFrames(15);
            UIObjPlayerInfoList search = main.Manager.GetComponentInChildren<UIObjPlayerInfoList>();
            Click(search.AreaButton);
            search.Input.value = "pal";
            Click(search.transform.Find("SearchButton"));

            // In the main menu the talk button sits under the cell's "Buttons" child, so the path
            // differs from the top bar's row.
            Click(search.ItemPopulator.ItemBehaviorPool.Find(c => c.gameObject.activeSelf).transform.Find("Buttons/Talk"));
            FrameLoop.RunFrames(30);
            // Opening the chat from here closes the whole main menu, not just the search page.
            Assert.False(main.Manager.IsOpened);
            Assert.Equal("pal", GameObject.Find("UI Root/BattleChat/ChatMain/Whisper/Target").GetComponent<UIInput>().value);
        }
    }

    /// <summary>
    /// The town's chat box: a line typed on the chosen channel goes to the server, which
    /// echoes it to everyone in the town; bad words are masked, a blocked player's lines dropped.
    /// </summary>
    [Collection("Tables")]
    public class ChatBoxTests : TownSession
    {
        /// <summary>
        /// The label passed to TownSession is specific to this class.
        /// </summary>
        public ChatBoxTests()
            : base("chat-box-test")
        {
        }

        [Fact]
        public void TheTeamPageListsThePartyJoinedAndARowsButtonsActOnItsMember()
        {
            // Set before the role enters, so joiner's last completed main-story quest is already
            // the one before MissionTests.Quest when his session loads.
            GameServerStandIn.Town.LastCompletedMainStory["joiner"] = MissionTests.Quest - 1;
            TownSession.EnterTown("joiner");
            // Another player's party, joined from the mission screen's party tab.
            OtherClient captain = new OtherClient("captain");
            // The accept request is a JSON object: the quest's scene id, IsAutoParty 0 and an
            // empty MatchID.
            LitJson.JsonData accept = new LitJson.JsonData();
            accept["SceneMainID"] = MissionTests.Quest;
            accept["IsAutoParty"] = 0;
            accept["MatchID"] = string.Empty;
            // The argument array carries the quest-state index, here AcceptQuest. Accepting the
            // quest gives captain the party that joiner then finds on the party tab.
            captain.MiscCmd(PlayerInfoRPC_MiscCmd.Quest, new long[] { (long)MissionStateIndex.AcceptQuest }, accept.ToJson());
            UIMissionPartyController screen = MissionTests.OpenMissionScreen();
            MissionTests.Click(screen.PartyButton.gameObject);
            // The first active row of the party list is captain's party, the only one open for
            // that quest.
            MissionTests.Click(screen.ItemPopulator.ItemBehaviorPool.Find(c => c.gameObject.activeSelf).gameObject);
            MissionTests.Click(screen.PartyDecisionButton.gameObject);
            // The join goes through after the yes in the confirmation dialog.
            MissionTests.Answer(true);

            // The community page's team tab: the team, its quest, the captain's row first.
            TownSession.Press(UIRootTopInfomation.Instance, "BtnSocial");
            Assert.True(FrameLoop.RunUntil(() => CommunityMenu.Instance != null && CommunityMenu.Instance.GetComponentInParent<CommunityPageController>() != null, 300));
            FrameLoop.RunFrames(15);
            CommunityPageController page = CommunityMenu.Instance.GetComponentInParent<CommunityPageController>();
            Click(page.transform.Find("TeamTab"));
            UIObjTeamPage team = CommunityMenu.Instance.Pages[(int)CommunityType.Team].GetComponent<UIObjTeamPage>();
            Assert.Equal("My Team", team.TeamAndMissionTitle.NameLabel.text);
            Assert.Equal(Localization.Get(SceneMain.Data[MissionTests.Quest].Name), team.MissionTitleInfo.text);
            // The rows are read in table order; the array assertion that follows expects captain
            // before joiner.
            Zenlebex.WB.TeamPlayerInfo[] rows = team.MemberInfoList.Table.GetComponentsInChildren<Zenlebex.WB.TeamPlayerInfo>();
            Assert.Equal(new[] { "captain", "joiner" }, Array.ConvertAll(rows, r => r.Label[(int)Zenlebex.WB.TeamPlayerInfo.LabelIndex.Name].text));
            // Only the captain's row shows the leader mark, checked through the label at the
            // Leader index.
            Assert.True(rows[0].Label[(int)Zenlebex.WB.TeamPlayerInfo.LabelIndex.Leader].gameObject.activeSelf);

            // His own row offers leaving; the captain's row his profile (its return leaves it).
            Click(rows[1]);
            // Selecting one's own row shows the leave-team button.
            Assert.True(rows[1].OperatorBtn[(int)Zenlebex.WB.TeamPlayerInfo.OperatorBtnIndex.LeaveTeam].activeSelf);
            Click(rows[0]);
            // On another member's row the leave button stays hidden, while the profile button
            // (CharacterInfo index) is offered.
            Assert.False(rows[0].OperatorBtn[(int)Zenlebex.WB.TeamPlayerInfo.OperatorBtnIndex.LeaveTeam].activeSelf);
            Click(rows[0].OperatorBtn[(int)Zenlebex.WB.TeamPlayerInfo.OperatorBtnIndex.CharacterInfo].GetComponent<UIButton>());
            FrameLoop.RunFrames(15);
            Assert.Equal("captain", CharacterInfoScript.Instance.Name.text);
            Click(CharacterInfoScript.Instance.transform.Find("ReturnButton"));
            Click(page.transform.Find("CloseButton"));
            Assert.False(page.gameObject.activeSelf);
        }

        [Fact]
        public void ATypedLineComesBackMaskedAndABlockedTalkerIsNotShown()
        {
            PlayerInfo player = TownSession.EnterTown("talker", 1);
            // Tables are reloaded before pest logs in, so the bad-word table used for masking is
            // the game's own.
            GameTables.Reload();
            OtherClient pest = new OtherClient("pest");
            ChatList chat = GameObject.Find("UI Root/ChatList").GetComponent<ChatList>();

            Click(chat.transform.Find("NormalButton"));
            // The normal button picks the General channel for the typed line; pest speaks on the
            // same channel right after.
            TownSession.TypeAndEnter(chat.InputText, "hello badword");
            pest.Call(PlayerInfoRPC.ChatCmd, (byte)ChatChannel.General, "hi", string.Empty);
            FrameLoop.RunFrames(15);
            // Each line is wrapped in the chat colour tag and the lines are joined by "\n".
            // "badword" comes back masked as "****", so the server's echo is masked too, not only
            // the local text.
            Assert.Equal("[00ff00]talker:hello ****[-]\n[00ff00]pest:hi[-]", chat.Chatlist.textLabel.text);

            // Once blocked, his lines are dropped.
            player.SendSocialCommand("pest", PlayerInfo.SocialConfirmType.BlackConfirm);
            FrameLoop.RunFrames(15);
            pest.Call(PlayerInfoRPC.ChatCmd, (byte)ChatChannel.General, "still here", string.Empty);
            FrameLoop.RunFrames(15);
            // Only absence is checked, because the earlier lines stay in the log.
            Assert.DoesNotContain("still here", chat.Chatlist.textLabel.text);
        }

        [Fact]
        public void AClassLineReachesOnlyTheTalkersClass()
        {
            PlayerInfo player = TownSession.EnterTown("outsider", 1);
            GameTables.Reload();
            OtherClient founder = new OtherClient("founder");
            // The grant covers the class cost, so founder's create succeeds and he has a class to
            // speak to.
            Server.Shops.Grant(Server.FindRole("founder"), CoinType.GameCoin, 10);
            founder.MiscCmd(PlayerInfoRPC_MiscCmd.GuildCreate, null, "Owls");
            ChatList chat = GameObject.Find("UI Root/ChatList").GetComponent<ChatList>();

            founder.Call(PlayerInfoRPC.ChatCmd, (byte)ChatChannel.Clan, "owls only", string.Empty);
            founder.Call(PlayerInfoRPC.ChatCmd, (byte)ChatChannel.General, "everyone", string.Empty);
            FrameLoop.RunFrames(15);

            // outsider belongs to no class, so only the General line shows, and it is the only
            // line in the log.
            Assert.Equal("[00ff00]founder:everyone[-]", chat.Chatlist.textLabel.text);
        }

        [Fact]
        public void AnEmoteTappedPlaysOnThePlayersActorAndShowsInTheChat()
        {
            PlayerInfo player = TownSession.EnterTown("waver", 1);
            GameTables.Reload();
            ChatList chat = GameObject.Find("UI Root/ChatList").GetComponent<ChatList>();
            EmoInfinite emotes = GameObject.Find("UI Root/Emotion").GetComponent<EmoInfinite>();
            List<string> played = new List<string>();
            // The emotion callback collects whatever string the client passes when the actor plays
            // an emote.
            player.AddEmotionEvent(played.Add);
            // Frames let the emote list fill its cells before the first active one is read.
            FrameLoop.RunFrames(30);

            // The first active cell is expected to be the wave emote, which the localised-text
            // assertion then confirms.
            EmoCellBehavior wave = (EmoCellBehavior)emotes.ItemPopulator.ItemBehaviorPool.Find(c => c.gameObject.activeSelf);
            Assert.Equal(Localization.Get("EMO_WAVE"), wave.Text.text);
            Click(wave);
            FrameLoop.RunFrames(15);

            // A tap plays exactly one emote on the player's actor; the callback reports it as "1".
            Assert.Equal(new List<string> { "1" }, played);
            // The line names no target, which leaves "waves at ." with nothing between "at" and
            // the full stop.
            Assert.Equal("[ffd700]waver waves at .[-]", chat.Chatlist.textLabel.text);
        }
    }

    /// <summary>
    /// A trade between the town's player and another player: the other invites, the
    /// player says yes in the two-button dialog, the trade page opens and both sides go through
    /// it to the exchange.
    /// </summary>
    [Collection("Tables")]
    public class TradeTests : TownSession
    {
        /// <summary>
        /// The label passed to TownSession is specific to this class.
        /// </summary>
        public TradeTests()
            : base("trade-test")
        {
        }

        private PlayerInfo EnterBoth(out OtherClient seller)
        {
            // The buyer enters first; SpendEntryMoney is applied to him, so he starts trades with
            // no money, which the money-box assertions rely on.
            PlayerInfo player = TownSession.EnterTown("buyer", 1);
            SpendEntryMoney("buyer");
            GameTables.Reload();
            // Both levels are set directly on the server records, to exactly the trade's
            // NeedLevel, the lowest level it allows.
            Server.FindRole("buyer").LV = GameServerStandIn.Trade.NeedLevel;
            seller = new OtherClient("seller");
            // seller's role only exists once its client has logged in, so its level is set after
            // the constructor.
            Server.FindRole("seller").LV = GameServerStandIn.Trade.NeedLevel;
            return player;
        }

        private static void AnswerYes()
        {
            // Presses OK on the two-button dialog. The frames after it let the acceptance reach
            // the server.
            TownSession.Press(GameObject.Find("UI Root/DoubleButtonInfo(Clone)").transform, "OKButton");
            FrameLoop.RunFrames(15);
        }

        /// <summary>The seller invites the buyer to trade, the buyer says yes and the page opens.</summary>
        private static UITranCenterController OpenTradePage(OtherClient seller)
        {
            seller.Call(PlayerInfoRPC.InviteCmd, (int)InviteType.Trade, "buyer");
            AnswerYes();
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/TransactionPage(Clone)") != null, 300));
            // Sixty more frames let the trade page finish opening before its controls are used.
            FrameLoop.RunFrames(60);
            return GameObject.Find("UI Root/TransactionPage(Clone)").GetComponentInChildren<UITranCenterController>();
        }

        [Fact]
        public void AnInvitedTradeOpensThePageAndBothConfirmedOffersChangeHands()
        {
            OtherClient seller;
            PlayerInfo player = EnterBoth(out seller);
            // GM level 1 lets seller use the additem command, which gives him three of item
            // 20000001.
            Server.Menus.GmLevels["seller"] = 1;
            seller.Call(PlayerInfoRPC.SendGMCommand, "additem 20000001 3");
            Server.Shops.Grant(Server.FindRole("seller"), CoinType.GameCoin, 300);

            seller.Call(PlayerInfoRPC.InviteCmd, (int)InviteType.Trade, "buyer");
            AnswerYes();
            // The dialog's message is still readable after OK, so it is checked after answering.
            Assert.Equal("seller wants to trade with you.", Message2ButtonManager.Instance.Message.text);
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/TransactionPage(Clone)") != null, 300));
            FrameLoop.RunFrames(60);
            UITranCenterController page = GameObject.Find("UI Root/TransactionPage(Clone)").GetComponentInChildren<UITranCenterController>();
            Assert.Equal("buyer", page.SelfList.PlayerName.text);
            Assert.Equal("seller", page.TraderList.PlayerName.text);

            // The seller offers two of his three items and 300; the buyer's box is cut to what he has.
            seller.MiscCmd(PlayerInfoRPC_MiscCmd.TradeUpdate, new long[] { 20000001, 0, 2 }, "buyer");
            seller.MiscCmd(PlayerInfoRPC_MiscCmd.TradeMoneyUpdate, new long[] { 300 }, "buyer");
            page.InputMoney.value = "50";
            // Runs the money box's submit handlers as pressing enter would. The buyer asked for 50
            // but holds 0, so the box is cut to "0".
            EventDelegate.Execute(page.InputMoney.onSubmit);
            FrameLoop.RunFrames(15);
            Assert.Equal("0", page.InputMoney.value);
            Assert.Equal("2", page.TraderList.ItemCells[0].ItemStackNum.text);
            Assert.Equal("300", page.TraderList.PlayerMoney.text);

            // Confirm opens once both have locked; both confirm.
            Click(page.SubmitButton);
            Assert.True(page.SelfList.Lock.activeSelf);
            Assert.False(page.ConfirmBtnCollider.enabled);
            seller.Call(PlayerInfoRPC.TradeSubmit, true, "buyer");
            Assert.True(page.TraderList.Lock.activeSelf);
            // Once seller's TradeSubmit arrives, both lists are locked and the confirm button's
            // collider is enabled.
            Assert.True(page.ConfirmBtnCollider.enabled);
            Click(page.ConfirmButton);
            // The exchange happens only after both confirms, the buyer's click and then seller's
            // TradeConfirm.
            seller.Call(PlayerInfoRPC.TradeConfirm, "buyer");

            Assert.Equal("300", page.CenterResult.CPLabel.text);
            // Worked result: the buyer goes from 0 to 300, seller from 300 to 0 (checked on the
            // server purse below), and 2 of the 3 items move, leaving 1 in seller's bag.
            Assert.Equal(300, MainUIMediator.Instance.Money);
            BackpackContainer backpack = ContainerMediator.Instance.GetContainer<BackpackContainer>("BackPack");
            Assert.Equal(2, backpack.GetItem(0).GetItemNum());
            Assert.Equal(1, Server.Items.BagOf(Server.FindPlaying("seller")).Items[0].Stack);
            Assert.Equal(0, Server.Shops.PurseOf(Server.FindRole("seller"))[CoinType.GameCoin]);
        }

        [Fact]
        public void AnOfferThatIsNoLongerHeldFailsTheExchangeAndUnlocksBothSides()
        {
            OtherClient seller;
            PlayerInfo player = EnterBoth(out seller);
            Server.Menus.GmLevels["seller"] = 1;
            seller.Call(PlayerInfoRPC.SendGMCommand, "additem 20000001 1");
            UITranCenterController page = OpenTradePage(seller);
            // A single item is offered, the whole of the one seller holds.
            seller.MiscCmd(PlayerInfoRPC_MiscCmd.TradeUpdate, new long[] { 20000001, 0, 1 }, "buyer");
            Click(page.SubmitButton);
            seller.Call(PlayerInfoRPC.TradeSubmit, true, "buyer");
            Click(page.ConfirmButton);

            // The seller drops the item before he confirms.
            seller.Call(PlayerInfoRPC.DropItem, "BackPack", 0, 0);
            seller.Call(PlayerInfoRPC.TradeConfirm, "buyer");

            // When the exchange fails, the buyer gets a warning, both lists unlock, confirm is
            // disabled again, and no item reaches his bag.
            Assert.Equal("The other player no longer has an item of the trade.", UIWarningInfo.Instance.DialogueLabel.text);
            Assert.False(page.SelfList.Lock.activeSelf);
            Assert.False(page.ConfirmBtnCollider.enabled);
            Assert.Null(ContainerMediator.Instance.GetContainer<BackpackContainer>("BackPack").GetItem(0));
            // Unlocked, his money box takes a sum again (cut to the none he has).
            TownSession.TypeAndEnter(page.InputMoney, "50");
            Assert.Equal("0", page.InputMoney.value);
        }

        /// <summary>
        /// The own list's cell opens the item picker (six picks at most); a potion asks its count.
        /// </summary>
        [Fact]
        public void TheItemPickerLeavesAPickRefusedWhenFullOutOfItsSelection()
        {
            OtherClient seller;
            PlayerInfo player = EnterBoth(out seller);
            // The buyer, not seller, gets GM rights here, since his own bag is the one being
            // filled.
            Server.Menus.GmLevels["buyer"] = 1;
            // Six single rings fill the picker's six places exactly, and the potion stack added
            // after them is the seventh candidate.
            for (int i = 0; i < 6; i++)
            {
                player.SendRPCSendGMCommand("additem 20010001");
            }
            player.SendRPCSendGMCommand("additem 20000001 3");
            FrameLoop.RunFrames(15);
            UITranCenterController page = OpenTradePage(seller);
            // Clicking the first cell of the buyer's own list opens the item picker.
            Click(page.SelfList.ItemCells[0].ItemButton);
            Assert.True(FrameLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<UITranSelectList>() != null, 300));
            FrameLoop.RunFrames(30);
            // The six rings, then the potion.
            BackPackItemBehaviorNew[] rows = UnityEngine.Object.FindObjectOfType<UITranSelectList>().GetComponentsInChildren<BackPackItemBehaviorNew>();
            // The press is simulated by sending OnPress true, then false, to every component on
            // the button object, as one press and release. Frames follow so the picker can react.
            Action<int> press = index =>
            {
                rows[index].ItemButton.gameObject.SendMessage("OnPress", true);
                rows[index].ItemButton.gameObject.SendMessage("OnPress", false);
                FrameLoop.RunFrames(30);
            };
            // The potion's press asks its count, which is then confirmed.
            Action pressPotion = () =>
            {
                press(6);
                InputValueController count = UnityEngine.Object.FindObjectOfType<InputValueController>();
                // Checks both that a count controller exists and that it is active, since a hidden
                // one could still be found.
                Assert.True(count != null && count.gameObject.activeInHierarchy);
                TownSession.Tap(count.GetComponentInParent<InputBaseController>().NextButton.gameObject);
                FrameLoop.RunFrames(30);
            };
            for (int i = 0; i < 6; i++)
            {
                press(i);
            }
            UILabel picked = page.SelectController.CurrentSelectItemCount;
            // The counter reads picked/limit, here 6/6 after the six rings.
            Assert.Equal("6/6", picked.text);

            // With six picked, the potion's pick is refused.
            pressPotion();
            // The count was asked and confirmed, yet the counter stays 6/6, so the seventh pick
            // was refused and not added.
            Assert.Equal("6/6", picked.text);

            // A ring let go, the potion is a new pick (its count asked again).
            press(0);
            Assert.Equal("5/6", picked.text);
            pressPotion();
            Assert.Equal("6/6", picked.text);
        }

        [Fact]
        public void ATraderBelowLevelTenIsRefusedAndACancelClosesTheOthersPage()
        {
            OtherClient seller;
            PlayerInfo player = EnterBoth(out seller);
            // One level below NeedLevel is enough for the invite to be refused, and no dialog
            // appears on the buyer's side.
            Server.FindRole("buyer").LV = GameServerStandIn.Trade.NeedLevel - 1;
            seller.Call(PlayerInfoRPC.InviteCmd, (int)InviteType.Trade, "buyer");
            Assert.Null(GameObject.Find("UI Root/DoubleButtonInfo(Clone)"));

            Server.FindRole("buyer").LV = GameServerStandIn.Trade.NeedLevel;
            seller.Call(PlayerInfoRPC.InviteCmd, (int)InviteType.Trade, "buyer");
            AnswerYes();
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/TransactionPage(Clone)") != null, 300));
            FrameLoop.RunFrames(60);
            // An item the seller does not have is not offered.
            seller.MiscCmd(PlayerInfoRPC_MiscCmd.TradeUpdate, new long[] { 20000001, 0, 1 }, "buyer");
            UITranCenterController page = GameObject.Find("UI Root/TransactionPage(Clone)").GetComponentInChildren<UITranCenterController>();
            // An offer of an item seller does not hold leaves the trader's first cell without a
            // stack label.
            Assert.False(page.TraderList.ItemCells[0].ItemStackNum.gameObject.activeSelf);

            seller.MiscCmd(PlayerInfoRPC_MiscCmd.TradeCancel, null, "buyer");
            FrameLoop.RunFrames(15);
            // Unity's overloaded == reports a destroyed component as equal to null, while
            // Assert.Null would still see the managed object. That is why the page's removal is
            // checked with == null.
            Assert.True(page == null);
            Assert.Equal("The trade has been cancelled.", UIWarningInfo.Instance.DialogueLabel.text);
        }
    }

    /// <summary>
    /// The weekly RP reward track as the class page's button opens it (the main menu's
    /// community group, its class tab).
    /// </summary>
    [Collection("Tables")]
    public class RaidPointRewardTests : TownSession
    {
        /// <summary>
        /// The label passed to TownSession is specific to this class.
        /// </summary>
        public RaidPointRewardTests()
            : base("rp-reward-test")
        {
        }

        [Fact]
        public void TheWeekPageClaimsTheStagesReachedOnce()
        {
            Server.Menus.GmLevels["raider"] = 1;
            PlayerInfo player = TownSession.EnterTown("raider", 1);
            // The money is spent at entry so the reward sums can be checked from zero: 500 + 1000
            // = 1500.
            SpendEntryMoney("raider");
            GameTables.Reload();
            // What two raids would give this week (the debug window's GM command).
            player.SendRPCSendGMCommand("raidpoint 120");
            // The two GM grants add up: 120 + 200 = 320 RP, above the top stage of 300.
            player.SendRPCSendGMCommand("raidpoint 200");
            FrameLoop.RunFrames(15);
            Assert.Equal(320, MainUIMediator.Instance.RaidPoint);

            // The main menu from the HUD, its community button's class tab: with every stage reached
            // the medal shows the week's RP and no next stage's points; then the medal's week button.
            new TownMainPage();
            // OpenClassPage opens the class page of the main menu's community group, the one
            // created on the line above.
            UIGroupManager manager = TownMainPage.OpenClassPage();
            UIRPMedalAll medal = manager.GetComponentInChildren<UIRPMedalAll>();
            // With every stage reached, the week's RP shows alone, "320"; below the top stage it
            // reads as "120/300" (see the next test).
            Assert.Equal("320", medal.WeekRP.text);
            Assert.False(medal.NeedPtLabel.gameObject.activeInHierarchy);
            Press(manager.transform, "RPMedal/BtnWeek");
            FrameLoop.RunFrames(15);
            UIRewardThisWeek week = manager.GetComponentInChildren<UIRewardThisWeek>();
            // The days left until the week's RP is cleared (the clearPersonalRP schedule: Mondays).
            Assert.InRange(int.Parse(week.CollectDay.text), 0, 6);
            // Both stage markers are active, since 320 passes both 100 and 300.
            Assert.True(week.RewardTakeObject[0].activeSelf);
            Assert.True(week.RewardTakeObject[1].activeSelf);
            TownSession.Tap(week.transform.Find("1"));
            // Tapping stage "1", the second stage, shows progress against its 300 RP, with a
            // leading space.
            Assert.Equal(" 320/300", week.StageRpInfo.text);

            // Both stages (100: 500 money; 300: 1000 money and two of item 20000001) are given ...
            Click(week.transform.Find("RewardButton"));
            FrameLoop.RunFrames(15);
            // One claim pays both stages: 500 + 1000 = 1500 money, and two of item 20000001 in the
            // first bag slot.
            Assert.Equal(1500, MainUIMediator.Instance.Money);
            Assert.Equal(2, ContainerMediator.Instance.GetContainer<BackpackContainer>("BackPack").GetItem(0).GetItemNum());
            Assert.Equal("The class RP rewards were received.", UIWarningInfo.Instance.DialogueLabel.text);

            // ... and not again.
            Click(week.transform.Find("RewardButton"));
            FrameLoop.RunFrames(15);
            Assert.Equal(1500, MainUIMediator.Instance.Money);
            Assert.Equal(1500, Server.Shops.PurseOf(Server.FindRole("raider"))[CoinType.GameCoin]);
        }

        [Fact]
        public void TheRPMedalShowsTheWeekAndItsRewardBoardMarksTheRewardsReached()
        {
            Server.Menus.GmLevels["medalist"] = 1;
            PlayerInfo player = TownSession.EnterTown("medalist", 1);
            GameTables.Reload();
            // 120 RP reaches the 100 stage but not the 300 one, which makes the next reward to
            // show the 300 stage's.
            player.SendRPCSendGMCommand("raidpoint 120");
            FrameLoop.RunFrames(15);

            new TownMainPage();
            UIGroupManager manager = TownMainPage.OpenClassPage();
            FrameLoop.RunFrames(15);
            UIRPMedalAll medal = manager.GetComponentInChildren<UIRPMedalAll>();
            // Below the top stage the medal shows the RP against the next stage's threshold, as
            // "120/300".
            Assert.Equal("120/300", medal.WeekRP.text);
            // The medal and the board name what the week's stages pay (RpPresent: 500 money at 100 RP; 1000 money and two potions at 300).
            Assert.Equal("Money x 1000、Potion x 2\n", medal.NextRewardName.text);

            Click(medal);
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/RewardUI(Clone)") != null, 300));
            FrameLoop.RunFrames(30);
            RewardViewer board = GameObject.Find("UI Root/RewardUI(Clone)").GetComponent<RewardViewer>();
            // Only active rows count, as elsewhere. There are two, one per stage, in threshold
            // order.
            List<RewardViewerBehavior> rows = board.ItemPopulator.ItemBehaviorPool.FindAll(c => c.gameObject.activeSelf).ConvertAll(c => (RewardViewerBehavior)c);
            Assert.Equal(new[] { "Money x 500", "Money x 1000、Potion x 2\n" }, rows.ConvertAll(r => r.RewardContent.text).ToArray());
            RewardViewerBehavior row = rows[0];
            // The finished icon marks the stage reached (100) and not the one still ahead (300).
            Assert.True(row.RewardFinishedIcon.gameObject.activeSelf);
            Assert.False(rows[1].RewardFinishedIcon.gameObject.activeSelf);

            // The board's second tab shows the ranking's rewards.
            Click(board.BottomButtons[1]);
            Assert.Equal("RP Ranking", board.Title.text);
            row = (RewardViewerBehavior)board.ItemPopulator.ItemBehaviorPool.Find(c => c.gameObject.activeSelf);
            Assert.Equal("1st Class", row.RewardTitle.text);
        }
    }

    /// <summary>
    /// The class pages, the community menu's class page from the main menu's community
    /// group: a class created for its cost, found and joined, managed, handed over and left, and
    /// each page left by its own button.
    /// </summary>
    [Collection("Tables")]
    public class ClassPageTests : TownSession
    {
        /// <summary>
        /// The label passed to TownSession is specific to this class.
        /// </summary>
        public ClassPageTests()
            : base("class-page-test")
        {
        }

        private static void TypeClassName(UIClassJoinButton join, string name)
        {
            // Setting up a class first asks for a yes, then opens a text box. The name is
            // submitted through the box's submit handlers, and Next closes the box.
            Click(join.transform.Find("SetupButton"));
            FrameLoop.RunFrames(15);
            TownSession.Press(GameObject.Find("UI Root/DoubleButtonInfo(Clone)").transform, "OKButton");
            FrameLoop.RunFrames(30);
            InputValueStringController box = UnityEngine.Object.FindObjectOfType<InputValueStringController>();
            box.InputController.value = name;
            EventDelegate.Execute(box.InputController.onSubmit);
            InputBaseController dialog = GameObject.Find("UI Root/InputValueInfo(Clone)").GetComponent<InputBaseController>();
            TownSession.Tap(dialog.NextButton.gameObject);
            FrameLoop.RunFrames(30);
        }

        [Fact]
        public void AClassIsCreatedFromTheClassPageForItsCost()
        {
            Server.Menus.GmLevels["founder"] = 1;
            PlayerInfo player = TownSession.EnterTown("founder", 1);
            SpendEntryMoney("founder");
            GameTables.Reload();
            // The money for it comes by mail.
            player.SendRPCSendGMCommand("mail Money 10");
            player.SendRPCGetMailItem(UIMailCenter.MailType.Personal, new long[] { 1 });
            FrameLoop.RunFrames(15);
            Assert.Equal(10, MainUIMediator.Instance.Money);

            new TownMainPage();
            // The path given to OpenClassPage is the button pressed on arrival, here the class
            // list, which holds the create button.
            UIGroupManager manager = TownMainPage.OpenClassPage("ClassTopRight/Buttons/ClassList");
            FrameLoop.RunFrames(15);
            UIClassJoinButton join = manager.GetComponentInChildren<UIClassJoinButton>();

            // A name with a blank is refused by the client; a valid one makes the class.
            TypeClassName(join, "Night Owls");
            // The blank in "Night Owls" is refused by the client's check, so the player still has
            // no class data. The ?? treats null and empty alike.
            Assert.Equal("Enter a valid class name.", UIWarningInfo.Instance.DialogueLabel.text);
            Assert.Equal(string.Empty, MainUIMediator.Instance.PlayerGuildData ?? string.Empty);
            TypeClassName(join, "Owls");
            global::Protocol.GuildData guild = global::Protocol.GuildData.Decode(MainUIMediator.Instance.PlayerGuildData);
            Assert.Equal("Owls", guild.GuildName);
            Assert.Equal((int)global::Protocol.GuildPosition.Leader, (int)guild.MemberDict["founder"]["guild_pos"]);
            // Creating Owls took all 10 money: 10 − 10 = 0.
            Assert.Equal(0, MainUIMediator.Instance.Money);
        }

        private static List<string> Rows(UIClassManageMemberList page)
        {
            // Like Shown, only active pooled cells are rows; their member names are read in pool
            // order.
            return page.ItemPopulator.ItemBehaviorPool.FindAll(c => c.gameObject.activeSelf)
                .ConvertAll(c => ((UIClassManageMemeberListBehavior)c).MemberName.text);
        }

        private static UIClassManageMemeberListBehavior Row(UIClassManageMemberList page, string name)
        {
            // Looks the row up by its name label; rows are fetched again after each change, since
            // the list is rebuilt.
            return page.ItemPopulator.ItemBehaviorPool.ConvertAll(c => (UIClassManageMemeberListBehavior)c).Find(c => c.MemberName.text == name);
        }

        private static void Confirm()
        {
            // Fifteen frames let the confirmation dialog appear. The 60 frames after OK let the
            // server answer and the list refresh.
            FrameLoop.RunFrames(15);
            TownSession.Press(GameObject.Find("UI Root/DoubleButtonInfo(Clone)").transform, "OKButton");
            FrameLoop.RunFrames(60);
        }

        [Fact]
        public void TheLeaderTakesAnApplierInPromotesAndPutsHimOutFromTheMemberList()
        {
            EnterAsLeader("boss");
            OtherClient newbie = new OtherClient("newbie");
            // An AutoJoin setting is never made here, so the class keeps its default NeedApply and
            // newbie's request stays an application.
            newbie.MiscCmd(PlayerInfoRPC_MiscCmd.GuildApply, null, "Owls");

            new TownMainPage();
            UIGroupManager manager = TownMainPage.OpenClassPage("ClassTopRight/Buttons/ClassManage");
            FrameLoop.RunFrames(60);
            UIClassManageMemberList page = manager.GetComponentInChildren<UIClassManageMemberList>();
            // Pending applicants are listed ahead of members, so newbie comes before boss until he
            // is taken in.
            Assert.Equal(new List<string> { "newbie", "boss" }, Rows(page));

            // The applier's row opens its menu: taken in.
            UIClassManageMemeberListBehavior row = Row(page, "newbie");
            Click(row);
            Click(row.ApplierSubMenu.transform.Find("PermitButton"));
            Confirm();
            // Once taken in, newbie is listed after boss among the members, and the server records
            // him in Owls.
            Assert.Equal(new List<string> { "boss", "newbie" }, Rows(page));
            Assert.Equal("Owls", Server.Guild.ClassOf("newbie"));

            // The member's row: made sub-leader.
            row = Row(page, "newbie");
            Click(row);
            // The position toggles are indexed by GuildPosition, so the SubLeader index makes him
            // sub-leader.
            Click(row.Toggle[(int)global::Protocol.GuildPosition.SubLeader]);
            Confirm();
            global::Protocol.GuildData guild = global::Protocol.GuildData.Decode(MainUIMediator.Instance.PlayerGuildData);
            Assert.Equal((int)global::Protocol.GuildPosition.SubLeader, (int)guild.MemberDict["newbie"]["guild_pos"]);

            // The member's row: put out.
            row = Row(page, "newbie");
            Click(row);
            Click(row.MemberSubMenu.transform.Find("KickButton"));
            // Putting a member out asks first, naming him in the dialog.
            Assert.Equal("Remove newbie from the class?", Message2ButtonManager.Instance.Message.text);
            Confirm();
            Assert.Equal(new List<string> { "boss" }, Rows(page));
            Assert.Null(Server.Guild.ClassOf("newbie"));
        }

        /// <summary>The leader's class, made as the class page's create button does.</summary>
        private PlayerInfo EnterAsLeader(string name)
        {
            PlayerInfo player = TownSession.EnterTown(name, 1);
            GameTables.Reload();
            // Ten coins is exactly the cost that AClassIsCreatedFromTheClassPageForItsCost shows
            // creation taking.
            Server.Shops.Grant(Server.FindRole(name), CoinType.GameCoin, 10);
            player.SendRPCGuildCreate("Owls");
            FrameLoop.RunFrames(15);
            return player;
        }

        /// <summary>Another player's class "Owls", made as his class page's create button does.</summary>
        private OtherClient FoundedByAnother(string name, string className = "Owls")
        {
            OtherClient founder = new OtherClient(name);
            Server.Shops.Grant(Server.FindRole(name), CoinType.GameCoin, 10);
            // The class is created through a raw MiscCmd with the name as its JSON string and no
            // long arguments.
            founder.MiscCmd(PlayerInfoRPC_MiscCmd.GuildCreate, null, className);
            return founder;
        }

        [Fact]
        public void TheLeaderSetsTheJoinSettingAndTheDescriptionOnTheSettingsPage()
        {
            EnterAsLeader("boss");
            new TownMainPage();
            UIGroupManager manager = TownMainPage.OpenClassPage("ClassTopRight/Buttons/ClassManage");
            // The settings page is reached from the member list's setting button.
            Click(manager.transform.Find("ClassManageMemberList/SettingButton"));
            UIClassManageSetting setting = manager.GetComponentInChildren<UIClassManageSetting>();
            // The apply-setting toggles are indexed by GuildApplySetting; a new class starts on
            // NeedApply.
            Assert.True(setting.Toggle[(int)global::Protocol.GuildApplySetting.NeedApply].value);

            // Joining at once, after the player's yes.
            Click(setting.Toggle[(int)global::Protocol.GuildApplySetting.AutoJoin]);
            Confirm();
            // The setting is read back from the client's copy of the class data once the yes has
            // gone through.
            Assert.Equal((int)global::Protocol.GuildApplySetting.AutoJoin, global::Protocol.GuildData.Decode(MainUIMediator.Instance.PlayerGuildData).GuildApplySetting);

            setting.DescriptionInput.value = "We raid at noon";
            Click(setting.transform.Find("DescriptionButton"));
            Confirm();
            Assert.Equal("We raid at noon", setting.DescriptionLabel.text);
        }

        [Fact]
        public void AJoinerShowsOnTheMemberListOfAMemberInTheGame()
        {
            PlayerInfo player = EnterAsLeader("boss");
            // With AutoJoin set, an application is accepted at once, so newbie becomes a member
            // without the leader's action.
            player.SendRPCGuildEditApplySetting(global::Protocol.GuildApplySetting.AutoJoin);
            new TownMainPage();
            UIGroupManager manager = TownMainPage.OpenClassPage("ClassTopRight/Buttons/ClassManage");
            UIClassManageMemberList page = manager.GetComponentInChildren<UIClassManageMemberList>();

            new OtherClient("newbie").MiscCmd(PlayerInfoRPC_MiscCmd.GuildApply, null, "Owls");
            FrameLoop.RunFrames(15);
            // The list open on boss's screen updates while open to show the joiner, without being
            // reopened.
            Assert.Equal(new List<string> { "boss", "newbie" }, Rows(page));
        }

        [Fact]
        public void MembersPostAndReadTheBoardAndTheLeaderSetsItsNotice()
        {
            PlayerInfo player = EnterAsLeader("boss");
            player.SendRPCGuildEditApplySetting(global::Protocol.GuildApplySetting.AutoJoin);
            OtherClient newbie = new OtherClient("newbie");
            newbie.MiscCmd(PlayerInfoRPC_MiscCmd.GuildApply, null, "Owls");
            // newbie posts before boss does, so his message comes first on the board.
            newbie.MiscCmd(PlayerInfoRPC_MiscCmd.GuildSendMsg, null, "hello all");

            new TownMainPage();
            UIGroupManager manager = TownMainPage.OpenClassPage("ClassInfo/MessageBoardButton");
            UIClassMessageBoardList board = manager.GetComponentInChildren<UIClassMessageBoardList>();
            board.MessageInput.value = "welcome";
            Click(board.transform.Find("SendButton"));

            // Oldest first.
            UIClassMessageBoardBehavior[] cells = board.MessageTable.GetComponentsInChildren<UIClassMessageBoardBehavior>();
            // Cells are compared as "name:text" in table order, oldest first.
            Assert.Equal(new[] { "newbie:hello all", "boss:welcome" }, Array.ConvertAll(cells, c => c.PlayerNameLabel.text + ":" + c.MessageLabel.text));

            // The leader's notice, after his yes.
            board.StickyPostInput.value = "raid at noon";
            // Clicking the notice label opens the edit, which needs the leader's yes before it is
            // sent.
            Click(board.StickyPost);
            Confirm();
            Assert.Equal("raid at noon", board.StickyPost.text);

            Click(board.transform.Find("Close/CloseButton"));
            // Closing the board goes back to the class's main group, "ClassMain".
            Assert.Equal("ClassMain", manager.NowGroup);
        }

        [Fact]
        public void AMemberLeavesFromTheClassPageAndTheLeaderNoLongerListsHim()
        {
            PlayerInfo player = TownSession.EnterTown("newbie", 1);
            GameTables.Reload();
            OtherClient boss = FoundedByAnother("boss");
            // The AutoJoin value travels as the single long argument of the misc command.
            boss.MiscCmd(PlayerInfoRPC_MiscCmd.GuildEditApplySetting, new long[] { (long)global::Protocol.GuildApplySetting.AutoJoin }, null);
            player.SendRPCGuildApply("Owls");
            FrameLoop.RunFrames(15);
            // Asking for the class data stores it in boss.ClassData: two members once newbie has
            // joined.
            boss.MiscCmd(PlayerInfoRPC_MiscCmd.GuildDataRetrieve, null, null);
            Assert.Equal(2, global::Protocol.GuildData.Decode(boss.ClassData).MemberDict.Count);

            new TownMainPage();
            UIGroupManager manager = TownMainPage.OpenClassPage();
            UIRPClassInfoBar info = manager.GetComponentInChildren<UIRPClassInfoBar>();
            // The info bar shows members against the class limit, here 2 of 30.
            Assert.Equal("2/30", info.GuildMemberNum.text);
            Click(info.transform.Find("LeaveButton"));
            Confirm();

            Assert.Null(Server.Guild.ClassOf("newbie"));
            Assert.Equal(string.Empty, MainUIMediator.Instance.PlayerGuildData);
            // boss's client only receives the update after it is pumped; his data then lists boss
            // alone.
            boss.Pump();
            Assert.Equal(new List<string> { "boss" }, new List<string>(global::Protocol.GuildData.Decode(boss.ClassData).MemberDict.Keys));
        }

        [Fact]
        public void AClassFoundOnTheClassListIsJoinedFromItsRow()
        {
            PlayerInfo player = TownSession.EnterTown("newbie", 1);
            GameTables.Reload();
            OtherClient boss = FoundedByAnother("boss");
            boss.MiscCmd(PlayerInfoRPC_MiscCmd.GuildEditApplySetting, new long[] { (long)global::Protocol.GuildApplySetting.AutoJoin }, null);
            // A second class, Crows, is created after Owls, so it heads the newest-first list.
            FoundedByAnother("rook", "Crows");
            new TownMainPage();
            // In no class, the class page shows so and its buttons, not a class's info; the class
            // list's button leads on.
            UIGroupManager manager = TownMainPage.OpenClassPage();
            // Outside a class, the page opens on the "NotJoinClass" group and the class's info
            // panel stays hidden.
            Assert.Equal("NotJoinClass", manager.NowGroup);
            Assert.Equal("You are not in a class.", manager.transform.Find("NotJoin").GetComponent<UILabel>().text);
            Assert.False(manager.transform.Find("ClassInfo").gameObject.activeSelf);
            TownSession.Press(manager, "ClassTopRight/Buttons/ClassList");
            FrameLoop.RunFrames(15);
            Assert.Equal("Class List", manager.GetComponentInChildren<UIClassManageTop>().ClassManageTitle.text);
            UIClassJoinButton join = manager.GetComponentInChildren<UIClassJoinButton>();
            UIClassJoinList list = manager.GetComponentInChildren<UIClassJoinList>();
            // The newest class first.
            Assert.Equal(new List<string> { "Crows", "Owls" }, list.ItemPopulator.ItemBehaviorPool.FindAll(c => c.gameObject.activeSelf).ConvertAll(c => ((UIClassListBehavior)c).GuildNameLabel.text));

            // A name no class has is said so; a part of one finds it.
            join.SearchInput.value = "Larks";
            Click(join.transform.Find("SearchButton"));
            FrameLoop.RunFrames(30);
            Assert.Equal("That class does not exist.", GameObject.Find("UI Root/UIWarningInfo(Clone)/Info").GetComponent<UILabel>().text);
            // The search matches part of a name: "Ow" finds Owls but not Crows.
            join.SearchInput.value = "Ow";
            Click(join.transform.Find("SearchButton"));
            FrameLoop.RunFrames(30);
            List<UIClassListBehavior> rows = list.ItemPopulator.ItemBehaviorPool.FindAll(c => c.gameObject.activeSelf).ConvertAll(c => (UIClassListBehavior)c);
            // Each row's name, member count and application setting are joined by spaces. An
            // AutoJoin class shows "Open to all".
            Assert.Equal(new List<string> { "Owls 1 Open to all" }, rows.ConvertAll(r => r.GuildNameLabel.text + " " + r.GuildMemberCountLabel.text + " " + r.ApplicationLabel.text));

            // The row's join button: the class takes him at once.
            Click(rows[0].JoinButton);
            Assert.Equal("You joined Owls.", GameObject.Find("UI Root/UIWarningInfo(Clone)/Info").GetComponent<UILabel>().text);
            Assert.Equal("Owls", Server.Guild.ClassOf("newbie"));
            Assert.Equal("Owls", global::Protocol.GuildData.Decode(MainUIMediator.Instance.PlayerGuildData).GuildName);
            // After joining, the row's join button hides.
            Assert.False(rows[0].JoinButton.gameObject.activeSelf);
            // Back, the class page shows the class.
            TownSession.Press(manager, "ClassManageTop/CloseButton");
            FrameLoop.RunFrames(30);
            Assert.Equal("InitMenu", manager.NowGroup);
            // Back from the list, the page shows the joined class's title instead of the
            // not-in-a-class group.
            Assert.Equal("Owls", manager.GetComponentInChildren<UIRPClassInfoBar>().GuildTitle.text);
        }

        [Fact]
        public void TheLeaderHandsTheClassOverAndLeavesItFromTheClassPage()
        {
            PlayerInfo player = EnterAsLeader("boss");
            player.SendRPCGuildEditApplySetting(global::Protocol.GuildApplySetting.AutoJoin);
            new OtherClient("newbie").MiscCmd(PlayerInfoRPC_MiscCmd.GuildApply, null, "Owls");
            new TownMainPage();
            UIGroupManager manager = TownMainPage.OpenClassPage("ClassTopRight/Buttons/ClassManage");
            FrameLoop.RunFrames(60);
            UIClassManageMemberList page = manager.GetComponentInChildren<UIClassManageMemberList>();

            // The member's row: made leader; the page goes back to the class's first page.
            UIClassManageMemeberListBehavior row = Row(page, "newbie");
            Click(row);
            // Handing over uses the Leader toggle. The page then returns to the "InitMenu" group
            // and newbie is leader in the data.
            Click(row.Toggle[(int)global::Protocol.GuildPosition.Leader]);
            Confirm();
            Assert.Equal("InitMenu", manager.NowGroup);
            Assert.Equal((int)global::Protocol.GuildPosition.Leader, (int)global::Protocol.GuildData.Decode(MainUIMediator.Instance.PlayerGuildData).MemberDict["newbie"]["guild_pos"]);

            // Left from the info bar: the community menu leaves the class page for the friends.
            Click(manager.transform.Find("ClassInfo/LeaveButton"));
            Confirm();
            Assert.Null(Server.Guild.ClassOf("boss"));
            CommunityMenu menu = manager.GetComponentInParent<CommunityMenu>();
            // After leaving, the community menu swaps the class page for the friends page.
            Assert.False(menu.Pages[(int)CommunityType.Class].activeSelf);
            Assert.True(menu.Pages[(int)CommunityType.Friend].activeSelf);

            // The class tab opens the class page again; the class board has no notice to edit.
            TownSession.Press(UIMgrMainUI.Instance.transform, "CommunityButtons/Class");
            FrameLoop.RunFrames(15);
            Assert.True(menu.Pages[(int)CommunityType.Class].activeSelf);
            TownSession.Press(UIMgrMainUI.Instance.transform, "CommunityButtons/ClassChatBoard");
            FrameLoop.RunFrames(15);
            UIClassMessageBoardList board = menu.Pages[(int)CommunityType.ClassChatBoard].GetComponent<UIClassMessageBoardList>();
            Assert.True(board.gameObject.activeSelf);
            // boss is no longer leader, nor in the class, so the notice can't be edited and the
            // block collider covers the board.
            Assert.False(board.StickyPostCollider.enabled);
            Assert.True(board.BlockCollider.enabled);
        }

        [Fact]
        public void TheCommunityAndClassPagesAreEachLeftByTheirOwnButtons()
        {
            EnterAsLeader("boss");
            // The top bar's community page: its class tab shows the class page; its close leaves.
            TownSession.Press(UIRootTopInfomation.Instance, "BtnSocial");
            Assert.True(FrameLoop.RunUntil(() => CommunityMenu.Instance != null && CommunityMenu.Instance.GetComponentInParent<CommunityPageController>() != null, 300));
            FrameLoop.RunFrames(15);
            CommunityPageController social = CommunityMenu.Instance.GetComponentInParent<CommunityPageController>();
            // It opens on the class board (the leader may edit its notice), then the team page.
            CommunityMenu menu = social.GetComponentInChildren<CommunityMenu>();
            // For a class leader the top bar's community page opens on the class board, and its
            // notice is editable.
            Assert.Equal("Class Board", social.transform.Find("Top").GetComponent<UILabel>().text);
            Assert.True(menu.Pages[(int)CommunityType.ClassChatBoard].GetComponent<UIClassMessageBoardList>().StickyPostCollider.enabled);
            Click(social.transform.Find("TeamTab"));
            Assert.Equal("No Team", menu.Pages[(int)CommunityType.Team].GetComponent<UIObjTeamPage>().TeamAndMissionTitle.NameLabel.text);
            Assert.False(menu.Pages[(int)CommunityType.ClassChatBoard].activeSelf);
            Click(social.transform.Find("ClassTab"));
            Assert.Equal("Owls", social.GetComponentInChildren<UIRPClassInfoBar>().GuildTitle.text);
            Click(social.transform.Find("ClassChatBoardTab"));
            Assert.True(menu.Pages[(int)CommunityType.ClassChatBoard].activeSelf);
            Click(social.transform.Find("CloseButton"));
            Assert.False(social.gameObject.activeSelf);

            // The main menu's community group: the top bar's title, the search page; return.
            TownMainPage main = new TownMainPage();
            main.Press("BtnCommunity");
            FrameLoop.RunFrames(15);
            Transform community = main.Manager.transform.Find("CommunityButtons");
            Assert.Equal("Community", main.Manager.GetComponentInChildren<UIObjPlayerInfoTop>().InfoLabel.text);
            Assert.True(community.GetComponentInChildren<CommunityMenu>().Pages[(int)CommunityType.Search].activeSelf);
            TownSession.Press(community, "ClassChatBoard");
            FrameLoop.RunFrames(15);
            Assert.True(community.GetComponentInChildren<CommunityMenu>().Pages[(int)CommunityType.ClassChatBoard].activeSelf);
            TownSession.Press(community, "Team");
            FrameLoop.RunFrames(15);
            Assert.True(community.GetComponentInChildren<CommunityMenu>().Pages[(int)CommunityType.Team].activeSelf);
            TownSession.Press(community, "ReturnButton");
            FrameLoop.RunFrames(15);
            Assert.Equal("MainPage", main.Manager.NowGroup);

            // Each class page's own close or return leads back (a tap, then the group it shows).
            UIGroupManager manager = TownMainPage.OpenClassPage();
            // The array holds pairs: a button path to press, then the group expected after it. The
            // loop steps by two through them.
            string[] taps =
            {
                "ClassTopRight/Buttons/ClassList", "ClassJoinList", "ClassManageTop/CloseButton", "InitMenu",
                "ClassTopRight/Buttons/ClassManage", "ClassManage", "ClassManageMemberList/SettingButton", "ClassSetting",
                "ClassManageTop/CloseButton", "InitMenu", "ClassInfo/MessageBoardButton", "MessageBoard",
                "ClassMessageBoard/Close/CloseButton", "ClassMain", "RPMedal/BtnWeek", "RewardThisWeek",
                "RewardThisWeek/ReturnButton", "ClassMain",
            };
            for (int i = 0; i < taps.Length; i += 2)
            {
                TownSession.Press(manager, taps[i]);
                FrameLoop.RunFrames(60);
                Assert.Equal(taps[i + 1], manager.NowGroup);
            }
            // Closing the class page hides its top-right buttons.
            TownSession.Press(manager, "ClassTopRight/CloseButton");
            FrameLoop.RunFrames(30);
            Assert.False(manager.transform.Find("ClassTopRight").gameObject.activeSelf);

            // The reward board opened over the class page: its close closes the whole menu.
            TownSession.Press(community, "Search");
            FrameLoop.RunFrames(15);
            TownSession.Press(community, "Class");
            FrameLoop.RunFrames(15);
            Assert.Equal("InitMenu", manager.NowGroup);
            Click(manager.transform.Find("RPMedal"));
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/RewardUI(Clone)") != null, 300));
            FrameLoop.RunFrames(30);
            // Closing the reward board, opened from the class page, closes the whole main menu.
            TownSession.Press(GameObject.Find("UI Root/RewardUI(Clone)").transform, "CloseButton");
            FrameLoop.RunFrames(60);
            Assert.False(main.Manager.IsOpened);

            // The community group's top bar closes the menu.
            main = new TownMainPage();
            main.Press("BtnCommunity");
            FrameLoop.RunFrames(15);
            TownSession.Press(main.Manager, "PlayerInfoTop/CloseButton");
            FrameLoop.RunFrames(60);
            Assert.False(main.Manager.IsOpened);

            // Back from the class page, a page opened over the main menu still sets it aside.
            main = new TownMainPage();
            TownMainPage.OpenClassPage();
            TownSession.Press(community, "ReturnButton");
            FrameLoop.RunFrames(15);
            // With the class page left by return, opening another page from the main menu sets the
            // menu to its "Empty" group.
            main.Press("BtnKakin");
            Assert.True(FrameLoop.RunUntil(() => main.Manager.NowGroup == "Empty", 300));
        }

        [Fact]
        public void TheClassRankingShowsTheClassesByRP()
        {
            Server.Menus.GmLevels["ranker"] = 1;
            PlayerInfo player = TownSession.EnterTown("ranker", 1);
            GameTables.Reload();
            Server.Shops.Grant(Server.FindRole("ranker"), CoinType.GameCoin, 10);
            player.SendRPCGuildCreate("Larks");
            // RP the class's member gathers (what a raid would give); another class has more.
            player.SendRPCSendGMCommand("raidpoint 40");
            OtherClient owner = FoundedByAnother("owner");
            Server.Guild.AddRP("owner", 50);
            FrameLoop.RunFrames(15);

            // The class page shows the class's place (the second's icon), its button the ranking.
            new TownMainPage();
            UIGroupManager manager = TownMainPage.OpenClassPage("ClassTopRight/Buttons/ClassRank");
            UIClassManageTopRight buttons = manager.GetComponentInChildren<UIClassManageTopRight>(true);
            // The class page's two top-right buttons carry these labels; true in
            // GetComponentInChildren includes inactive children.
            Assert.Equal(new[] { "Class List", "Class RP Ranking" }, new[] { buttons.ClassListButton.text, buttons.ClassRankButton.text });
            Assert.Equal("60670011", manager.GetComponentInChildren<UIRPClassInfoBar>(true).GuildLevelSprite.spriteName);
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/RankUI(Clone)") != null, 300));
            FrameLoop.RunFrames(30);
            BillboardViewer viewer = GameObject.Find("UI Root/RankUI(Clone)").GetComponent<BillboardViewer>();
            List<BillboardViewerBehavior> rows = viewer.ViewerLeft.ItemPopulator.ItemBehaviorPool.FindAll(c => c.gameObject.activeSelf).ConvertAll(c => (BillboardViewerBehavior)c);
            // Ranks are ordered by RP, highest first: "Owls 50", then "Larks 40".
            Assert.Equal(new List<string> { "Owls 50", "Larks 40" }, rows.ConvertAll(r => r.CellName.text + " " + r.Point.text));
            // The right panel shows the viewer's own class's RP, Larks' 40.
            Assert.Equal("40", viewer.VierwerRight.CurrentRoint.text);

            // Its return goes back to the class page.
            Click(viewer.ReturnButton);
            // The ranking's return goes back to the class page's "InitMenu" group and shows its
            // top-right buttons again.
            Assert.Equal("InitMenu", manager.NowGroup);
            Assert.True(manager.transform.Find("ClassTopRight").gameObject.activeSelf);
        }
    }

    /// <summary>
    /// The client's check of the class texts against blanks and the bad-word tables.
    /// </summary>
    [Collection("Tables")]
    public class ClassTextTests
    {
        [Fact]
        public void ClassTextsAreCheckedForBlanksAndBadWordsBeforeTheyAreSent()
        {
            // This test needs no town session. It initialises the tables itself and loads only the
            // two word tables that the check reads.
            DataUtility.ForceInit(global::Common.ResourceModeType.Resource);
            BaseData.RegisterLoader(new ClientFileLoaderFromResource());
            BaseData<int, DisableWord>.Load();
            BaseData<int, DisableWordName>.Load();
            // isValidString returns an int result, compared with the SUCCESS member of
            // buildResult.
            const int success = (int)StringValidationWB.buildResult.SUCCESS;

            // A class name (UIClassJoinButton): no blanks, no word of the tables ("admin" is one).
            Assert.Equal(success, StringValidationWB.isValidString((int)SpaceChk.NOSPACE, "Knights"));
            Assert.NotEqual(success, StringValidationWB.isValidString((int)SpaceChk.NOSPACE, "Night Owls"));
            // A table word inside a longer name is still caught: "theadmins" contains "admin".
            Assert.NotEqual(success, StringValidationWB.isValidString((int)SpaceChk.NOSPACE, "theadmins"));
            // The notice (1) may hold spaces but no line break; the description (2) both.
            Assert.Equal(success, StringValidationWB.isValidString(1, "meet at noon"));
            Assert.NotEqual(success, StringValidationWB.isValidString(1, "meet\nat noon"));
            Assert.Equal(success, StringValidationWB.isValidString(2, "meet\nat noon"));
            // The description mode still checks the bad-word table, so "badword" fails even though
            // the text is otherwise valid.
            Assert.NotEqual(success, StringValidationWB.isValidString(2, "no badword here"));
            // Empty text is left to the callers' own check.
            Assert.Equal(success, StringValidationWB.isValidString((int)SpaceChk.NOSPACE, string.Empty));
        }
    }
}
