/*
 * Loads daily quest definitions, one row per quest, into the shared Data table keyed by quest ID.
 * FileParser hands the stream to TxtFileParser.Parse with UnitParser as the row handler.
 * UnitParser reads each column at its index in DailyQuestDataParam, so that enum's order must
 * match the file's column order. Rows whose Type is not a DailyQuestType value are skipped with a
 * warning. HasAccountUniqueReward then answers lookups against the loaded table.
 */
using System.IO;

using Zenlebex.Framework.Logging;

namespace OBDATEC.Common
{
    /// <summary>
    /// Each instance is one quest row, and the private setters mean only this class can assign its
    /// values, which UnitParser does while loading.
    /// </summary>
    public class DailyQuestData : BaseData<int, DailyQuestData>
    {
        #region datas
        private int _id;
        private bool _isaccountdata;
        private DailyQuestType _type;
        private int _levelsequence;
        private int _typejapanesenameid;
        private string _titlejapanesenameid;
        private int _contentjapanesenameid1;
        private int _contentjapanesenameid2;
        private int _displayorder;
        private int _classicon;
        private int _prefixquest;
        private int _tartgettype;
        private int _targetvalue;
        private int _rewardtype;
        private int _rewardID;
        private int _rewardicon;
        private int _rewardnumber;
        private int _uniquerewardtype;
        private int _uniquerewardID;
        private int _uniquerewardicon;
        private int _uniquerewardnumber;
        #endregion

        #region Properties
        public int ID { get { return _id; } private set { _id = value; } }
        public bool IsAccountdata { get { return _isaccountdata; } private set { _isaccountdata = value; } }
        public DailyQuestType Type { get { return _type; } private set { _type = value; } }
        public int LevelSequence { get { return _levelsequence; } private set { _levelsequence = value; } }
        public int TypeJapaneseNameID { get { return _typejapanesenameid; } private set { _typejapanesenameid = value; } }
        /// <summary>
        /// This name ID is kept as raw text, unlike the other name IDs, which are parsed as
        /// integers.
        /// </summary>
        public string TitleJapaneseNameID { get { return _titlejapanesenameid; } private set { _titlejapanesenameid = value; } }
        public int ContentJapaneseNameID1 { get { return _contentjapanesenameid1; } private set { _contentjapanesenameid1 = value; } }
        public int ContentJapaneseNameID2 { get { return _contentjapanesenameid2; } private set { _contentjapanesenameid2 = value; } }
        public int DisplayOrder { get { return _displayorder; } private set { _displayorder = value; } }
        public int ClassIcon { get { return _classicon; } private set { _classicon = value; } }
        public int PrefixQuest { get { return _prefixquest; } private set { _prefixquest = value; } }
        public int TartgetType { get { return _tartgettype; } private set { _tartgettype = value; } }
        public int TargetValue { get { return _targetvalue; } private set { _targetvalue = value; } }
        public int RewardType { get { return _rewardtype; } private set { _rewardtype = value; } }
        public int RewardID { get { return _rewardID; } private set { _rewardID = value; } }
        public int RewardIcon { get { return _rewardicon; } private set { _rewardicon = value; } }
        public int RewardNumber { get { return _rewardnumber; } private set { _rewardnumber = value; } }
        public int UniqueRewardType { get { return _uniquerewardtype; } private set { _uniquerewardtype = value; } }
        public int UniqueRewardID { get { return _uniquerewardID; } private set { _uniquerewardID = value; } }
        public int UniqueRewardIcon { get { return _uniquerewardicon; } private set { _uniquerewardicon = value; } }
        public int UniqueRewardNumber { get { return _uniquerewardnumber; } private set { _uniquerewardnumber = value; } }
        #endregion

        #region FileParser
        protected override void FileParser(Stream streamData)
        {
            if (streamData == null)
            {
                CommonLogger.Error("[DailyQuestData.FileParser] Stream is Null");
            }

            // ParameterNumber is the last member of DailyQuestDataParam, so its value, 21, equals
            // the number of columns read per row.
            TxtFileParser.Parse(streamData, 1, UnitParser, (int)DailyQuestDataParam.ParameterNumber, false);
        }

