/*
 * Map group kinds and field positions in three map records; position 1 is unnamed in each.
 */
namespace OBDATEC.Common
{
	public enum MapGroupType
	{
		City = 1,
		Instance = 2,
	}

	public enum MapGroupMainDataIndex
	{
		MapGroupId,
		MapGroupType = 2,
	}

	public enum MapDifficultDataIndex
	{
		MapGroupId,
		MapRandomSetID = 2
	}

	public enum MapSceneDataIndex
	{
		MapId,
		SceneId = 2,
	}
}
