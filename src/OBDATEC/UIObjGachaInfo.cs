/*
 * Shows the selected item's localized name, quality and the info panel that matches its source
 * type, plus a remove button. While the panel is turned on it listens to mediator events: item
 * selection feeds RefreshInfo, container init clears the view, and the remove reply resets state.
 * RefreshInfo also writes the item back to MainUIMediator.SelectItem, so the panel and the
 * mediator hold the same selection.
 */
using System;
using UnityEngine;

namespace OBDATEC
{
	public class UIObjGachaInfo : UIObject
	{
		public ItemQualityInfo QualityDisplayer;
        
		public BaseItemInfo[] InfoDisplayers;
        
		public UIButton RemoveBtn;
        
		public UILabel NameLabel;
        
		private OBDATEC.Protocol.ItemBase _currentInfo;
        
		private bool _isBusy;
        
		public void RefreshInfo(OBDATEC.Protocol.ItemBase itemInfo)
		{
			this._currentInfo = itemInfo;
			BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem = this._currentInfo;
			if (this._currentInfo != null)
			{
				// The name key is "N" plus the item ID, e.g. ID 5001 reads key "N5001".
				this.NameLabel.text = Localization.Get("N" + this._currentInfo.ItemID);
				this.ActiveInfo(true);
			}
			else
			{
				this.ActiveInfo(false);
			}
			bool matched = false;
			// Every displayer is visited: those whose Type equals the item's SrcType are turned on
			// and all others off. With a null item, all of them turn off.
			for (int i = 0; i < this.InfoDisplayers.Length; i++)
			{
				if (itemInfo != null && this.InfoDisplayers[i].Type == itemInfo.SrcType)
				{
					this.InfoDisplayers[i].TurnOn(itemInfo);
					this.QualityDisplayer.Init(itemInfo.ItemID);
					matched = true;
				}
				else
				{
					this.InfoDisplayers[i].TurnOff();
				}
			}
			// Hides the remove button when no displayer matched, even if ActiveInfo has just shown
			// it.
			if (!matched && this.RemoveBtn != null)
			{
				this.RemoveBtn.gameObject.SetActive(false);
			}
		}
        
		public void OnOwnerInit()
		{
			this.RefreshInfo(null);
		}
        
		public void RemoveItem()
		{
			// Blocks repeat requests; cleared in ReceiveRemoveItem or when the panel is turned off.
			if (!this._isBusy)
			{
				BasePlayerInfoMediator<ContainerMediator>.Instance.SendRemoveItem(this._currentInfo, 0);
				this._isBusy = true;
			}
		}
        
		public void ReceiveRemoveItem()
		{
			this._currentInfo = null;
			BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem = this._currentInfo;
			this.RefreshInfo(null);
			if (this._isBusy)
			{
				this._isBusy = false;
			}
		}
        
		protected override void OnTurnOn()
		{
			this.SetEvents(true);
			this.RefreshInfo(null);
		}
        
		protected override void OnTurnOff()
		{
			// The last selection is handed to the mediator before it is cleared here, so it stays
			// available after the panel closes.
			BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem = this._currentInfo;
			this._currentInfo = null;
			this._isBusy = false;
			this.SetEvents(false);
		}
        
		private void OnDestroy()
		{
			// Unsubscribes in case the object is destroyed while still turned on.
			this.SetEvents(false);
		}
        
		private void ActiveInfo(bool isActive)
		{
			// Nothing is toggled unless all three references are set.
			if (this.NameLabel != null && this.QualityDisplayer != null && this.RemoveBtn != null)
			{
				this.NameLabel.gameObject.SetActive(isActive);
				this.QualityDisplayer.gameObject.SetActive(isActive);
				if (this.RemoveBtn != null)
				{
					this.RemoveBtn.gameObject.SetActive(isActive);
				}
			}
		}
        
		private void SetEvents(bool isConnect)
		{
			if (isConnect)
			{
				BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemBtnSelected += new Action<OBDATEC.Protocol.ItemBase>(this.RefreshInfo);
				BasePlayerInfoMediator<ContainerMediator>.Instance.OnInitCallBack += new Action(this.OnOwnerInit);
				BasePlayerInfoMediator<ContainerMediator>.Instance.RemoveItemCallback += new Action(this.ReceiveRemoveItem);
			}
			else
			{
				// Removing with a new delegate works because delegates compare equal by target and
				// method.
				BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemBtnSelected -= new Action<OBDATEC.Protocol.ItemBase>(this.RefreshInfo);
				BasePlayerInfoMediator<ContainerMediator>.Instance.OnInitCallBack -= new Action(this.OnOwnerInit);
				BasePlayerInfoMediator<ContainerMediator>.Instance.RemoveItemCallback -= new Action(this.ReceiveRemoveItem);
			}
		}
	}
}
