/*
 * Interactive order field positions; only InterActive, at 0, is defined.
 */
using OBDATEC.Common;

namespace OBDATEC.Common
{
	public enum InterActiveOrderIndex
	{
		InterActive = 0
	}
}
