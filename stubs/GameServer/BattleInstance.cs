// Stand-in for the game server's quest instances (not part of the game's scripts): a quest played
// alone, a teleport point into a quest's map, or a party's start sends the player (the party) to
// the quest's map, one instance for all. Once a client has loaded it (LoadMapDone) it is sent the
// map's mobs (MapPreloadData's "Mob" group, HP from NPC_Main), made when the first member loads,
// and the quest's start (MapInfoRPC.QuestEvent 5) with the mission element's kill condition; a
// mission element naming an opening drama (StartStandPainting) has the client play it first
// (QuestEvent 2), the start waiting for its report that the drama is over (QuestChecked DramaSkip).
// Skills (Skill_Damage) hit the mobs; the condition met completes the quest (QuestEvent 7,
// MiscAck.QuestComplete with the result worked out from the scene table and the time taken); once
// the result is taken (AssignBonus) the player goes back to the town. A mob hit strikes back; a
// player with no HP left dies, and revives with the revival item or gives up. Giving up fails the
// quest (QuestEvent 8), and so does the time allowed running out (TotalSecond, the scene's RankB,
// kept on the engine's clock with warnings at 30 and 10 seconds left, QuestEvent 10 and 11).
// Members of one instance see each other there (Town.ShowPlayersAround, SharesMap).
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
using UnityEngine;
using Zenlebex.Framework;

namespace GameServerStandIn
{
    public partial class Battle
    {
        public class Mob
        {
            public int EntityID;
            public int ActorEntityID;
            public int MobID;
            public int HP;
            public Vector3 Position;
        }

        /// <summary>
        /// One player in an instance.
        /// </summary>
        public class Member
        {
            public GameServer.Client Client;
            /// <summary>
            /// Set once the client has loaded the map and been sent its mobs.
            /// </summary>
            public bool Loaded;
            public int HP;
            public int HPMax;
            public int SPMax;
            public int Defence;
            /// <summary>
            /// Revivals left in this quest (the player's RebornLimit).
            /// </summary>
            public int Revives;
            public bool Dead;
            /// <summary>
            /// Set while the member's client plays the mission's opening drama: its quest start
            /// waits for the client's report that the drama is over (DramaSkip).
            /// </summary>
            public bool WatchingOpening;
            /// <summary>
            /// When each skill may be cast again, on the engine's clock (Time.time), which the
            /// server shares in process.
            /// </summary>
            public readonly Dictionary<int, float> ReadyAt = new Dictionary<int, float>();
        }

        public class Instance
        {
            public int QuestID;
            public int MapID;
            public int MissionElementID;
            /// <summary>
            /// The kill condition (MissionType_KILL_MOB: mob, count); 0 for none.
            /// </summary>
            public int TargetMobID;
            public int TargetCount;
            public int Kills;
            /// <summary>
            /// Set once the kill condition is met: the result is out, the bonus not yet taken.
            /// </summary>
            public bool Cleared;
            /// <summary>
            /// Set when the first member loads the map: the mobs are made.
            /// </summary>
            public bool Started;
            /// <summary>
            /// Set when the quest starts for the first member (after its opening drama, if any):
            /// the time starts (Time.time).
            /// </summary>
            public bool Timed;
            public float StartTime;
            /// <summary>
            /// Seconds allowed (the start message's TotalSecond), and the warnings sent so far
            /// (1: 30 seconds left, 2: 10 seconds left).
            /// </summary>
            public int TimeLimit;
            public int Warnings;
            public readonly List<Mob> Mobs = new List<Mob>();
            public readonly List<Member> Members = new List<Member>();

            public Member MemberOf(GameServer.Client client)
            {
                return Members.Find(m => m.Client == client);
            }
        }

        /// <summary>
        /// The quest component the start and progress messages carry (UIMissionInformation's key).
        /// </summary>
        public const string KillComponent = "QuestComponentKillMobCount";

        /// <summary>
        /// Revivals a player has in one quest (no table names a number; a guess).
        /// </summary>
        public const int ReviveLimit = 1;

