/*
 * Field indexes for two awakening record layouts, each ending in Count. Both hold three repeated
 * groups. AwakeDataType puts edge group n at 9 + 4(n − 1), so EdgeType2 is 13. AwakeUpgradeType
 * puts line group n at 11 + 6(n − 1), so LineType3 is 23.
 */
namespace OBDATEC.Common
{
	public enum AwakeDataType
	{
		CareerGroupKey,
		LevelGroupKey,
		AwakeLevelUp,
		VertexID,
		VertexType,
		VertexAtlas,
		VertexIcon,
		VertexPositionX,
		VertexPositionY,
		EdgeType1,
		EdgeTime1,
		EdgeRotation1,
		NextVertexID1,
		EdgeType2,
		EdgeTime2,
		EdgeRotation2,
		NextVertexID2,
		EdgeType3,
		EdgeTime3,
		EdgeRotation3,
		NextVertexID3,
		LastVertex1,
		LastVertex2,
		LastVertex3,
		Count,
	}

	/// <summary>
	/// Vertex fields are ordered differently from AwakeDataType (VertexType is 5 here and 4 there),
	/// so indexes can't be shared between the two; ConsumptionType1 is 29 and Count is 38.
	/// </summary>
	public enum AwakeUpgradeType
	{
		CareerGroup,
		UpgradeGroup,
		UID,
		VertexX,
		VertexY,
		VertexType,
		VertexAtlas,
		VertexIcon,
		UpgradeProperty,
		PropertyValue1,
		PropertyValue2,
		LineType1,
		LineRotation1,
		LinePosX1,
		LinePosY1,
		IsOpenInverse1,
		NextVertex1,
		LineType2,
		LineRotation2,
		LinePosX2,
		LinePosY2,
		IsOpenInverse2,
		NextVertex2,
		LineType3,
		LineRotation3,
		LinePosX3,
		LinePosY3,
		IsOpenInverse3,
		NextVertex3,
		ConsumptionType1,
		ConsumptionValue1,
		ConsumptionType2,
		ConsumptionValue2,
		ConsumptionType3,
		ConsumptionValue3,
		LastVertex1,
		LastVertex2,
		LastVertex3,
		Count,
	}
}
