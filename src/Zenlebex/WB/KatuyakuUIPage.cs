/*
 * Builds and refreshes the quest list: one cell per chain of daily quests, plus a claimed/total
 * counter. Awake creates two lists. Start fills them from the template cell through InitCells.
 * UpdateCellInfo then rewrites which task each cell shows; KatuyakuUIMain also calls it when quest
 * data changes. _displayIDList and _displayCellList stay index-aligned, so slot i of the first
 * holds the task shown by cell i of the second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using OBDATEC;
using OBDATEC.Common;

namespace Zenlebex.WB
{
    public class KatuyakuUIPage : MonoBehaviour
    {
        #region Public Member

        #region Object

        public UILabel TitleLabel;

        public KatuyakuAchieveRate AchieveRate;

        public UIScrollView CellScrollView;
        public UIGrid TypeCellGrid;

        public KatuyakuUITypeCell KatuyakuTypeCell;

        public UILabel ResetNotice;
        #endregion Object
        #endregion Public Member

        #region Private Member

        /// <summary>
        /// 玩家画面展示的任务ID集合
        /// </summary>
        private List<int> _displayIDList;
        /// <summary>
        /// 玩家画面展示的cell集合
        /// </summary>
        private List<KatuyakuUITypeCell> _displayCellList;
        #endregion Private Member

        #region Others

        #region Class

        /// <summary>
        /// 达成率样式
        /// </summary>
        [System.Serializable]
        public class KatuyakuAchieveRate
        {
            public UILabel CurrentValue;
            public UILabel MaxValue;
        }
        #endregion Class
        #endregion Others

        #region Public Method

        #region General

        /// <summary>
        /// Destroys this page and also its parent object, together with everything under that
        /// parent.
        /// </summary>
        public void ClosePage()
        {
            Destroy(this.gameObject);

            Destroy(this.transform.parent.gameObject);
        }

        /// <summary>
        /// Counts every task in RewardState, chained ones included, not only the displayed cells.
        /// For example, 6 tasks with 2 claimed show "2" and "/6".
        /// </summary>
        public void UpdateAchieveRate()
        {
            List<int> taskIDs = new List<int>(KatuyakuDataAdapter.Instance.RewardState.Keys);

            int maxValue = 0;
            int current = 0;

            for (int i = 0; i < taskIDs.Count; i++)
            {
                maxValue++;

                if (KatuyakuDataAdapter.Instance.RewardState[taskIDs[i]].IsClaimReward)
                {
                    current++;
                }
            }

            SetAchieveRate(current, maxValue);
        }

        public void SetAchieveRate(int current, int maxValue)
        {
            this.AchieveRate.CurrentValue.text = current.ToString();
            this.AchieveRate.MaxValue.text = "/" + maxValue.ToString();
        }

        /// <summary>
        /// Precondition: InitCells must already have filled _displayIDList, because root tasks are
        /// written by index. Writing past the list's count throws.
        /// </summary>
        public void UpdateCellInfo()
        {
            int taskID;
            int prefixTask;

            List<int> taskIDs = new List<int>(KatuyakuDataAdapter.Instance.RewardState.Keys);

            int insertIndex = 0;

            // Each root resets its slot, in key order. A follower whose prefix is claimed replaces
            // the prefix's ID in the list. This chains only if the prefix ID is already in the
            // list when the follower is reached. With keys A, B, C, chain A→B→C, and A and B
            // claimed, slot 0 goes A, then B, then C.
            for (int i = 0; i < taskIDs.Count; i++)
            {
                taskID = taskIDs[i];
                prefixTask = BaseData<int, DailyQuestData>.Data[taskID].PrefixQuest;
                if (0 == prefixTask)
                {
                    this._displayIDList[insertIndex] = taskID;
                    insertIndex++;
                }
                else
                {
                    // The prefix task needs an entry in RewardState for this lookup.
                    if (KatuyakuDataAdapter.Instance.RewardState[prefixTask].IsClaimReward)
                    {
                        this.ReplaceDisplayID(prefixTask, taskID);
                    }
                }
            }

            for (int i = 0; i < this._displayIDList.Count; i++)
            {
                this._displayCellList[i].SetTaskID(this._displayIDList[i]);
            }

            // SetTaskID names each cell by DisplayOrder padded to three digits, so sorting by name
            // puts "007" before "012".
            this.TypeCellGrid.sorted = true;
            this.TypeCellGrid.Reposition();

            this.UpdateAchieveRate();
        }

        /// <summary>
        /// Replaces only the first slot holding findID. It returns false and changes nothing when
        /// no slot holds it.
        /// </summary>
        private bool ReplaceDisplayID(int findID, int newID)
        {
            for (int i = 0; i < this._displayIDList.Count; i++)
            {
                if (this._displayIDList[i] == findID)
                {
                    this._displayIDList[i] = newID;
                    return true;
                }
            }
            return false;
        }
        private void UpdateScrollBar()
        {
            StartCoroutine(this.UpdateScrollBarNextFrame());
        }

        /// <summary>
        /// Names new cells "0", "1", … in creation order; SetTaskID later renames them by display
        /// order.
        /// </summary>
        private void InitCells()
        {
            int taskID;
            int prefixTask;

            List<int> taskIDs = new List<int>(KatuyakuDataAdapter.Instance.RewardState.Keys);

            int uniqueTaskID = 0;

            for (int i = 0; i < taskIDs.Count; i++)
            {
                taskID = taskIDs[i];
                prefixTask = BaseData<int, DailyQuestData>.Data[taskID].PrefixQuest;
                if (0 == prefixTask)
                {
                    this.CreateCell(uniqueTaskID.ToString(), taskID);
                    uniqueTaskID++;
                }
            }

            this.UpdateCellInfo();
        }

        private void CreateCell(string name,
                                int taskID)
        {
            // AddChild copies the template under the grid. Start keeps the template itself
            // inactive, so the copy is activated here. Both lists grow together to stay aligned.
            KatuyakuUITypeCell cell = NGUITools.AddChild(this.TypeCellGrid.gameObject, this.KatuyakuTypeCell.gameObject).GetComponent<KatuyakuUITypeCell>();
            this._displayIDList.Add(taskID);
            this._displayCellList.Add(cell);
            cell.gameObject.SetActive(true);
            cell.name = name;

        }
        #endregion General

        #endregion Public Method

        #region MonoBehavior
        /// <summary>
        /// Creates the lists before Start builds cells into them.
        /// </summary>
        void Awake()
        {
            this._displayIDList = new List<int>();
            this._displayCellList = new List<KatuyakuUITypeCell>();
        }

        void OnEnable()
        {
            // Lays out the grid and scrollbars again each time the page becomes active.
            this.TypeCellGrid.Reposition();

            this.UpdateScrollBar();
        }

        void Start()
        {
            this.KatuyakuTypeCell.gameObject.SetActive(false);

            this.TitleLabel.text = Localization.Get("804");

            this.AchieveRate.CurrentValue.text = "0";
            // Initial text only; the real counts overwrite it later in Start.
            this.AchieveRate.MaxValue.text = "/99";

            this.InitCells();

            this.TypeCellGrid.Reposition();

            this.UpdateScrollBar();

            this.UpdateAchieveRate();
        }
        #endregion MonoBehaviour

        #region IEnumerator

        private IEnumerator UpdateScrollBarNextFrame()
        {
            // Waits until the end of the frame so the grid's new layout is in place before the
            // scroll view measures it.
            yield return new WaitForEndOfFrame();
            this.CellScrollView.UpdateScrollbars(true);

        }
        #endregion IEnumerator
    }
}
