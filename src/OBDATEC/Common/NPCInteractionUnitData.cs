/*
 * Loads the NPC interaction table. Each row becomes one entry keyed by its first column. It holds
 * the trigger settings and a list of result sets parsed from one packed column.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// NPC互動資料: which model reacts, when, and the results it shows.
    /// </summary>
    public class NPCInteractionUnitData : BaseData<int, NPCInteractionUnitData>
    {
        /// <summary>
        /// How a trigger fires, going by its names: when the activator comes within range, or when
        /// it leaves range.
        /// </summary>
        public enum TrigerMethodType
        {
            InRange = 1,
            OutRange = 2,
        }

        public enum InteractionResultType
        {
            SetAnimator = 1,
            Triger = 2,
        }

        /// <summary>
        /// Set to false, set to true, or set to the opposite of the current value.
        /// </summary>
        public enum InteractionParaDType
        {
            False = 0,
            True = 1,
            SetOppositeValue = 2,
        }

        /// <summary>
        /// One result: ParaA is the mob (MobMainData ID) whose model part is driven, ParaB and ParaC build the animator parameter.
        /// </summary>
        public class InteractionResultSet
        {
            public InteractionResultType Result;
            public int ParaA;
            public string ParaB;
            public int ParaC;
            public InteractionParaDType ParaD;
        }

        public int TrigerTargetID { get; private set; }
        public int TrigerSceneID { get; private set; }
        /// <summary>
        /// Any nonzero value counts as on.
        /// </summary>
        public bool InitOnOff { get; private set; }
        public TrigerMethodType TrigerMethod { get; private set; }
        public int TrigerActivaterID { get; private set; }
        public float TrigerActivateRange { get; private set; }
        public int TrigerStartCount { get; private set; }
        public int TrigerTimeCount { get; private set; }
        /// <summary>
        /// The results column holds sets split by ';', each "Result,ParaA,ParaB,ParaC,ParaD".
        /// </summary>
        public List<InteractionResultSet> ResultSet { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            // Expects 13 columns. The parse reads columns 0 to 9.
            TxtFileParser.Parse(streamData, 1, UnitParser, 13);
        }

        protected void UnitParser(string[] data)
        {
            NPCInteractionUnitData newData = new NPCInteractionUnitData();
            newData.TrigerTargetID = int.Parse(data[1]);
            newData.TrigerSceneID = int.Parse(data[2]);
            newData.InitOnOff = int.Parse(data[3]) != 0;
            // The cast does not check the number, so a value outside the enum is kept as is.
            newData.TrigerMethod = (TrigerMethodType)int.Parse(data[4]);
            newData.TrigerActivaterID = int.Parse(data[5]);
            newData.TrigerActivateRange = float.Parse(data[6]);
            newData.TrigerStartCount = int.Parse(data[7]);
            newData.TrigerTimeCount = int.Parse(data[8]);
            newData.ResultSet = new List<InteractionResultSet>();
            // An empty results column gives an empty list. For example, "1,5,Open,0,2" gives
            // SetAnimator, ParaA 5, ParaB "Open", ParaC 0 and ParaD SetOppositeValue.
            foreach (string set in data[9].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Each set needs at least five fields, because indexes 0 to 4 are read. Empty
                // fields are not dropped.
                string[] p = set.Split(',');
                InteractionResultSet result = new InteractionResultSet();
                result.Result = (InteractionResultType)int.Parse(p[0]);
                result.ParaA = int.Parse(p[1]);
                result.ParaB = p[2];
                result.ParaC = int.Parse(p[3]);
                result.ParaD = (InteractionParaDType)int.Parse(p[4]);
                newData.ResultSet.Add(result);
            }
            // A repeated key replaces the earlier row.
            Data[int.Parse(data[0])] = newData;
        }
    }
}
