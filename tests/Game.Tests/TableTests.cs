/*
 * Runs three table tests in the shared "Tables" collection. The first boots every table in
 * Resource mode, fails on any non-plain log line and spot-checks values and links across tables.
 * The second checks that each system message has a row and localized text with the expected number
 * of format places. The third feeds a two-row cron table through an in-memory TextLoader and
 * checks the next trigger times. Each test registers its own loader first, because the loader is
 * static and shared.
 */
using System;
using System.Collections.Generic;
using OBDATEC;
using OBDATEC.Common;
using UnityEngine;
using Xunit;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;

namespace Game.Tests
{
    /// <summary>
    /// Shares the collection with the other table tests, so xUnit runs them one after another
    /// rather than in parallel on the single registered loader.
    /// </summary>
    [Collection("Tables")]
    public class TableTests
    {
        [Fact]
        public void BootLoadsEveryShippedTableAndLinksTheScenes()
        {
            List<string> problems = new List<string>();
            // Records every message that is not a plain Log (warnings, errors, asserts,
            // exceptions), so any complaint raised while loading fails the test.
            Action<string, LogType> listener = (text, type) =>
            {
                if (type != LogType.Log)
                {
                    problems.Add(text);
                }
            };
            CommonLogger.SetLogger(UnityLogger.Instance);
            Debug.LogWritten += listener;
            try
            {
                // As GameSystem does in Resource mode; the loader is set again in case another
                // test registered its own after DataUtility's first setup.
                DataUtility.ForceInit(global::Common.ResourceModeType.Resource);
                BaseData.RegisterLoader(new ClientFileLoaderFromResource());
                DataUtility.LoadAllAttributes(global::Common.ResourceModeType.Resource);
            }
            finally
            {
                // Unsubscribing in finally keeps the listener off the static event for later
                // tests, even when loading throws.
                Debug.LogWritten -= listener;
            }

            // Checked only after the listener is removed, so the failure output lists every
            // collected problem at once.
            Assert.Empty(problems);
            // Scenes: the battle quest's map is linked to its scene main, the town has its music.
            Assert.Equal(40101001, BaseData<int, SceneElement>.Data[40000101].SceneMainID);
            Assert.Equal("BGM_Town", BaseData<int, SceneElement>.Data[40000007].BGM);
            Assert.Contains(40101001, SceneMain.SceneDropOutItemID[20000001]);
            Assert.Equal(30000001, BaseData<int, SceneGroup>.Data[40901001].RandomDataSamples[0].MissionElementID);
            Assert.Equal(101, BaseData<int, MissionElement>.Data[30000000].ExcuteConditions[0].Value);
            Assert.Equal(1, MissionReward.RandomData[70000001][0].RewardItems.Count);
            // Constants, items, equipment, skills.
            Assert.Equal(4000, BaseData<string, Constant>.Data["MemoryRate"].Value01);
            Assert.Equal("[ffffff]", BaseData<string, Constant>.Data["ChatTextColor"].Value09);
            Assert.Equal(10900101, BaseData<int, UsableItemData>.Data[20000001].SkillID);
            Assert.Equal(2, BaseData<int, EquipData>.Data[20010002].CareerLimit);
            Assert.Equal((int)OBDATEC.Protocol.ItemType.Avatar, AllItemTypes.Data[60400001].ItemType);
            Assert.Equal(10000201, BaseData<int, SkillMainData>.Data[10000201].GroupID);
            Assert.Equal(new List<int> { 10000101, 10000102, 10000103, 10000104, 10000105 }, SkillMainData.GroupIDToSkillIDList[10000101]);
            Assert.Equal(110, CharAttrMainData.DataDict[1][1].ActionPoint);
            // Each class has its attributes at every level the experience table names, the level a
            // trade needs among them.
            Assert.True(PlayerExpData.DataDict.ContainsKey(GameServerStandIn.Trade.NeedLevel));
            // Comparing two SortedSets lines both key sets up in ascending order, so dictionary
            // order does not matter and a level missing from either side fails.
            foreach (Dictionary<int, CharAttrMainData> byLevel in CharAttrMainData.DataDict.Values)
            {
                Assert.Equal(new SortedSet<int>(PlayerExpData.DataDict.Keys), new SortedSet<int>(byLevel.Keys));
            }
            Assert.Equal(10, AwakeUpgradeData.GetInsidePointTotalCount(1, 1));
            Assert.Single(BaseData<int, AwakeUpgradeData>.Data[1].SkillGroupIDToSkillListDict[10000101]);
            Assert.Equal(1, AwakeGroupData.GetLevelGroupByVertexID(1, 2));
            // Mall, gacha, drama, monsters.
            Assert.Equal(300, BaseData<int, MallTable>.Data[20900403].CurrencyValue);
            Assert.Equal(2, BaseData<int, EggTable>.Data[20900403].ItemList.Count);
            Assert.Equal(2, BaseData<int, GachaPlayData>.Data[1].PlayListDictionary[1].Count);
            Assert.Equal(DramaActionType.Appear, BaseData<int, DramaGroupData>.Data[1].Dramas[0].Action);
            Assert.Equal(50000101, BaseData<int, MobMainData>.Data[50000101].ModelId);
        }

