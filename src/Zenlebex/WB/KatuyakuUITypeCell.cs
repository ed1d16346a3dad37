/*
 * Shows one daily quest in the list: its class icon, description, progress, reward, and a claim
 * button whose label and state follow the quest's progress and claim flag. SetTaskID checks the
 * quest table and stores the ID. It then fills each part from the quest row and the adapter's
 * RewardState, and renames the object so that a sorted grid orders cells by display order. The
 * claim button sends a reward request only in the Obtain state. Item rewards make the icon
 * clickable. The detail panel it opens is loaded once and shared by every cell through a static
 * field.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.ClientPlugin;
using Zenlebex.Framework.Logging;

namespace Zenlebex.WB
{
    public class KatuyakuUITypeCell : MonoBehaviour
    {
        /// <summary>
        /// Claim button state: SetProgressRatio chooses it and OnClickObtain checks it.
        /// </summary>
        public enum ButtonType
        {
            /// <summary>
            /// まだまだ
            /// </summary>
            NotYet,
            /// <summary>
            /// 受取
            /// </summary>
            Obtain,
            /// <summary>
            /// すでに受取済み
            /// </summary>
            Finish,
        }

        #region Public Member

        #region Object

        /// <summary>
        /// Extra frame, shown only for reward type 1.
        /// </summary>
        public UISprite CellAditionalFrame;

        public UISprite CellTypeMark;

        public UILabel CellContent;

        public KatuyakuProgressBar CellProgressBar;

        public KatuyakuItem CellItem;

        public UIButton ActiveButton;

        public UISprite ActiveButtonBack;
        public UILabel ActiveButtonLabel;


        /// <summary>
        /// 物件受取後に暗くするメサクキ
        /// </summary>
        public GameObject FinishedMask;

        #endregion Object

        #region Property

        public int TaskID
        {
            get
            {
                return this._taskID;
            }
        }
        /// <summary>
        /// These values are read back from the progress bar, so they reflect the last
        /// SetProgressRatio call.
        /// </summary>
        public int CurrentValue
        {
            get
            {
                return this.CellProgressBar.CurrentValue;
            }
        }
        public int RequiredValue
        {
            get
            {
                return this.CellProgressBar.RequiredValue;
            }
        }
        public bool IsComplete
        {
            get
            {
                return this.CellProgressBar.IsComplete;
            }
        }
        #endregion Property
        #endregion Public Member

        #region Private Member

        /// <summary>
        /// Set by SetTaskID; the private Set methods read this field rather than their parameter.
        /// </summary>
        private int _taskID;

        /// <summary>
        /// 現在のボタンの項目
        /// </summary>
        private ButtonType _buttonType;

        #endregion Private Member

        #region Others

        #region Class

        [Serializable]
        public class KatuyakuItem
        {
            public UISprite Icon;
            public UILabel Name;
            public UILabel Amount;
        }
        #endregion Class

        /// <summary>
        /// Detail panel shared by all cells. It stays null until the first icon click loads it, and
        /// any cell's OnDestroy resets it.
        /// </summary>
        private static BaseItemInfoNew ItemInfoUI = null;

        #region Field

        /// <summary>
        /// cell詳細表示用
        /// </summary>
        static private StringBuilder _stringBuilder = new StringBuilder(32);
        #endregion Field
        #endregion Others

        #region Public Method

        #region General

        /// <summary>
        /// An ID missing from the quest table logs an error and leaves the cell showing its
        /// previous task.
        /// </summary>
        public void SetTaskID(int taskID)
        {
            if (!BaseData<int, DailyQuestData>.Data.ContainsKey(taskID))
            {
                CommonLogger.Error("[KatuyakuUITypeCell.SetTaskID] taskID [" + taskID + "] is not contains in dictionary of DailyQuestData.");
                return;
            }

            // Stored before the Set calls below, because they read _taskID.
            this._taskID = taskID;

            this.SetCellType(_taskID);
            this.SetSummary(this._taskID);
            this.SetProgressRatio(this._taskID);
            this.SetItem(this._taskID);


            // Zero-padded, so DisplayOrder 7 gives "007". Name sorting in the page's grid then
            // matches numeric order for values up to 999.
            this.gameObject.name = BaseData<int, DailyQuestData>.Data[_taskID].DisplayOrder.ToString("000");
        }

        /// <summary>
        /// Called when clicked obtain button.
        /// </summary>
        public void OnClickObtain()
        {
            // Clicks in the NotYet or Finish state do nothing.
            if (_buttonType != ButtonType.Obtain)
            {
                return;
            }


            // This only sends the request. The button changes when SetTaskID runs again, for
            // example from the page's UpdateCellInfo.
            PlayerInfo playerInfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;

            DailyQuestData.DailyQuestType dailyType = BaseData<int, DailyQuestData>.Data[this._taskID].Type;
            playerInfo.SendRPCTryGetReward(this._taskID, dailyType);
        }
        #endregion General

        #endregion Public Method

        #region Private Method

        #region General

        private void SetCellType(int taskID)
        {
            // The quest's class icon number is used directly as the sprite name.
            this.CellTypeMark.spriteName = BaseData<int, DailyQuestData>.Data[this._taskID].ClassIcon.ToString();
        }

        private void SetSummary(int taskID)
        {
            // The builder is static and shared by every cell, so it is cleared before each use.
            KatuyakuUITypeCell._stringBuilder.Length = 0;
            KatuyakuUITypeCell._stringBuilder.Append(Localization.Get(BaseData<int, DailyQuestData>.Data[this._taskID].ContentJapaneseNameID1.ToString()));
            // The second localized text is a format string whose {0} receives TargetValue. For
            // example, a text "{0} times" with TargetValue 3 appends "3 times".
            KatuyakuUITypeCell._stringBuilder.AppendFormat(Localization.Get(BaseData<int, DailyQuestData>.Data[this._taskID].ContentJapaneseNameID2.ToString())
                                                          ,
                                                          BaseData<int, DailyQuestData>.Data[this._taskID].TargetValue);
            this.CellContent.text = KatuyakuUITypeCell._stringBuilder.ToString();
        }

        /// <summary>
        /// Fills the bar with FinishedTimes out of TargetValue, then picks the button state from
        /// IsComplete. The bar computes IsComplete, so it must be set first.
        /// </summary>
        private void SetProgressRatio(int taskID)
        {
            int current = KatuyakuDataAdapter.Instance.RewardState[this._taskID].FinishedTimes;
            int maxValue = BaseData<int, DailyQuestData>.Data[this._taskID].TargetValue;
            this.CellProgressBar.SetProgressRatio(current, maxValue);

            bool _isClaimedReward = KatuyakuDataAdapter.Instance.RewardState[this._taskID].IsClaimReward;

            // The button stays hidden while the quest is incomplete, though its label is still set
            // to the NotYet text.
            this.ActiveButton.gameObject.SetActive(this.IsComplete);
            if (this.IsComplete)
            {
                if (_isClaimedReward)
                {
                    // Is Complete, Is claimed reward.
                    this.SetButtonType(ButtonType.Finish);
                    FinishedMask.SetActive(true);
                }
                else
                {
                    // Is Complete, Not claimed reward.
                    this.SetButtonType(ButtonType.Obtain);
                    FinishedMask.SetActive(false);
                }
            }
            else
            {
                // No Complete.
                this.SetButtonType(ButtonType.NotYet);
                FinishedMask.SetActive(false);
            }
        }

        private void SetItem(int taskID)
        {
            // Chooses between the unique and regular reward columns the same way as
            // KatuyakuUIMain.GetReceiveReward and ShowItemInfo.
            bool isUniqueReward = KatuyakuDataAdapter.Instance.RewardState[this._taskID].IsUniqueReward;

            DailyQuestData dailyData = BaseData<int, DailyQuestData>.Data[_taskID];

            int type = isUniqueReward ? dailyData.UniqueRewardType : dailyData.RewardType;
            int iconID = isUniqueReward ? dailyData.UniqueRewardIcon : dailyData.RewardIcon;
            int itemID = isUniqueReward ? dailyData.UniqueRewardID : dailyData.RewardID;

            int amount = isUniqueReward ? dailyData.UniqueRewardNumber : dailyData.RewardNumber;

            switch (type)
            {
                // Type 0 takes its icon from the UIicon_01 atlas, uses a fixed name label and
                // shows no extra frame.
                case 0:
                    this.CellItem.Icon.spriteName = iconID.ToString();
                    this.CellItem.Name.text = Localization.Get("277");
                    UIAtlasLoader.LoadAtlas("UIicon_01", this.CellItem.Icon, this);
                    this.CellAditionalFrame.gameObject.SetActive(false);
                    break;

                // Type 1 matches type 0, but with its own name label and the extra frame shown.
                case 1:
                    this.CellItem.Icon.spriteName = iconID.ToString();
                    this.CellItem.Name.text = Localization.Get("278");
                    UIAtlasLoader.LoadAtlas("UIicon_01", this.CellItem.Icon, this);
                    this.CellAditionalFrame.gameObject.SetActive(true);
                    break;

                case 2:
                    // The item's name (its N key, as the other screens name items) is shown when
                    // equipment, usable or unusable items hold the ID. If none do, the label keeps
                    // its previous text.
                    if (BaseData<int, EquipData>.Data.ContainsKey(itemID)
                        || BaseData<int, UsableItemData>.Data.ContainsKey(itemID)
                        || BaseData<int, UnUsableItemData>.Data.ContainsKey(itemID))
                    {
                        this.CellItem.Name.text = ItemDataUtility.GetItemName(itemID);
                    }

                    // The Icontable row is looked up by the item ID as text and supplies the
                    // sprite name; the atlas is then loaded by item ID.
                    this.CellItem.Icon.spriteName = BaseData<string, Icontable>.Data[itemID.ToString()].IconID;

                    UIAtlasLoader.LoadAtlas(itemID, this.CellItem.Icon, this);

                    this.CellAditionalFrame.gameObject.SetActive(false);

                    // Makes the icon a button that opens the item detail panel; only item rewards
                    // get this handler here.
                    EventDelegate.Add(this.CellItem.Icon.GetComponent<UIButton>().onClick, OnClickIcon);
                    this.CellItem.Icon.GetComponent<UIButton>().enabled = true;
                    break;

                default:
                    // Unknown types leave the icon and name unchanged, but the amount below is
                    // still set.
                    CommonLogger.Error("[KatuyakuCellType.SetItem] Reward type [" + type + "] is not match.");
                    break;
            }
            // For example, an amount of 5 shows "x5".
            this.CellItem.Amount.text = "x" + amount;
        }

        /// <summary>
        /// ボタンの項目設定
        /// </summary>
        /// <param name="buttonType"></param>
        private void SetButtonType(ButtonType buttonType)
        {
            // Labels come from localization keys 805, 680 and 806 for NotYet, Obtain and Finish.
            switch (buttonType)
            {
                case ButtonType.NotYet:

                    ActiveButtonLabel.text = Localization.Get("805");

                    break;
                case ButtonType.Obtain:

                    ActiveButtonLabel.text = Localization.Get("680");

                    break;
                case ButtonType.Finish:
                    ActiveButtonLabel.text = Localization.Get("806");

                    break;
                default:
                    break;
            }
            // Stored so that OnClickObtain can allow a claim only in the Obtain state.
            _buttonType = buttonType;
        }
        #endregion General

        #region Event

        /// <summary>
        /// The first click on any cell loads the detail prefab. Later clicks reuse the loaded panel
        /// until a cell's OnDestroy clears it.
        /// </summary>
        private void OnClickIcon()
        {
            if (ItemInfoUI)
            {
                this.ShowItemInfo(this._taskID);
            }
            else
            {
                StartCoroutine(Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(
                                this.gameObject,
                                OnClickIconCallBack,
                                "ResourcesAB/CommonUINew/ItemInfo",
                                "UI Root",
                                true));
            }

        }

        /// <summary>
        /// If the object is null, or lacks BaseItemInfoNew, an error is logged and nothing is
        /// shown. In the second case ItemInfoUI stays null, so the next click loads the prefab
        /// again.
        /// </summary>
        private void OnClickIconCallBack(GameObject downloadedGameObject, List<object> paraObj)
        {
            if (downloadedGameObject == null)
            {
                CommonLogger.Error("[UIBaseItemList.OnItemInfoSinglePrefabCallback] DownloadedGameObject is null");
                return;
            }

            ItemInfoUI = downloadedGameObject.GetComponent<BaseItemInfoNew>();

            if (ItemInfoUI == null)
            {
                CommonLogger.Error("[KatuyakuUITypeCell.OnClickIconCallBack] itemInfo is null");
                return;
            }

            this.ShowItemInfo(this._taskID);
        }

        /// <summary>
        /// Recomputes the reward item and count from the data instead of reading the cell's labels.
        /// </summary>
        private void ShowItemInfo(int taskID)
        {
            if (!ItemInfoUI)
            {
                return;
            }

            bool isUniqueReward = KatuyakuDataAdapter.Instance.RewardState[taskID].IsUniqueReward;
            DailyQuestData dailyData = BaseData<int, DailyQuestData>.Data[taskID];
            int itemID = isUniqueReward ? dailyData.UniqueRewardID : dailyData.RewardID;
            int number = isUniqueReward ? dailyData.UniqueRewardNumber : dailyData.RewardNumber;
            ItemInfoUI.TurnOn(itemID, number);
        }
        #endregion Event
        #endregion Private Method

        #region MonoBehaviour

        /// <summary>
        /// The panel is shared, so destroying any one cell also destroys the panel every other cell
        /// uses.
        /// </summary>
        void OnDestroy()
        {
            if (ItemInfoUI)
            {
                Destroy(ItemInfoUI.gameObject);
                ItemInfoUI = null;
            }
        }
        #endregion MonoBehaviour
    }
}
