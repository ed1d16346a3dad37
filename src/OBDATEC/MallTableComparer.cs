/*
 * Orders MallTableList entries ascending by Sort for non-generic sorts. Equal Sort values return
 * 1, so Compare never returns 0.
 */
using System;
using System.Collections;
using OBDATEC.ClientPlugin;

namespace OBDATEC
{
	/// <summary>
	/// 金流資料依Sort排序
	/// </summary>
	public class MallTableComparer : IComparer
	{
		int IComparer.Compare(object x, object y)
		{
			MallTableList left = (MallTableList)x;
			MallTableList right = (MallTableList)y;

			if (left.Sort >= right.Sort)
			{
				return 1;
			}

			return -1;
		}
	}
}
