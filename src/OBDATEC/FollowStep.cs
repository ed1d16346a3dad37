/*
 * Follow progress in order: DontFollow 0, FollowNow 1, Followed 2.
 */
namespace OBDATEC
{
    public enum FollowStep
	{
		DontFollow,
		FollowNow,
		Followed
	}
}
