/*
 * Shows one material row in the manufacture panel: its name, a held/needed count colored by
 * whether enough is held, and the material icon. Rows listen to a mediator event while enabled, so
 * a click on any material cell lights the toggle only on the row whose index matches.
 */
using System.Collections.Generic;
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
    public class UIManufactureMaterialInfo : MonoBehaviour
    {
        public UILabel ItemName;

        public UILabel ItemStack;

        public UISprite ItemIcon;

        public GameObject ItemToggle;

        /// <summary>
        /// Index compared against clicked cell indexes to decide which row shows its toggle.
        /// </summary>
        private int _curCellIndex;

        public void Init(int cellIndex, int itemID, int backPackNum, int needStack)
        {
            _curCellIndex = cellIndex;
            // An itemID of -1 hides the row, though the labels below are still written.
            base.gameObject.SetActive((itemID == -1) ? false : true);
            ItemName.text = Localization.Get("N" + itemID);
            ItemStack.text = backPackNum + "/" + needStack;
            // For example, 2/3 shows red and 3/3 shows green.
            ItemStack.color = (((backPackNum >= needStack) ? Color.green : Color.red));
            // The toggle starts off on every Init, until a matching cell click turns it on.
            ItemToggle.SetActive(false);
            // Without an Icontable entry the method logs and returns, leaving the icon sprite
            // unchanged.
            if (!BaseData<string, Icontable>.Data.ContainsKey(itemID.ToString()))
            {
                Zenlebex.Framework.Logging.CommonLogger.Error("[UIManufactureMaterialInfo.Init] Icontable not contain key [" + itemID + "]");
                return;
            }
            UIAtlasLoader.LoadAtlas(itemID, ItemIcon, this);
            ItemIcon.spriteName = BaseData<string, Icontable>.Data[itemID.ToString()].IconID;
        }

        /// <summary>
        /// Subscribing only while enabled means hidden rows ignore cell clicks.
        /// </summary>
        private void OnEnable()
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMaterialCellClicked += OnCellClicked;
        }

        private void OnDisable()
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMaterialCellClicked -= OnCellClicked;
        }

        private void OnCellClicked(int index)
        {
            ItemToggle.SetActive((_curCellIndex == index) ? true : false);
        }

        private void GetIconCallback(object downloadedObj, List<object> paraObj)
        {
            if (downloadedObj == null)
            {
                Zenlebex.Framework.Logging.CommonLogger.Error("[UIManufactureMaterialInfo.GetIconCallback] downloadedObj is null");
                return;
            }
            ItemIcon.atlas = (downloadedObj as GameObject).GetComponent<UIAtlas>();
        }
    }
}
