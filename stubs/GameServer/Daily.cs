// Stand-in for the game server's daily quests (katuyaku), not part of the game's scripts: each
// role's progress on the tasks of the daily quest table (30000000_Mission_Active), sent to the
// player at each entry and as it changes, and the reward of a finished task given once into the backpack. The GM
// command "dailyquest <target type> <times>" counts progress (what counts in play, a cleared
// mission, a baito, …, is the game's) and answers with the tasks' counts; other GM commands go on
// to the items' handler. Also the weekly RP reward track (RP stages of 00000000_RpPresent): each
// role's RP of the week ("raidpoint <points>" adds what a raid would) and the rewards of the stages
// it has reached, given once when the player claims them (CheckRaidPointReward). With the answer to
// the town's version check (the first call the town makes once entered) the server tells its clock
// (MiscAck ServerTime, for the events calendar) and gives the login bonus: the day's reward of
// 70000000_Login_Rewarsd, once a day. And the mail boxes (Mailbox below) and the part-time job
// (Baito below) and the masteries (Learning below).
using System;
using System.Collections.Generic;
using OBDATEC.Common;
using OBDATEC.Protocol;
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
        private Mailbox _mailbox;
        private Baito _baito;
        private Learning _learning;
        private readonly Dictionary<WBAvatarData, int> _loginDays = new Dictionary<WBAvatarData, int>();
        private readonly Dictionary<WBAvatarData, DateTime> _lastLoginBonus = new Dictionary<WBAvatarData, DateTime>();

        private Daily(GameServer server)
        {
            _server = server;
        }

        public static Daily Register(GameServer server)
        {
            Daily daily = new Daily(server);
            server.MiscCmds[PlayerInfoRPC_MiscCmd.DailyQuestGetRewardRequire] = daily.OnGetReward;
            server.PlayerRPCs[PlayerInfoRPC.CheckRaidPointReward] = (client, args) => daily.OnCheckRaidPointReward(client);
            server.PlayerAssured += client =>
            {
                foreach (DailyQuestData quest in BaseData<int, DailyQuestData>.Data.Values)
                {
                    SendCounter(client, quest.ID, daily.TaskOf(client.Role, quest.ID));
                }
            };
            daily._mailbox = new Mailbox(server);
            daily._baito = server.AP = new Baito(server);
            daily._learning = new Learning(server);
            Action<GameServer.Client, long[], string> versionCheck;
            server.MiscCmds.TryGetValue(PlayerInfoRPC_MiscCmd.VersionCheck, out versionCheck);
            server.MiscCmds[PlayerInfoRPC_MiscCmd.VersionCheck] = (client, args, json) =>
            {
                client.SendMiscAck(PlayerInfoRPC_MiscAck.ServerTime, new long[] { DateTime.Now.Ticks }, string.Empty);
                daily.GiveLoginBonus(client);
                if (versionCheck != null)
                {
                    versionCheck(client, args, json);
                }
            };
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
            if (_mailbox.OnGMCommand(client, words) || _baito.OnGMCommand(client, words) || _learning.OnGMCommand(client, words))
            {
                return true;
            }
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
        /// The first entry of a day gives the next day's reward of the login bonus table (coins by
        /// PlayerAccumulatePropBase.CoinType into the purse, items into the backpack) and tells the
        /// player (MiscAck LoginReward: days taken before today, rounds of 14 days, the login play's
        /// ID). Later entries that day give nothing.
        /// </summary>
        private void GiveLoginBonus(GameServer.Client client)
        {
            DateTime last;
            if (_lastLoginBonus.TryGetValue(client.Role, out last) && last == DateTime.Today)
            {
                return;
            }
            int days;
            _loginDays.TryGetValue(client.Role, out days);
            LoginRewardData reward;
            if (LoginRewardData.Data.TryGetValue(days + 1, out reward))
            {
                foreach (LoginRewardData.Reward coin in reward.RewardCoins)
                {
                    Shops.Purse purse = _server.Shops.PurseOf(client.Role);
                    purse[(CoinType)coin.ID] += coin.Count;
                    client.SendPlayerRPC(PlayerInfoRPC.PropMiscUpdate, coin.ID, purse[(CoinType)coin.ID]);
                }
                foreach (LoginRewardData.Reward item in reward.RewardItems)
                {
                    _server.Items.AddItem(client, item.ID, item.Count);
                }
            }
            List<int> plays = new List<int>(LoginPlay.Data.Keys);
            long play = plays.Count > 0 ? plays[days % plays.Count] : 0;
            client.SendMiscAck(PlayerInfoRPC_MiscAck.LoginReward, new long[] { days, days / 14, play }, string.Empty);
            _loginDays[client.Role] = days + 1;
            _lastLoginBonus[client.Role] = DateTime.Today;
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
        /// not fit stays unclaimed). The player hears RPRewardAchieveShowAccumulateRP, or
        /// TodayRPAleadyReceive when there was nothing left to give.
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
            client.SendPlayerRPC(PlayerInfoRPC.SystemMsg, (int)(given > 0 ? SystemMessageType.RPRewardAchieveShowAccumulateRP : SystemMessageType.TodayRPAleadyReceive));
        }

        private bool GiveStage(GameServer.Client client, RpPresentData stage)
        {
            int itemID;
            int items = stage.RewardList.FindAll(r => int.TryParse(r.RewardKey, out itemID)).Count;
            if (_server.Items.BagOf(client).Size - _server.Items.BagOf(client).Items.Count < items)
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
    /// <summary>
    /// The mail boxes: each role's own box and its account's box, oldest mail first. A mail
    /// holds one item stack or an amount of a currency; "mail <item ID|Money|Diamond> <number>
    /// [account]" posts one (what the game's rewards and notices would post). The list is sent on
    /// request with the box's count (MailCount/AccountMailCount); taking mails gives their
    /// contents, up to the first that does not fit in the backpack, and answers with the mails
    /// taken (MailReceived/AccountMailReceived; none: the backpack is full).
    /// </summary>
    public class Mailbox
    {
        private class Mail
        {
            public int Guid;
            public long TimeStamp;
            public int ItemID;
            public string MoneyType;
            public int Number;
        }

        private readonly GameServer _server;
        private readonly Dictionary<object, List<Mail>> _boxes = new Dictionary<object, List<Mail>>();
        private int _nextGuid = 1;

        public Mailbox(GameServer server)
        {
            _server = server;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.MailListRequire] = (c, a, j) => SendList(c, false, a);
            server.MiscCmds[PlayerInfoRPC_MiscCmd.AccountMailListRequire] = (c, a, j) => SendList(c, true, a);
            server.MiscCmds[PlayerInfoRPC_MiscCmd.MailItemTake] = (c, a, j) => Take(c, false, a);
            server.MiscCmds[PlayerInfoRPC_MiscCmd.AccountMailItemTake] = (c, a, j) => Take(c, true, a);
        }

        private List<Mail> BoxOf(GameServer.Client client, bool account)
        {
            object owner = account ? (object)client.Account : client.Role;
            List<Mail> box;
            if (!_boxes.TryGetValue(owner, out box))
            {
                box = new List<Mail>();
                _boxes[owner] = box;
            }
            return box;
        }

        public bool OnGMCommand(GameServer.Client client, string[] words)
        {
            int number, itemID = 0;
            if (words.Length < 3 || words.Length > 4 || words[0] != "mail" || !int.TryParse(words[2], out number) || number < 1
                || (words[1] != "Money" && words[1] != "Diamond" && (!int.TryParse(words[1], out itemID) || !BaseData<string, Icontable>.Data.ContainsKey(words[1]))))
            {
                return false;
            }
            bool account = words.Length == 4 && words[3] == "account";
            List<Mail> box = BoxOf(client, account);
            box.Add(new Mail { Guid = _nextGuid++, TimeStamp = DateTime.Now.Ticks, ItemID = itemID, MoneyType = itemID == 0 ? words[1] : null, Number = number });
            SendCount(client, account);
            client.SendPlayerRPC(PlayerInfoRPC.ReceiveGMCommandFeedback, "mail: " + box.Count);
            return true;
        }

        private void SendCount(GameServer.Client client, bool account)
        {
            client.SendMiscAck(account ? PlayerInfoRPC_MiscAck.AccountMailCount : PlayerInfoRPC_MiscAck.MailCount, new long[] { BoxOf(client, account).Count }, string.Empty);
        }

        /// <summary>
        /// (start, count): that part of the box, as UIMailBehavior reads a mail.
        /// </summary>
        private void SendList(GameServer.Client client, bool account, long[] args)
        {
            List<Mail> box = BoxOf(client, account);
            int start = args.Length > 0 ? (int)Math.Max(0, args[0]) : 0;
            int count = args.Length > 1 ? (int)Math.Max(0, args[1]) : box.Count;
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            for (int i = start; i < box.Count && list.Count < count; i++)
            {
                Dictionary<string, object> contents = new Dictionary<string, object>();
                if (box[i].MoneyType == null)
                {
                    contents["stack"] = box[i].Number;
                }
                else
                {
                    contents["money_type"] = box[i].MoneyType;
                    contents["money_value"] = box[i].Number;
                }
                Dictionary<string, object> mail = new Dictionary<string, object>();
                mail["mail_guid"] = box[i].Guid;
                mail["time_stamp"] = box[i].TimeStamp;
                mail["item_id"] = box[i].ItemID;
                mail["item_data"] = NormalDictCodec.Encode(contents);
                mail["title"] = box[i].MoneyType ?? "N" + box[i].ItemID;
                mail["message"] = string.Empty;
                list.Add(mail);
            }
            SendCount(client, account);
            client.SendMiscAck(account ? PlayerInfoRPC_MiscAck.AccountMailList : PlayerInfoRPC_MiscAck.MailList, null, ListOfDictCodec.Encode(list));
        }

        private void Take(GameServer.Client client, bool account, long[] guids)
        {
            List<Mail> box = BoxOf(client, account);
            List<long> taken = new List<long>();
            foreach (long guid in guids ?? new long[0])
            {
                Mail mail = box.Find(m => m.Guid == guid);
                if (mail == null)
                {
                    continue;
                }
                if (mail.MoneyType == null)
                {
                    if (!_server.Items.AddItem(client, mail.ItemID, mail.Number))
                    {
                        break;
                    }
                }
                else
                {
                    CoinType coin = mail.MoneyType == "Diamond" ? CoinType.Diamond : CoinType.GameCoin;
                    Shops.Purse purse = _server.Shops.PurseOf(client.Role);
                    purse[coin] += mail.Number;
                    client.SendPlayerRPC(PlayerInfoRPC.PropMiscUpdate, (int)coin, purse[coin]);
                }
                box.Remove(mail);
                taken.Add(guid);
            }
            client.SendMiscAck(account ? PlayerInfoRPC_MiscAck.AccountMailReceived : PlayerInfoRPC_MiscAck.MailReceived, taken.ToArray(), string.Empty);
        }
    }
    /// <summary>
    /// The part-time job: each role's action points (AP), full at first (the class and level's
    /// ActionPoint of 00000100_Character_Main_Data; "ap <points>" sets them, standing for what
    /// missions spend). Below full, AP comes back as the HUD adds it (UIRootTopInfomation): a point
    /// every "Aprecover" seconds of the constant table, counted from when it fell below full
    /// ("appass <minutes>" lets minutes pass); each entry and spend tells the player its AP. BaitoStart spends the job's ActionPoint when the role has it and marks the
    /// job started (MiscAck BaitoAPSpend: AP spent, 0 when there were not enough, and AP left);
    /// BaitoResult (items finished, best combo) of a started job pays, into the purse, the job's pay
    /// per item (OtherCondition "1") and its combo rate (OtherCondition "0", "x2") per combo, once
    /// (MiscAck BaitoEarning: coins, combo, items; a result with no job started earns nothing).
    /// The game the client plays is job 10700000 (BaitoUIMain reads that row).
    /// </summary>
    public class Baito
    {
        public const string JobID = "10700000";

        private readonly GameServer _server;
        private readonly Dictionary<WBAvatarData, int> _ap = new Dictionary<WBAvatarData, int>();
        private readonly Dictionary<WBAvatarData, DateTime> _recoveringSince = new Dictionary<WBAvatarData, DateTime>();
        private readonly HashSet<WBAvatarData> _started = new HashSet<WBAvatarData>();

        public Baito(GameServer server)
        {
            _server = server;
            server.PlayerAssured += SendAP;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.BaitoStart] = (c, a, j) => Start(c);
            server.MiscCmds[PlayerInfoRPC_MiscCmd.BaitoResult] = (c, a, j) => Result(c, a);
        }

        /// <summary>The role's most AP: its class's ActionPoint at its level.</summary>
        private static int MaxAPOf(WBAvatarData role)
        {
            return CharAttrMainData.DataDict[role.Career][role.LV].ActionPoint;
        }

        public int APOf(WBAvatarData role)
        {
            int max = MaxAPOf(role);
            int ap;
            if (!_ap.TryGetValue(role, out ap))
            {
                ap = max;
                _ap[role] = ap;
            }
            DateTime since;
            if (ap >= max || !_recoveringSince.TryGetValue(role, out since))
            {
                _recoveringSince[role] = DateTime.Now;
                return ap;
            }
            int seconds = BaseData<string, Constant>.Data["Aprecover"].Value01;
            int points = (int)((DateTime.Now - since).TotalSeconds / seconds);
            _ap[role] = Math.Min(max, ap + points);
            _recoveringSince[role] = since.AddSeconds(points * seconds);
            return _ap[role];
        }

        /// <summary>
        /// The role's AP and the seconds since its last point came back (MiscAck ActionPointTick),
        /// at each entry, after a spend (a spend from full starts the recovery clock) and after
        /// the GM command `ap`.
        /// </summary>
        private void SendAP(GameServer.Client client)
        {
            int ap = APOf(client.Role);
            client.SendMiscAck(PlayerInfoRPC_MiscAck.ActionPointTick,
                new long[] { ap, (long)(DateTime.Now - _recoveringSince[client.Role]).TotalSeconds }, string.Empty);
        }

        /// <summary>
        /// Spends the points when the role has them (a job's or a quest's start) and tells the
        /// client; false when not.
        /// </summary>
        public bool Spend(GameServer.Client client, int points)
        {
            int ap = APOf(client.Role);
            if (ap < points)
            {
                return false;
            }
            _ap[client.Role] = ap - points;
            SendAP(client);
            return true;
        }

        /// <summary>
        /// Fills the role's AP to its maximum (the mall's AP purchase) and tells the client.
        /// </summary>
        public void Fill(GameServer.Client client)
        {
            _ap[client.Role] = MaxAPOf(client.Role);
            SendAP(client);
        }

        public bool OnGMCommand(GameServer.Client client, string[] words)
        {
            int points;
            if (words.Length != 2 || (words[0] != "ap" && words[0] != "appass") || !int.TryParse(words[1], out points) || points < 0)
            {
                return false;
            }
            if (words[0] == "appass")
            {
                APOf(client.Role);
                _recoveringSince[client.Role] = _recoveringSince[client.Role].AddMinutes(-points);
            }
            else
            {
                _ap[client.Role] = points;
                _recoveringSince[client.Role] = DateTime.Now;
                SendAP(client);
            }
            client.SendPlayerRPC(PlayerInfoRPC.ReceiveGMCommandFeedback, "ap: " + APOf(client.Role));
            return true;
        }

        private void Start(GameServer.Client client)
        {
            BaitoData job = BaseData<string, BaitoData>.Data[JobID];
            if (!Spend(client, job.ActionPoint))
            {
                client.SendPlayerRPC(PlayerInfoRPC.SystemMsg, (int)SystemMessageType.APNotEnough);
                client.SendMiscAck(PlayerInfoRPC_MiscAck.BaitoAPSpend, new long[] { 0, APOf(client.Role) }, string.Empty);
                return;
            }
            _started.Add(client.Role);
            client.SendMiscAck(PlayerInfoRPC_MiscAck.BaitoAPSpend, new long[] { job.ActionPoint, APOf(client.Role) }, string.Empty);
        }

        private void Result(GameServer.Client client, long[] args)
        {
            int items = args != null && args.Length > 0 ? (int)Math.Max(0, args[0]) : 0;
            int combo = args != null && args.Length > 1 ? (int)Math.Max(0, args[1]) : 0;
            int coins = 0;
            if (_started.Remove(client.Role))
            {
                BaitoData job = BaseData<string, BaitoData>.Data[JobID];
                coins = items * int.Parse(job.OtherCondition["1"].Value) + combo * int.Parse(job.OtherCondition["0"].Value.TrimStart('x'));
                Shops.Purse purse = _server.Shops.PurseOf(client.Role);
                purse[CoinType.GameCoin] += coins;
                client.SendPlayerRPC(PlayerInfoRPC.PropMiscUpdate, (int)CoinType.GameCoin, purse[CoinType.GameCoin]);
            }
            client.SendMiscAck(PlayerInfoRPC_MiscAck.BaitoEarning, new long[] { coins, combo, items }, string.Empty);
        }
    }
    /// <summary>
    /// The learning screen: each role's learning values by name, sent to its client as
    /// PlayerGetValue answers: the mastery experience pools (BattleExp, HeathExp, SaviorExp,
    /// CommonExp; "learnexp <pool> <points>" adds), the other gains of courses (Exp, WairrorExp,
    /// MagicExp) and, for each mastery family (its first level's ID), the level held ("Class_" +
    /// family). Learning actions: 0 starts the course {"CourseID"} of 00000200_Character_Curriculum
    /// when the role's level reaches its CourseLV, no course is running (else SystemMsg
    /// LearningSystemBusy) and the backpack holds its ConsumeNum of ConsumeID, which it takes (else
    /// ItemNotEnough); the answer is MiscAck Learning (Start, {"Course", "TotalSeconds"}). 1 stops
    /// the running course: once its Minute have passed ("learnpass <minutes>" lets them pass) its
    /// gains are added, else nothing; the answer is Learning (Over, {"CourseID", "Exp", the *Exp
    /// gains}). 4 with a row's FamilyID (what the assigning view sends) takes up the family's next
    /// level among the rows of 00000200_Character_Mastery with that FamilyID: a family's first
    /// level is its own ID, the next one the held ID + 1; the level's pools are spent (refused with
    /// ExpNotEnough when one is short); the answer is Learning (Assign, {"MasteryID"}). 2 pauses the
    /// running course (its time stands still) and 3 continues it; the answers are Learning (Pause,
    /// then Start), both {"Course", "TotalSeconds" left}.
    /// </summary>
    public class Learning
    {
        public const int StartAction = 0;
        public const int StopAction = 1;
        public const int PauseAction = 2;
        public const int ContinueAction = 3;
        public const int AssignAction = 4;
        private static readonly string[] Pools = { "BattleExp", "HeathExp", "SaviorExp", "CommonExp" };
        private static readonly string[] Gains = { "Exp", "WairrorExp", "MagicExp", "BattleExp", "HeathExp", "SaviorExp", "CommonExp" };

        private class Course
        {
            public CourseData Data;
            public DateTime Started;
            public DateTime? Paused;

            public int SecondsLeft
            {
                get { return Math.Max(0, Data.Minute * 60 - (int)((Paused ?? DateTime.Now) - Started).TotalSeconds); }
            }
        }

        private readonly Dictionary<WBAvatarData, Course> _courses = new Dictionary<WBAvatarData, Course>();
        private readonly GameServer _server;

        private readonly Dictionary<WBAvatarData, Dictionary<string, long>> _values = new Dictionary<WBAvatarData, Dictionary<string, long>>();

        public Learning(GameServer server)
        {
            _server = server;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.Learning] = OnLearning;
        }

        private long ValueOf(WBAvatarData role, string key)
        {
            Dictionary<string, long> values;
            long value;
            return _values.TryGetValue(role, out values) && values.TryGetValue(key, out value) ? value : 0;
        }

        private void SetValue(GameServer.Client client, string key, long value)
        {
            Dictionary<string, long> values;
            if (!_values.TryGetValue(client.Role, out values))
            {
                values = new Dictionary<string, long>();
                _values[client.Role] = values;
            }
            values[key] = value;
            client.SendMiscAck(PlayerInfoRPC_MiscAck.PlayerGetValue, new long[] { value }, key);
        }

        public bool OnGMCommand(GameServer.Client client, string[] words)
        {
            int points;
            Course course;
            if (words.Length == 2 && words[0] == "learnpass" && int.TryParse(words[1], out points) && _courses.TryGetValue(client.Role, out course))
            {
                course.Started = course.Started.AddMinutes(-points);
                client.SendPlayerRPC(PlayerInfoRPC.ReceiveGMCommandFeedback, "learnpass: " + points);
                return true;
            }
            if (words.Length != 3 || words[0] != "learnexp" || Array.IndexOf(Pools, words[1]) < 0 || !int.TryParse(words[2], out points))
            {
                return false;
            }
            SetValue(client, words[1], ValueOf(client.Role, words[1]) + points);
            client.SendPlayerRPC(PlayerInfoRPC.ReceiveGMCommandFeedback, words[1] + ": " + ValueOf(client.Role, words[1]));
            return true;
        }

        private void OnLearning(GameServer.Client client, long[] args, string jsonData)
        {
            if (args != null && args.Length > 0 && args[0] == StartAction)
            {
                StartCourse(client, jsonData);
                return;
            }
            if (args != null && args.Length > 0 && args[0] == StopAction)
            {
                StopCourse(client);
                return;
            }
            if (args != null && args.Length > 0 && (args[0] == PauseAction || args[0] == ContinueAction))
            {
                PauseCourse(client, args[0] == PauseAction);
                return;
            }
            if (args == null || args.Length < 2 || args[0] != AssignAction)
            {
                UnityEngine.Debug.LogWarning("[Learning] not answered: " + (args != null && args.Length > 0 ? args[0].ToString() : "no action"));
                return;
            }
            foreach (KeyValuePair<int, CharacterMastery> row in BaseData<int, CharacterMastery>.Data)
            {
                if (row.Value.FamilyID != args[1])
                {
                    continue;
                }
                int family = BaseData<int, CharacterMastery>.Data.ContainsKey(row.Value.FamilyID) ? row.Value.FamilyID : row.Key;
                long held = ValueOf(client.Role, "Class_" + family);
                if (row.Key != (held > 0 ? held + 1 : family))
                {
                    continue;
                }
                int[] costs = { row.Value.BattleExp, row.Value.HeathExp, row.Value.SaviorExp, row.Value.CommonExp };
                for (int i = 0; i < Pools.Length; i++)
                {
                    if (ValueOf(client.Role, Pools[i]) < costs[i])
                    {
                        client.SendPlayerRPC(PlayerInfoRPC.SystemMsg, (int)SystemMessageType.ExpNotEnough);
                        return;
                    }
                }
                for (int i = 0; i < Pools.Length; i++)
                {
                    if (costs[i] > 0)
                    {
                        SetValue(client, Pools[i], ValueOf(client.Role, Pools[i]) - costs[i]);
                    }
                }
                SetValue(client, "Class_" + family, row.Key);
                LitJson.JsonData data = new LitJson.JsonData();
                data["MasteryID"] = row.Key;
                Answer(client, Zenlebex.WB.UILearningController.LearningStateIndex.Assign, data);
                return;
            }
            UnityEngine.Debug.LogWarning("[Learning] no next level for " + args[1]);
        }

        private static void Answer(GameServer.Client client, Zenlebex.WB.UILearningController.LearningStateIndex state, LitJson.JsonData data)
        {
            client.SendMiscAck(PlayerInfoRPC_MiscAck.Learning, new long[] { (long)state }, data.ToJson());
        }

        private void StartCourse(GameServer.Client client, string jsonData)
        {
            LitJson.JsonData request = LitJson.JsonMapper.ToObject(jsonData ?? string.Empty);
            CourseData course;
            if (!request.IsObject || !request.Keys.Contains("CourseID") || !BaseData<int, CourseData>.Data.TryGetValue((int)request["CourseID"], out course)
                || client.Role.LV < course.CourseLV)
            {
                client.SendPlayerRPC(PlayerInfoRPC.SystemMsg, (int)SystemMessageType.LearningCourseIDInvalid);
                return;
            }
            if (_courses.ContainsKey(client.Role))
            {
                client.SendPlayerRPC(PlayerInfoRPC.SystemMsg, (int)SystemMessageType.LearningSystemBusy);
                return;
            }
            Inventory.Bag bag = _server.Items.BagOf(client);
            int pos = -1;
            foreach (KeyValuePair<int, Inventory.ServerItem> slot in bag.Items)
            {
                if (slot.Value.ItemID == course.ConsumeID && slot.Value.Stack >= course.ConsumeNum)
                {
                    pos = slot.Key;
                    break;
                }
            }
            if (pos == -1)
            {
                client.SendPlayerRPC(PlayerInfoRPC.SystemMsg, (int)SystemMessageType.ItemNotEnough);
                return;
            }
            Inventory.Take(client, bag, pos, course.ConsumeNum);
            _courses[client.Role] = new Course { Data = course, Started = DateTime.Now };
            LitJson.JsonData data = new LitJson.JsonData();
            data["Course"] = course.ID;
            data["TotalSeconds"] = course.Minute * 60;
            Answer(client, Zenlebex.WB.UILearningController.LearningStateIndex.Start, data);
        }

        private void PauseCourse(GameServer.Client client, bool pause)
        {
            Course course;
            if (!_courses.TryGetValue(client.Role, out course) || course.Paused.HasValue == pause)
            {
                return;
            }
            if (pause)
            {
                course.Paused = DateTime.Now;
            }
            else
            {
                course.Started += DateTime.Now - course.Paused.Value;
                course.Paused = null;
            }
            LitJson.JsonData data = new LitJson.JsonData();
            data["Course"] = course.Data.ID;
            data["TotalSeconds"] = course.SecondsLeft;
            Answer(client, pause ? Zenlebex.WB.UILearningController.LearningStateIndex.Pause : Zenlebex.WB.UILearningController.LearningStateIndex.Start, data);
        }

        private void StopCourse(GameServer.Client client)
        {
            Course course;
            if (!_courses.TryGetValue(client.Role, out course))
            {
                return;
            }
            _courses.Remove(client.Role);
            bool finished = course.SecondsLeft == 0;
            CourseData c = course.Data;
            int[] gains = { c.Exp, c.WairrorExp, c.MagicExp, c.BattleExp, c.HeathExp, c.SaviorExp, c.CommonExp };
            LitJson.JsonData data = new LitJson.JsonData();
            data["CourseID"] = c.ID;
            for (int i = 0; i < Gains.Length; i++)
            {
                int gain = finished ? gains[i] : 0;
                data[Gains[i]] = gain;
                if (gain > 0)
                {
                    SetValue(client, Gains[i], ValueOf(client.Role, Gains[i]) + gain);
                }
            }
            Answer(client, Zenlebex.WB.UILearningController.LearningStateIndex.Over, data);
        }
    }
}
