// Stand-in for the game server's answers to the options menu and the awake page (not part of the
// game's scripts): the customer-service (GM) report form, the serial codes and the opening of inner
// awake vertices. Reports are kept in memory; a serial code is one the server has been given
// (AddSerial), taken once per role; a vertex opens after one of the vertices before it, for the
// fragments the awake table asks, and the answer carries the new counts and open vertices (a skill
// vertex teaches its skill's next level); every fragment kind's count, the open vertices and their
// counts are sent at entry; a sub-avatar slot open at the role's level takes an avatar item of the
// backpack made for its position, and the answer is the role's sub-avatar slots; an avatar item is
// worn at (or taken off) its own position, answered with the slot now worn there; an exmemory piece
// goes up a level for the memory fragments its row asks (ExmemoryGroupData of the role's class, the
// row of the overall level), and the overall level follows once every piece of that row is up; the
// role's combat attributes (its class's row at its level plus its worn equips' own attributes and
// its open awake attribute vertices) go to its actor at entry and after each equip change or
// attribute vertex.
using System;
using System.Collections.Generic;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
using Zenlebex.Framework;

namespace GameServerStandIn
{
    public class Status
    {
        /// <summary>
        /// One report as the form sent it.
        /// </summary>
        public class Report
        {
            public string RoleName;
            public ReportServiceCategory Category;
            public string EMail;
            public string Title;
            public string Content;
        }

        /// <summary>
        /// A code's length once encoded (four groups of four characters).
        /// </summary>
        public const int SerialLength = 16;

        /// <summary>
        /// A role's awake fragments by kind and its open inner vertices (group and UID as text).
        /// </summary>
        public class Awake
        {
            public readonly Dictionary<int, int> Fragments = new Dictionary<int, int>();
            public readonly HashSet<string> OpenVertices = new HashSet<string>();
        }

        /// <summary>
        /// A role's sub-avatar slots: sub-avatar position ("SubAvatarHead", …) to slot to the
        /// backpack slot worn there (-1 none).
        /// </summary>
        private readonly Dictionary<WBAvatarData, Dictionary<string, Dictionary<string, int>>> _subAvatars = new Dictionary<WBAvatarData, Dictionary<string, Dictionary<string, int>>>();
        private readonly Dictionary<WBAvatarData, Dictionary<string, int>> _avatars = new Dictionary<WBAvatarData, Dictionary<string, int>>();
        private GameServer _server;

        public readonly List<Report> Reports = new List<Report>();
        private readonly Dictionary<WBAvatarData, Awake> _awakes = new Dictionary<WBAvatarData, Awake>();
        private readonly Dictionary<string, HashSet<string>> _serials = new Dictionary<string, HashSet<string>>();

