/*
 * Field positions for stage UI records and their background groups. StageUIMainDataParam puts
 * BackgroundGroup n at n + 1, so group 9 is at 10, and it ends at LastParam 13. In the group
 * record the TextureName fields are unevenly spaced (3, 8, 13, 18, 20, 22, 24, 26, 28, 31), so
 * look them up by name. That record's LastParam is 33.
 */
namespace OBDATEC.Common
{
	#region StageUIMainData

	public enum StageUIMainDataParam
	{
		ID,
		BackgroundGroupCount,
		BackgroundGroup1,
		BackgroundGroup2,
		BackgroundGroup3,
		BackgroundGroup4,
		BackgroundGroup5,
		BackgroundGroup6,
		BackgroundGroup7,
		BackgroundGroup8,
		BackgroundGroup9,
		ExpUpIcon,
		ExpUpID,
		LastParam,
	}

	#endregion

	#region StageUIBackgroundGroupData

	public enum StageUIBackgroundGroupDataParam
	{
		ID,
		MaxTextureCount,
		AB_Index,
		TextureName1,
		BaseBaseMaxPOW,
		BaseBasePosX,
		BaseBasePosY,
		BaseBaseDuration,
		TextureName2,
		BaseLaneMaxPOW,
		BaseLanePosX,
		BaseLanePosY,
		BaseLaneDuration,
		TextureName3,
		BaseTopMaxPOW,
		BaseTopPosX,
		BaseTopPosY,
		BaseTopDuration,
		TextureName4,
		BaseBaseOpacity,
		TextureName5,
		BaseLaneOpacity,
		TextureName6,
		BaseTopOpacity,
		TextureName7,
		Atlas,
		TextureName8,
		Dia,
		TextureName9,
		Tri,
		TowerLevel,
		TextureName10,
		TweenInterval,
		LastParam,
	}

	#endregion
}
