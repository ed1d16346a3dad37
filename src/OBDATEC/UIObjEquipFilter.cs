/*
 * Turns the value chosen in an equipment filter popup into an EquipPosType and hands it to
 * MainUIMediator's OnEquipFilterChanged. Listeners such as UIObjItemFilterList04 then rebuild
 * their lists from it.
 */
using UnityEngine;
using OBDATEC;
using OBDATEC.Protocol;
using OBDATEC.Common;
using Zenlebex.Framework.Logging;
using System.Collections.Generic;

namespace OBDATEC
{
    public class UIObjEquipFilter : UIObject
    {
        public UIPopupList PopList;
        /// <summary>
        /// Keys are matched against PopList.value, so they must equal the popup's item values
        /// exactly. A value missing from this map makes the lookup in OnFilterValueChanged throw
        /// KeyNotFoundException.
        /// </summary>
        private static Dictionary<string, EquipPosType> _localizeToFileterType = new Dictionary<string, EquipPosType>()
        {
            { "129", EquipPosType.AllEquip},
            { "239", EquipPosType.AccNeck},          //项链
            { "240", EquipPosType.AccWrist},        //手镯
            { "241", EquipPosType.AccFinger},         //戒指
            { "242", EquipPosType.AccWaist},      //腰带
            { "243", EquipPosType.AccAnkle},         //藤条
        };

        public void OnFilterValueChanged()
        {
            if (PopList != null)
            {
                // Only a localized popup forwards its choice; for any other popup the change is
                // silently ignored.
                if (PopList.isLocalized)
                {
					
                    BasePlayerInfoMediator<MainUIMediator>.Instance.OnEquipFilterChanged(_localizeToFileterType[PopList.value]);
                }
            }
            else
            {
                CommonLogger.Error("[UIObjItemFilter.OnFilterValueChanged] Poplist is null");
            }
        }

        protected override void OnTurnOn()
        {
            base.OnTurnOn();
        }

        protected override void OnTurnOff()
        {
            base.OnTurnOff();
        }


        private void SetEvents(bool isConnected)
        {
            
        }



    }
}
