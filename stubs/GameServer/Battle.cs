// Stand-in for the game server's quests, quest parties (matches) and raids (not part of the game's
// scripts): accepting a party quest makes or joins a match, the match list per quest, members
// setting ready, the captain starting the quest, kicking and leaving, and the raid boss's HP.
// The guided first quest's acceptance at each town entry is taken and needs no answer.
// A match's members are a team (TeamAck), sent with each change of the match.
// A quest played alone, a teleport point into a quest's map or a party's start makes an instance
// of the quest in its map (BattleInstance.cs).
// Each answer is worked out from the request and the matches kept here.
using System;
using System.Collections.Generic;
using LitJson;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
using UnityEngine;

namespace GameServerStandIn
{
    public partial class Battle
    {
        public class Match
        {
            public Guid ID = Guid.NewGuid();
            public int TeamID;
            public int QuestID;
            public List<GameServer.Client> Members = new List<GameServer.Client>();
            public List<bool> Ready = new List<bool>();
        }

        /// <summary>
        /// Key of the PlayerGetValue answer that carries a raid boss's HP and max HP.
        /// </summary>
        public const string RaidBossHpKey = "RaidBossHp";

        public readonly List<Match> Matches = new List<Match>();

        /// <summary>
        /// The raid bosses' HP and max HP, by the raid's SceneMain ID (Raid.cs).
        /// </summary>
        public readonly Dictionary<int, long[]> RaidBosses = new Dictionary<int, long[]>();

        private int _nextTeamID = 1;

