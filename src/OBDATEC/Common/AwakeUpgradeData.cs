/*
 * Reads the inner awake table into one AwakeUpgradeData per career, where every row becomes an
 * InSide AwakeInsideData. Each vertex is filed up to three ways: into the inner tree of the outer
 * vertex named by its UpgradeGroup, into a flat index keyed by group and UID text, and under a
 * skill group when its first parameter names a loaded skill. Load empties Data first, so a reload
 * rebuilds every career.
 */
using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 覺醒升級資料: the inner awake trees of each career, one per outer vertex (UpgradeGroup);
    /// columns follow AwakeUpgradeType, one vertex a row with up to three edges.
    /// </summary>
    public class AwakeUpgradeData : BaseData<int, AwakeUpgradeData>
    {
        /// <summary>
        /// The vertices of one inner tree, in file order.
        /// </summary>
        public class InsideDataGroup
        {
            public List<AwakeData> AwakeInsideDataList = new List<AwakeData>();
        }

        /// <summary>
        /// Inner trees by the outer vertex they open from.
        /// </summary>
        public Dictionary<int, InsideDataGroup> OutSideVertexKeyToInsideDataGroupDict = new Dictionary<int, InsideDataGroup>();
        /// <summary>
        /// Inner vertices by group and UID as text, e.g. "3" + "12".
        /// </summary>
        public Dictionary<string, AwakeData> GroupPlusUIDToAwakeDataDict = new Dictionary<string, AwakeData>();
        /// <summary>
        /// The inner vertices that teach a skill (UpgradeParam1 a SkillMainData ID), by its skill
        /// group; SkillMainData must be loaded first.
        /// </summary>
        public Dictionary<int, List<AwakeData>> SkillGroupIDToSkillListDict = new Dictionary<int, List<AwakeData>>();

        /// <summary>
        /// How many vertices the inner tree of an outer vertex has; 0 if there is none.
        /// </summary>
        public static int GetInsidePointTotalCount(int career, int outSideVertexKey)
        {
            AwakeUpgradeData upgrade;
            InsideDataGroup group;
            if (!Data.TryGetValue(career, out upgrade) || !upgrade.OutSideVertexKeyToInsideDataGroupDict.TryGetValue(outSideVertexKey, out group))
            {
                // An unknown career and a career with no inner tree for that outer vertex both
                // give 0.
                return 0;
            }
            return group.AwakeInsideDataList.Count;
        }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, (int)AwakeUpgradeType.Count);
        }

        protected void UnitParser(string[] data)
        {
            int career = int.Parse(data[(int)AwakeUpgradeType.CareerGroup]);
            AwakeInsideData vertex = new AwakeInsideData();
            vertex.DataType = AwakeData.Type.InSide;
            // UpgradeGroup is stored as VertexGroup and is the outer vertex key that the inner
            // tree hangs from.
            vertex.VertexGroup = int.Parse(data[(int)AwakeUpgradeType.UpgradeGroup]);
            vertex.VertexID = int.Parse(data[(int)AwakeUpgradeType.UID]);
            vertex.VertexPositionX = float.Parse(data[(int)AwakeUpgradeType.VertexX]);
            vertex.VertexPositionY = float.Parse(data[(int)AwakeUpgradeType.VertexY]);
            vertex.VertexType = int.Parse(data[(int)AwakeUpgradeType.VertexType]);
            vertex.VertexAtlas = data[(int)AwakeUpgradeType.VertexAtlas];
            vertex.VertexIcon = int.Parse(data[(int)AwakeUpgradeType.VertexIcon]);
            vertex.UpgradeProperty = int.Parse(data[(int)AwakeUpgradeType.UpgradeProperty]);
            // UpgradeParam1 is kept as text, and only the skill index below tries to read it as a
            // number.
            vertex.UpgradeParam1 = data[(int)AwakeUpgradeType.PropertyValue1];
            vertex.UpgradeParam2 = int.Parse(data[(int)AwakeUpgradeType.PropertyValue2]);
            // Inner edges are six-column blocks (type, rotation, position X and Y, inverse-fill
            // flag, next vertex), stepped by the gap between LineType1 and LineType2. All three
            // edges are always added.
            for (int i = (int)AwakeUpgradeType.LineType1; i <= (int)AwakeUpgradeType.LineType3; i += AwakeUpgradeType.LineType2 - AwakeUpgradeType.LineType1)
            {
                EdgeData edge = new EdgeData();
                edge.EdgeType = int.Parse(data[i]);
                edge.EdgeRotation = float.Parse(data[i + 1]);
                edge.PosX = float.Parse(data[i + 2]);
                edge.PosY = float.Parse(data[i + 3]);
                edge.IsOpenFillInverse = int.Parse(data[i + 4]);
                edge.NextVertexID = int.Parse(data[i + 5]);
                vertex.EdgeDataList.Add(edge);
            }
            // Consumption columns come as type/value pairs, hence the step of 2. A pair whose type
            // is 0 is skipped rather than ending the loop, so a later pair still counts; for
            // example, types 1, 0, 3 give a two-entry ConsumeList.
            for (int i = (int)AwakeUpgradeType.ConsumptionType1; i <= (int)AwakeUpgradeType.ConsumptionType3; i += 2)
            {
                int consumeType = int.Parse(data[i]);
                if (consumeType != 0)
                {
                    vertex.ConsumeList.Add(new AwakeInsideConsumeData { ConsumeType = consumeType, ConsumeValue = int.Parse(data[i + 1]) });
                }
            }
            vertex.LastVertextList = TableColumn.ParseIDList(string.Join(";", data, (int)AwakeUpgradeType.LastVertex1, 3));

            if (!Data.ContainsKey(career))
            {
                Data[career] = new AwakeUpgradeData();
            }
            AwakeUpgradeData upgrade = Data[career];
            // The inner tree for an outer vertex is created by its first row, so every group in
            // the dictionary holds at least one vertex.
            if (!upgrade.OutSideVertexKeyToInsideDataGroupDict.ContainsKey(vertex.VertexGroup))
            {
                upgrade.OutSideVertexKeyToInsideDataGroupDict[vertex.VertexGroup] = new InsideDataGroup();
            }
            upgrade.OutSideVertexKeyToInsideDataGroupDict[vertex.VertexGroup].AwakeInsideDataList.Add(vertex);
            // The key is the two numbers' text run together, so group 3 and UID 12 give "312". A
            // later row with the same key replaces the earlier entry.
            upgrade.GroupPlusUIDToAwakeDataDict[vertex.VertexGroup.ToString() + vertex.VertexID.ToString()] = vertex;

            int skillID;
            SkillMainData skill;
            // A vertex is indexed by skill group only when UpgradeParam1 parses as an int and that
            // ID is already in SkillMainData. Any other vertex is left out of this index but is
            // still in the tree and the flat index.
            if (int.TryParse(vertex.UpgradeParam1, out skillID) && BaseData<int, SkillMainData>.Data.TryGetValue(skillID, out skill))
            {
                if (!upgrade.SkillGroupIDToSkillListDict.ContainsKey(skill.GroupID))
                {
                    upgrade.SkillGroupIDToSkillListDict[skill.GroupID] = new List<AwakeData>();
                }
                upgrade.SkillGroupIDToSkillListDict[skill.GroupID].Add(vertex);
            }
        }
    }
}
