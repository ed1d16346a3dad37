using Common;
using System.Collections;
using OBDATEC.Common;
using System.Collections.Generic;

namespace OBDATEC
{
	/// <summary>
	/// Orders GoogleSkuInfo items by ascending DiamondTable SortIndex, looked up by productId;
	/// products missing from the table go last.
	/// </summary>
	public class KaKinDiamondListComparer : IComparer
	{
		#region IComparer implementation
		int IComparer.Compare (object x, object y)
		{
			GoogleSkuInfo gameData1 = (GoogleSkuInfo)x;
			GoogleSkuInfo gameData2 = (GoogleSkuInfo)y;
			
			float index1 = BaseData<string, DiamondTable>.Data.ContainsKey(gameData1.productId) ? BaseData<string, DiamondTable>.Data[gameData1.productId].SortIndex : float.MaxValue;
			float index2 = BaseData<string, DiamondTable>.Data.ContainsKey(gameData2.productId) ? BaseData<string, DiamondTable>.Data[gameData2.productId].SortIndex : float.MaxValue;
			
			// Equal indexes also return 1; this method never returns 0.
			if (index1 >= index2)
			{
				return 1;
			}
			
			return -1;
		}
		#endregion
	}
}
