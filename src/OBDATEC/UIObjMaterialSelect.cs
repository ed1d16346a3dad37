/*
 * Drives the material-picking panel for an upgrade. It loads a BaseItemPage prefab that hosts a
 * UIObjSelectList, shows the player's money, and displays an experience total computed from the
 * chosen materials, which is also shown as the money needed. Selections are edited in SelectList's
 * dictionaries. AddSelect copies them into this panel, into UpgradeRoot, and into MainUIMediator's
 * parallel material lists. ClearSelect and OnCancelSelectClick wipe them from all of these. The
 * auto-select and clear buttons swap visibility according to ButtonState.
 */
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.Common;
using OBDATEC.Protocol;
using ItemType = OBDATEC.Protocol.ItemType;

namespace OBDATEC
{
	public class UIObjMaterialSelect : MonoBehaviour
	{
        private enum ButtonState      //按钮被按下后的状态
        {
            AutoSelect = 0, //自动选择状态
            Clear = 1, //清除状态
        }

	    private const string _curPrefabPath = "ResourcesAB/CommonUINew/";
		public UIObjUpgradeRoot UpgradeRoot;
	    public UILabel OwnMoney;
        public UILabel NeedMoney;
		public UILabel GetExpNum;
		public string[] AllowSelectByOrder = new string[] { "20006000", "20006001", "20006002", "20006003", "20006004", "20006005" };

        public PlayTweenController TweenController;
        public GameObject AutoSelectButton;
        public GameObject ClearButton;
        [HideInInspector]
        public UIObjSelectList SelectList;

		private ButtonState _currentButtonState;
        /// <summary>
        /// This is the working copy of the committed selection, mapping each item to its chosen
        /// count. AddSelect replaces it and ClearSelect empties it.
        /// </summary>
        private Dictionary<ItemBase, int> _currentItemDic = new Dictionary<ItemBase, int>();
        /// <summary>
        /// A copy of SelectList.ItemPosAndNumList, taken together with the item dictionary.
        /// </summary>
        private Dictionary<int, int> _currentPosList = new Dictionary<int, int>();

        /// <summary>
        /// 初始化函数
        /// </summary>
		public void Init(ItemBase item)
		{
            gameObject.SetActive(true);
		    // The prefab loads asynchronously, so SelectList stays null until BegPageCallback
		    // runs. AddSelect and AutoSelectMaterial use SelectList without a null check, so they
		    // need the page to have loaded.
		    StartCoroutine(Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(gameObject, BegPageCallback,
                _curPrefabPath + "BaseItemPage", gameObject.name, true));

            OwnMoney.text = BasePlayerInfoMediator<MainUIMediator>.Instance.Money.ToString();

            // This uses the panel's own dictionary, so a reopened panel shows the total for the
            // selection it last copied in AddSelect.
            SetUpExp(_currentItemDic);

            if (TweenController != null)
		    {
		        TweenController.PlayTweeners(true);
		    }

			// 初始化按钮状态
			_currentButtonState = ButtonState.AutoSelect;
			SetButton();
		}

        /// <summary>
        /// 重置需要道具
        /// </summary>
		public void ResetText(Dictionary<ItemBase, int> currentItemDic)
		{
            SetUpExp(currentItemDic);
		}

        /// <summary>
        /// 清除选择
        /// </summary>
        public void ClearSelect()
        {
            _currentItemDic.Clear();
            _currentPosList.Clear();

            // UpgradeRoot's dictionaries are cleared in place rather than replaced, so anything
            // holding those same instances sees them empty.
            UpgradeRoot.CurrentItemDic.Clear();
            UpgradeRoot.CurrentPosList.Clear();
            if (SelectList != null)
            {            
                SelectList.MaterialDic.Clear();
                SelectList.ItemPosAndNumList.Clear();
            }
        }

        /// <summary>
        /// 强化按钮
        /// </summary>
        public void OnEnhanceClick()
        {
			// The selection is committed before closing, so UpgradeRoot already holds it when the
			// closing tween starts.
			AddSelect();
           
            OnCloseClick();
        }
        
