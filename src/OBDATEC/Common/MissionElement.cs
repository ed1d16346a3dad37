/*
 * Loads the mission element table. Each row becomes one MissionElement keyed by its ID. The last
 * column is split into a list of execute conditions, and StartStandPainting reads a number out of
 * the start UI parameter text.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Zenlebex.Framework.Logging;

namespace OBDATEC.Common
{
    /// <summary>
    /// Mission element table. Columns: ID, Title, Goal, Desc, PromptGOCondition, StartUIShowType,
    /// StartUIShowPara, FinishUIShowCondition, FinishUIShowType, QuestStartVoice, QuestClearVoice,
    /// ExcuteConditions (conditions split by ';', each "value,param,param…").
    /// </summary>
    public class MissionElement : BaseData<int, MissionElement>
    {
        /// <summary>
        /// One execute condition of a mission element: its kind and parameters.
        /// </summary>
        public class ExcuteCondition
        {
            /// <summary>
            /// The first number of a condition cell.
            /// </summary>
            public int Value;
            /// <summary>
            /// The numbers after the first. The array is empty when the cell holds only the first
            /// number.
            /// </summary>
            public int[] Param;
        }

        public int ID { get; private set; }
        public string Title { get; private set; }
        public string Goal { get; private set; }
        public string Desc { get; private set; }
        public int PromptGOCondition { get; private set; }
        public int StartUIShowType { get; private set; }
        public string StartUIShowPara { get; private set; }
        public int FinishUIShowCondition { get; private set; }
        public int FinishUIShowType { get; private set; }
        public string QuestStartVoice { get; private set; }
        public string QuestClearVoice { get; private set; }
        public List<ExcuteCondition> ExcuteConditions { get; private set; }
        /// <summary>
        /// The drama group played as the mission's opening stand painting: StartUIShowPara when it
        /// is a number, else 0 (none).
        /// </summary>
        public int StartStandPainting { get { int id; return int.TryParse(StartUIShowPara, out id) ? id : 0; } }

        /// <summary>
        /// Logs an error when there is no stream, then hands the stream to the shared text parser,
        /// which skips one header row and expects 12 columns.
        /// </summary>
        protected override void FileParser(Stream streamData)
        {
            if (streamData == null)
            {
                CommonLogger.Error("[MissionElement.FileParser] Stream is Null");
            }

            TxtFileParser.Parse(streamData, 1, UnitParser, 12);
        }

        protected void UnitParser(string[] data)
        {
            MissionElement element = new MissionElement();
            element.ID = int.Parse(data[0]);
            element.Title = data[1];
            element.Goal = data[2];
            element.Desc = data[3];
            element.PromptGOCondition = int.Parse(data[4]);
            element.StartUIShowType = int.Parse(data[5]);
            // Kept as text because StartStandPainting only sometimes treats it as a number.
            element.StartUIShowPara = data[6];
            element.FinishUIShowCondition = int.Parse(data[7]);
            element.FinishUIShowType = int.Parse(data[8]);
            element.QuestStartVoice = data[9];
            element.QuestClearVoice = data[10];
            element.ExcuteConditions = new List<ExcuteCondition>();
            // An empty column gives an empty list, because empty pieces are dropped. For example,
            // "3,10,20;7" gives two conditions: Value 3 with Param [10, 20], and Value 7 with an
            // empty Param.
            foreach (string cell in data[11].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Empty pieces are not dropped here, so a cell such as "3,,20" reaches int.Parse
                // with an empty string.
                string[] values = cell.Split(',');
                ExcuteCondition condition = new ExcuteCondition();
                condition.Value = int.Parse(values[0]);
                condition.Param = new int[values.Length - 1];
                for (int i = 1; i < values.Length; i++)
                {
                    condition.Param[i - 1] = int.Parse(values[i]);
                }
                element.ExcuteConditions.Add(condition);
            }
            // A repeated ID replaces the earlier element.
            Data[element.ID] = element;
        }
    }
}
