/*
 * Loads interactive order definitions, one per row, into Data keyed by ID. Each row has a toggle
 * part and five result slots. The toggle part covers what triggers the order, its two parameters,
 * required and destroy counts, destroy type and rate. Each result slot is a result type with one
 * parameter. FileParser passes the column count from Index, and UnitParser reads each field at its
 * Index position, converting enum columns with plain casts.
 */
using System;
using System.IO;
using Zenlebex.Framework.Logging;

namespace OBDATEC.Common
{
    public class InteractiveOrderSet : BaseData<int, InteractiveOrderSet>
    {
        /// <summary>
        /// Gives the column positions in one row. TotalColumn comes after the last column, so its
        /// value, 22, is the number of columns.
        /// </summary>
        public enum Index
        {
            ID = 0,
            IsActive,
            ToggleType,
            ToggleID,
            IsToggleGenOrDes,
            DesDelayTime,
            TogglePara1,
            TogglePara2,
            ToggleRequireCount,
            ToggleDestroyCount,
            ToggleDestroyType,
            ToggleRate,
            ResultType1,
            ResultPara1,
            ResultType2,
            ResultPara2,
            ResultType3,
            ResultPara3,
            ResultType4,
            ResultPara4,
            ResultType5,
            ResultPara5,
            TotalColumn,
        }

        /// <summary>
        /// Lists the trigger kinds read from the ToggleType column. Related kinds share a tens
        /// range: touch triggers are 10–18, mob-death triggers 20–23, hit counters 30–31 and
        /// interaction 40–41.
        /// </summary>
        public enum ToggleTypes
        {
            None = 0,
            PlayerTouch = 10,
            NPCTouch = 11,
            AnyoneTouch = 12,

			PlayerBuffTouch = 13,
			NPCBuffTouch = 14,
			AnyoneBuffTouch = 15,
			PlayerNonBuffTouch = 16,
			NPCNonBuffTouch = 17,
			AnyoneNonBuffTouch = 18,

			//The Players killed the designated MOBs.
			TeamMobDead = 20,
            MobDeadGroupID = 21,
			MobAllDeadGroupID = 22,
			PlayerMobDead = 23,

			PlayerHitCounter = 30,
            TeamHitCounter = 31,

            PlayerInteractive = 40,
            TeamInteractive = 41,

            TimeCounter = 50,
            InteractiveCounter = 60,
        }

        public enum DestroyTypes
        {
            PlayerBase = 0,
            TeamBase = 1,
        }
        
        /// <summary>
        /// Lists the effects a result slot can apply. Each ResultTypeN column is paired with the
        /// ResultParaN column right after it.
        /// </summary>
        public enum ResultTypes
        {
		    //No Results
            None = 0,

            //MOB appear Order
            StartMobOrder = 10,
            EndMobOrder = 11,

            TurnOnGroupID = 15,
            TurnOffGroupID = 16,

            //Gets money
            MoneyPlayer = 20,
            MoneyTeam = 21,
            
            //Gets memory fragment
            MemoryPlayer = 22,
            MemoryTeam = 23,

            //Reward: Item
            RewardPlayer = 30,
            RewardTeam = 31,

            MissionCounterSuccess = 40,
            MissionCounterFail = 41,

            InteractiveOrderActive = 50,
            InteractiveOrderDeactivate = 51,

			ChangeAi = 60,
			HintPlayer = 70,
			HintTeam = 71,

            InterActiveUIOn = 80,
            InterActiveUIOff = 81,
            TeleportToAnchor = 90,

            KillMob = 100,
			KillMobBuGroupID = 105,

			InteractiveCounter110 = 110,
			InteractiveCounter111 = 111,
			InteractiveCounter112 = 112,
			InteractiveCounter113 = 113,
			InteractiveCounter114 = 114,
			InteractiveCounter115 = 115,
			InteractiveCounter116 = 116,
			InteractiveCounter117 = 117,
			InteractiveCounter118 = 118,
			InteractiveCounter119 = 119,


			//Player获得buff 按GroupID，PARA1，资料参考buff结构：BuffGroupID
			BuffPlayer = 120,
			BuffTeam = 121,

			//Player移除buff 按GroupID，PARA1，资料参考buff结构：BuffGroupID
			RemoveBuffPlayer = 130,
            RemoveBuffTeam = 131,
        }

        public int ID { get; set; }
        public int IsActive { get; set; }
        
