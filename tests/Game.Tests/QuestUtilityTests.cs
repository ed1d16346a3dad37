/*
 * Puts small in-memory scene, reward and item tables into the static BaseData caches, then checks
 * QuestUtility against them. LoadTables must run before each test's calls, since rank and reward
 * lookups read those rows.
 */
using System.Collections.Generic;
using Common;
using LitJson;
using OBDATEC.Common;
using Xunit;
using Zenlebex.Framework.Util;

namespace Game.Tests
{
    /// <summary>
    /// Tests in one xUnit collection run one at a time, so no other class in it loads the shared
    /// static tables while these run.
    /// </summary>
    [Collection("Tables")]
    public class QuestUtilityTests
    {
        private static void LoadTables()
        {
            TextLoader loader = new TextLoader();
            // Tab-separated rows with a header first; scene 1 uses thresholds 60/120/180 and rank
            // type 1, scene 2 uses 30/20/10 and rank type 2.
            loader.Files["Scene"] = "ID\tName\tMissionGroup\tChapter\tMissionType\tSceneType\tQuestBehavior\tMaxPlayer\tRecommendedLV\tAP\tAPFirstTime\tRankType\tRankS\tRankA\tRankB\tMissionDesc\tEndNPC\tScenePreserveTime\tEventListGroup\tEventListSpriteName\tRaidBossIcon\tStoryChapterBackground\tFailNextQuestID\tDateCheck\tShowItems\tDropOutItems\n1\ts1\t1\t1\t1\t1\t0\t1\t1\t0\t0\t1\t60\t120\t180\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\n2\ts2\t1\t1\t1\t1\t0\t1\t1\t0\t0\t2\t30\t20\t10\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\n";
            loader.Files["Reward"] = "ID\tRandomID\tRate\tIcon\tCoin\tCount\tItem\tCount\n1\t50\t10000\tnpc01\t1\t5\t2001\t3\n";
            loader.Files["Usable"] = "ID\tName\n2001\tPotion\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\n";
            // Registered before the loads below, whose FilePath values name keys of loader.Files.
            BaseData.RegisterLoader(loader);
            BaseData<int, SceneMain>.FilePath = "Scene";
            BaseData<int, SceneMain>.Load();
            BaseData<int, MissionReward>.FilePath = "Reward";
            BaseData<int, MissionReward>.Load();
            BaseData<int, UsableItemData>.FilePath = "Usable";
            BaseData<int, UsableItemData>.Load();
            // The tables keep these rows; later loads read the game's own files again.
            BaseData<int, SceneMain>.FilePath = "40100000_Scene_Main";
            BaseData<int, MissionReward>.FilePath = "70000000_Mission_Reward";
            BaseData<int, UsableItemData>.FilePath = "20000000_Usable_Main";
        }

        [Fact]
        public void RankFollowsTheSceneThresholds()
        {
            LoadTables();

            // Scene 1 has a time of 150, past RankA's 120 but within RankB's 180, so the expected
            // rank is B; 200 exceeds 180 and drops to C.
            Assert.Equal((int)RankType.RANKB, QuestUtility.CalculateRank(JsonMapper.ToObject("{\"MissionID\":1,\"Time\":150}")));
            Assert.Equal((int)RankType.RANKC, QuestUtility.CalculateRank(JsonMapper.ToObject("{\"MissionID\":1,\"Time\":200}")));
            // Scene 2 has a kill count of 25, which lies between RankA's 20 and RankS's 30.
            Assert.Equal((int)RankType.RANKA, QuestUtility.CalculateRank(JsonMapper.ToObject("{\"MissionID\":2,\"KillCount\":25}")));
        }

        [Fact]
        public void FullRateRewardIsAlwaysGiven()
        {
            LoadTables();
            // With a Rate of 10000, every one of the 50,000 rolls must pick the row; a single miss
            // changes all three totals.
            const int rolls = 50000;
            List<int> rewardIDs = new List<int>();
            for (int i = 0; i < rolls; i++)
            {
                rewardIDs.Add(50);
            }
            QuestUtility.RewardContainer container = new QuestUtility.RewardContainer(1, 0, 0);

            QuestUtility.RewardHandler(rewardIDs, new List<int>(), ref container);

            Assert.Equal(5 * rolls, container.CurrencyReward["Silver"]);
            Assert.Equal(2001, container.RewardDataCache[1]);
            // Two client entries per roll.
            Assert.Equal(2 * rolls, container.RewardDataForClient.Count);
        }
    }
}
