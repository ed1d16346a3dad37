// Stand-in for the game server's daily quests (katuyaku), not part of the game's scripts: each
// role's progress on the tasks of the daily quest table (30000000_Mission_Active), sent to the
// player as it changes, and the reward of a finished task given once into the backpack. The GM
// command "dailyquest <target type> <times>" counts progress (what counts in play, a cleared
// mission, a baito, …, is the game's) and answers with the tasks' counts; other GM commands go on
// to the items' handler. Also the weekly RP reward track (RP stages of 00000000_RpPresent): each
// role's RP of the week ("raidpoint <points>" adds what a raid would) and the rewards of the stages
// it has reached, given once when the player claims them (CheckRaidPointReward).
using System;
using System.Collections.Generic;
using OBDATEC.Common;
using OBDATEC.Protocol.EntityBase;
using Zenlebex.Framework;
using CoinType = OBDATEC.Protocol.PlayerAccumulatePropBase.CoinType;

namespace GameServerStandIn
{
    public class Daily
    {
        /// <summary>
        /// DailyQuestData.RewardType of an item reward (0 and 1 are currencies this stand-in does
        /// not keep, so such a claim is refused).
        /// </summary>
        public const int ItemReward = 2;

        public class Task
        {
            public int Times;
            public bool Claimed;
        }

        private readonly GameServer _server;
        private readonly Dictionary<WBAvatarData, Dictionary<int, Task>> _tasks = new Dictionary<WBAvatarData, Dictionary<int, Task>>();
        private readonly Dictionary<WBAvatarData, int> _weekRP = new Dictionary<WBAvatarData, int>();
        private readonly Dictionary<WBAvatarData, int> _stagesClaimed = new Dictionary<WBAvatarData, int>();

        private Daily(GameServer server)
        {
            _server = server;
        }

        public static Daily Register(GameServer server)
        {
            Daily daily = new Daily(server);
            server.MiscCmds[PlayerInfoRPC_MiscCmd.DailyQuestGetRewardRequire] = daily.OnGetReward;
            server.PlayerRPCs[PlayerInfoRPC.CheckRaidPointReward] = (client, args) => daily.OnCheckRaidPointReward(client);
            Action<GameServer.Client, object[]> next;
            server.PlayerRPCs.TryGetValue(PlayerInfoRPC.SendGMCommand, out next);
            server.PlayerRPCs[PlayerInfoRPC.SendGMCommand] = (client, args) =>
            {
                if (!daily.OnGMCommand(client, args) && next != null)
                {
                    next(client, args);
                }
            };
            return daily;
        }

        private Task TaskOf(WBAvatarData role, int taskID)
        {
            Dictionary<int, Task> tasks;
            if (!_tasks.TryGetValue(role, out tasks))
            {
                tasks = new Dictionary<int, Task>();
                _tasks[role] = tasks;
            }
            Task task;
            if (!tasks.TryGetValue(taskID, out task))
            {
                task = new Task();
                tasks[taskID] = task;
            }
            return task;
        }

        private bool OnGMCommand(GameServer.Client client, object[] args)
        {
            string[] words = args.Length > 0 && args[0] is string ? ((string)args[0]).Split(' ') : new string[0];
            int targetType, times;
            if (words.Length == 2 && words[0] == "raidpoint" && int.TryParse(words[1], out times) && times > 0)
            {
                AddRaidPoint(client, times);
                client.SendPlayerRPC(PlayerInfoRPC.ReceiveGMCommandFeedback, "raidpoint: " + _weekRP[client.Role]);
                return true;
            }
            if (words.Length != 3 || words[0] != "dailyquest" || !int.TryParse(words[1], out targetType) || !int.TryParse(words[2], out times))
            {
                return false;
            }
            AddProgress(client, targetType, times);
            List<string> lines = new List<string>();
            foreach (DailyQuestData quest in BaseData<int, DailyQuestData>.Data.Values)
            {
                if (quest.TartgetType == targetType)
                {
                    lines.Add("task " + quest.ID + ": " + TaskOf(client.Role, quest.ID).Times + "/" + quest.TargetValue);
                }
            }
            client.SendPlayerRPC(PlayerInfoRPC.ReceiveGMCommandFeedback, lines.Count > 0 ? string.Join(", ", lines.ToArray()) : "no task of target type " + targetType);
            return true;
        }

        /// <summary>
        /// Counts times more done for every task of the target type (DailyQuestData.TartgetType)
        /// and tells the player.
        /// </summary>
        private void AddProgress(GameServer.Client client, int targetType, int times)
        {
            foreach (DailyQuestData quest in BaseData<int, DailyQuestData>.Data.Values)
            {
                if (quest.TartgetType == targetType)
                {
                    Task task = TaskOf(client.Role, quest.ID);
                    task.Times += times;
                    SendCounter(client, quest.ID, task);
                }
            }
        }

