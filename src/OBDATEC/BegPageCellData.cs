/*
 * Plain data for one backpack cell, read by BackPackItemBehaviorNew.Init to fill its widgets.
 */
using UnityEngine;
using Zenlebex.Framework.Logging;
using OBDATEC.Protocol;
using OBDATEC.Common;

namespace OBDATEC
{
    public class BegPageCellData
    {
        public string ItemName;
        public string ItemStatus;
        public string ItemIcon;
        public byte ItemType;
        public bool IsOpenNewIcon;
        public bool IsOpenAvailableIcon;
        public bool IsEquipping;
        public int ItemID;
        public int ItemQuality;
        public int ItemContainerPos;
        public int FilterType;
        public int CurrentFilterUIType;
        /// <summary>
        /// Defaults of -1; SetOrderAndQuantity adds 1 to the order, so the default displays as "0".
        /// </summary>
        public int OrderNumber = -1;
        public int ItemQuantity = -1;
        public bool IsSubEquipping;
        public bool IsItemSelectInfoOn;

    }
}
