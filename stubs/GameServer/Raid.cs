// Stand-in for the game server's raids (not part of the game's scripts): a raid quest (its scene's
// QuestBehavior RaidBoss) has one boss, the kill target of its mission element, whose HP all the
// raid's instances share; the boss HP answer (GetRaidBossHp) reads it. The free tickets answer
// (GetRaidBossFreeTicket) gives how many of a raid's free plays the role has used today: each start
// of the raid uses one (the client shows the constant LargeRaid's Value03 less these); once they are
// used a start takes one ticket (the item LargeRaid's Value02) or is refused (RaidTicketNotEnough).
using System;
using System.Collections.Generic;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol.EntityBase;
using Zenlebex.WB.Common;

namespace GameServerStandIn
{
    public partial class Battle
    {
        /// <summary>
        /// The raid boss's HP and max HP: as the raid's instances have left it, or, before any
        /// hit, the full HP of the raid's kill target (NPC_Main HP_MAX_P). Null for a quest that is
        /// not a raid or has no kill target.
        /// </summary>
        public long[] RaidBossHp(int questID)
        {
            long[] hp;
            SceneMain scene;
            MissionElement element;
            if (RaidBosses.TryGetValue(questID, out hp) || !SceneMain.Data.TryGetValue(questID, out scene) || scene.QuestBehavior != (int)BattleTypeCode.RaidBoss
                || !MissionElement.Data.TryGetValue(MissionElementOf(questID, SceneSwitcher.MapOf(questID)), out element))
            {
                return hp;
            }
            foreach (MissionElement.ExcuteCondition condition in element.ExcuteConditions)
            {
                MobMainData boss;
                if (condition.Value == (int)Mission.ExcuteType.MissionType_KILL_MOB && condition.Param.Length >= 2 && MobMainData.Data.TryGetValue(condition.Param[0], out boss))
                {
                    RaidBosses[questID] = hp = new long[] { boss.HPMax, boss.HPMax };
                }
            }
            return hp;
        }

        /// <summary>
        /// Key of the PlayerGetValue answer that carries a raid's free tickets.
        /// </summary>
        public const string RaidFreeTicketKey = "RaidFreeTicket";

        /// <summary>
        /// The plays of each raid each role has started today, by role name and raid ("name/raid").
        /// </summary>
        public readonly Dictionary<string, int> RaidPlays = new Dictionary<string, int>();

        private DateTime _raidPlaysDay = DateTime.Today;

        /// <summary>
        /// The plays of the raid the role has started today (a new day gives the free plays back).
        /// </summary>
        private int RaidPlaysUsed(GameServer.Client client, long questID)
        {
            if (_raidPlaysDay != DateTime.Today)
            {
                RaidPlays.Clear();
                _raidPlaysDay = DateTime.Today;
            }
            int used;
            RaidPlays.TryGetValue(client.Role.Name + "/" + questID, out used);
            return used;
        }

        private void OnGetRaidBossFreeTicket(GameServer.Client client, long[] args, string jsonData)
        {
            if (args.Length == 1 && RaidBossHp((int)args[0]) != null)
            {
                client.SendMiscAck(PlayerInfoRPC_MiscAck.PlayerGetValue, new long[] { RaidPlaysUsed(client, args[0]) }, RaidFreeTicketKey);
            }
        }

        /// <summary>
        /// The backpack slot of a raid ticket the role would play the raid with once its free plays
        /// are used (-1 if it holds none); null while a free play is left or for a quest that is not
        /// a raid.
        /// </summary>
        private int? RaidTicketNeeded(GameServer.Client client, int questID)
        {
            Constant largeRaid;
            if (RaidBossHp(questID) == null || !Constant.Data.TryGetValue("LargeRaid", out largeRaid) || RaidPlaysUsed(client, questID) < largeRaid.Value03)
            {
                return null;
            }
            foreach (KeyValuePair<int, Inventory.ServerItem> slot in _server.Items.BagOf(client).Items)
            {
                if (slot.Value.ItemID == largeRaid.Value02)
                {
                    return slot.Key;
                }
            }
            return -1;
        }

        /// <summary>
        /// A start of a raid is one more play of it for the role; past the free plays it takes a
        /// ticket (RaidTicketNeeded has found one).
        /// </summary>
        private void RaidPlayed(GameServer.Client client, int questID)
        {
            if (RaidBossHp(questID) != null)
            {
                int? ticket = RaidTicketNeeded(client, questID);
                if (ticket >= 0)
                {
                    Inventory.Take(client, _server.Items.BagOf(client), ticket.Value, 1);
                }
                RaidPlays[client.Role.Name + "/" + questID] = RaidPlaysUsed(client, questID) + 1;
            }
        }

        /// <summary>
        /// A raid instance's boss stands with the HP the raid's boss has left.
        /// </summary>
        private void RaidBossSpawned(Instance instance)
        {
            long[] hp = RaidBossHp(instance.QuestID);
            if (hp != null)
            {
                instance.Mobs.FindAll(m => m.MobID == instance.TargetMobID).ForEach(m => m.HP = (int)hp[0]);
            }
        }

        /// <summary>
        /// A hit on a raid instance's boss is the raid boss's.
        /// </summary>
        private void RaidBossHit(Instance instance, Mob mob)
        {
            if (mob.MobID != instance.TargetMobID)
            {
                return;
            }
            long[] hp = RaidBossHp(instance.QuestID);
            if (hp != null)
            {
                hp[0] = mob.HP;
            }
        }
    }
}
