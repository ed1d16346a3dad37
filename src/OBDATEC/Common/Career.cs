/*
 * Two careers, Light = 1 and Dark = 2; zero names neither.
 */
namespace OBDATEC.Common
{
	public enum Career
	{
		Light = 1,
		Dark = 2,
	}
}
