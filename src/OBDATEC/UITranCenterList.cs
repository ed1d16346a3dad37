/*
 * Fills one trader's side of the trade panel from a UITransactionPlayerInfo. It sets mask, lock
 * and lock-window visibility, the name and the money, then passes each listed item and the shared
 * click callback to the cell at the same index.
 */
using UnityEngine;

namespace OBDATEC
{
	public class UITranCenterList : MonoBehaviour
	{
		#region Components
		public GameObject ListMask;
		public GameObject UnLock;
		public GameObject Lock;
		public GameObject LockWindow;

		public UILabel PlayerName;
		public UILabel PlayerMoney;

		public UITranCenterListCell[] ItemCells;
		#endregion
		
		#region Public Method
		public void TurnOn(UITransactionPlayerInfo info, EventDelegate.Callback btnEvent)
		{
			ListMask.SetActive(info.IsOpenListMask);
			Lock.SetActive(info.IsOpenLock);
			LockWindow.SetActive(info.IsOpenLockWindow);
			PlayerName.text = info.Name;
			PlayerMoney.text = info.Money.ToString();

			// The item list must not be longer than ItemCells, and unassigned cells are skipped.
			for (int i = 0; i < info.ItemInfoList.Count; i++)
			{
				if (ItemCells[i])
					ItemCells[i].Init(info.DataType, info.ItemInfoList[i], btnEvent);
			}
		}

		public void TurnOff()
		{

		}
		#endregion
	}
}
