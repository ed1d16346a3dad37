// Stand-in for the game server's raids (not part of the game's scripts): a raid quest (its scene's
// QuestBehavior RaidBoss) has one boss, the kill target of its mission element, whose HP all the
// raid's instances share; the boss HP answer (GetRaidBossHp) reads it. The free tickets answer
// (GetRaidBossFreeTicket) gives how many of a raid's free plays the role has used: each start of
// the raid uses one (the client shows the constant LargeRaid's Value03 less these).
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
        /// The plays of each raid each role has started, by role name and raid ("name/raid").
        /// </summary>
        public readonly Dictionary<string, int> RaidPlays = new Dictionary<string, int>();

        private void OnGetRaidBossFreeTicket(GameServer.Client client, long[] args, string jsonData)
        {
            if (args.Length == 1 && RaidBossHp((int)args[0]) != null)
            {
                int used;
                RaidPlays.TryGetValue(client.Role.Name + "/" + args[0], out used);
                client.SendMiscAck(PlayerInfoRPC_MiscAck.PlayerGetValue, new long[] { used }, RaidFreeTicketKey);
            }
        }

        /// <summary>
        /// A start of a raid is one more play of it for the role.
        /// </summary>
        private void RaidPlayed(GameServer.Client client, int questID)
        {
            if (RaidBossHp(questID) != null)
            {
                string key = client.Role.Name + "/" + questID;
                int used;
                RaidPlays.TryGetValue(key, out used);
                RaidPlays[key] = used + 1;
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
