using System;
using System.Collections.Generic;
using System.IO;

using Zenlebex.Framework.Logging;

namespace OBDATEC.Common
{
    /// <summary>
    /// Scene (mission) table, keyed by scene main ID. Columns: ID, Name, MissionGroup, Chapter,
    /// MissionType, SceneType, QuestBehavior, MaxPlayer, RecommendedLV, AP, APFirstTime, RankType,
    /// RankS, RankA, RankB, MissionDesc, EndNPC, ScenePreserveTime, EventListGroup,
    /// EventListSpriteName, RaidBossIcon, StoryChapterBackground, FailNextQuestID, DateCheck,
    /// ShowItems, DropOutItems (the last two list item IDs split by ';').
    /// </summary>
    public class SceneMain : BaseData<int, SceneMain>
    {
        public enum MissionGroupIndex
        {
            MainQuest = 1,
            Common = 3,
            Repeat = 5,
            Treasure = 7,
            Bounty = 8,
            AC = 9,
            M10F = 10,
            M17E = 11,
            InvestigateAC = 12,
            InvestigateM10F = 13,
            // The mission menu's tabs (UIMissionElement). Main and common quests are the story
            // and sub-event tabs; the other tabs have no rows in the scene table yet, except the
            // raid boss tab. UIMissionElement.TitleLocalize has a title for each tab it opens, by
            // its number (0 to 8), so the raid boss tab takes a number in that range (6: a guess).
            MainEvent = MainQuest,
            SubEvent = Common,
            Detect = 20,
            Train = 21,
            RaidDaily = 22,
            RadiBoss = 6,
            Anomaly = 24,
            BossRush = 25,
            Total = 26,
        }

        /// <summary>
        /// The scene mains of one mission group, by chapter, in file order.
        /// </summary>
        public class SceneGroupType : Dictionary<int, List<int>>
        {
        }

        /// <summary>
        /// Chapters by mission group. Rebuilt on each load.
        /// </summary>
        public static Dictionary<int, SceneGroupType> SceneGroupTypes = new Dictionary<int, SceneGroupType>();

        /// <summary>
        /// The scene mains that drop an item, by item ID. Rebuilt on each load.
        /// </summary>
        public static Dictionary<int, HashSet<int>> SceneDropOutItemID = new Dictionary<int, HashSet<int>>();

        public int ID { get; private set; }
        public string Name { get; private set; }
        public int MissionGroup { get; private set; }
        public int MissionType { get; private set; }
        public int SceneType { get; private set; }
        public int QuestBehavior { get; private set; }
        public int MaxPlayer { get; private set; }
        public int RecommendedLV { get; private set; }
        public int AP { get; private set; }
        public int APFirstTime { get; private set; }
        public int RankType { get; private set; }
        public int RankS { get; private set; }
        public int RankA { get; private set; }
        public int RankB { get; private set; }
        public string MissionDesc { get; private set; }
        public int EndNPC { get; private set; }
        public int ScenePreserveTime { get; private set; }
        public int EventListGroup { get; private set; }
        public string EventListSpriteName { get; private set; }
        public string RaidBossIcon { get; private set; }
        public string StoryChapterBackground { get; private set; }
        public int FailNextQuestID { get; private set; }
        public int DateCheck { get; private set; }
        public List<int> ShowItems { get; private set; }
        /// <summary>
        /// Sort key in the story list (UIMissionElement); the table has no column for it, so all
        /// are 0 and the list sorts by scene ID.
        /// </summary>
        public int Order { get; private set; }
        /// <summary>
        /// Unlock conditions (QuestAvailNotify reads the first as the quest ID that opens this
        /// one); the table has no column for them, so the list is empty.
        /// </summary>
        public List<KeyValuePair<int, int>> Conditions = new List<KeyValuePair<int, int>>();

        protected override void FileParser(Stream streamData)
        {
            if (streamData == null)
            {
                CommonLogger.Error("[SceneMain.FileParser] Stream is Null");
            }

            SceneGroupTypes.Clear();
            SceneDropOutItemID.Clear();
            TxtFileParser.Parse(streamData, 1, UnitParser, 26);
        }

        protected void UnitParser(string[] data)
        {
            SceneMain scene = new SceneMain();
            scene.ID = int.Parse(data[0]);
            scene.Name = data[1];
            scene.MissionGroup = int.Parse(data[2]);
            int chapter = int.Parse(data[3]);
            scene.MissionType = int.Parse(data[4]);
            scene.SceneType = int.Parse(data[5]);
            scene.QuestBehavior = int.Parse(data[6]);
            scene.MaxPlayer = int.Parse(data[7]);
            scene.RecommendedLV = int.Parse(data[8]);
            scene.AP = int.Parse(data[9]);
            scene.APFirstTime = int.Parse(data[10]);
            scene.RankType = int.Parse(data[11]);
            scene.RankS = int.Parse(data[12]);
            scene.RankA = int.Parse(data[13]);
            scene.RankB = int.Parse(data[14]);
            scene.MissionDesc = data[15];
            scene.EndNPC = int.Parse(data[16]);
            scene.ScenePreserveTime = int.Parse(data[17]);
            scene.EventListGroup = int.Parse(data[18]);
            scene.EventListSpriteName = data[19];
            scene.RaidBossIcon = data[20];
            scene.StoryChapterBackground = data[21];
            scene.FailNextQuestID = int.Parse(data[22]);
            scene.DateCheck = int.Parse(data[23]);
            scene.ShowItems = TableColumn.ParseIDList(data[24]);
            Data[scene.ID] = scene;

            if (!SceneGroupTypes.ContainsKey(scene.MissionGroup))
            {
                SceneGroupTypes[scene.MissionGroup] = new SceneGroupType();
            }
            if (!SceneGroupTypes[scene.MissionGroup].ContainsKey(chapter))
            {
                SceneGroupTypes[scene.MissionGroup][chapter] = new List<int>();
            }
            SceneGroupTypes[scene.MissionGroup][chapter].Add(scene.ID);

            foreach (int itemID in TableColumn.ParseIDList(data[25]))
            {
                if (!SceneDropOutItemID.ContainsKey(itemID))
                {
                    SceneDropOutItemID[itemID] = new HashSet<int>();
                }
                SceneDropOutItemID[itemID].Add(scene.ID);
            }
        }
    }
}