        /// <summary>
        /// 取消选择
        /// </summary>
        public void OnCancelSelectClick()
        {
            if (SelectList != null)
            {
                SelectList.RefreahList();
            }
            // 清空选中的东西
            ClearSelect();

            BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList.Clear();
            BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialCountList.Clear();
            ItemDataUtility.ItemPosToOrderAndQuantityData.Clear();


            UpgradeRoot.SetUpSelectedMaterialList();
            // _currentItemDic is empty at this point, so both labels show 0.
            ResetText(_currentItemDic);

			_currentButtonState = ButtonState.AutoSelect;
			SetButton();
        }

        /// <summary>
        /// 退出UI
        /// </summary>
        public void OnCloseClick()
        {
            // Without a TweenController, the mediator is still notified and the table is still
            // cleared, but the panel is not deactivated here.
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnBaseItemListDestroy();
            ItemDataUtility.ItemPosToOrderAndQuantityData.Clear();
            if (TweenController != null)
            {
                // Deactivation waits for the closing tween to finish. The handler is registered
                // before the tween plays so that it is in place when the tween ends.
                TweenController.SetOnFinishedEvent(() =>
                {
                    gameObject.SetActive(false);
                });
                TweenController.PlayTweeners(false);
            }
        }

        /// <summary>
        /// 添加进选择链表
        /// </summary>
        public void AddSelect()
        {
            // New dictionaries are built from SelectList's, so later edits in the list do not
            // alter the committed selection.
            _currentItemDic = new Dictionary<ItemBase, int>(SelectList.MaterialDic);
            _currentPosList = new Dictionary<int, int>(SelectList.ItemPosAndNumList);
            BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList.Clear();
            BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialCountList.Clear();
            // The two mediator lists are rebuilt in parallel: index i in each describes the same
            // dictionary entry, in the dictionary's enumeration order.
            foreach (KeyValuePair<ItemBase, int> item in _currentItemDic)
            {
                BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList.Add(item.Key);
                BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialCountList.Add(item.Value);
            }

            // SetUpSelectedMaterialList runs after the mediator lists are rebuilt but before
            // UpgradeRoot's dictionaries are replaced below.
            UpgradeRoot.SetUpSelectedMaterialList();
            UpgradeRoot.CurrentItemDic = new Dictionary<ItemBase, int>(_currentItemDic);
            UpgradeRoot.CurrentPosList = new Dictionary<int,int>(_currentPosList);
        }
        
        /// <summary>
        /// 自动选择材料
        /// </summary>
        [ContextMenu("AutoSelectMaterial")]
        public void AutoSelectMaterial()
        {
            // Everything is cleared first, so auto-selection starts from an empty selection
            // instead of adding to the current one.
            OnCancelSelectClick();
            SelectList.AutoSelectMaterial();

            // 将按钮状态设置为清除状态
            _currentButtonState = ButtonState.Clear;
            SetButton();
        }

	    #region private 