        public ToggleTypes ToggleType { get; set; }
        public int ToggleID { get; set; }
        public int IsToggleGenOrDes { get; set; } // 觸動物件 : 1 いう 產生 / 0 いう 拆除

        public float DesDelayTime { get; set; } // 物件拆除 -> 延遲時間進入拆除
        public int TogglePara1 { get; set; }
        public int TogglePara2 { get; set; }
        public int ToggleRequireCount { get; set; }
        public int ToggleDestroyCount { get; set; }
        public DestroyTypes ToggleDestroyType { get; set; }
        public int ToggleRate { get; set; }

        public ResultTypes ResultType1 { get; set; }
        public int ResultPara1 { get; set; }
        public ResultTypes ResultType2 { get; set; }
        public int ResultPara2 { get; set; }
        public ResultTypes ResultType3 { get; set; }
        public int ResultPara3 { get; set; }
        public ResultTypes ResultType4 { get; set; }
        public int ResultPara4 { get; set; }
        public ResultTypes ResultType5 { get; set; }
        public int ResultPara5 { get; set; }
        

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            if (streamData == null)
            {
                CommonLogger.Error("[InteractiveOrderSet.FileParser] Stream is Null");
            }

            // Rows are split into TotalColumn fields, so reordering Index also changes which file
            // column each property is read from.
            TxtFileParser.Parse(streamData, 1, UnitParser, (int)Index.TotalColumn);
        }

        protected void UnitParser(string[] data)
        {
            var newData = new InteractiveOrderSet();

            newData.ID = int.Parse(data[(int)Index.ID]);

            // A repeated ID is logged and then thrown out of UnitParser before any other column of
            // that row is parsed.
            if (Data.ContainsKey(newData.ID) == true)
            {
                var msg = "[InteractiveOrderSet.FileParser] interactiveOrder.ID is duplicate. " + "interactiveOrder.ID: " + newData.ID;
                CommonLogger.Error(msg);
                throw new Exception(msg);
            }

            newData.IsActive = int.Parse(data[(int)Index.IsActive]);
            // An enum cast does not check the value, so a number not listed in ToggleTypes is kept
            // unchanged.
            newData.ToggleType = (ToggleTypes)int.Parse(data[(int)Index.ToggleType]);
            newData.ToggleID = int.Parse(data[(int)Index.ToggleID]);
            newData.IsToggleGenOrDes = int.Parse(data[(int)Index.IsToggleGenOrDes]);
            // The column holds the delay scaled by 10000. Dividing by the float 10000.0f keeps the
            // fraction: 15000 becomes 1.5f, whereas an int divisor would give 1.
            newData.DesDelayTime = int.Parse(data[(int)Index.DesDelayTime]) / 10000.0f;
            newData.TogglePara1 = int.Parse(data[(int)Index.TogglePara1]);
            newData.TogglePara2 = int.Parse(data[(int)Index.TogglePara2]);
            newData.ToggleRequireCount = int.Parse(data[(int)Index.ToggleRequireCount]);
            newData.ToggleDestroyCount = int.Parse(data[(int)Index.ToggleDestroyCount]);
            newData.ToggleDestroyType = (DestroyTypes)int.Parse(data[(int)Index.ToggleDestroyType]);
            newData.ToggleRate = int.Parse(data[(int)Index.ToggleRate]);
            // The five result slots are read in a fixed order, each type followed by its
            // parameter. As with ToggleType, unlisted numbers pass through the cast unchanged.
            newData.ResultType1 = (ResultTypes)int.Parse(data[(int)Index.ResultType1]);
            newData.ResultPara1 = int.Parse(data[(int)Index.ResultPara1]);
            newData.ResultType2 = (ResultTypes)int.Parse(data[(int)Index.ResultType2]);
            newData.ResultPara2 = int.Parse(data[(int)Index.ResultPara2]);
            newData.ResultType3 = (ResultTypes)int.Parse(data[(int)Index.ResultType3]);
            newData.ResultPara3 = int.Parse(data[(int)Index.ResultPara3]);
            newData.ResultType4 = (ResultTypes)int.Parse(data[(int)Index.ResultType4]);
            newData.ResultPara4 = int.Parse(data[(int)Index.ResultPara4]);
            newData.ResultType5 = (ResultTypes)int.Parse(data[(int)Index.ResultType5]);
            newData.ResultPara5 = int.Parse(data[(int)Index.ResultPara5]);

            // The row is added only after every column has parsed, so a row whose parsing throws
            // adds nothing.
            Data.Add(newData.ID, newData);
        }


    }
}
