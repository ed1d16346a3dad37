/*
 * Button handlers for one step of a multi-view dialog run by Manager. Yes switches to the
 * BuyDiamond view and records the answer under the Above20Prefs key in player prefs. No switches
 * to the Age1 view, and Close shuts the manager.
 */
using UnityEngine;
using Common;
using OBDATEC.Common;
using OBDATEC.ClientPlugin;

namespace OBDATEC
{
    public class UIObjKaKinAgeFlow02:UIObject
    {
        public UIObjKaKinAgeFlow02()
        {
        }
        
        public void Close()
        {
            Manager.Close();   
        }
        
        public void Yes()
        {
			Manager.Change("BuyDiamond");
			
			// The flag is cleared before the view has its answer, so it stays 0 unless
			// StrengNeedMoney equals 1. When an owner exists, that case also sets Above20 on the
			// owner and sends the Above20 RPC.
			PlayerPrefsAdapter.SetInt(BasePlayerInfoMediator<MainUIMediator>.Instance.Above20Prefs, 0);
			
			if(BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo != null && 
            		BasePlayerInfoMediator<MainUIMediator>.Instance.StrengNeedMoney == 1)
			{
				BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.Above20 = true;
				BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.SendRPC( (byte)OBDATEC.Protocol.EntityBase.PlayerInfoRPC.Above20 );
				
				PlayerPrefsAdapter.SetInt(BasePlayerInfoMediator<MainUIMediator>.Instance.Above20Prefs, 1);
			}
			else if(BasePlayerInfoMediator<MainUIMediator>.Instance.StrengNeedMoney == 1)
			{
				PlayerPrefsAdapter.SetInt(BasePlayerInfoMediator<MainUIMediator>.Instance.Above20Prefs, 1);
			}
        }
        
        public void No()
        {
			Manager.Change("Age1");
        }
        
        protected override void OnTurnOn()
        {
            base.OnTurnOn();
        }
        
        protected override void OnTurnOff()
        {
            base.OnTurnOff();
        }
    }

}