        /// <summary>
        /// The instance each client plays in (party members share one).
        /// </summary>
        public readonly Dictionary<GameServer.Client, Instance> Instances = new Dictionary<GameServer.Client, Instance>();

        /// <summary>
        /// The quests each role (by name) has completed.
        /// </summary>
        public readonly Dictionary<string, HashSet<int>> Completed = new Dictionary<string, HashSet<int>>();

        private GameServer _server;
        private Action<GameServer.Client, object[]> _townCreateInstance;
        private readonly System.Random _random = new System.Random();

        private void RegisterInstances(GameServer server)
        {
            _server = server;
            server.PlayerRPCs.TryGetValue(PlayerInfoRPC.CreateInstance, out _townCreateInstance);
            server.PlayerRPCs[PlayerInfoRPC.CreateInstance] = OnCreateInstance;
            server.PlayerRPCs[PlayerInfoRPC.CastSkill] = OnCastSkill;
            server.MapRPCs[MapInfoRPC.QuestChecked] = OnQuestChecked;
            Action<GameServer.Client, object[]> useItem;
            server.PlayerRPCs.TryGetValue(PlayerInfoRPC.UseItem, out useItem);
            server.PlayerRPCs[PlayerInfoRPC.UseItem] = (client, args) => OnUseItem(client, args, useItem);
        }

        /// <summary>
        /// The map group the client's map entity names: the quest's first level group in an
        /// instance, else the town's.
        /// </summary>
        public int MapGroupOf(GameServer.Client client)
        {
            Instance instance;
            SceneOrderSet order;
            if (Instances.TryGetValue(client, out instance) && SceneOrderSet.Data.TryGetValue(instance.QuestID, out order) && order.LevelGroups.Count > 0)
            {
                return order.LevelGroups[0];
            }
            return GameServer.TownMapGroupID;
        }

        /// <summary>
        /// Whether two players on the same map see each other there: both outside any quest
        /// instance (the town), or members of the same one (a party); players of other instances
        /// of the map do not meet.
        /// </summary>
        public bool SharesMap(GameServer.Client a, GameServer.Client b)
        {
            Instance instanceA, instanceB;
            Instances.TryGetValue(a, out instanceA);
            Instances.TryGetValue(b, out instanceB);
            return instanceA == instanceB;
        }

        /// <summary>
        /// A teleport point into a map of a quest played outside the town starts that quest;
        /// any other point is the town's.
        /// </summary>
        private void OnCreateInstance(GameServer.Client client, object[] args)
        {
            SceneElement map;
            SceneMain scene;
            if (client.Role != null && args.Length == 1 && args[0] is int && SceneElement.Data.TryGetValue((int)args[0], out map)
                && SceneMain.Data.TryGetValue(map.SceneMainID, out scene) && scene.SceneType != 1)
            {
                Start(new[] { client }, scene, (int)args[0]);
                return;
            }
            if (_townCreateInstance != null)
            {
                _townCreateInstance(client, args);
            }
        }

