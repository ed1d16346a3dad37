/*
 * Shows the detail panel for crafting an accessory through a manufacture flow, with cost, owned
 * money, materials and the product's stats, plus the required enhance level for Evolution. Init
 * loads the first recipe of the group for the flow and item, fills the panel, then subscribes to
 * mediator events and plays the open tweens. TurnOff removes those subscriptions and plays the
 * tweens backwards until OnTweenerReverseFinished hides the panel. Confirming runs
 * CheckBusinessCondition, asks the player and sends the manufacture request. When the mediator
 * reports a finished item, OnManufactureFinished closes the panel, plays a work animation and then
 * opens a result panel for the new item.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
    public class UIManufactureInfoController : MonoBehaviour
    {
        public UIPlayTween[] PlayTweeners;
        public GameObject MakeInfo;
        public AccessoryItemInfo AccessoryInfo;
        public UIManufactureMaterialInfo[] MaterialInfo;
        public UIManufactureCashInfo CashExpenseInfo;
        public UIManufactureCashInfo CashSelfInfo;
        public UIButton ButtonPositive;
        public UIButton ButtonNegative;
        public UILabel MaterialDesc;
        public UILabel ItemEnhanceLevel;

        public UILabel[] AbilityPropertyName;
        public UILabel[] AbilityOriginal;
        public UILabel[] AbilityDiff;

        public TweenAlpha[] ItemStarTweeners;
        [SerializeField]
        GameObject _evolutionInfoBounder;

        public GameObject BlackButton;

        /// <summary>
        /// Set by Init; OnReturnButtonClicked needs it to switch back to the manufacture menu.
        /// </summary>
        private UIGroupManager _groupController;
        /// <summary>
        /// Result panel opened after a successful manufacture; TurnOff destroys it.
        /// </summary>
        private AccessoryItemInfo _onFinishedAccessoryInfo;
        private ManufactureData _curManuData;
        private ItemBase _curItem;
        private int _curFlow;
        /// <summary>
        /// Counts reverse tweens that have finished during TurnOff, so the panel is hidden only
        /// after the last one.
        /// </summary>
        private int _tweenerCounter = 0;

        public void Init(int flow, int itemID, ItemBase item, UIGroupManager manager)
        {
            // A missing group, an empty group, or a product without EquipData logs an error and
            // returns before the subscriptions and tweens, leaving the panel closed.
            ManufactureData.ManafacutreGroup group = ManufactureData.GetGroupInstance(flow, itemID);
            if (group == null)
            {
                CommonLogger.Error("[UIManufactureInfoController.Init] ManufactureData not contain group key [" + flow + itemID + "]");
                return;
            }

            if (group.DataList.Count == 0)
            {
                CommonLogger.Error("[UIManufactureInfoController.Init] group [" + flow + itemID + "] no data");
                return;
            }

            _curFlow = flow;
            _curItem = item;
            // Only the first recipe in the group is used, and its first product is the item
            // displayed and crafted.
            _curManuData = group.DataList[0];
            _groupController = manager;

            //Set CashInfo
            CashExpenseInfo.Init(Localization.Get("230"), _curManuData.Expense.ToString());
            CashSelfInfo.Init(Localization.Get("225"), BasePlayerInfoMediator<MainUIMediator>.Instance.Money.ToString());

            int newItemID = _curManuData.ProductList[0].ItemID;
            // Clone uses text 488 for the next button and every other flow uses 490.
            int buttonString = (flow == (int)ManufactureMethod.Clone ? 488 : 490);
            if (!BaseData<int, EquipData>.Data.ContainsKey(newItemID))
            {
                CommonLogger.Error("[UIManufactureInfoController.Init] EquipData not contain key ["+ newItemID + "]");
                return;
            }
            EquipData equipData = BaseData<int, EquipData>.Data[newItemID];

            AccessoryInitParam initParam = new AccessoryInitParam();
            initParam.IsOpenNextBtn = true;
            initParam.NextBtnCallback = OnConfirmButtonClicked;
            initParam.NextBtnTitle = Localization.Get(buttonString.ToString());

            //Set AccessoryInfo
            MaterialDesc.text = string.Empty;
            MakeInfo.SetActive(true);
            AccessoryInfo.TurnOn(null, newItemID, initParam);
            ItemEnhanceLevel.gameObject.SetActive(flow == (int)ManufactureMethod.Evolution);
            ItemEnhanceLevel.color = Color.white;
            ButtonPositive.gameObject.SetActive(true);
            UIAtlasLoader.LoadAtlas(newItemID, AccessoryInfo.ItemIcon, this);

            // Deferred to the end of Init so events are subscribed and tweens play only after the
            // panel's content is set; TurnOff removes these same handlers.
            System.Action onFinishedTurnOn = () =>
                {
                    BasePlayerInfoMediator<MainUIMediator>.Instance.OnManufactureControllerOpenState(true);
                    BasePlayerInfoMediator<MainUIMediator>.Instance.OnManufactureItemFinished += OnManufactureFinished;
                    BasePlayerInfoMediator<MainUIMediator>.Instance.OnMemoryPieceClicked += OnMaterialCellClicked;
                   
                    // Quality minus one gives the star tween index, so quality 1 selects
                    // ItemStarTweeners[0]; item is cast to Equip for the level check.
                    SetEvolutionInfo(flow, _curManuData.AccessoryLevel, equipData.Quality - 1, item as Equip);
                    SetMaterialInfo(_curManuData);
                    for (int i = 0; i < PlayTweeners.Length; i++)
                    {
                        PlayTweeners[i].Play(true);
                    }
                };

            if (BlackButton != null)
            {
                UIEventListener.Get(BlackButton).onClick = (GameObject blackButton) =>
                {
                    TurnOff();
                };
            }

            // Clone shows only the product's stats and clears the difference labels; other flows
            // compare the current item with the product and show the differences.
            if (flow == (int)ManufactureMethod.Clone)
            {
                //Set AbilityInfoSection
                ItemDataUtility.SetCombatAttrData((EquipData)equipData, AbilityPropertyName, AbilityOriginal);
                ItemDataUtility.SetLabelClear(AbilityDiff);
                onFinishedTurnOn();
            }
            else
            {
                //Set AbilityInfoSection
                ItemDataUtility.SetCombatAttrData(newItemID, AbilityPropertyName, AbilityOriginal);
                ItemDataUtility.SetCombatAttrDiff(item as Equip, newItemID, AbilityDiff);
                foreach (var abilityDiff in AbilityDiff)
                {
                    abilityDiff.gameObject.SetActive(true);
                }

                onFinishedTurnOn();
            }
        }
       
        /// <summary>
        /// Sends the closed state and removes the handlers added in Init. Each play tween gets a
        /// finish handler before playing backwards, and OnTweenerReverseFinished waits for all of
        /// them.
        /// </summary>
        public void TurnOff()
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnManufactureControllerOpenState(false);
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnManufactureItemFinished -= OnManufactureFinished;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMemoryPieceClicked -= OnMaterialCellClicked;
            if (_onFinishedAccessoryInfo)
            {
                Destroy(_onFinishedAccessoryInfo.gameObject);
            }

            for (int i = 0; i < ItemStarTweeners.Length; i++)
            {
                ItemStarTweeners[i].enabled = false;
            }

            for (int i = 0; i < PlayTweeners.Length; i++)
            {
                PlayTweeners[i].onFinished.Add(new EventDelegate(OnTweenerReverseFinished));
                PlayTweeners[i].Play(false);
            }
        }

        public void OnReturnButtonClicked()
        {
            _groupController.Change("ManufactureMenu");
        }

        /// <summary>
        /// Stops at the first failed check, which posts its own message. A flow value of 0 uses
        /// texts 542 and 489, and any other value uses 543 and 491.
        /// </summary>
        public void OnConfirmButtonClicked()
        {
            if (!CheckBusinessCondition())
                return;

            string messageID = _curFlow == 0 ? "542" : "543";
            string titleID = _curFlow == 0 ? "489" : "491";
            Message2ButtonManager.Instance.Init(titleID, messageID, OnConfirmResult, string.Empty);
        }

        /// <summary>
        /// For Evolution the label reads current over needed level, red when below: level 3 with 5
        /// needed shows "Lv.3/5" in red, and 5 or more shows green. Other flows hide the evolution
        /// frame.
        /// </summary>
        void SetEvolutionInfo(int flow, int accessoryLevel, int startIndex, Equip equip)
        {
            if (flow == (int)ManufactureMethod.Evolution)
            {
                var neededLevel = accessoryLevel;
                var curLevel = equip.EnhanceLevel;
                ItemEnhanceLevel.text = "Lv." + curLevel + "/" + neededLevel;
                ItemEnhanceLevel.color = (curLevel < neededLevel) ? Color.red : Color.green;
                ItemStarTweeners[startIndex].enabled = true;
                UIUtility.ObjectSetActive(_evolutionInfoBounder, true);
            }
            else
            {
                UIUtility.ObjectSetActive(_evolutionInfoBounder, false);
            }
        }

        /// <summary>
        /// Slots beyond the recipe's material count are hidden; each remaining slot gets its index,
        /// material ID, owned amount and required amount.
        /// </summary>
        void SetMaterialInfo(ManufactureData manuData)
        {
            for(int i = 0; i < MaterialInfo.Length; i++)
            { 
                if(i >= manuData.MaterialList.Count)
                {
                    MaterialInfo[i].gameObject.SetActive(false);
                    continue;
                }
                int materialID = manuData.MaterialList[i].ItemID;
                int requiredNum  = manuData.MaterialList[i].ItemNum;
                int hasNum = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(manuData.MaterialList[i].ItemID, ItemFilterType.Material);
                MaterialInfo[i].Init(i, materialID, hasNum, requiredNum); 
            }            
        }

        /// <summary>
        /// When the count reaches the number of tweens, the handlers are cleared so the next
        /// TurnOff does not add them twice, and the counter is reset before MakeInfo is hidden.
        /// </summary>
        private void OnTweenerReverseFinished()
        {
            if (++_tweenerCounter == PlayTweeners.Length)
            {
                for(int i = 0; i < PlayTweeners.Length; i++)
                {
                    PlayTweeners[i].onFinished.Clear();
                }
                _tweenerCounter = 0;
                MakeInfo.SetActive(false);
            }
        }

        /// <summary>
        /// Input stays blocked while prefabs load. When the work animation arrives, the panel is
        /// turned off; if the animation failed to load, the result panel opens at once, otherwise
        /// the animation plays and its end callback destroys it and opens the result panel.
        /// </summary>
        void OnManufactureFinished(ItemBase item, int itemPos)
        {
            ResourceManager.GameObjectCallback downloadAnimation = (GameObject downloadAnimationObj, List<object> listParam) =>
            {
                /////////////// Turn Off 2nd Section /////////////// 
                System.Action downloadAccessoryInfo = () =>
                {
                    // Loads the result panel and fills it with the item now at itemPos in the
                    // backpack; a null load is logged and input is still unblocked.
                    ResourceManager.GameObjectCallback callback = (downloadAccessory, listParamAceessory) =>
                    {
                        if(downloadAccessory == null)
                        {
                            CommonLogger.Error("[UIManufactureInfoController.OnManufactureFinished] DownloadedGameObject is null");
                            BlockingPanel.Instance.TurnOff(BlockingPanel.BlockingType.UIManufactureInfoController);
                            return;
                        }
                        var itemPassedFromMainUI = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItem("BackPack", itemPos);
                        _onFinishedAccessoryInfo = downloadAccessory.GetComponent<AccessoryItemInfo>();
                        _onFinishedAccessoryInfo.TurnOn(itemPassedFromMainUI, 0, new AccessoryInitParam());
			            
                        BlockingPanel.Instance.TurnOff(BlockingPanel.BlockingType.UIManufactureInfoController);
                    };
                    BlockingPanel.Instance.TurnOn(BlockingPanel.BlockingType.UIManufactureInfoController, 50);
                    StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(gameObject, callback, @"ResourcesAB/CommonUINew/ItemInfo_accessory", "UI Root", true));
                };

                //////////////////////////////////
                TurnOff();
                
                if (downloadAnimationObj == null)
                {
                    BlockingPanel.Instance.TurnOff(BlockingPanel.BlockingType.UIManufactureInfoController);
                    downloadAccessoryInfo();
                    return;
                }

                System.Action hideWorkAnimation = () =>
                    {
                        downloadAnimationObj.SetActive(false);
                        GameObject.Destroy(downloadAnimationObj);
                        downloadAccessoryInfo();
                    };

                BlockingPanel.Instance.TurnOff(BlockingPanel.BlockingType.UIManufactureInfoController);
                
                downloadAnimationObj.SetActive(true);
                downloadAnimationObj.GetComponent<WorkScript>().Init(0, hideWorkAnimation);

            };
            BlockingPanel.Instance.TurnOn(BlockingPanel.BlockingType.UIManufactureInfoController, 50);
            StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(gameObject, downloadAnimation, @"ResourcesAB/AnimationUI/WorkAnimation", "UI Root", true));
        }

         /// <summary>
         /// index selects a recipe material, and its description key is "C" followed by the item
         /// ID, so item 1203 reads key "C1203".
         /// </summary>
         void OnMaterialCellClicked(int index)
         {
             MaterialDesc.text = Localization.Get("C" + _curManuData.MaterialList[index].ItemID);
         }

         /// <summary>
         /// The request holds the recipe's event ID and the container position of the item being
         /// used; Clone sends -1 in place of a position.
         /// </summary>
         void OnConfirmResult(bool isConfirm)
        {
            if(isConfirm)
            {
                long[] manufactureInput = new long[2];
                manufactureInput[0] = (long)_curManuData.EventID;
                manufactureInput[1] = _curFlow == (int)ManufactureMethod.Clone ? -1 : (long)_curItem.Container.ContainerPos;
                BasePlayerInfoMediator<ContainerMediator>.Instance.SendManufactureEquip(manufactureInput);
            }
        }

        /// <summary>
        /// Checks run in the order backpack, money, level (Evolution only), materials, and only the
        /// first failure is reported.
        /// </summary>
        bool CheckBusinessCondition()
        {
            if (!IsBackPackEnough(_curManuData))
            {
                MessageManager.Instance.SendMessage(OBDATEC.Common.SystemMessageType.BackPackNotEnough);
                return false;
            }

            if (!IsMoneyEnough(_curManuData))
            {
                MessageManager.Instance.SendMessage(OBDATEC.Common.SystemMessageType.MoneyNotEnough);
                return false;
            }

            if (_curFlow == (int)ManufactureMethod.Evolution)
            {
                if (!IsLevelEnough(_curManuData, _curItem as Equip))
                {
                    MessageManager.Instance.SendMessage(OBDATEC.Common.SystemMessageType.AccessoryLevelNotEnough);
                    return false;
                }
            }

            if (!IsMaterialEnough(_curManuData))
            {
                MessageManager.Instance.SendMessage(OBDATEC.Common.SystemMessageType.MeterialNotenough);
                return false;
            }
            return true;
        }
       
        /// <summary>
        /// Needs at least one free slot: 49 items of 50 passes, 50 of 50 fails.
        /// </summary>
        bool IsBackPackEnough(ManufactureData data)
        {
            int maxSize = BasePlayerInfoMediator<ContainerMediator>.Instance.GetContainerMaxSize("BackPack");
            int size = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemCount("BackPack");   
            return size < maxSize ? true : false;
        }

        /// <summary>
        /// Money equal to the expense counts as enough.
        /// </summary>
        bool IsMoneyEnough(ManufactureData data)
        {
            return BasePlayerInfoMediator<MainUIMediator>.Instance.Money >= data.Expense ? true : false;
        }

        bool IsLevelEnough(ManufactureData data, Equip equip)
        {
            return equip.EnhanceLevel >= data.AccessoryLevel;
        }

        /// <summary>
        /// Every material must be held in at least the required number; a recipe with no materials
        /// passes.
        /// </summary>
        bool IsMaterialEnough(ManufactureData data)
        {
            for (int i = 0; i < data.MaterialList.Count; i++)
            {
                var hasNum = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(data.MaterialList[i].ItemID, ItemFilterType.Material);
                var checkValue = data.MaterialList[i].ItemNum;
                if (checkValue > hasNum)
                {
                    return false;
                }

            }

            return true;
        }
    }
}