        [Fact]
        public void EverySystemMessageHasItsRowAndATextWithThePlacesItsCallersFill()
        {
            // The messages whose callers fill format places, and how many; every other one has none.
            Dictionary<SystemMessageType, int> places = new Dictionary<SystemMessageType, int>
            {
                { SystemMessageType.AddNewAbility, 1 }, { SystemMessageType.AbilityLevelUp, 1 },
                { SystemMessageType.EnchantReplace, 1 }, { SystemMessageType.TeamMemberDropThisItem, 2 },
                { SystemMessageType.TeamMemberUse, 2 }, { SystemMessageType.DiamondNotEnough, 1 },
                { SystemMessageType.JoinedIncludeClassName, 1 }, { SystemMessageType.KickedIncludeClassName, 1 },
                { SystemMessageType.ClassCreateSuccessful, 1 }, { SystemMessageType.GetMailItem, 1 },
                { SystemMessageType.BackPackFullOnlyGetSomeItem, 1 }, { SystemMessageType.TearDownMin, 2 },
                { SystemMessageType.TearDownSec, 1 }, { SystemMessageType.GetItem, 2 },
            };
            // Only the message table is loaded here, on the resource loader, replacing any
            // TextLoader that another test left registered.
            DataUtility.ForceInit(global::Common.ResourceModeType.Resource);
            BaseData.RegisterLoader(new ClientFileLoaderFromResource());
            BaseData<int, MessageData>.Load();

            foreach (SystemMessageType type in Enum.GetValues(typeof(SystemMessageType)))
            {
                string key = MessageManager.Instance.GetSysMsgID((int)type);
                // Localization.Get handing back the key itself is treated as missing text (checked
                // below).
                string text = Localization.Get(key);
                int count;
                // Types missing from the dictionary leave count at 0, so those messages must
                // contain no format places at all.
                places.TryGetValue(type, out count);
                Assert.True(BaseData<int, MessageData>.Data.ContainsKey((int)type), type + " has no row");
                Assert.True(text != key, type + " has no text");
                // The pattern matches one-digit places such as {0} or {1}, and counts each
                // occurrence. For TeamMemberDropThisItem, "{0} dropped {1}" passes, while a text
                // that used {0} twice plus {1} would count 3 and fail.
                Assert.True(System.Text.RegularExpressions.Regex.Matches(text, @"\{\d\}").Count == count, type + ": " + text);
            }
        }

        [Fact]
        public void CronTriggerIsTheNextMatchingMinute()
        {
            TextLoader loader = new TextLoader();
            BaseData.RegisterLoader(loader);
            BaseData<int, CronJobData>.FilePath = "Cron";
            // Tab-separated header, then two rows: Rank fires at minute 30 of every hour, Daily at
            // 05:00 every day.
            loader.Files["Cron"] = "Key\tMin\tHour\tDay\tMonth\tWeekDay\nRank\t30\t*\t*\t*\t*\nDaily\t0\t5\t*\t*\t*\n";
            BaseData<int, CronJobData>.Load();
            // Later loads read the game's own file again (its schedules the week page counts to).
            BaseData<int, CronJobData>.FilePath = "00000000_CronJob";

            DateTime next = DateTime.MinValue;
            // GetNextCronTrigger writes its result into next through the ref argument.
            CronJobData.DataDict["Rank"][0].GetNextCronTrigger(ref next);
            // Now is read after the call, so the bounds hold unless a minute boundary falls
            // between the two reads.
            DateTime now = DateTime.Now;
            Assert.Equal(30, next.Minute);
            // Example: at 10:45 the next trigger is 11:30, which is after now and within the hour.
            // At 10:20 it is 10:30.
            Assert.True(next > now && next <= now.AddHours(1));

            CronJobData.DataDict["Daily"][0].GetNextCronTrigger(ref next);
            Assert.Equal(5, next.Hour);
            Assert.Equal(0, next.Minute);
            // Example: at 06:00 the next Daily trigger is 05:00 the following day, 23 hours away
            // and inside the one-day bound.
            Assert.True(next > now && next <= now.AddDays(1));
        }
    }
}
