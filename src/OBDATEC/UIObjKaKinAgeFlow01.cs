/*
 * One step of an age flow: OnClick20 and OnClick19 switch to "Age2" or "Age3". OnTurnOn jumps
 * straight to "BuyDiamond" when the player is already recorded as above 20.
 */
using UnityEngine;

namespace OBDATEC
{
	public class UIObjKaKinAgeFlow01 : UIObject
	{
		public UIToggle Toggle;
        
		private bool _isAlreadyAbove20;
        
		public void Close()
		{
			Manager.Close();
		}
        
		public void OnClick20()
		{
			if (this.Toggle.value)
			{
				// A checked toggle stores 1 and an unchecked one stores 0 before the flow moves
				// on.
				BasePlayerInfoMediator<MainUIMediator>.Instance.StrengNeedMoney = 1;
			}
			else
			{
				BasePlayerInfoMediator<MainUIMediator>.Instance.StrengNeedMoney = 0;
			}
			Manager.Change("Age2");
		}
        
		public void OnClick19()
		{
			Manager.Change("Age3");
		}
        
		protected override void OnTurnOn()
		{
			this._isAlreadyAbove20 = (PlayerPrefsAdapter.GetInt(BasePlayerInfoMediator<MainUIMediator>.Instance.Above20Prefs, 0) > 0);
			// Owner info, when present, overrides the stored preference, and the preference is
			// rewritten to 1 or 0 to match it.
			if (BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo != null)
			{
				this._isAlreadyAbove20 = BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.Above20;
				PlayerPrefsAdapter.SetInt(BasePlayerInfoMediator<MainUIMediator>.Instance.Above20Prefs, 0);
				if (BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.Above20)
				{
					PlayerPrefsAdapter.SetInt(BasePlayerInfoMediator<MainUIMediator>.Instance.Above20Prefs, 1);
					Manager.Change("BuyDiamond");
				}
			}
			else if (this._isAlreadyAbove20)
			{
				Manager.Change("BuyDiamond");
			}
			// These lines run even after a Change above, resetting the toggle to checked and
			// StrengNeedMoney to 0.
			base.OnTurnOn();
			this.Toggle.value = true;
			BasePlayerInfoMediator<MainUIMediator>.Instance.StrengNeedMoney = 0;
		}
        
		protected override void OnTurnOff()
		{
			base.OnTurnOff();
		}
	}
}
