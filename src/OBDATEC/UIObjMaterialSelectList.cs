/*
 * Shows MainUIMediator.MaterialItemList and lets a button selection toggle entries in it. Picking
 * an item that is already listed removes it, along with the count at the same index. A new equip
 * is added with count 1 unless it is worn, in which case a message is sent instead. Any other new
 * item is appended and StrengBottomSC.OnSelectCount is called in place of Refresh. Each Refresh
 * rebuilds the view and re-initialises the experience and money displays.
 */
using System.Collections;
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;
using Zenlebex.Framework.Logging;

namespace OBDATEC
{
    public class UIObjMaterialSelectList : UIObject
    {
        public InfiniteListPopulator ItemPopulator;
        public ItemLevelUpExpInfo LevelUpExpDisplayer;
        public ItemLevelUpMoneyInfo LevelUpMoneyDisplayer;
        public UIObjStrengBottom StrengBottomSC;

        protected override void OnTurnOn()
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemBtnSelected += OnItemSelect;
            Refresh();
        }

        protected override void OnTurnOff()
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemBtnSelected -= OnItemSelect;
        }

        private void OnDestroy()
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemBtnSelected -= OnItemSelect;
        }

        private void OnItemSelect(ItemBase item)
        {
            bool isContainer = false;
            for (int i = 0; i < BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList.Count; i++)
            {
                // The count is removed at the same index, which relies on both lists staying
                // aligned.
                if (item == BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList[i])
                {
                    BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList.RemoveAt(i);
                    BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialCountList.RemoveAt(i);
                    isContainer = true;
                    Refresh();
                    break;
                }
            }
            if (!isContainer)
            {
                Equip equip = item as Equip;
                if (equip != null)
                {
                    // Any entry in EquipingPos marks the equip as worn, and a worn equip is not
                    // added.
                    if (equip.EquipingPos.Count > 0)
                    {
                        MessageManager.Instance.SendMessage("665");//提示已装备无法选中
                    }
                    else
                    {
                        BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList.Add(item);
                        BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialCountList.Add(1);
                        Refresh();
                    }
                }
                else
                {
                    BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList.Add(item);
                    StrengBottomSC.OnSelectCount();
                }


            }
        }

        private void Refresh()
        {
            ArrayList data = new ArrayList();
            for (int i = 0; i < BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList.Count; i++)
            {
                data.Add(BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList[i]);
            }
            ItemPopulator.InitTableView(data);

            // A missing displayer is logged and skipped, after the list view has already been
            // rebuilt.
            if (LevelUpExpDisplayer != null)
            {
                LevelUpExpDisplayer.Init();
            }
            else
            {
                CommonLogger.Error("LevelUpExpDisplayer is null");
            }

            if (LevelUpMoneyDisplayer != null)
            {
                LevelUpMoneyDisplayer.Init();
            }
            else
            {
                CommonLogger.Error("LevelUpMoneyDisplayer is null");
            }
        }
    }
}
