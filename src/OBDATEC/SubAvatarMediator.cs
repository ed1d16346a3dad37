/*
 * Shows only the cell data class for the costume pack bag, where each cell holds a sub-position,
 * an equip position and a grid index that starts at -2.
 */
using UnityEngine;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Protocol;

namespace OBDATEC
{
	public class SubAvatarMediator : BasePlayerInfoMediator<SubAvatarMediator>
	{
		/// <summary>
		///时装打包背包的Cell数据类
		/// </summary>
		public class SubAvatarCellData
		{
			public string SubPos;
			public string EquipPos;
			//背包XY二维坐标中的index值
			public int ItemPos = -2;
		}
	}
}
