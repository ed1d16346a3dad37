/*
 * Builds the left-hand product list of the Kakin page. TurnOn subscribes Refresh to OnKaKinChange
 * and then sends a mall version check, whose reply raises that event, so TurnOn must run before
 * any refresh can happen. The server's mall list fills _showableDict. Each refresh filters the
 * static MallTable by open state, by that set, by the current tab (Gacha or Item) and by the
 * active popup's bit mask, then hands the sorted rows to the infinite list. When a product is
 * preselected, SelectMall waits for the list to finish building, then scrolls to that row and
 * clicks it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Framework.Logging;
using OBDATEC.Common;

namespace OBDATEC
{
    public class UIObjKakinLeft : MonoBehaviour
    {
        #region Public

        /// <summary>
        /// Kakin Page
        /// </summary>
        public UIObjKakinPageUnite Owner;

        /// <summary>
        /// Kakin物品列
        /// </summary>
        public InfiniteListPopulator ItemPopulator;

        public InfiniteScrollView ScrollView;

        /// <summary>
        /// 課金機器篩選
        /// </summary>
        public UIPopupList GachaPopUpList;

        /// <summary>
        /// 道具篩選
        /// </summary>
        public UIPopupList ItemPopUpList;

        #endregion

        #region Private

        #region FilterDictionary

        /// <summary>
        /// 課金機器篩選
        /// </summary>
        static Dictionary<string, GachaFilter> _gachaFilter = new Dictionary<string, GachaFilter>()
                                                              {
                                                                  { "129", GachaFilter.All },
                                                                  { "873", GachaFilter.Special },
                                                                  { "651", GachaFilter.Free },
                                                                  { "874", GachaFilter.Avatar },
                                                                  { "875", GachaFilter.Itme },
                                                                  { "876", GachaFilter.Osusume },
                                                                  { "N20900200", GachaFilter.CPGacha },
                                                                  { "877", GachaFilter.Metal }
                                                              };

        /// <summary>
        /// 道具篩選
        /// </summary>
        static Dictionary<string, ItemFilter> _itemFilter = new Dictionary<string, ItemFilter>()
                                                            {
                                                                { "129", ItemFilter.All },
                                                                { "876", ItemFilter.Osusume },
                                                                { "878", ItemFilter.Easy },
                                                                { "879", ItemFilter.Set },
                                                            };

        #endregion

        /// <summary>
        /// 課金機器篩選 沒選
        /// </summary>
        const int _gachaFilterAll = 0xFF;

        /// <summary>
        /// 道具篩選 沒選
        /// </summary>
        const int _ItemFilterAll = 0x0F;

        /// <summary>
        /// 道具列
        /// </summary>
        UIPanel _itemPanel;

        /// <summary>
        /// 要移動到的位置
        /// </summary>
        float _targetPos;

        /// <summary>
        /// 要移動的距離/10
        /// </summary>
        private const float _targetPostDifferent = 10f;

        /// <summary>
        /// Compared against MallTable.Page in Refresh; enum values 1 and 2 are the page numbers a
        /// record must carry to appear under each tab.
        /// </summary>
        UIObjKakinPageUnite.MachineType _currentMachinePage = UIObjKakinPageUnite.MachineType.Gacha;

        /// <summary>
        /// 課金機器篩選
        /// </summary>
        int _currentGachaFilter = _gachaFilterAll;

        /// <summary>
        /// 道具篩選
        /// </summary>
        int _currentItemFilter = _ItemFilterAll;

        /// <summary>
        /// Mall ID to select automatically after the next refresh; -1 means none. While it is set,
        /// Refresh delays building the list and computes _preSelectIndex.
        /// </summary>
        int _preSelectID = -1;

        /// <summary>
        /// Position of _preSelectID within the sorted rows, used to work out the scroll distance;
        /// -1 means it has not been computed.
        /// </summary>
        int _preSelectIndex = -1;

        /// <summary>
        /// 選中第一個位置
        /// </summary>
        InfiniteKaKinBehavior _preSelectBehavior;

        /// <summary>
        /// 目前篩選UIPopupList
        /// </summary>
        UIPopupList _currentPopUpList;

        /// <summary>
        /// 儲存會記錄ID
        /// </summary>
        Dictionary<int, AccountBuyRecordData> _showableDict = new Dictionary<int, AccountBuyRecordData>();

        #endregion

        #region ACMethod
        /// <summary>
        /// Stored on the main UI mediator rather than in this component, so any code reading
        /// CurrentGachaMachineID sees it.
        /// </summary>
        public void SetMallNum(int machineNum)
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.CurrentGachaMachineID = machineNum;
        }

        public void TurnOn()
        {
            // Each += here must be matched by the -= in TurnOff; calling TurnOn twice without
            // TurnOff would run Refresh twice per change.
            BasePlayerInfoMediator<KakinMediator>.Instance.OnReciveMallCheck += OnReciveMallCheck;
            BasePlayerInfoMediator<KakinMediator>.Instance.OnReciveMallNormalList += OnReciveMallNormalList;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnKaKinChange += Refresh;

            // The reply arrives through OnReciveMallCheck, which raises OnKaKinChange and so
            // reaches Refresh; the subscriptions above have to be in place before this is sent.
            MainPlayerInfoComponent.Current.PlayerInfo.SendRPCMallVersionCheck(MallTable.Version);
        }

        public void OnReciveMallCheck()
        {
            // Raises the event instead of calling Refresh directly, so every OnKaKinChange
            // subscriber updates.
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnKaKinChange();
        }
        public void TurnOff()
        {
            // Removing a handler that is not subscribed is a no-op, so repeated TurnOff calls are
            // harmless.
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnKaKinChange -= Refresh;
            BasePlayerInfoMediator<KakinMediator>.Instance.OnReciveMallCheck -= OnReciveMallCheck;
            BasePlayerInfoMediator<KakinMediator>.Instance.OnReciveMallNormalList -= OnReciveMallNormalList;
        }

        public void SetUp()
        {
            TurnOn();
        }

        #endregion

        #region ACButtonMonitoring

        /// <summary>
        /// 點下課金機器鈕
        /// </summary>
        public void OnGachaClick()
        {
            // Switching tabs shows only this tab's popup and makes it the one OnFilterValueChanged
            // reads; both tabs' filter masks are kept across switches.
            _currentMachinePage = UIObjKakinPageUnite.MachineType.Gacha;
            GachaPopUpList.gameObject.SetActive(true);
            ItemPopUpList.gameObject.SetActive(false);

            _currentPopUpList = GachaPopUpList;
            // Rebuilds the list for the new tab through Refresh.
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnKaKinChange();
        }

        /// <summary>
        /// 點下道具鈕
        /// </summary>
        public void OnItemClick()
        {
            _currentMachinePage = UIObjKakinPageUnite.MachineType.Item;
            GachaPopUpList.gameObject.SetActive(false);
            ItemPopUpList.gameObject.SetActive(true);

            _currentPopUpList = ItemPopUpList;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnKaKinChange();
        }

        /// <summary>
        /// 物品分類更改
        /// </summary>
        public void OnFilterValueChanged()
        {
            if (_currentPopUpList == null)
            {
                CommonLogger.Error("[UIItemFilterNew.OnFilterValueChanged] Poplist is null");
                return;
            }
            // Only a localized popup's value is looked up in the filter tables; otherwise the
            // previous mask stays, but the list is still refreshed.
            if (_currentPopUpList.isLocalized)
            {
                if (_currentPopUpList == GachaPopUpList)
                {
                    // The popup value is the dictionary key; a value not in the table throws
                    // KeyNotFoundException. The enum's int value becomes the mask Refresh ANDs
                    // with FilterData.
                    _currentGachaFilter = (int)_gachaFilter[_currentPopUpList.value];
                }
                else if (_currentPopUpList == ItemPopUpList)
                {
                    _currentItemFilter = (int)_itemFilter[_currentPopUpList.value];
                }
            }
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnKaKinChange();
        }

        /// <summary>
        /// 要選那一個商品
        /// </summary>
        /// <param name="machineNum"></param>
        public void SetUpSelectMallInfo(int machineNum)
        {
            // IDs not in MallTable are ignored without a log, leaving any earlier preselection in
            // place.
            if (BaseData<int, MallTable>.Data.ContainsKey(machineNum))
            {
                _preSelectID = machineNum;
                // SelectMall unsubscribes itself only after it finds the row, so a search that
                // fails runs again on each later list initialisation.
                ItemPopulator.InfiniteItemInitFinishedEvent += SelectMall;
            }
        }
        #endregion

        void Start()
        {
            // Resets the tab and popup state before the references are checked.
            SetUpAllPrivate();
            // A true result means a list or popup reference is missing, and the whole page is torn
            // down through the owner.
            if (CheckPublicAvailability())
            {
                Owner.DestroyAllRoot();
            }
        }

        /// <summary>
        /// Returns true when Owner is set but ItemPopulator or a popup is missing. With no Owner,
        /// it sends the page found by the name KakinPageRoot back to the main screen and returns
        /// false.
        /// </summary>
        bool CheckPublicAvailability()
        {
            if (Owner == null)
            {
                Debug.LogError("[UIObjKakinLeft.CheckPublicAvailability] Owner is null. gameObject.name: " + this.gameObject.name);
                GameObject kakinPageRoot = GameObject.Find("KakinPageRoot");
                if (kakinPageRoot != null)
                {
                    kakinPageRoot.GetComponent<UIObjKakinPageUnite>().ReturnToMain();
                }
                else
                {
                    Debug.LogError("[UIObjKakinLeft.CheckPublicAvailability] KakinPageRoot is null. gameObject.name: " + this.gameObject.name);
                }
                return false;
            }
            if (ItemPopulator == null)
            {
                Debug.LogError("[UIObjKakinLeft.CheckPublicAvailability] ItemPopulator is null. gameObject.name: " + this.gameObject.name);
                return true;
            }
            if (GachaPopUpList == null)
            {
                Debug.LogError("[UIObjKakinLeft.CheckPublicAvailability] GachaPopUpList is null. gameObject.name: " + this.gameObject.name);
                return true;
            }
            if (ItemPopUpList == null)
            {
                Debug.LogError("[UIObjKakinLeft.CheckPublicAvailability] ItemPopUpList is null. gameObject.name: " + this.gameObject.name);
                return true;
            }
            return false;
        }
        /// <summary>
        /// 刷新列表
        /// </summary>
        void Refresh()
        {
            // Runs through OnKaKinChange and directly after each new mall list arrives.
            if (ItemPopulator != null)
            {
                ArrayList itemList = new ArrayList();
                foreach (KeyValuePair<int, MallTable> pair in BaseData<int, MallTable>.Data)
                {
                    // A record is listed only if the mediator reports it open, the last server
                    // list contained its ID, its Page equals the current tab, and its FilterData
                    // shares at least one bit with that tab's mask. For example, FilterData 0x06
                    // passes mask 0x04 but not mask 0x01.
                    if (!BasePlayerInfoMediator<KakinMediator>.Instance.IsOpen(pair.Value.ID))
                    {
                        continue;
                    }
                    if (!_showableDict.ContainsKey(pair.Value.ID))
                    {
                        continue;
                    }

                    if (pair.Value.Page == (int)_currentMachinePage)
                    {
                        if (pair.Value.Page == (int)UIObjKakinPageUnite.MachineType.Gacha)
                        {
                            if ((pair.Value.FilterData & _currentGachaFilter) != 0)
                            {
                                itemList.Add(pair.Value);
                            }
                        }
                        else if (pair.Value.Page == (int)UIObjKakinPageUnite.MachineType.Item)
                        {
                            if ((pair.Value.FilterData & _currentItemFilter) != 0)
                            {
                                itemList.Add(pair.Value);
                            }
                        }
                    }
                }
                ArrayList assignList = new ArrayList();
                foreach (MallTable record in itemList)
                {
                    OBDATEC.ClientPlugin.MallTableList dat = new OBDATEC.ClientPlugin.MallTableList(record);
                    assignList.Add(dat);
                }
                // Display order comes from MallTableComparer applied to the wrapped rows, not from
                // the order in which the table is enumerated.
                assignList.Sort(new MallTableComparer());

                if (_preSelectID == -1)
                {
                    ItemPopulator.InitTableView(assignList);
                }
                else
                {
                    // Linear search for the preselected ID: with sorted IDs [5, 9, 12] and
                    // _preSelectID 9 it stops at index 1. If the ID is absent, the index ends at
                    // the last row; for an empty list it stays -1.
                    _preSelectIndex = -1;
                    foreach (OBDATEC.ClientPlugin.MallTableList mallItem in assignList)
                    {
                        _preSelectIndex++;
                        if (mallItem.ID == _preSelectID)
                        {
                            break;
                        }
                    }
                    // The list is built 0.1 seconds later through FpsChecker instead of
                    // immediately; the lambda captures assignList, so the rows built are the ones
                    // filtered here.
                    StartCoroutine(FpsChecker.WaitTimeThenExecute(this, 0.1f, () =>
                    {
                        ItemPopulator.InitTableView(assignList);
                    }));
                }
                // Passing null clears the selection; UIObjKakinRight.SetInfoPage, which is
                // subscribed to this event, then hides all its panels.
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnKaKinSelected(null);
            }
            else
            {
                Debug.LogError("[UIObjKakinLeft.Refresh] ItemPopulator is null. gameObject.name: " + this.gameObject.name);
            }
        }

        /// <summary>
        /// 初始化頁面
        /// </summary>
        void SetUpAllPrivate()
        {
            // Only the gacha filter is reset here; _currentItemFilter keeps its previous value.
            _currentMachinePage = UIObjKakinPageUnite.MachineType.Gacha;
            _currentGachaFilter = _gachaFilterAll;

            GachaPopUpList.gameObject.SetActive(true);
            ItemPopUpList.gameObject.SetActive(false);
            _currentPopUpList = GachaPopUpList;
        }

        //篩選目前要手動的位置
        void SelectMall(bool isTure)
        {
            // Each pooled behaviour is cast to InfiniteKaKinBehavior and matched on KakinDataID
            // against the preselected ID.
            if (BaseData<int, MallTable>.Data.ContainsKey(_preSelectID))
            {
                foreach (InfiniteItemBehavior behaviors in ItemPopulator.ItemBehaviorPool)
                {
                    InfiniteKaKinBehavior behavior = behaviors as InfiniteKaKinBehavior;
                    if (behavior.KakinDataID == _preSelectID)
                    {
                        // The behaviour is fetched again through its data index, so
                        // _preSelectBehavior is the one the populator maps to that index.
                        _preSelectBehavior = ItemPopulator.GetBehaviorByItemDataIndex(behavior.ItemDataIndex) as InfiniteKaKinBehavior;
                        ItemPopulator.InfiniteItemInitFinishedEvent -= SelectMall;
                        break;
                    }
                }
            }
            else
            {
                Debug.LogError("[UIObjKakinLeft.SelectMall] machineNum " + _preSelectID + " dont excit in MallTable.");
            }
            // Scrolling and clicking need both the row behaviour and its index; if either is
            // missing, nothing moves.
            if (_preSelectIndex != -1 && _preSelectBehavior != null)
            {
                _itemPanel = ItemPopulator.gameObject.GetComponent<UIPanel>();
                if (_itemPanel == null)
                {
                    Debug.LogError("[UIObjKakinLeft.SelectMall] _itemPanel is null");
                }
                else
                {
                    // Target height is the panel's current y plus index times one row's collider
                    // height: at index 3 with 100-unit rows and y at 0, the target is 300.
                    _targetPos = _itemPanel.transform.localPosition.y +
                                 _preSelectIndex * ItemPopulator.ItemPrefab.GetComponent<BoxCollider>().size.y;

                    StartCoroutine(SlowMove());
                    _preSelectBehavior.OnClickKaKinBottom();
                }
            }
        }

        /// <summary>
        /// 慢慢滑到該商品
        /// </summary>
        /// <returns></returns>
        IEnumerator SlowMove()
        {
            // Each step moves the panel by a tenth of the remaining gap and shifts clipOffset by
            // the same amount the other way. A 300-unit gap moves 30, then 27, then 24.3, and so
            // on, stopping once 10 units or less remain. All steps run before the single yield,
            // and a gap that is zero or negative moves nothing.
            float movePos = _targetPos - _itemPanel.transform.localPosition.y;
            while (movePos > _targetPostDifferent)
            {
                _itemPanel.transform.localPosition += new Vector3( 0f, movePos / _targetPostDifferent, 0f);
                _itemPanel.clipOffset -= new Vector2(0f, movePos / _targetPostDifferent);
                movePos = _targetPos - _itemPanel.transform.localPosition.y;
            }
            // After one frame, the scroll view's virtual position and scrollbars are set to the
            // same index times row height offset.
            yield return null;
            ScrollView.UpdateVirtualValue(_preSelectIndex * ItemPopulator.ItemPrefab.GetComponent<BoxCollider>().size.y);
            ScrollView.UpdateScrollbars(true);
            if (_preSelectBehavior.gameObject.GetComponent<InfiniteKaKinBehavior>())
            {
                if (_preSelectBehavior.gameObject.GetComponent<InfiniteKaKinBehavior>().SelectObj.GetComponent<TweenAlpha>())
                {
                    // Plays the selection object's alpha tween in reverse; further down, the row's
                    // UIToggle is switched on after startsActive is cleared.
                    _preSelectBehavior.gameObject.GetComponent<InfiniteKaKinBehavior>().SelectObj.GetComponent<TweenAlpha>().PlayReverse();
                }
                else
                {
                    Debug.Log("_preSelectBehavior.gameObject.GetComponent<InfiniteKaKinBehavior>().SelectObj.GetComponent<TweenAlpha>() is null");
                }
                if (_preSelectBehavior.gameObject.GetComponent<UIToggle>())
                {
                    _preSelectBehavior.gameObject.GetComponent<UIToggle>().startsActive = false;
                    _preSelectBehavior.gameObject.GetComponent<UIToggle>().value = true;
                }
                else
                {
                    Debug.Log("_preSelectBehavior.gameObject.GetComponent<UIToggle>() is null");
                }
                
            }
            else
            {
                Debug.Log("_preSelectBehavior.gameObject.GetComponent<InfiniteKaKinBehavior>() is null");
            }
        }

        void OnReciveMallNormalList(Dictionary<string,object> idDict)
        {            
            // The set is replaced rather than merged, so IDs missing from the newest reply drop
            // out of the list.
            _showableDict.Clear();

            foreach (var item in idDict)
            {
                // Keys must parse as integers, or int.Parse throws. Two keys that parse to the
                // same number, such as "7" and "07", make Add throw. Values are cast to string
                // before AccountBuyRecordData parses them.
                _showableDict.Add(int.Parse(item.Key), new AccountBuyRecordData((string)item.Value));
            }

            // The mediator gets its own copy, so the Clear at the start of the next reply does not
            // empty it.
            BasePlayerInfoMediator<KakinMediator>.Instance.GachaRecordData = new Dictionary<int, AccountBuyRecordData>(_showableDict);

            // Refreshes directly, so the list updates without waiting for an OnKaKinChange.
            Refresh();
        }
    }
}
