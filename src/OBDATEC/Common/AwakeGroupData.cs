/*
 * Reads the outer awake table into one AwakeGroupData per career, created the first time that
 * career's row appears. Each row becomes an OutSide AwakeData that is both appended to the
 * career's list and indexed by its vertex ID as text. Load empties Data before parsing, so a
 * reload rebuilds every career from scratch.
 */
using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 覺醒資料: the outer awake tree of each career; columns follow AwakeDataType, one vertex a
    /// row with up to three edges.
    /// </summary>
    public class AwakeGroupData : BaseData<int, AwakeGroupData>
    {
        /// <summary>
        /// The career's vertices in file order.
        /// </summary>
        public List<AwakeData> GenderAwakeList = new List<AwakeData>();
        /// <summary>
        /// The career's vertices by vertex ID as text.
        /// </summary>
        public Dictionary<string, AwakeData> VertexIDToAwakeDataDict = new Dictionary<string, AwakeData>();

        /// <summary>
        /// The level group of a career's vertex, or -1 if there is no such vertex.
        /// </summary>
        public static int GetLevelGroupByVertexID(int career, int vertexID)
        {
            AwakeGroupData group;
            AwakeData vertex;
            // Either miss gives -1: an unknown career, or a vertex ID that is not in that career.
            // The ID is turned into text because the index is keyed by strings.
            if (!Data.TryGetValue(career, out group) || !group.VertexIDToAwakeDataDict.TryGetValue(vertexID.ToString(), out vertex))
            {
                return -1;
            }
            return vertex.VertexGroup;
        }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, (int)AwakeDataType.Count);
        }

        protected void UnitParser(string[] data)
        {
            int career = int.Parse(data[(int)AwakeDataType.CareerGroupKey]);
            AwakeData vertex = new AwakeData();
            vertex.DataType = AwakeData.Type.OutSide;
            vertex.VertexGroup = int.Parse(data[(int)AwakeDataType.LevelGroupKey]);
            vertex.VertexID = int.Parse(data[(int)AwakeDataType.VertexID]);
            vertex.VertexType = int.Parse(data[(int)AwakeDataType.VertexType]);
            vertex.VertexAtlas = data[(int)AwakeDataType.VertexAtlas];
            vertex.VertexIcon = int.Parse(data[(int)AwakeDataType.VertexIcon]);
            vertex.VertexPositionX = float.Parse(data[(int)AwakeDataType.VertexPositionX]);
            vertex.VertexPositionY = float.Parse(data[(int)AwakeDataType.VertexPositionY]);
            // The step is the gap between the first two edge blocks, so with evenly spaced blocks
            // i lands on EdgeType1, EdgeType2 and EdgeType3. Each block is read as type, time,
            // rotation and next vertex, and all three edges are added whatever their values.
            for (int i = (int)AwakeDataType.EdgeType1; i <= (int)AwakeDataType.EdgeType3; i += AwakeDataType.EdgeType2 - AwakeDataType.EdgeType1)
            {
                EdgeData edge = new EdgeData();
                edge.EdgeType = int.Parse(data[i]);
                edge.EdgeTime = float.Parse(data[i + 1]);
                edge.EdgeRotation = float.Parse(data[i + 2]);
                edge.NextVertexID = int.Parse(data[i + 3]);
                vertex.EdgeDataList.Add(edge);
            }
            // The three predecessor columns starting at LastVertex1 are joined with ';' into one
            // string so ParseIDList can read them as a single ID list.
            vertex.LastVertextList = TableColumn.ParseIDList(string.Join(";", data, (int)AwakeDataType.LastVertex1, 3));

            if (!Data.ContainsKey(career))
            {
                Data[career] = new AwakeGroupData();
            }
            // A repeated vertex ID within a career adds a second list entry but replaces the
            // earlier one in the index.
            Data[career].GenderAwakeList.Add(vertex);
            Data[career].VertexIDToAwakeDataDict[vertex.VertexID.ToString()] = vertex;
        }
    }
}
