/*
 * A dialog step whose only action, OnClose, shuts the manager; turn-on and turn-off just defer to
 * UIObject.
 */
using UnityEngine;
using Common;
using OBDATEC.Common;
using OBDATEC.ClientPlugin;

namespace OBDATEC
{
    public class UIObjKaKinAgeFlow04:UIObject
    {
        public UIObjKaKinAgeFlow04()
        {
        }
		
		public void OnClose()
		{
			Manager.Close();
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
