/*
 * Button handlers for another dialog step: Yes switches the manager to BuyDiamond, No switches to
 * Age4 and Close shuts the manager. Unlike the step that writes Above20Prefs, nothing is stored
 * here.
 */
using UnityEngine;
using Common;
using OBDATEC.Common;
using OBDATEC.ClientPlugin;

namespace OBDATEC
{
    public class UIObjKaKinAgeFlow03:UIObject
    {
        public UIObjKaKinAgeFlow03()
        {
        }
        
        public void Close()
        {
            Manager.Close();   
        }
        
        public void Yes()
        {
			Manager.Change("BuyDiamond");
        }
        
        public void No()
        {
			Manager.Change("Age4");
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