	    private void SetUpExp(Dictionary<ItemBase, int> currentItemDic)
	    {
	        // Usable and unusable items add EnhanceExp times their count. An equip adds a single
	        // AccessoryEXP value chosen by its quality, whatever its count. Example: 3 usable
	        // items at 50 each plus one equip of quality 2 give 150 plus Value02.
	        long Exp = 0;

	        foreach (KeyValuePair<ItemBase, int> items in currentItemDic)
            {
                ItemBase itemBase = items.Key;
                int materialCount = items.Value;
                switch (itemBase.SrcType)
                {
                    //UsableItem
                    case ItemType.UsableItem:
                        Item item = (Item)itemBase;
                        long singleUsableItemExp = BaseData<int, UsableItemData>.Data[item.ItemID].EnhanceExp;
                        long totalUsableItemExp = materialCount * singleUsableItemExp;
                        Exp = Exp + totalUsableItemExp;
                        break;
                    case ItemType.UnUsableItem:
                        UnUsableltem unUsableltem = (UnUsableltem)itemBase;
                        long singleUnUsableItemExp = BaseData<int, UnUsableItemData>.Data[unUsableltem.ItemID].EnhanceExp;
                        long totalUnUsableItemExp = materialCount * singleUnUsableItemExp;
                        Exp = Exp + totalUnUsableItemExp;
                        break;
                    case ItemType.Equip:
                        Equip equip = (Equip)itemBase;
                        // An equip adds nothing when the AccessoryEXP constant or its EquipData
                        // row is missing. The usable and unusable branches have no such check, so
                        // a missing row there throws.
                        if (BaseData<string, Constant>.Data.ContainsKey("AccessoryEXP") && BaseData<int, EquipData>.Data.ContainsKey(equip.ItemID))
                        {
                            switch (BaseData<int, EquipData>.Data[equip.ItemID].Quality)
                            {
                                case 1:
                                    Exp = Exp + BaseData<string, Constant>.Data["AccessoryEXP"].Value01;
                                    break;
                                case 2:
                                    Exp = Exp + BaseData<string, Constant>.Data["AccessoryEXP"].Value02;
                                    break;
                                case 3:
                                    Exp = Exp + BaseData<string, Constant>.Data["AccessoryEXP"].Value03;
                                    break;
                                case 4:
                                    Exp = Exp + BaseData<string, Constant>.Data["AccessoryEXP"].Value04;
                                    break;
                                case 5:
                                    Exp = Exp + BaseData<string, Constant>.Data["AccessoryEXP"].Value05;
                                    break;
                                // Qualities outside 1 to 5 add nothing, as do source types the
                                // outer switch does not handle.
                                default:
                                    break;
                            }
                        }
                        break;
                } 
            }
            GetExpNum.text = Exp.ToString();
            NeedMoney.text = Exp.ToString();
	    }



        private void BegPageCallback(GameObject downloadedGameObject, System.Collections.Generic.List<object> paraObj)
        {
            if (downloadedGameObject != null)
            {
                // Sets the list up for single-click selection on the BegPage, with no filter UI
                // and all item types.
                SelectList = downloadedGameObject.AddComponent<UIObjSelectList>();
                SelectList.ListFilterUIType = FilterUIType.None;
                SelectList.ListType = ItemFilterType.All;
                SelectList.CurPageType = PageType.BegPage;
                SelectList.CurFilterClickType = FilterClickType.Single;
                // Seeded with copies of UpgradeRoot's current selection, so the list opens showing
                // what was last committed. Edits stay local to the list until AddSelect copies
                // them.
                SelectList.MaterialDic = new Dictionary<ItemBase, int>(UpgradeRoot.CurrentItemDic);
                SelectList.ItemPosAndNumList = new Dictionary<int,int>(UpgradeRoot.CurrentPosList);
                SelectList.MaterialSelect = gameObject.GetComponent<UIObjMaterialSelect>();
            }
            else
            {
                Debug.LogError("[UIObjMaterialSelect.BegPageCallback] downloadedGameObject is null. GameObject : " +
                               gameObject.name);
            }
        }

        /// <summary>
        /// 根据按钮状态，将按钮置为激活状态
        /// </summary>
	    private void SetButton()
	    {
            // Exactly one of the two buttons is shown: the AutoSelect state shows the auto-select
            // button and the Clear state shows the clear button.
            switch (_currentButtonState)
            {
                case ButtonState.AutoSelect:
                    UIUtility.ObjectSetActive(AutoSelectButton, true);
                    UIUtility.ObjectSetActive(ClearButton, false);
                    break;
                case ButtonState.Clear:
                    UIUtility.ObjectSetActive(AutoSelectButton, false);
                    UIUtility.ObjectSetActive(ClearButton, true);
                    break;
                default:
                    break;
            }
	    }

	    #endregion

    }
}
