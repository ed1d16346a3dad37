/*
 * Field positions in a gacha play record: machine ID, star rank and probability, then nine pairs
 * of animation state and time. State n sits at 3 + 2n with its time after it, so AnimationState05
 * is at 13 and its time at 14. The count is 21.
 */
namespace OBDATEC.Common
{
	public enum GachaPlayDataType
	{
		GachaMachineID		= 0,
		StarRank			= 1,
		HappenProbability	= 2,
		AnimationState00	= 3,
		AnimationState00Time = 4,
		AnimationState01	= 5,
		AnimationState01Time = 6,
		AnimationState02	= 7,
		AnimationState02Time = 8,
		AnimationState03	= 9,
		AnimationState03Time = 10,
		AnimationState04	= 11,
		AnimationState04Time = 12,
		AnimationState05	= 13,
		AnimationState05Time = 14,
		AnimationState06	= 15,
		AnimationState06Time = 16,
		AnimationState07	= 17,
		AnimationState07Time = 18,
		AnimationState08	= 19,
		AnimationState08Time = 20,
		GachaPlayDataCount,
	}
}