        private static void SendCounter(GameServer.Client client, int taskID, Task task)
        {
            client.SendMiscAck(PlayerInfoRPC_MiscAck.DailyQuestSendCounterValue,
                new long[] { taskID, task.Times, task.Claimed ? 1 : 0, 0 }, string.Empty);
        }

        /// <summary>
        /// (task ID, daily type): the reward is given when the task has been done its target
        /// number of times, is not claimed yet and fits in the backpack; the answer says whether.
        /// </summary>
        private void OnGetReward(GameServer.Client client, long[] args, string jsonData)
        {
            int taskID = args.Length > 0 ? (int)args[0] : 0;
            bool given = false;
            DailyQuestData quest;
            if (BaseData<int, DailyQuestData>.Data.TryGetValue(taskID, out quest))
            {
                Task task = TaskOf(client.Role, taskID);
                if (!task.Claimed && task.Times >= quest.TargetValue && quest.RewardType == ItemReward
                    && _server.Items.AddItem(client, quest.RewardID, quest.RewardNumber))
                {
                    task.Claimed = true;
                    given = true;
                    SendCounter(client, taskID, task);
                }
            }
            client.SendMiscAck(PlayerInfoRPC_MiscAck.DailyQuestGetRewardAck, new long[] { taskID, given ? 1 : 0 }, string.Empty);
        }

        /// <summary>
        /// RP gathered (in a raid): it counts for the role's week and for his class; the player
        /// hears his RP of the week (MiscAck GuildAddRaidPoint).
        /// </summary>
        public void AddRaidPoint(GameServer.Client client, int points)
        {
            int rp;
            _weekRP.TryGetValue(client.Role, out rp);
            _weekRP[client.Role] = rp + points;
            _server.Guild.AddRP(client.Role.Name, points);
            client.SendMiscAck(PlayerInfoRPC_MiscAck.GuildAddRaidPoint, new long[] { rp + points }, string.Empty);
        }

        /// <summary>
        /// The stages of the role's career group (RpCareerType by gender and class, as the
        /// reward page picks them) in table order.
        /// </summary>
        private static List<RpPresentData> StagesOf(WBAvatarData role)
        {
            bool light = role.Career == (int)PlayerClass.Warrior;
            RpCareerType career = role.Gender == (int)PlayerGender.Male
                ? (light ? RpCareerType.MaleLight : RpCareerType.MaleDark)
                : (light ? RpCareerType.FemaleLight : RpCareerType.FemaleDark);
            RpPresentGroupData group;
            RpPresentGroupData.CareerGroup stages;
            if (!BaseData<int, RpPresentGroupData>.Data.TryGetValue(OBDATEC.ClientPlugin.CareerRankBillboardManager.RpPresentGroupID, out group)
                || !group.CareerGroupDict.TryGetValue((byte)career, out stages))
            {
                return new List<RpPresentData>();
            }
            return stages.RpCareerList;
        }

        /// <summary>
        /// Gives the rewards of every stage the week's RP has reached and that is not claimed yet:
        /// Money and Diamond into the purse, an item ID into the backpack (a stage whose items do
        /// not fit stays unclaimed). The player hears GetItem, or TodayRPAleadyReceive when there
        /// was nothing left to give.
        /// </summary>
        private void OnCheckRaidPointReward(GameServer.Client client)
        {
            int rp, claimed;
            _weekRP.TryGetValue(client.Role, out rp);
            _stagesClaimed.TryGetValue(client.Role, out claimed);
            List<RpPresentData> stages = StagesOf(client.Role);
            int given = 0;
            while (claimed < stages.Count && stages[claimed].RpStageParams <= rp && GiveStage(client, stages[claimed]))
            {
                claimed++;
                given++;
            }
            _stagesClaimed[client.Role] = claimed;
            client.SendPlayerRPC(PlayerInfoRPC.SystemMsg, (int)(given > 0 ? SystemMessageType.GetItem : SystemMessageType.TodayRPAleadyReceive));
        }

        private bool GiveStage(GameServer.Client client, RpPresentData stage)
        {
            int itemID;
            int items = stage.RewardList.FindAll(r => int.TryParse(r.RewardKey, out itemID)).Count;
            if (Inventory.BaggageNum - _server.Items.BagOf(client).Items.Count < items)
            {
                return false;
            }
            foreach (OBDATEC.RewardData reward in stage.RewardList)
            {
                CoinType coin = reward.RewardKey == "Diamond" ? CoinType.Diamond : CoinType.GameCoin;
                if (reward.RewardKey == "Money" || reward.RewardKey == "Diamond")
                {
                    Shops.Purse purse = _server.Shops.PurseOf(client.Role);
                    purse[coin] += reward.RewardNum;
                    client.SendPlayerRPC(PlayerInfoRPC.PropMiscUpdate, (int)coin, purse[coin]);
                }
                else if (int.TryParse(reward.RewardKey, out itemID))
                {
                    _server.Items.AddItem(client, itemID, reward.RewardNum);
                }
            }
            return true;
        }
    }
}