        public static Status Register(GameServer server)
        {
            Status status = new Status();
            status._server = server;
            server.PlayerRPCs[PlayerInfoRPC.SubAvatarOperation] = status.OnSubAvatarOperation;
            server.PlayerRPCs[PlayerInfoRPC.AvatarOperation] = status.OnAvatarOperation;
            server.PlayerAssured += status.SendSubAvatars;
            server.PlayerAssured += status.SendFragments;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.CustomerServiceReport] = status.OnCustomerServiceReport;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.SerialNumber] = status.OnSerialNumber;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.AwakeCmd] = status.OnAwakeCmd;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.Exmemory] = status.OnExmemory;
            Action<GameServer.Client, object[]> equip = server.PlayerRPCs[PlayerInfoRPC.EquipOperation];
            server.PlayerRPCs[PlayerInfoRPC.EquipOperation] = (client, args) =>
            {
                equip(client, args);
                status.SendCombatInfo(client);
            };
            return status;
        }

        /// <summary>
        /// Makes an encoded code valid. Nothing in the server or the player calls it: a test does,
        /// as the operator would hand codes out.
        /// </summary>
        public void AddSerial(string code)
        {
            _serials[code] = new HashSet<string>();
        }

        public Awake AwakeOf(WBAvatarData role)
        {
            Awake awake;
            if (!_awakes.TryGetValue(role, out awake))
            {
                awake = new Awake();
                _awakes[role] = awake;
            }
            return awake;
        }

        /// <summary>
        /// Gives a role awake fragments of a kind and tells its client the new count
        /// (AwakeUpgradeData). Nothing in the server or the player calls it: a test does, as the
        /// fragments would have been earned in battle.
        /// </summary>
        public void GrantFragments(WBAvatarData role, int kind, int amount)
        {
            Awake awake = AwakeOf(role);
            int owned;
            awake.Fragments.TryGetValue(kind, out owned);
            awake.Fragments[kind] = owned + amount;
            GameServer.Client client = _server.FindClient(role);
            if (client != null)
            {
                SendFragmentCount(client, awake, kind);
            }
        }

        /// <summary>The role's count of one fragment kind, none too (AwakeUpgradeData: count, fragment key).</summary>
        private static void SendFragmentCount(GameServer.Client client, Awake awake, int kind)
        {
            int owned;
            awake.Fragments.TryGetValue(kind, out owned);
            client.SendMiscAck(PlayerInfoRPC_MiscAck.AwakeUpgradeData, new long[] { owned }, AwakeInsideConsumeData.ConsumeTypeToConsumeKeyDict[kind]);
        }

        /// <summary>
        /// At entry, the role's count of every fragment kind (AwakeUpgradeData), none too: the
        /// awake pages read each kind; then its open vertices and their counts.
        /// </summary>
        private void SendFragments(GameServer.Client client)
        {
            Awake awake = AwakeOf(client.Role);
            foreach (int kind in AwakeInsideConsumeData.ConsumeTypeToConsumeKeyDict.Keys)
            {
                SendFragmentCount(client, awake, kind);
            }
            AwakeUpgradeData upgrade;
            if (BaseData<int, AwakeUpgradeData>.Data.TryGetValue(client.Role.Career, out upgrade))
            {
                SendOpenVertices(client, awake, upgrade);
            }
        }

        /// <summary>
        /// The open count of each group of the role's career (AwakeGroupOpenListData, none too),
        /// then its open vertices (AwakeOpenVertexData, on which the page reads the counts).
        /// </summary>
        private static void SendOpenVertices(GameServer.Client client, Awake awake, AwakeUpgradeData upgrade)
        {
            Dictionary<string, object> open = new Dictionary<string, object>();
            Dictionary<string, object> counts = new Dictionary<string, object>();
            foreach (AwakeData vertex in upgrade.GroupPlusUIDToAwakeDataDict.Values)
            {
                string group = vertex.VertexGroup.ToString();
                counts[group] = (counts.ContainsKey(group) ? (int)counts[group] : 0) + (awake.OpenVertices.Contains(group + vertex.VertexID) ? 1 : 0);
            }
            foreach (string key in awake.OpenVertices)
            {
                open[key] = 1;
            }
            client.SendMiscAck(PlayerInfoRPC_MiscAck.AwakeGroupOpenListData, null, NormalDictCodec.Encode(counts));
            client.SendMiscAck(PlayerInfoRPC_MiscAck.AwakeOpenVertexData, null, NormalDictCodec.Encode(open));
        }

        /// <summary>
        /// A skill vertex teaches the next level of its skill's group, the group's first when
        /// none is learned (the skill UIAwakeInfo.OnAwakeSkill names), answered with SkillLearnAdd.
        /// </summary>
        private void TeachSkill(GameServer.Client client, AwakeInsideData vertex)
        {
            int vertexSkill;
            SkillMainData skill, known;
            if (!int.TryParse(vertex.UpgradeParam1, out vertexSkill) || !BaseData<int, SkillMainData>.Data.TryGetValue(vertexSkill, out skill))
            {
                return;
            }
            Skills.Book book = _server.Skills.BookOf(client.Role);
            int next = skill.GroupID;
            foreach (int learned in book.Learned)
            {
                if (BaseData<int, SkillMainData>.Data.TryGetValue(learned, out known) && known.GroupID == skill.GroupID && learned >= next)
                {
                    next = learned + 1;
                }
            }
            if (BaseData<int, SkillLearnData>.Data.ContainsKey(next) && book.Learned.Add(next))
            {
                client.SendMiscAck(PlayerInfoRPC_MiscAck.SkillLearnAdd, new long[] { next }, null);
            }
        }

        /// <summary>
        /// Opens the inner vertex (group, UID) of the role's career when it is not open yet, one
        /// vertex before it is open (or none comes before it) and the fragments suffice: the
        /// fragments are spent and their new counts sent (AwakeUpgradeData: count, fragment key),
        /// a skill vertex's skill taught, an attribute vertex's new combat attributes, then the open
        /// counts and vertices (SendOpenVertices). Short of fragments, the answer is MemoryFragmentNotEnough.
        /// </summary>
        private void OnAwakeCmd(GameServer.Client client, long[] args, string json)
        {
            AwakeUpgradeData upgrade;
            AwakeData found;
            if (args == null || args.Length < 2 || !BaseData<int, AwakeUpgradeData>.Data.TryGetValue(client.Role.Career, out upgrade)
                || !upgrade.GroupPlusUIDToAwakeDataDict.TryGetValue(args[0].ToString() + args[1].ToString(), out found))
            {
                return;
            }
            AwakeInsideData vertex = (AwakeInsideData)found;
            Awake awake = AwakeOf(client.Role);
            string key = vertex.VertexGroup.ToString() + vertex.VertexID.ToString();
            bool reachable = vertex.LastVertextList.Count == 0
                || vertex.LastVertextList.Exists(last => awake.OpenVertices.Contains(vertex.VertexGroup.ToString() + last.ToString()));
            if (awake.OpenVertices.Contains(key) || !reachable)
            {
                return;
            }
            foreach (AwakeInsideConsumeData consume in vertex.ConsumeList)
            {
                int owned;
                awake.Fragments.TryGetValue(consume.ConsumeType, out owned);
                if (owned < consume.ConsumeValue)
                {
                    client.SendPlayerRPC(PlayerInfoRPC.SystemMsg, (int)SystemMessageType.MemoryFragmentNotEnough);
                    return;
                }
            }
            foreach (AwakeInsideConsumeData consume in vertex.ConsumeList)
            {
                awake.Fragments[consume.ConsumeType] -= consume.ConsumeValue;
                SendFragmentCount(client, awake, consume.ConsumeType);
            }
            awake.OpenVertices.Add(key);
            if (vertex.UpgradeProperty == (int)AwakeUpgradeProperty.Skill)
            {
                TeachSkill(client, vertex);
            }
            if (vertex.UpgradeProperty == (int)AwakeUpgradeProperty.Elements || vertex.UpgradeProperty == (int)AwakeUpgradeProperty.Attr)
            {
                SendCombatInfo(client);
            }
            SendOpenVertices(client, awake, upgrade);
        }

        /// <summary>
        /// The sub-avatar slots of one position as the client reads them: the backpack slot worn,
        /// -1 empty, -2 locked (its opening level is above the role's).
        /// </summary>
        public Dictionary<string, object> SubAvatarSlotsOf(WBAvatarData role, string subPos)
        {
            Dictionary<string, Dictionary<string, int>> positions;
            Dictionary<string, int> worn;
            if (!_subAvatars.TryGetValue(role, out positions))
            {
                positions = new Dictionary<string, Dictionary<string, int>>();
                _subAvatars[role] = positions;
            }
            if (!positions.TryGetValue(subPos, out worn))
            {
                worn = new Dictionary<string, int>();
                positions[subPos] = worn;
            }
            Dictionary<string, object> slots = new Dictionary<string, object>();
            List<int> levels = SubAvatarUtility.GetSubAvatarLevelData();
            for (int i = 0; i < levels.Count; i++)
            {
                string slot = BackPack.POS_SUB_AVATAR + i;
                int itemPos;
                slots[slot] = role.LV < levels[i] ? -2 : worn.TryGetValue(slot, out itemPos) ? itemPos : -1;
            }
            return slots;
        }

        /// <summary>
        /// At entry, the role's worn avatar pieces and sub-avatar slots of every avatar position but the weapon's.
        /// </summary>
        private void SendSubAvatars(GameServer.Client client)
        {
            foreach (KeyValuePair<string, int> worn in AvatarsOf(client.Role))
            {
                client.SendPlayerRPC(PlayerInfoRPC.AvatarSlotUpdate, worn.Key, worn.Value);
            }
            Dictionary<string, object> update = new Dictionary<string, object>();
            foreach (string pos in AvatarDataType.MapKeyToPosType.Keys)
            {
                if (pos != "Weapon")
                {
                    update[BackPack.POS_SUB_AVATAR + pos] = SubAvatarSlotsOf(client.Role, BackPack.POS_SUB_AVATAR + pos);
                }
            }
            client.SendPlayerRPC(PlayerInfoRPC.SubAvatarDataUpdate, NormalDictCodec.Encode(update));
        }

        /// <summary>
        /// Sub-avatar equip (command, sub-avatar position, slot, backpack slot): the slot must be
        /// open and the item an avatar of that position; the answer is the position's slots
        /// (SubAvatarDataUpdate). Anything else is left unanswered.
        /// </summary>
        private void OnSubAvatarOperation(GameServer.Client client, object[] args)
        {
            if (args.Length != 4 || !(args[0] is int) || (int)args[0] != BackPack.CMD_SUB_EQUIP || !(args[3] is int))
            {
                return;
            }
            string subPos = args[1] as string;
            string slot = args[2] as string;
            int itemPos = (int)args[3];
            int posType;
            if (subPos == null || !subPos.StartsWith(BackPack.POS_SUB_AVATAR)
                || !AvatarDataType.MapKeyToPosType.TryGetValue(subPos.Substring(BackPack.POS_SUB_AVATAR.Length), out posType))
            {
                return;
            }
            Dictionary<string, object> slots = SubAvatarSlotsOf(client.Role, subPos);
            object state;
            Inventory.ServerItem item;
            if (slot == null || !slots.TryGetValue(slot, out state) || (int)state == -2
                || !_server.Items.BagOf(client).Items.TryGetValue(itemPos, out item) || item.Type != ItemType.Avatar
                || AvatarGroupData.GetAvatarPosType(item.ItemID) != posType)
            {
                return;
            }
            _subAvatars[client.Role][subPos][slot] = itemPos;
            Dictionary<string, object> update = new Dictionary<string, object>();
            update[subPos] = SubAvatarSlotsOf(client.Role, subPos);
            client.SendPlayerRPC(PlayerInfoRPC.SubAvatarDataUpdate, NormalDictCodec.Encode(update));
        }

        /// <summary>
        /// The backpack slots worn at the role's avatar positions ("Hair", …).
        /// </summary>
        public Dictionary<string, int> AvatarsOf(WBAvatarData role)
        {
            Dictionary<string, int> worn;
            if (!_avatars.TryGetValue(role, out worn))
            {
                worn = new Dictionary<string, int>();
                _avatars[role] = worn;
            }
            return worn;
        }

        /// <summary>
        /// Avatar equip (EquipOperation, position key, backpack slot): On wears an avatar item of
        /// that position, Off takes off the one worn there; the answer is AvatarSlotUpdate
        /// (position, slot now worn, -1 none).
        /// </summary>
        private void OnAvatarOperation(GameServer.Client client, object[] args)
        {
            if (args.Length != 3 || !(args[0] is int) || !(args[2] is int))
            {
                return;
            }
            string equipPos = args[1] as string;
            int itemPos = (int)args[2];
            int posType;
            Inventory.ServerItem item = null;
            Dictionary<string, int> worn = AvatarsOf(client.Role);
            if (equipPos == null || !AvatarDataType.MapKeyToPosType.TryGetValue(equipPos, out posType))
            {
                return;
            }
            if ((int)args[0] == (int)EquipOperation.On)
            {
                if (!_server.Items.BagOf(client).Items.TryGetValue(itemPos, out item) || item.Type != ItemType.Avatar
                    || AvatarGroupData.GetAvatarPosType(item.ItemID) != posType)
                {
                    return;
                }
                worn[equipPos] = itemPos;
            }
            else if ((int)args[0] == (int)EquipOperation.Off && worn.ContainsKey(equipPos) && worn[equipPos] == itemPos)
            {
                worn.Remove(equipPos);
                itemPos = -1;
            }
            else
            {
                return;
            }
            client.SendPlayerRPC(PlayerInfoRPC.AvatarSlotUpdate, equipPos, itemPos);
            SendAvatarProp(client, equipPos, itemPos == -1 ? 0 : item.ItemID);
        }

        /// <summary>
        /// The player entity's avatar property of the position (the hair's is the head wear; the
        /// head and the weapon have none) becomes the item worn there (taken off: the role's own
        /// upper or lower body, else 0), for the player and for those it is shown to, whose
        /// clients dress its model anew.
        /// </summary>
        private void SendAvatarProp(GameServer.Client client, string equipPos, int itemID)
        {
            PlayerInfoProp prop;
            if (!AvatarProp(client, equipPos, ref itemID, out prop))
            {
                return;
            }
            _server.SendUpdateToSeers(client, client.PlayerEntityID, new Dictionary<byte, object> { { (byte)prop, itemID } });
        }

        /// <summary>
        /// The player entity's avatar property of the position and the item it shows for the one
        /// worn (see SendAvatarProp); false for a position with none.
        /// </summary>
        private static bool AvatarProp(GameServer.Client client, string equipPos, ref int itemID, out PlayerInfoProp prop)
        {
            switch (equipPos)
            {
                case "Hair": prop = PlayerInfoProp.PlayerAvatarHeadWear; return true;
                case "BodyUpper": prop = PlayerInfoProp.PlayerAvatarBodyUpper; itemID = itemID == 0 ? client.Role.BodyUpper : itemID; return true;
                case "BodyLower": prop = PlayerInfoProp.PlayerAvatarBodyLower; itemID = itemID == 0 ? client.Role.BodyLower : itemID; return true;
                case "Waist": prop = PlayerInfoProp.PlayerAvatarWaist; return true;
                case "Back": prop = PlayerInfoProp.PlayerAvatarBack; return true;
                default: prop = 0; return false;
            }
        }

        /// <summary>
        /// The player entity's properties (GameServer.PlayerProps) show the avatar pieces the role
        /// wears over its own parts.
        /// </summary>
        public void Dress(GameServer.Client client, Dictionary<byte, object> props)
        {
            foreach (KeyValuePair<string, int> worn in AvatarsOf(client.Role))
            {
                Inventory.ServerItem item;
                PlayerInfoProp prop;
                int itemID = _server.Items.BagOf(client).Items.TryGetValue(worn.Value, out item) ? item.ItemID : 0;
                if (AvatarProp(client, worn.Key, ref itemID, out prop))
                {
                    props[(byte)prop] = itemID;
                }
            }
        }

        /// <summary>
        /// Keeps a report with a known category, an address and some text; the answer is 1 when
        /// it is kept, else 0.
        /// </summary>
        private void OnCustomerServiceReport(GameServer.Client client, long[] args, string json)
        {
            Dictionary<string, object> data = NormalDictCodec.Decode(json ?? string.Empty);
            object type, mail, title, content;
            data.TryGetValue("type", out type);
            data.TryGetValue("e-mail", out mail);
            data.TryGetValue("title", out title);
            data.TryGetValue("content", out content);
            int category;
            bool kept = type != null && int.TryParse(type.ToString(), out category)
                && Enum.IsDefined(typeof(ReportServiceCategory), category)
                && !string.IsNullOrEmpty(mail as string) && ((string)mail).Contains("@")
                && !string.IsNullOrEmpty(content as string);
            if (kept)
            {
                Reports.Add(new Report
                {
                    RoleName = client.Role.Name,
                    Category = (ReportServiceCategory)int.Parse(type.ToString()),
                    EMail = (string)mail,
                    Title = title as string,
                    Content = (string)content,
                });
            }
            client.SendMiscAck(PlayerInfoRPC_MiscAck.CustomerServiceReport, new long[] { kept ? 1 : 0 }, null);
        }

        /// <summary>
        /// The serial code's answer is a system message: a wrong length, an unknown code, one this
        /// role has already taken, or success.
        /// </summary>
        private void OnSerialNumber(GameServer.Client client, long[] args, string code)
        {
            SystemMessageType result;
            HashSet<string> takenBy;
            if (code == null || code.Length != SerialLength)
            {
                result = SystemMessageType.SerialErrorLen;
            }
            else if (!_serials.TryGetValue(code, out takenBy))
            {
                result = SystemMessageType.SerialError;
            }
            else if (!takenBy.Add(client.Role.Name))
            {
                result = SystemMessageType.SerialErrorUsed;
            }
            else
            {
                result = SystemMessageType.SerialSuccess;
            }
            client.SendPlayerRPC(PlayerInfoRPC.SystemMsg, (int)result);
        }
    
        /// <summary>
        /// The pieces an exmemory level list holds after the overall level (the page's nine).
        /// </summary>
        public const int ExmemoryPieces = 9;

        /// <summary>
        /// A role's exmemory: the overall level, then each piece's level; and its memory fragments.
        /// </summary>
        public class Exmemory
        {
            public readonly List<int> Levels = new List<int>(new int[ExmemoryPieces + 1]);
            public int Fragments;
        }

        private readonly Dictionary<WBAvatarData, Exmemory> _exmemories = new Dictionary<WBAvatarData, Exmemory>();

        public Exmemory ExmemoryOf(WBAvatarData role)
        {
            Exmemory exmemory;
            if (!_exmemories.TryGetValue(role, out exmemory))
            {
                exmemory = new Exmemory();
                _exmemories[role] = exmemory;
            }
            return exmemory;
        }

        /// <summary>
        /// Gives a role memory fragments and tells its client the new count (PlayerGetValue
        /// "Fragment"). Nothing in the server or the player calls it: a test does, as the fragments
        /// would have been earned in battle.
        /// </summary>
        public void GrantMemoryFragments(WBAvatarData role, int amount)
        {
            ExmemoryOf(role).Fragments += amount;
            GameServer.Client client = _server.FindClient(role);
            if (client != null)
            {
                client.SendMiscAck(PlayerInfoRPC_MiscAck.PlayerGetValue, new long[] { ExmemoryOf(role).Fragments }, "Fragment");
            }
        }

        /// <summary>
        /// (piece, from 1): the piece must be in the row of the overall level and not yet raised at
        /// it; it costs that row's ConsumeMaterial fragments. The piece goes up a level, and the
        /// overall level once every piece of the row is above it. The answer is the fragments left
        /// and the levels (ExmemoryLevelUpdate, a JSON list, overall first); short of fragments,
        /// MemoryFragmentNotEnough.
        /// </summary>
        private void OnExmemory(GameServer.Client client, long[] args, string json)
        {
            ExmemoryGroupData group;
            if (client.Role == null || args == null || args.Length != 1 || !BaseData<int, ExmemoryGroupData>.Data.TryGetValue(client.Role.Career, out group))
            {
                return;
            }
            Exmemory exmemory = ExmemoryOf(client.Role);
            int level = exmemory.Levels[0];
            int piece = (int)args[0];
            if (level >= group.MemoryList.Count || piece < 1 || piece > group.MemoryList[level].AbilityList.Count
                || exmemory.Levels[piece] > level)
            {
                return;
            }
            List<ExmemoryGroupData.AbilityData> row = group.MemoryList[level].AbilityList;
            int cost = row[piece - 1].ConsumeMaterial;
            if (exmemory.Fragments < cost)
            {
                client.SendPlayerRPC(PlayerInfoRPC.SystemMsg, (int)SystemMessageType.MemoryFragmentNotEnough);
                return;
            }
            exmemory.Fragments -= cost;
            exmemory.Levels[piece]++;
            bool allUp = true;
            for (int i = 1; i <= row.Count; i++)
            {
                allUp &= exmemory.Levels[i] > level;
            }
            if (allUp)
            {
                exmemory.Levels[0]++;
            }
            client.SendMiscAck(PlayerInfoRPC_MiscAck.PlayerGetValue, new long[] { exmemory.Fragments }, "Fragment");
            client.SendPlayerRPC(PlayerInfoRPC.ExmemoryLevelUpdate, LitJson.JsonMapper.ToJson(exmemory.Levels));
        }
    
        /// <summary>
        /// The role's combat attributes: its class's row of the character table at its level, plus
        /// the own attributes of each equip it wears and its open awake attribute vertices.
        /// </summary>
        public Dictionary<string, int> CombatOf(GameServer.Client client)
        {
            Dictionary<string, int> attrs = new Dictionary<string, int>();
            Dictionary<int, CharAttrMainData> byLevel;
            CharAttrMainData row;
            if (CharAttrMainData.DataDict.TryGetValue(client.Role.Career, out byLevel) && byLevel.TryGetValue(client.Role.LV, out row))
            {
                foreach (KeyValuePair<string, int> attr in row.CombatAttrData)
                {
                    attrs[attr.Key] = attr.Value;
                }
            }
            Inventory.Bag bag = _server.Items.BagOf(client);
            foreach (int itemPos in bag.Worn.Values)
            {
                foreach (KeyValuePair<string, int> attr in EquipData.Data[bag.Items[itemPos].ItemID].CombatAttrData)
                {
                    int value;
                    attrs.TryGetValue(attr.Key, out value);
                    attrs[attr.Key] = value + attr.Value;
                }
            }
            AddAwakeAttributes(client, attrs);
            return attrs;
        }

        /// <summary>
        /// The open attribute vertices of the role's awake trees raise its values as the awake
        /// info shows them: an Elements vertex by its UpgradeParam2, an Attr vertex by
        /// UpgradeParam2 / 10000 of the value (after the Elements vertices' raises).
        /// </summary>
        private void AddAwakeAttributes(GameServer.Client client, Dictionary<string, int> attrs)
        {
            AwakeUpgradeData upgrade;
            if (!BaseData<int, AwakeUpgradeData>.Data.TryGetValue(client.Role.Career, out upgrade))
            {
                return;
            }
            List<AwakeInsideData> open = new List<AwakeInsideData>();
            foreach (string key in AwakeOf(client.Role).OpenVertices)
            {
                AwakeData vertex;
                if (upgrade.GroupPlusUIDToAwakeDataDict.TryGetValue(key, out vertex) && attrs.ContainsKey(((AwakeInsideData)vertex).UpgradeParam1))
                {
                    open.Add((AwakeInsideData)vertex);
                }
            }
            foreach (AwakeInsideData vertex in open.FindAll(v => v.UpgradeProperty == (int)AwakeUpgradeProperty.Elements))
            {
                attrs[vertex.UpgradeParam1] += vertex.UpgradeParam2;
            }
            Dictionary<string, int> before = new Dictionary<string, int>(attrs);
            foreach (AwakeInsideData vertex in open.FindAll(v => v.UpgradeProperty == (int)AwakeUpgradeProperty.Attr))
            {
                attrs[vertex.UpgradeParam1] += before[vertex.UpgradeParam1] * vertex.UpgradeParam2 / 10000;
            }
        }

        /// <summary>
        /// Sends the role's combat attributes to its actor (ActorInfoRPC UpdateCombatInfo, a JSON
        /// object of attribute to value); the entry (LoadMapDone), each equip change and each awake
        /// attribute vertex call it.
        /// </summary>
        public void SendCombatInfo(GameServer.Client client)
        {
            if (client.Role != null && client.ActorEntityID != 0)
            {
                client.SendEntityRPC(client.ActorEntityID, (byte)ActorInfoRPC.UpdateCombatInfo, LitJson.JsonMapper.ToJson(CombatOf(client)));
            }
        }
    }
}