        /// <summary>
        /// The players go to the map together, one instance for all; a player who has finished
        /// a main-story quest cannot play it again and stays (SystemMsg NotAbleToQuest), as does one
        /// without the quest's AP (its first-time AP until finished, if it has one; SystemMsg
        /// APNotEnough), or a raid's once its free plays are used, without a ticket (SystemMsg
        /// RaidTicketNotEnough). Those who go spend it, and a raid's play is counted (Raid.cs).
        /// </summary>
        private void Start(IEnumerable<GameServer.Client> clients, SceneMain scene, int mapID)
        {
            Instance instance = new Instance { QuestID = scene.ID, MapID = mapID, MissionElementID = MissionElementOf(scene.ID, mapID) };
            MissionElement element;
            if (MissionElement.Data.TryGetValue(instance.MissionElementID, out element))
            {
                foreach (MissionElement.ExcuteCondition condition in element.ExcuteConditions)
                {
                    if (condition.Value == (int)Mission.ExcuteType.MissionType_KILL_MOB && condition.Param.Length >= 2)
                    {
                        instance.TargetMobID = condition.Param[0];
                        instance.TargetCount = condition.Param[1];
                    }
                }
            }
            foreach (GameServer.Client client in clients.ToArray())
            {
                if (scene.MissionGroup == (int)SceneMain.MissionGroupIndex.MainQuest && IsCompleted(client, scene.ID))
                {
                    client.SendPlayerRPC(PlayerInfoRPC.SystemMsg, (int)SystemMessageType.NotAbleToQuest);
                    continue;
                }
                if (RaidTicketNeeded(client, scene.ID) < 0)
                {
                    client.SendPlayerRPC(PlayerInfoRPC.SystemMsg, (int)SystemMessageType.RaidTicketNotEnough);
                    continue;
                }
                if (!_server.AP.Spend(client, APCost(client, scene)))
                {
                    client.SendPlayerRPC(PlayerInfoRPC.SystemMsg, (int)SystemMessageType.APNotEnough);
                    continue;
                }
                RaidPlayed(client, scene.ID);
                Remove(client);
                instance.Members.Add(new Member { Client = client });
                Instances[client] = instance;
                client.SendLoginEvent(EventCode.Teleport, mapID, null, null);
            }
        }

        /// <summary>
        /// The quest's AP for the player: its first-time AP until finished, if it has one.
        /// </summary>
        private int APCost(GameServer.Client client, SceneMain scene)
        {
            return scene.APFirstTime > 0 && !IsCompleted(client, scene.ID) ? scene.APFirstTime : scene.AP;
        }

        /// <summary>
        /// The player leaves its instance (an instance with nobody left is gone); the mobs it was
        /// shown go from its client's view.
        /// </summary>
        private bool Remove(GameServer.Client client)
        {
            Instance instance;
            if (!Instances.TryGetValue(client, out instance))
            {
                return false;
            }
            if (instance.MemberOf(client).Loaded && instance.Mobs.Count > 0)
            {
                client.SendRemoveEntities(instance.Mobs.SelectMany(m => new[] { m.EntityID, m.ActorEntityID }).ToArray());
            }
            instance.Members.Remove(instance.MemberOf(client));
            Instances.Remove(client);
            return true;
        }

        public bool IsCompleted(GameServer.Client client, int questID)
        {
            HashSet<int> quests;
            return Completed.TryGetValue(client.Role.Name, out quests) && quests.Contains(questID);
        }

