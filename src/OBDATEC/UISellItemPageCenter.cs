/*
 * Middle of the sell popup. On each turn-on it lays out one cell per item in the mediator's
 * selected list. It shows a warning when any selected item is at or above a set quality. Cells are
 * pooled in _listItemCells, created on demand up to a fixed limit, and reused or hidden later.
 */
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.Protocol;
using OBDATEC.Common;

namespace OBDATEC
{
    public class UISellItemPageCenter : UIObject
    {
        /// <summary>
        /// The most cells the popup builds. A larger selection leaves the cells as they were and
        /// logs a warning.
        /// </summary>
        private const int DisplayLimit = 10;
        /// <summary>
        /// Items at or above this quality turn on the warning label.
        /// </summary>
        private const int RareQuality = 3;

        [SerializeField]
        private UIButton _closeBtn;

        [SerializeField]
        private UILabel _title;

        [SerializeField]
        private UILabel _warningInfo;

        [SerializeField]
        private UIGrid _grid;

        [SerializeField]
        private UISellItemSimpleCell _itemPrefab;

        private List<UISellItemSimpleCell> _listItemCells = new List<UISellItemSimpleCell>();

        public override void OnStart()
        {
            base.OnStart();
            _title.text = Localization.Get("284"); // Sell

            _warningInfo.text = Localization.Get("967");
        }

        protected override void OnTurnOn()
        {
            base.OnTurnOn();
            InitPage();
        }

        private void InitPage()
        {
            RefreshCells(BasePlayerInfoMediator<StoreMediator>.Instance.CurrentSelectedList.Count);
            UpdateWarningMsg();
        }

        private void RefreshCells(int itemCount)
        {
            if (!EnsureCells(itemCount))
            {
                Debug.LogWarning("Ensure cells failed!");
                return;
            }

            // Walks every pooled cell, not just itemCount, so cells left over from a larger
            // earlier selection are hidden. For example, 5 cells with 3 items hide cells 3 and 4.
            for (int i = 0; i < _listItemCells.Count; i++)
            {
                if (i < itemCount)
                {
                    _listItemCells[i].gameObject.SetActive(true);
                    _listItemCells[i].SetCell(BasePlayerInfoMediator<StoreMediator>.Instance.CurrentSelectedList[i].SelectedItem, BasePlayerInfoMediator<StoreMediator>.Instance.CurrentSelectedList[i].Count);
                }
                else
                {
                    _listItemCells[i].gameObject.SetActive(false);
                }
            }

            _grid.Reposition();
        }

        private bool EnsureCells(int count)
        {
            if (count > DisplayLimit)
            {
                return false;
            }

            // Only missing cells are created, and the pool is never shrunk.
            if (_listItemCells.Count < count)
            {
                for (int i = _listItemCells.Count; i < count; i++)
                {
                    var curCell = NGUITools.AddChild(_grid.gameObject, _itemPrefab.gameObject).GetComponent<UISellItemSimpleCell>();
                    curCell.name = i.ToString();
                    _listItemCells.Add(curCell);
                }
            }

            return true;
        }

        private void UpdateWarningMsg()
        {
            foreach (SellSelectedPack info in BasePlayerInfoMediator<StoreMediator>.Instance.CurrentSelectedList)
            {
                // Stops at the first item at or above RareQuality. An empty list hides the
                // warning.
                if (info.SelectedItem.GetItemQuality() >= RareQuality)
                {
                    _warningInfo.gameObject.SetActive(true);
                    return;
                }
            }

            _warningInfo.gameObject.SetActive(false);
        }
    }
}
