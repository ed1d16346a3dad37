using System.Collections;
using UnityEngine;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
	/// <summary>
	/// 儲值點數購買清單表列
	/// </summary>
	public class UIObjKakinItemList : MonoBehaviour
	{
		/// <summary>
		/// 內容物
		/// </summary>
		public InfiniteListPopulator ItemPopulator;

		/// <summary>
		/// 金流資料
		/// </summary>
		private MallTableList _kakinData;

		/// <summary>
		/// 確認按鈕,關閉清單
		/// </summary>
		public void OnComfirmClick()
		{
			// Only hides the list, and _kakinData stays until the next Init.
			this.gameObject.SetActive(false);
		}

		/// <summary>
		/// 初始化內容物清單
		/// </summary>
		/// <param name="kakinData">放置資訊</param>
		public void Init(MallTableList kakinData)
		{
			//若資料不為空
			if (kakinData != null)
			{
				//將傳入資料設置給區域變數
				_kakinData = kakinData;

				//開啟清單
				this.gameObject.SetActive(true);

				//收集內容物道具ID
				ArrayList itemIdList = new ArrayList();
				// Needs an EggTable entry for this ID. A null kakinData skips everything and
				// changes nothing.
				foreach (var item in BaseData<int, EggTable>.Data[_kakinData.ID].ItemList)
				{
					// Item IDs go in the table's enumeration order.
					itemIdList.Add(item.Value.ID);
				}

				//初始化清單
				ItemPopulator.InitTableView(itemIdList);
			}
		}
	}
}
