/*
 * Loads avatar link rows from a text table and groups them by model ID. Each row becomes an
 * AvatarLinkData holding a hair ID and a position, rotation and scale. Rows that share a model ID
 * collect in one AvatarLinkGroupData, stored under that ID in the inherited Data dictionary.
 */
using System.Collections.Generic;
using System.IO;
using Zenlebex.Framework.SyncEntityFramework;

namespace OBDATEC.Common
{
	public class AvatarLinkData
	{
		public int ModelID;
		public int HairID;
		public float PositionX;
		public float PositionY;
		public float PositionZ;
		public float RotationX;
		public float RotationY;
		public float RotationZ;
		public float ScaleX;
		public float ScaleY;
		public float ScaleZ;

	}

	public class AvatarLinkGroupData : BaseData<int,AvatarLinkGroupData>
	{
		public List<AvatarLinkData> AvatarLinkDataList
		{
			get
			{
				return _avatarLinkDataList;
			}
		}
		protected override void FileParser(Stream data)
		{
			if (null == data)
			{
				Zenlebex.Framework.Logging.CommonLogger.Error("[AvatarLinkData.FileParser] Stream is Null");
			}
			// Each row must supply 11 columns, read in order as model ID, hair ID, then three
			// position floats, three rotation floats and three scale floats.
			TxtFileParser.Parse(data, 1, UnitParser, 11, false);
		}
		protected void UnitParser(string[] data)
		{
			int index = 0;
			int modelID = int.Parse(data[index++]);

			var unit = new AvatarLinkData();

			unit.ModelID = int.Parse(data[0]);
			unit.HairID = int.Parse(data[1]);
			unit.PositionX = float.Parse(data[2]);
			unit.PositionY = float.Parse(data[3]);
			unit.PositionZ = float.Parse(data[4]);

			unit.RotationX = float.Parse(data[5]);
			unit.RotationY = float.Parse(data[6]);
			unit.RotationZ = float.Parse(data[7]);

			unit.ScaleX = float.Parse(data[8]);
			unit.ScaleY = float.Parse(data[9]);
			unit.ScaleZ = float.Parse(data[10]);

			AvatarLinkGroupData avatarLinkGroupData;
			
			// A repeated model ID appends to the existing group, so three rows with model 5 give
			// one group holding three entries in file order.
			if(Data.ContainsKey(modelID))
			{
				avatarLinkGroupData = Data[modelID];
				
			}
			else
			{
				avatarLinkGroupData = new AvatarLinkGroupData();
				Data.Add(modelID,avatarLinkGroupData);
			}
			avatarLinkGroupData._avatarLinkDataList.Add(unit);
			
		}

      private List<AvatarLinkData> _avatarLinkDataList = new List<AvatarLinkData>();
	}
}
