/*
 * Keeps named timed actions sorted by due time and runs the ones that are due each time
 * CheckDataAndCall is polled. Adding an entry whose name already exists replaces it: IsAlreadyHas
 * removes the old entry and re-enters AddNewData with the new one, so each name appears at most
 * once. Every add re-sorts the list, which lets CheckDataAndCall stop at the first entry that is
 * not yet due.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OBDATEC
{
    public class CalandarPerformanceMediator : BasePlayerInfoMediator<CalandarPerformanceMediator>
    {
		private List<KeyValuePair<string, KeyValuePair<DateTime, Action>>> _dataList = new List<KeyValuePair<string, KeyValuePair<DateTime, Action>>>();

		public CalandarPerformanceMediator()
		{
		}

		public List<KeyValuePair<string, KeyValuePair<DateTime, Action>>> DataList
		{
			get
			{
				return this._dataList;
			}
		}

		public void AddNewData(KeyValuePair<string, KeyValuePair<DateTime, Action>> data)
		{
			if (this.IsAlreadyHas(data))
			{
				return;
			}
			this._dataList.Add(data);
			// Sorts by DateTime in ascending order; List.Sort is not stable, so entries with equal
			// times may come out in either order.
			this._dataList.Sort(new Comparison<KeyValuePair<string, KeyValuePair<DateTime, Action>>>((KeyValuePair<string, KeyValuePair<DateTime, Action>> x, KeyValuePair<string, KeyValuePair<DateTime, Action>> y) => {
				if (x.Value.Key > y.Value.Key)
				{
					return 1;
				}
				if (x.Value.Key < y.Value.Key)
				{
					return -1;
				}
				return 0;
			}));
		}

        public void AddNewData(string actionName, DateTime actTime, Action action)
        {
            KeyValuePair<DateTime, Action> timedAction = new KeyValuePair<DateTime, Action>(actTime, action);
            KeyValuePair<string, KeyValuePair<DateTime, Action>> data = new KeyValuePair<string, KeyValuePair<DateTime, Action>>(actionName, timedAction);
            this.AddNewData(data);
        }

		public void CheckDataAndCall()
		{
			if (this._dataList.Count <= 0)
			{
				return;
			}
			for (int i = 0; i < this._dataList.Count; i++)
			{
				// The list is sorted, so once one entry lies in the future every later entry does
				// too.
				if (this._dataList[i].Value.Key > DateTime.Now)
				{
					break;
				}
				// Each due entry is removed before it is invoked, so entries its action adds are checked in order.
				Action action = this._dataList[i].Value.Value;
				this._dataList.RemoveAt(i);
				// Steps back so the entry that moved into slot i after the removal is checked
				// next.
				i--;
				action();
			}
		}

		/// <summary>
		/// Matches on the name with string equality. On a match it removes that entry and calls
		/// AddNewData again; that inner call finds no match, then inserts and sorts. Returning true
		/// makes the outer AddNewData skip its own add.
		/// </summary>
		private bool IsAlreadyHas(KeyValuePair<string, KeyValuePair<DateTime, Action>> data)
		{
            int foundIndex = -1;
			for (int i = 0; i < this._dataList.Count; i++)
			{
				if (this._dataList[i].Key == data.Key)
				{
					foundIndex = i;
					break;
				}
			}
			if (foundIndex >= 0)
			{
				this._dataList.RemoveAt(foundIndex);
				this.AddNewData(data);
				return true;
			}
			return false;
		}
    }
}