        public static Battle Register(GameServer server)
        {
            Battle battle = new Battle();
            server.MiscCmds[PlayerInfoRPC_MiscCmd.Quest] = battle.OnQuest;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.SetMatchReady] = battle.OnSetReady;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.SetMatchStartQuest] = battle.OnStartQuest;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.TeamCmd] = battle.OnTeam;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.GetRaidBossHp] = battle.OnGetRaidBossHp;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.GetRaidBossFreeTicket] = battle.OnGetRaidBossFreeTicket;
            battle.RegisterInstances(server);
            return battle;
        }

        public Match MatchOf(GameServer.Client client)
        {
            return Matches.Find(m => m.Members.Contains(client));
        }

        /// <summary>
        /// The match as the client's MatchData reads it: quest, Guid, team and members, captain first.
        /// </summary>
        public static string Encode(Match match)
        {
            JsonData members = new JsonData();
            members.SetJsonType(JsonType.Array);
            for (int i = 0; i < match.Members.Count; i++)
            {
                JsonData m = new JsonData();
                m["PlayerName"] = match.Members[i].Role.Name;
                m["PlayerClass"] = match.Members[i].Role.Career;
                m["PlayerLevel"] = match.Members[i].Role.LV;
                m["IsReady"] = match.Ready[i];
                m["GameServer"] = "1";
                m["Mapserial"] = 1;
                members.Add(m);
            }
            JsonData json = new JsonData();
            json["QuestID"] = match.QuestID;
            json["Guid"] = match.ID.ToString();
            json["TeamID"] = match.TeamID;
            json["MemberList"] = members;
            return json.ToJson();
        }

        private void OnQuest(GameServer.Client client, long[] args, string jsonData)
        {
            if (client.Role == null || args.Length == 0)
            {
                return;
            }
            switch ((MissionStateIndex)args[0])
            {
                case MissionStateIndex.AcceptQuest:
                    Accept(client, NormalDictCodec.Decode(jsonData));
                    break;
                case MissionStateIndex.GetMatchList:
                    SendMatchList(client, args);
                    break;
                case MissionStateIndex.GiveUpQuest:
                    Leave(client);
                    GiveUp(client);
                    break;
                case MissionStateIndex.AssignBonus:
                    AssignBonus(client);
                    break;
                case MissionStateIndex.TutorialAcceptQuest:
                    // The guided first quest taken at the town's intro (with its ID): the client
                    // reads no answer and starts it from the mission screen; nothing follows here.
                    break;
                default:
                    Debug.LogWarning("[Battle] no answer to quest action " + args[0]);
                    break;
            }
        }

        /// <summary>
        /// IsAutoParty as the mission screens send it: 1 plays the quest alone; 0 (auto party) makes
        /// a match with the player as captain, 2 joins the match MatchID names. A full or unknown
        /// match refuses.
        /// </summary>
        private void Accept(GameServer.Client client, Dictionary<string, object> request)
        {
            int questID = Convert.ToInt32(request["SceneMainID"]);
            SceneMain scene;
            if (!BaseData<int, SceneMain>.Data.TryGetValue(questID, out scene))
            {
                Debug.LogWarning("[Battle] no quest " + questID);
                return;
            }
            if (Convert.ToInt32(request["IsAutoParty"]) == 1)
            {
                Start(new[] { client }, scene, SceneSwitcher.MapOf(questID));
                return;
            }
            object matchID;
            request.TryGetValue("MatchID", out matchID);
            Match match = null;
            if (!string.IsNullOrEmpty(matchID as string))
            {
                match = Matches.Find(m => m.ID.ToString() == (string)matchID && m.QuestID == questID);
                if (match == null || match.Members.Count >= scene.MaxPlayer)
                {
                    client.SendMiscAck(PlayerInfoRPC_MiscAck.JoinMatchFailed, new long[] { questID }, string.Empty);
                    return;
                }
            }
            Leave(client);
            if (match == null)
            {
                match = new Match { QuestID = questID, TeamID = _nextTeamID++ };
                Matches.Add(match);
            }
            match.Members.Add(client);
            match.Ready.Add(false);
            client.SendMiscAck(PlayerInfoRPC_MiscAck.SuccessIntoMatch, new long[] { questID }, string.Empty);
            SendMembers(match);
        }

        /// <summary>
        /// The open matches of the asked quests (args after the action), by quest.
        /// </summary>
        private void SendMatchList(GameServer.Client client, long[] args)
        {
            Dictionary<string, object> list = new Dictionary<string, object>();
            for (int i = 1; i < args.Length; i++)
            {
                SceneMain scene;
                if (!BaseData<int, SceneMain>.Data.TryGetValue((int)args[i], out scene))
                {
                    continue;
                }
                List<Dictionary<string, object>> parties = new List<Dictionary<string, object>>();
                foreach (Match match in Matches)
                {
                    if (match.QuestID == scene.ID && match.Members.Count < scene.MaxPlayer)
                    {
                        parties.Add(new Dictionary<string, object> { { "ID", match.ID.ToString() }, { "MemberList", Encode(match) } });
                    }
                }
                list[scene.ID.ToString()] = ListOfDictCodec.Encode(parties);
            }
            client.SendMiscAck(PlayerInfoRPC_MiscAck.OnGetMatchData, null, NormalDictCodec.Encode(list));
        }

        /// <summary>
        /// A member's ready state goes to every member (1 ready, 2 not ready, with the name).
        /// </summary>
        private void OnSetReady(GameServer.Client client, long[] args, string jsonData)
        {
            Match match = MatchOf(client);
            if (match == null || args.Length == 0)
            {
                return;
            }
            bool ready = args[0] == (long)MatchReadyState.Ready;
            match.Ready[match.Members.IndexOf(client)] = ready;
            foreach (GameServer.Client member in match.Members)
            {
                member.SendMiscAck(PlayerInfoRPC_MiscAck.MatchedMemberSetReady, new long[] { ready ? 1 : 2 }, client.Role.Name);
            }
        }

        /// <summary>
        /// Only the captain starts, and only when every other member is ready: the count-down
        /// goes to all and the party goes to the quest's map together; otherwise the captain is
        /// refused. A member without the quest's AP is told so (SystemMsg APNotEnough) and the
        /// captain that not all can play (NotAllTeammemberAbleToQuest), before any count-down.
        /// </summary>
        private void OnStartQuest(GameServer.Client client, long[] args, string jsonData)
        {
            Match match = MatchOf(client);
            if (match == null)
            {
                return;
            }
            bool othersReady = true;
            for (int i = 1; i < match.Members.Count; i++)
            {
                othersReady &= match.Ready[i];
            }
            if (match.Members[0] != client || !othersReady)
            {
                client.SendMiscAck(PlayerInfoRPC_MiscAck.JoinMatchFailed, new long[] { match.QuestID }, string.Empty);
                return;
            }
            SceneMain scene;
            SceneMain.Data.TryGetValue(match.QuestID, out scene);
            List<GameServer.Client> tired = scene == null ? new List<GameServer.Client>()
                : match.Members.FindAll(m => _server.AP.APOf(m.Role) < APCost(m, scene));
            if (tired.Count > 0)
            {
                tired.ForEach(m => m.SendPlayerRPC(PlayerInfoRPC.SystemMsg, (int)SystemMessageType.APNotEnough));
                client.SendPlayerRPC(PlayerInfoRPC.SystemMsg, (int)SystemMessageType.NotAllTeammemberAbleToQuest);
                return;
            }
            foreach (GameServer.Client member in match.Members)
            {
                member.SendMiscAck(PlayerInfoRPC_MiscAck.MatchStartQuestCountDown, new long[] { match.QuestID }, string.Empty);
            }
            if (scene != null && scene.SceneType != 1)
            {
                Start(match.Members, scene, SceneSwitcher.MapOf(match.QuestID));
            }
        }

        /// <summary>
        /// Kick (captain only, by name) or leave; the one who goes is told the match is cleared and
        /// that it has no team (an empty TeamAck), the others get the party as it is now.
        /// </summary>
        private void OnTeam(GameServer.Client client, long[] args, string jsonData)
        {
            Match match = MatchOf(client);
            if (match == null || args.Length == 0)
            {
                return;
            }
            if (args[0] == (long)TeamCmdIndex.LeaveTeam)
            {
                Leave(client);
                return;
            }
            object name;
            NormalDictCodec.Decode(jsonData).TryGetValue("PlayerName", out name);
            GameServer.Client target = match.Members.Find(m => m.Role.Name == name as string);
            if (args[0] == (long)TeamCmdIndex.KickMember && match.Members[0] == client && target != null && target != client)
            {
                Leave(target);
            }
        }

        private void Leave(GameServer.Client client)
        {
            Match match = MatchOf(client);
            if (match == null)
            {
                return;
            }
            int index = match.Members.IndexOf(client);
            match.Members.RemoveAt(index);
            match.Ready.RemoveAt(index);
            client.SendMiscAck(PlayerInfoRPC_MiscAck.MatchDataClear, null, string.Empty);
            client.SendMiscAck(PlayerInfoRPC_MiscAck.TeamAck, null, string.Empty);
            if (match.Members.Count == 0)
            {
                Matches.Remove(match);
                return;
            }
            SendMembers(match);
        }

        /// <summary>
        /// Every member is sent the party's team (TeamAck, first: the party panel shows the match
        /// only to a player in a team), then the match.
        /// </summary>
        private void SendMembers(Match match)
        {
            string team = EncodeTeam(match);
            string text = Encode(match);
            foreach (GameServer.Client member in match.Members)
            {
                member.SendMiscAck(PlayerInfoRPC_MiscAck.TeamAck, null, team);
                member.SendMiscAck(PlayerInfoRPC_MiscAck.GetMatchedMembers, null, text);
            }
        }

        /// <summary>
        /// The match's party as the client's TeamData reads it: its ID, the captain (the first
        /// member), the quest, the members in order, each online while its client is connected, and
        /// each member's level and class.
        /// </summary>
        private string EncodeTeam(Match match)
        {
            JsonData names = new JsonData();
            names.SetJsonType(JsonType.Array);
            JsonData online = new JsonData();
            online.SetJsonType(JsonType.Array);
            JsonData data = new JsonData();
            data.SetJsonType(JsonType.Object);
            foreach (GameServer.Client member in match.Members)
            {
                names.Add(member.Role.Name);
                online.Add(_server.FindClient(member.Role) == member ? 1 : 0);
                JsonData info = new JsonData();
                info["Level"] = member.Role.LV;
                info["Class"] = member.Role.Career;
                data[member.Role.Name] = info.ToJson();
            }
            JsonData json = new JsonData();
            json["TeamUID"] = match.ID.ToString();
            json["CaptainName"] = match.Members[0].Role.Name;
            json["SceneMainID"] = match.QuestID;
            json["MatchQuestID"] = match.QuestID;
            json["MemberList"] = names;
            json["OnlineList"] = online;
            json["MemberData"] = data;
            return json.ToJson();
        }

        private void OnGetRaidBossHp(GameServer.Client client, long[] args, string jsonData)
        {
            long[] hp;
            if (args.Length == 1 && (hp = RaidBossHp((int)args[0])) != null)
            {
                client.SendMiscAck(PlayerInfoRPC_MiscAck.PlayerGetValue, new long[] { hp[0], hp[1] }, RaidBossHpKey);
            }
        }
    }
}
