/*
 * Callback that receives a boolean result and returns nothing.
 */
namespace OBDATEC
{
	public delegate void OnClickEvt(bool result);
}
