/*
 * Callback that receives whether to close and returns nothing.
 */
namespace OBDATEC
{
	public delegate void OnReturn(bool isClose);
}
