/*
 * On each turn-on, the item list hands its populator a new empty ArrayList, so the table is built
 * with no rows. OnDestroy runs the base turn-off.
 */
using System.Collections;
using UnityEngine;
using OBDATEC;
using OBDATEC.Protocol;

namespace OBDATEC
{
	public class UIObjGachaList : UIObject
	{
		public InfiniteListPopulator ItemPopulator;
        
		protected override void OnTurnOn()
		{
			base.OnTurnOn();
			this.Refresh();
		}
        
		protected override void OnTurnOff()
		{
			base.OnTurnOff();
		}
        
		private void OnDestroy()
		{
			base.OnTurnOff();
		}
        
		private void Refresh()
		{
			ArrayList arrayList = new ArrayList();
			this.ItemPopulator.InitTableView(arrayList);
		}
	}
}