        /// <summary>
        /// The mission element of the quest's level-group sample that names the map.
        /// </summary>
        private static int MissionElementOf(int questID, int mapID)
        {
            SceneOrderSet order;
            if (!SceneOrderSet.Data.TryGetValue(questID, out order))
            {
                return 0;
            }
            foreach (int groupID in order.LevelGroups)
            {
                SceneGroup group;
                if (SceneGroup.Data.TryGetValue(groupID, out group))
                {
                    SceneGroup.RandomDataSample sample = group.RandomDataSamples.Find(s => s.SceneElementID == mapID);
                    if (sample != null)
                    {
                        return sample.MissionElementID;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// The client shows a map: a member of a party is sent its team and match again (its
        /// player's info is new on each map).
        /// The client shows the instance's map. The first member to load it has the mobs made
        /// (the kill target as many times as the condition counts, any other listed mob once); each member is sent the mobs standing, its HP and the quest's start, or
        /// first the mission's opening drama when its element names one.
        /// </summary>
        public void OnMapLoaded(GameServer.Client client)
        {
            Instance instance;
            MapPreloadData preload;
            HashSet<int> mobIDs;
            Match match = MatchOf(client);
            if (match != null)
            {
                client.SendMiscAck(PlayerInfoRPC_MiscAck.TeamAck, null, EncodeTeam(match));
                client.SendMiscAck(PlayerInfoRPC_MiscAck.GetMatchedMembers, null, Encode(match));
            }
            if (!Instances.TryGetValue(client, out instance))
            {
                return;
            }
            if (!instance.Started && MapPreloadData.Data.TryGetValue(instance.MapID, out preload) && preload.SceneData.TryGetValue("Mob", out mobIDs))
            {
                foreach (int mobID in mobIDs)
                {
                    MobMainData data;
                    if (!MobMainData.Data.TryGetValue(mobID, out data))
                    {
                        continue;
                    }
                    int count = mobID == instance.TargetMobID ? instance.TargetCount : 1;
                    for (int i = 0; i < count; i++)
                    {
                        instance.Mobs.Add(new Mob
                        {
                            EntityID = _server.NewEntityID(), ActorEntityID = _server.NewEntityID(), MobID = mobID, HP = data.HPMax,
                            Position = new Vector3(2f * instance.Mobs.Count - 2f, 0f, 3f),
                        });
                    }
                }
            }
            if (!instance.Started)
            {
                RaidBossSpawned(instance);
                instance.Started = true;
            }
            instance.Mobs.ForEach(mob => SendMob(client, mob));

            Member member = instance.MemberOf(client);
            member.Loaded = true;
            CharAttrMainData attr;
            if (CharAttrMainData.Data.TryGetValue(client.Role.Career * 1000 + client.Role.LV, out attr))
            {
                member.HPMax = attr.CombatAttrData["HP_MAX"];
                member.SPMax = attr.CombatAttrData["SP_MAX"];
                member.Defence = attr.CombatAttrData["DEF_LIGHT"];
            }
            member.HP = member.HPMax;
            member.Revives = ReviveLimit;
            member.Dead = false;
            SendPlayerState(member);
            MissionElement element;
            if (MissionElement.Data.TryGetValue(instance.MissionElementID, out element) && element.StartStandPainting != 0)
            {
                member.WatchingOpening = true;
                JsonData opening = new JsonData();
                opening["MissionID"] = instance.MissionElementID;
                SendQuestEvent(client, 2, opening.ToJson());
                return;
            }
            SendQuestStart(client, instance);
        }

        /// <summary>
        /// The client's report on its map's quest (MapInfoRPC.QuestChecked: what it reports,
        /// MapView.SetupMask, and its JSON): the opening drama over (DramaSkip), the member's quest
        /// starts. Any other report, or one from a member not watching the opening, changes nothing.
        /// </summary>
        private void OnQuestChecked(GameServer.Client client, object[] args)
        {
            Instance instance;
            if (!Instances.TryGetValue(client, out instance) || args.Length != 2 || !(args[0] is byte)
                || (byte)args[0] != (byte)OBDATEC.ClientPlugin.MapView.SetupMask.DramaSkip)
            {
                return;
            }
            Member member = instance.MemberOf(client);
            if (!member.WatchingOpening)
            {
                return;
            }
            member.WatchingOpening = false;
            SendQuestStart(client, instance);
        }

        /// <summary>
        /// The quest's start (QuestEvent 5): areas, time allowed (the scene's RankB, counted from
        /// the first member's start), mission element, quest and the kill count so far.
        /// </summary>
        private void SendQuestStart(GameServer.Client client, Instance instance)
        {
            if (!instance.Timed)
            {
                instance.Timed = true;
                instance.StartTime = Time.time;
                instance.TimeLimit = SceneMain.Data[instance.QuestID].RankB;
                GameObject clock = new GameObject("QuestClock");
                UnityEngine.Object.DontDestroyOnLoad(clock);
                QuestClock questClock = clock.AddComponent<QuestClock>();
                questClock.Battle = this;
                questClock.Instance = instance;
            }
            JsonData start = new JsonData();
            start["TotalArea"] = 1;
            start["CurrArea"] = 0;
            start["TotalSecond"] = instance.TimeLimit;
            start["MissionID"] = instance.MissionElementID;
            start["SceneMainID"] = instance.QuestID;
            start["Success"] = Progress(instance);
            SendQuestEvent(client, 5, start.ToJson());
        }

        /// <summary>
        /// The members who have loaded the map.
        /// </summary>
        private static IEnumerable<GameServer.Client> Loaded(Instance instance)
        {
            return instance.Members.Where(m => m.Loaded).Select(m => m.Client).ToArray();
        }

        internal static void SendMob(GameServer.Client client, Mob mob)
        {
            Vector3 position = mob.Position;
            client.SendCreateEntity(mob.EntityID, EntityType.MobInfo, new Dictionary<byte, object>
            {
                { (byte)MobInfoProp.MobID, mob.MobID },
                { (byte)MobInfoProp.MobLV, 1 },
                { (byte)MobInfoProp.AimActorPosition, position },
            });
            client.SendCreateEntity(mob.ActorEntityID, EntityType.ActorInfo, GameServer.ActorProps(mob.EntityID, position, 0f, Vector3.back));
            SendHP(client, mob);
        }

        /// <summary>
        /// The mob's HP and max HP, as the HP bars read them (ActorInfoRPC.UpdateCombatInfo); a hit
        /// also asks for its number to show (SHOW_DIGIT).
        /// </summary>
        internal static void SendHP(GameServer.Client client, Mob mob, bool hit = false)
        {
            client.SendEntityRPC(mob.ActorEntityID, (byte)ActorInfoRPC.UpdateCombatInfo,
                JsonMapper.ToJson(new Dictionary<string, int> { { "HP_CUR", mob.HP }, { "HP_MAX", MobMainData.Data[mob.MobID].HPMax }, { "SHOW_DIGIT", hit ? 1 : 0 } }));
        }

        /// <summary>
        /// The quest's components as UIMissionInformation reads them: kills so far of the count.
        /// </summary>
        private static JsonData Progress(Instance instance)
        {
            JsonData kill = new JsonData();
            kill["Type"] = KillComponent;
            kill["QuestCompontID"] = 1;
            kill["Pass"] = 1;
            kill["Value"] = instance.Kills;
            kill["Max"] = instance.TargetCount;
            JsonData list = new JsonData();
            list.SetJsonType(JsonType.Array);
            list.Add(kill);
            return list;
        }

        private static void SendQuestEvent(GameServer.Client client, byte eventType, string jsonData)
        {
            client.SendEntityRPC(client.MapEntityID, (byte)MapInfoRPC.QuestEvent, eventType, jsonData);
        }

        /// <summary>
        /// A skill set in one of the role's slots (skill ID, target actor) hits the named mob, or
        /// else the first one standing, for a damage between the skill's least and most main
        /// damage; it may not be cast again before its cool-down (CDTime seconds) is over. A skill
        /// naming a buff for its caster (SelfBuffID, at SelfBuffProb in 10000) puts it on the
        /// caster's actor for the buff's time (remaining time 0: the client times it). Outside
        /// an instance, dead, or once the quest is cleared it hits nothing. Every member sees the
        /// mob's HP, its end and the kill count. The attack (in no skill table) takes the
        /// tutorial's AttackDamage and launches nothing; each hit fills the savior gauge.
        /// </summary>
        private void OnCastSkill(GameServer.Client client, object[] args)
        {
            Instance instance;
            SkillDamageData skill = null;
            if (!Instances.TryGetValue(client, out instance) || instance.Cleared || args.Length != 2 || !(args[0] is int) || !(args[1] is int)
                || (int)args[0] != MainPlayerInfoComponent.AttackSkillID && !SkillDamageData.Data.TryGetValue((int)args[0], out skill))
            {
                return;
            }
            Member member = instance.MemberOf(client);
            int skillID = (int)args[0];
            if (member.Dead || skill != null && Array.IndexOf(_server.Skills.BookOf(client.Role).SkillSlots, skillID) < 0)
            {
                return;
            }
            Mob target = instance.Mobs.Find(m => m.ActorEntityID == (int)args[1]) ?? (instance.Mobs.Count > 0 ? instance.Mobs[0] : null);
            if (skill == null)
            {
                if (target != null)
                {
                    Hit(instance, member, target, Tutorial.AttackDamage);
                }
                return;
            }
            float readyAt;
            if (member.ReadyAt.TryGetValue(skillID, out readyAt) && Time.time < readyAt)
            {
                return;
            }
            float cd;
            float.TryParse(skill.CDTime, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out cd);
            member.ReadyAt[skillID] = Time.time + cd;
            if (skill.SelfBuffID != 0 && _random.Next(10000) < skill.SelfBuffProb)
            {
                foreach (GameServer.Client other in Loaded(instance))
                {
                    other.SendEntityRPC(client.ActorEntityID, (byte)ActorInfoRPC.Buff, (byte)BuffRPCType.AttachBuff, skill.SelfBuffID, 0.0);
                }
            }
            client.SendEntityRPC(client.ActorEntityID, (byte)ActorInfoRPC.Skill, target == null ? 0 : target.ActorEntityID, skillID, (byte)SkillRPCType.StartLaunching);
            if (target != null)
            {
                Hit(instance, member, target, _random.Next(skill.MinMainDamage, skill.MaxMainDamage + 1));
            }
        }

        /// <summary>
        /// A cast's hit: the mob loses the damage (and strikes back while standing), the caster's
        /// savior gauge fills; every member sees the mob's HP, its end and the kill count.
        /// </summary>
        private void Hit(Instance instance, Member member, Mob target, int damage)
        {
            target.HP = Math.Max(0, target.HP - damage);
            Tutorial.FillSavior(member.Client, target);
            RaidBossHit(instance, target);
            foreach (GameServer.Client other in Loaded(instance))
            {
                SendHP(other, target, true);
            }
            if (target.HP > 0)
            {
                StrikeBack(member, target);
                return;
            }
            instance.Mobs.Remove(target);
            foreach (GameServer.Client other in Loaded(instance))
            {
                other.SendRemoveEntities(target.EntityID, target.ActorEntityID);
            }
            if (target.MobID != instance.TargetMobID || instance.Kills >= instance.TargetCount)
            {
                return;
            }
            instance.Kills++;
            foreach (GameServer.Client other in Loaded(instance))
            {
                SendQuestEvent(other, 6, Progress(instance).ToJson());
            }
            if (instance.Kills == instance.TargetCount)
            {
                Complete(instance);
            }
        }

        /// <summary>
        /// A mob hit and still standing strikes back for its attack less the player's defence
        /// (NPC_Main ATK_LIGHT_P, the role's DEF_LIGHT); at no HP left the player dies and waits
        /// for the death menu's choice (DeadFlag DeadNeedShowUI).
        /// </summary>
        private static void StrikeBack(Member member, Mob mob)
        {
            int damage = Math.Max(0, MobMainData.Data[mob.MobID].AttackLight - member.Defence);
            member.HP = Math.Max(0, member.HP - damage);
            member.Dead = member.HP == 0;
            SendPlayerState(member);
        }

        /// <summary>
        /// The player's HP and SP (on its actor; SP is not spent, it stays full), dead flag and
        /// revivals left.
        /// </summary>
        private static void SendPlayerState(Member member)
        {
            GameServer.Client client = member.Client;
            client.SendEntityRPC(client.ActorEntityID, (byte)ActorInfoRPC.UpdateCombatInfo,
                JsonMapper.ToJson(new Dictionary<string, int> { { "HP_CUR", member.HP }, { "HP_MAX", member.HPMax }, { "SP_CUR", member.SPMax }, { "SP_MAX", member.SPMax } }));
            client.SendEvent(EventCode.SyncUpdateEntity, new Dictionary<byte, object>
            {
                { 0, (int)ViewType.Game }, { 1, client.PlayerEntityID }, { 2, new Dictionary<byte, object>
                {
                    { (byte)PlayerInfoProp.DeadFlag, (int)(member.Dead ? DeadFlagIndex.DeadNeedShowUI : DeadFlagIndex.Live) },
                    { (byte)PlayerInfoProp.RebornLimit, member.Revives },
                } },
            });
        }

        /// <summary>
        /// The revival item (Constant "Revival", Value01) used by a dead player with revivals left
        /// revives it with full HP; a usable item held by a live player triggers its skill
        /// (SkillID), whose Skill_Damage HPRecover it gets back, up to its max HP; any other use
        /// is the backpack's.
        /// </summary>
        private void OnUseItem(GameServer.Client client, object[] args, Action<GameServer.Client, object[]> useItem)
        {
            Instance instance;
            Constant revival;
            UsableItemData usable;
            SkillDamageData skill = null;
            Member member = Instances.TryGetValue(client, out instance) ? instance.MemberOf(client) : null;
            bool revive = member != null && member.Dead && member.Revives > 0
                && args.Length == 5 && args[1] is int && Constant.Data.TryGetValue("Revival", out revival) && (int)args[1] == revival.Value01
                && _server.Items.BagOf(client).Items.Values.Any(item => item.ItemID == revival.Value01);
            if (member != null && !member.Dead && args.Length == 5 && args[1] is int && UsableItemData.Data.TryGetValue((int)args[1], out usable)
                && _server.Items.BagOf(client).Items.Values.Any(item => item.ItemID == usable.ID))
            {
                SkillDamageData.Data.TryGetValue(usable.SkillID, out skill);
            }
            if (useItem != null)
            {
                useItem(client, args);
            }
            if (revive)
            {
                member.Revives--;
                member.Dead = false;
                member.HP = member.HPMax;
                SendPlayerState(member);
            }
            else if (skill != null && skill.HPRecover > 0)
            {
                member.HP = Math.Min(member.HPMax, member.HP + skill.HPRecover);
                SendPlayerState(member);
            }
        }

        /// <summary>
        /// The reward lists (Mission_Reward random IDs, normal then interactive) the game
        /// database's QuestAcceptableInfo would name for each shipped quest (stand-in data, a guess).
        /// </summary>
        public static readonly Dictionary<int, int[][]> QuestRewards = new Dictionary<int, int[][]>
        {
            { 40101001, new[] { new[] { 70000001 }, new int[0] } },
            { 40301001, new[] { new[] { 70000002 }, new int[0] } },
        };

        /// <summary>
        /// The quest's rewards for the player, worked out by QuestUtility.RewardHandler from its
        /// reward lists and paid: the silver to the role's money, the items to its bag. The
        /// result carries them as UIMissionReward reads them (Money; Reward, InteractiveReward).
        /// </summary>
        private void PayRewards(GameServer.Client client, int questID, JsonData result)
        {
            int[][] lists;
            if (!QuestRewards.TryGetValue(questID, out lists))
            {
                lists = new[] { new int[0], new int[0] };
            }
            global::Common.QuestUtility.RewardContainer rewards = new global::Common.QuestUtility.RewardContainer(questID, (byte)client.Role.Career, (byte)client.Role.Gender);
            global::Common.QuestUtility.RewardHandler(lists[0].ToList(), lists[1].ToList(), ref rewards);
            int silver;
            rewards.CurrencyReward.TryGetValue(PlayerAccumulatePropBase.PropConstant.Silver.ToString(), out silver);
            if (silver > 0)
            {
                _server.Shops.Grant(client.Role, PlayerAccumulatePropBase.CoinType.GameCoin, silver);
            }
            foreach (JsonData items in new[] { rewards.RewardDataForClient, rewards.InteractiveRewardDataForClient })
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (!PlayerAccumulatePropBase.RewardPropsMap.ContainsKey((int)items[i]["ID"]))
                    {
                        _server.Items.AddItem(client, (int)items[i]["ID"], (int)items[i]["Count"]);
                    }
                }
            }
            result["Money"] = silver;
            result["Reward"] = rewards.RewardDataForClient;
            result["InteractiveReward"] = rewards.InteractiveRewardDataForClient;
        }

        /// <summary>
        /// The quest is cleared: the last component is reported (QuestEvent 7), the quest is
        /// completed for the role (a main-story quest also moves the role's guided quest on), its
        /// rewards paid and its result sent (QuestComplete: quest ID and rank, ranked by
        /// QuestUtility.CalculateRank on the time taken; the result as UIMissionReward reads it).
        /// The player stays until the result is taken (AssignBonus).
        /// </summary>
        private void Complete(Instance instance)
        {
            instance.Cleared = true;
            JsonData last = new JsonData();
            last["LastCompleteQuestComponent"] = 1;
            JsonData result = new JsonData();
            result["MissionID"] = instance.QuestID;
            result["Time"] = (int)(Time.time - instance.StartTime);
            result["KillCount"] = instance.Kills;
            int rank = global::Common.QuestUtility.CalculateRank(result);
            result["RANK"] = rank;
            foreach (GameServer.Client client in Loaded(instance))
            {
                PayRewards(client, instance.QuestID, result);
                SendQuestEvent(client, 7, last.ToJson());
                HashSet<int> quests;
                if (!Completed.TryGetValue(client.Role.Name, out quests))
                {
                    quests = new HashSet<int>();
                    Completed[client.Role.Name] = quests;
                }
                quests.Add(instance.QuestID);
                if (SceneMain.Data[instance.QuestID].MissionGroup == (int)SceneMain.MissionGroupIndex.MainQuest)
                {
                    int lastStory;
                    Town.LastCompletedMainStory.TryGetValue(client.Role.Name, out lastStory);
                    Town.LastCompletedMainStory[client.Role.Name] = Math.Max(lastStory, instance.QuestID);
                }
                client.SendMiscAck(PlayerInfoRPC_MiscAck.QuestComplete, new long[] { instance.QuestID, rank }, result.ToJson());
            }
        }

        /// <summary>
        /// The result taken (quest action AssignBonus, as the result screen sends it on closing):
        /// the cleared quest's instance ends and the player goes back to the town.
        /// </summary>
        private void AssignBonus(GameServer.Client client)
        {
            Instance instance;
            if (!Instances.TryGetValue(client, out instance) || !instance.Cleared)
            {
                return;
            }
            Remove(client);
            client.SendLoginEvent(EventCode.Teleport, GameServer.TownSceneID, null, null);
        }

        /// <summary>
        /// The clock of a started instance, run by the engine's frames: it checks the time left
        /// each frame until the instance is cleared or empty.
        /// </summary>
        private class QuestClock : MonoBehaviour
        {
            public Battle Battle;
            public Instance Instance;

            private void Update()
            {
                if (!Battle.CheckTime(Instance))
                {
                    Destroy(gameObject);
                }
            }
        }

        /// <summary>
        /// The time left of an uncleared instance: at 30 and at 10 seconds left its loaded
        /// members are warned (QuestEvent 10, 11); at none left the quest fails for every member
        /// (QuestEvent 8), who leaves its party, as in giving up, and goes back to the town. False once the instance needs no more
        /// checking.
        /// </summary>
        private bool CheckTime(Instance instance)
        {
            if (instance.Cleared || instance.Members.Count == 0)
            {
                return false;
            }
            float left = instance.TimeLimit - (Time.time - instance.StartTime);
            byte warning = left <= 10f ? (byte)11 : left <= 30f ? (byte)10 : (byte)0;
            if (left > 0f && warning != 0 && instance.Warnings < warning - 9)
            {
                instance.Warnings = warning - 9;
                foreach (GameServer.Client client in Loaded(instance))
                {
                    SendQuestEvent(client, warning, string.Empty);
                }
            }
            if (left > 0f)
            {
                return true;
            }
            foreach (Member member in instance.Members.ToArray())
            {
                Leave(member.Client);
                GiveUp(member.Client);
            }
            return false;
        }

        /// <summary>
        /// Giving the quest up fails it (QuestEvent 8) and sends the player back to the town.
        /// </summary>
        private void GiveUp(GameServer.Client client)
        {
            if (!Remove(client))
            {
                return;
            }
            SendQuestEvent(client, 8, string.Empty);
            client.SendLoginEvent(EventCode.Teleport, GameServer.TownSceneID, null, null);
        }
    }
}
