/*
 * Rebuilds the left-hand list from the model's cells, showing an empty placeholder instead when
 * there are none.
 */
using System.Collections;
using UnityEngine;
using OBDATEC.ClientPlugin;

namespace OBDATEC
{
    public class BillboardViewerLeft : MonoBehaviour
    {
        #region Set from window editor
        public InfiniteListPopulator ItemPopulator;

        public UIScrollBar ItemScrollBar;

        public UITable ItemTable;

        public GameObject ItemEmptySet;
        #endregion

        /// <summary>
        /// 打開時設定模型 Cell 的資料
        /// </summary>
        public void TurnOn(System.Collections.Generic.List<BillboardModelCell> modelCellList)
        {
            // Old rows are destroyed first; Unity's Destroy takes effect at the end of the frame,
            // so childCount stays constant during the loop.
            var childTranSform = ItemTable.transform;
            for (int i = 0; i < childTranSform.childCount; i++)
            {
                Destroy(childTranSform.GetChild(i).gameObject);
            }

            if (modelCellList.Count == 0)
            {
                ItemEmptySet.gameObject.SetActive(true);
                // With no rows the scroll bar is set to full size.
                ItemScrollBar.barSize = 1f;
                return;
            }

            ItemEmptySet.gameObject.SetActive(false);
            ItemPopulator.InitTableView(new ArrayList(modelCellList));
        }
    }
}
