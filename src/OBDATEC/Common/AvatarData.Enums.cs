/*
 * Field indexes 0–10 for avatar link data, and avatar body positions ending with Count = 7.
 */
namespace OBDATEC.Common
{
	public enum AvatarLinkDataType
	{
		ModelID,
		HairID,
		PositionX,
		PositionY,
		PositionZ,
		RotationX,
		RotationY,
		RotationZ,
		ScaleX,
		ScaleY,
		ScaleZ,
	}

	public enum AvatarPosType
	{
		Hair,
		Head,
		BodyUpper,
		BodyLower,
		Waist,
		Back,
		Weapon,
		Count,
	}
}
