/*
 * Parses the enchant table into EnchantData rows and indexes them by ID in the static GroupData,
 * where several rows, such as different SubIDs, can share one ID. FileParser clears GroupData
 * before parsing, so a reload does not duplicate entries. UnitParser then reads fixed columns
 * through the Index enum, plus one value per level.
 */
using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
	public class EnchantData : BaseData<int, EnchantData>
	{
		public static int LVNUM = 10;
		public static Dictionary<int, List<EnchantData>> GroupData = new Dictionary<int, List<EnchantData>>();
		public enum Index
		{
			ID = 0,
			SubID,		//子ID，暂只强化使用
			Name,
			Desc,
			Rare,   		//罕见度
			EnchantType,	//英灵主属性类型
			EnchantArg1,		//参数1
			EnchantArg2,		//参数2
			BaseValue,		//手动属性值
			AtlasName,	//图片资源名
			EnchantIndex = 10,	//英灵属性组列第几列
			EnchantCount = 10,	//英灵属性组列数
			EnchantParam = 1,	//英灵属性组参数列数
			BackupIndex = 20,	//备份属性组列索引
			BackupCount = 10,	//备份属性组列数
			BackupParam = 1,		//备份属性组参数列数
			/// <summary>
			/// Evaluates to 10 + 10*1 + 10*1 = 30, the column count passed to the parser. Several
			/// members share values (EnchantIndex and EnchantCount are both 10), so Index members
			/// act as column positions and counts, not distinct names.
			/// </summary>
			TotalColumn = EnchantIndex + EnchantCount*EnchantParam + BackupCount*BackupParam,
		}
		public int ID { get; private set; }
		public int SubID { get; private set; }
		public string Name { get; private set; }
		public string Desc { get; private set; }
		public int Rare { get; private set; }		//罕见度
		public int EnchantType { get; private set; }		//英灵主属性类型
		public string EnchantArg1 { get; private set; }	//参数1
		public string EnchantArg2 { get; private set; }	//参数2
		public float BaseValue { get; private set; }	// 手动属性值
		public string AtlasName { get; private set; }	//图片资源名
		public List<float> EnchantVal { get; private set; }	//绝对值(整数)/万分比(小数)
		protected override void FileParser(Stream streamData)
		{
			if (null == streamData)
			{
				Zenlebex.Framework.Logging.CommonLogger.Error("[EnchantData.FileParser] Stream is Null");
			}

			GroupData.Clear();
			TxtFileParser.Parse(streamData, 1, UnitParser, (int)Index.TotalColumn, false);
		}
		protected void UnitParser(string[] data)
		{
			var unit = new EnchantData();

			unit.ID       = int.Parse(data[(int)Index.ID]);
			unit.SubID	  = int.Parse(data[(int)Index.SubID]);
			unit.Name     = data[(int)Index.Name];
			unit.Desc     = data[(int)Index.Desc];
			unit.Rare     = int.Parse(data[(int)Index.Rare]);
			unit.EnchantType = int.Parse(data[(int)Index.EnchantType]);
			unit.EnchantArg1 = data[(int)Index.EnchantArg1];
			unit.EnchantArg2 = data[(int)Index.EnchantArg2];
			unit.BaseValue = float.Parse(data[(int)Index.BaseValue]);
			unit.AtlasName = data[(int)Index.AtlasName];

			unit.EnchantVal = new List<float>();
			// Reads LVNUM level values from consecutive columns starting at EnchantIndex, so level
			// i=3 comes from column 13. Raising LVNUM above 10 would read into the backup columns
			// from 20 onward.
			for (int i = 0; i < LVNUM; i++)
			{
				int column = (int)Index.EnchantIndex + i;
				unit.EnchantVal.Add(float.Parse(data[column]));
			}

			// Rows keep file order within each ID's list.
			if(false == GroupData.ContainsKey(unit.ID))
			{
				GroupData[unit.ID] = new List<EnchantData>();
			}
			GroupData[unit.ID].Add(unit);
		}
	}
}