        protected void UnitParser(string[] data)
        {
            // A fresh instance is built per row and stored only after every column has been read.
            // A failing int.Parse throws before the row reaches Data.
            DailyQuestData LU_UserRanking = new DailyQuestData();

            LU_UserRanking.ID = int.Parse(data[(int)DailyQuestDataParam.ID]);
            // This is true only when the column holds exactly "1"; any other text, including
            // "true", gives false.
            LU_UserRanking.IsAccountdata = (data[(int)DailyQuestDataParam.IsAccountdata] == "1");

            // Enum.IsDefined accepts only 1 through 9 here. For example, a Type of 0 or 10 logs a
            // warning and the row is dropped, leaving any earlier entry with the same ID in place.
            if (System.Enum.IsDefined(typeof(DailyQuestType), int.Parse(data[(int)DailyQuestDataParam.Type])))
            {
                LU_UserRanking.Type = (DailyQuestType)int.Parse(data[(int)DailyQuestDataParam.Type]);
            }
            else
            {
                CommonLogger.Warn("[DailyQuestData.UnitParser] DailyQuestType not contain " + int.Parse(data[(int)DailyQuestDataParam.Type]));
                return;
            }

            LU_UserRanking.LevelSequence = int.Parse(data[(int)DailyQuestDataParam.LevelSequence]);
            LU_UserRanking.TypeJapaneseNameID = int.Parse(data[(int)DailyQuestDataParam.TypeJapaneseNameID]);
            LU_UserRanking.TitleJapaneseNameID = data[(int)DailyQuestDataParam.TitleJapaneseNameID];
            LU_UserRanking.ContentJapaneseNameID1 = int.Parse(data[(int)DailyQuestDataParam.ContentJapaneseNameID1]);
            LU_UserRanking.ContentJapaneseNameID2 = int.Parse(data[(int)DailyQuestDataParam.ContentJapaneseNameID2]);
            LU_UserRanking.DisplayOrder = int.Parse(data[(int)DailyQuestDataParam.DisplayOrder]);
            LU_UserRanking.ClassIcon = int.Parse(data[(int)DailyQuestDataParam.ClassIcon]);
            LU_UserRanking.PrefixQuest = int.Parse(data[(int)DailyQuestDataParam.PrefixQuest]);
            LU_UserRanking.TartgetType = int.Parse(data[(int)DailyQuestDataParam.TartgetType]);
            LU_UserRanking.TargetValue = int.Parse(data[(int)DailyQuestDataParam.TargetValue]);
            LU_UserRanking.RewardType = int.Parse(data[(int)DailyQuestDataParam.RewardType]);
            LU_UserRanking.RewardID = int.Parse(data[(int)DailyQuestDataParam.RewardID]);
            LU_UserRanking.RewardIcon = int.Parse(data[(int)DailyQuestDataParam.RewardIcon]);
            LU_UserRanking.RewardNumber = int.Parse(data[(int)DailyQuestDataParam.RewardNumber]);
            LU_UserRanking.UniqueRewardType = int.Parse(data[(int)DailyQuestDataParam.UniqueRewardType]);
            LU_UserRanking.UniqueRewardID = int.Parse(data[(int)DailyQuestDataParam.UniqueRewardID]);
            LU_UserRanking.UniqueRewardIcon = int.Parse(data[(int)DailyQuestDataParam.UniqueRewardIcon]);
            LU_UserRanking.UniqueRewardNumber = int.Parse(data[(int)DailyQuestDataParam.UniqueRewardNumber]);

            // Indexer assignment means a later row with the same ID replaces the earlier one
            // instead of throwing.
            Data[LU_UserRanking.ID] = LU_UserRanking;
        }
        #endregion

        /// <summary>
        /// This returns false for an ID not in Data, so callers cannot tell an unknown quest from
        /// one whose IsAccountdata is false.
        /// </summary>
        public static bool HasAccountUniqueReward(int questID)
        {
            if (!Data.ContainsKey(questID)) return false;
            return Data[questID].IsAccountdata;
        }

        /// <summary>
        /// These are column indexes within a row, counted from 0. Inserting or reordering members
        /// shifts every column read after that point.
        /// </summary>
        public enum DailyQuestDataParam
        {
            ID = 0,
            IsAccountdata,
            Type,
            LevelSequence,
            TypeJapaneseNameID,
            TitleJapaneseNameID,
            ContentJapaneseNameID1,
            ContentJapaneseNameID2,
            DisplayOrder,
            ClassIcon,
            PrefixQuest,
            TartgetType,
            TargetValue,
            RewardType,
            RewardID,
            RewardIcon,
            RewardNumber,
            UniqueRewardType,
            UniqueRewardID,
            UniqueRewardIcon,
            UniqueRewardNumber,
            ParameterNumber
        }

        /// <summary>
        /// These are the allowed values of the Type column, and only they pass the check in
        /// UnitParser.
        /// </summary>
        public enum DailyQuestType
        {
            Exploration = 1,
            Training = 2,
            DayOfTheWeek = 3,
            Learning = 4,
            Equip = 5,
            PartTime = 6,
            RP = 7,
            Progress = 8,
            Message = 9,
        }

        public enum EquipQuestType
        {
            Enhance = 1,
            Reforge = 2,
            Manufacture = 3,
        }
    }
}
