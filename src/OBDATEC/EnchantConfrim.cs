/*
 * The confirmation panel for enchanting a piece of equipment. Init reads the money and ticket
 * costs, registers return and close actions on Root, lays out four EnchantCell slots and plays the
 * opening tween. OnClickEnchantButtom checks Root.IsEnchantEnd, tickets and money before
 * confirming, then sends the request and clears IsEnchantEnd. InitNewItem reruns Init for the
 * updated item. For the slot holding the new enchantment, it posts replacement or gain messages
 * based on Root's IsEnchantChange and IsEnchantPick flags, then selects that slot. Cells call
 * SetDiscribeText to show their text and keep only one slot selected.
 */
using UnityEngine;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
    public class EnchantConfrim : MonoBehaviour
    {
        /// <summary>
        /// EnchantCells needs at least four entries.
        /// </summary>
        private const int _totalEnchantSlot =4;

        public EnchantRoot Root;
        public UISprite ItemIcon;
        public UILabel ItemName;
        public UISprite[] StarObjects;
        public UILabel ItemQuantity;
        public UILabel TotalEnchantLabel;
        public GameObject EquipObject;
        public EnchantCell[] EnchantCells;
        public UILabel NeedMoney;
        public UILabel TicketLabel;
        public UILabel EnchantDiscribe;
        public PlayTweenController TweenController;
        public GameObject BlackButton;

        private ItemBase _itemBase;
        private Equip _equip;
        private EquipData _equipData;
        private int _itemID;

        private int _ownTicket;
        private int _needTicket;
        private int _needMoney;
        private int _totalEnchant;
        private int _currentEnchant;


        public void Init(ItemBase itemBase)
        {
            _itemBase = itemBase;
            _itemID = _itemBase.ItemID;
            _equip = _itemBase as Equip;
            _equipData = BaseData<int, EquipData>.Data[_itemBase.ItemID];
            _needMoney = _equipData.EnchantMoney;//需要的金錢
            // Counted among the Material items in the container.
            _ownTicket = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(_equipData.EnchantItemID, ItemFilterType.Material);//自己的吟遊詩人門票
            _needTicket = _equipData.EnchantItemNum;//需要的吟遊詩人門票數量
            EquipObject.SetActive(_equip.IsEquiping());
            Root.ReturnAct = ReturnAct;
            // When run, this hides the panel only after the closing tween finishes, and does
            // nothing if there is no TweenController.
            Root.CloseAct += ()=>
                                {
                                    if (TweenController != null)
                                    {
                                        TweenController.SetOnFinishedEvent(()=>gameObject.SetActive(false));
                                        TweenController.PlayTweeners(false);
                                    }
                                };
            Root.TurnOffSelectList();
            gameObject.SetActive(true);
            SetUpItemText();
            SetUpEnchantSlot();
            // Shows needed over owned, for example "1/3".
            TicketLabel.text = _needTicket.ToString() + "/" + _ownTicket.ToString();
            EnchantDiscribe.text = string.Empty;
            if (TweenController != null)
            {
                TweenController.PlayTweeners(true);
            }

            if (BlackButton != null) UIEventListener.Get(BlackButton).onClick = (blackButton) => { ReturnAct(); };

           Zenlebex.Framework.Singleton<Zenlebex.Framework.UserInputManager>.Instance.UIEvent.UIVisiable(0, false, "[EnchantRoot.OnDestroy]");

        }

        /// <summary>
        /// Called with the refreshed item after an enchant result arrives.
        /// </summary>
        public void InitNewItem(ItemBase newItemBase, int newEnchantID)
        {
            Init(newItemBase);

            foreach (EnchantCell enchantCell in EnchantCells)
            {
                int enchantID = enchantCell.GetEnchantID();

                // Only the cell whose ID matches the new enchantment gets messages and selection.
                if (enchantID == newEnchantID)
                {
                    if (Root.IsEnchantChange)
                    {
                        // Inform player change success
                        enchantID = _equip.EnchantOnEquipData[Root.SelectSkillNumber].EnchantID;
                        MessageManager.Instance.SendMessage(SystemMessageType.EnchantReplace, Localization.Get("N" + enchantID.ToString()));
                        Root.IsEnchantChange = false;
                    }
                    
                    // Skipped when the result came through the change page, which set
                    // IsEnchantPick.
                    if (!Root.IsEnchantPick)
                    {
                        // brief: Remind Player that thet get new item

                        // if is new enchant
                        if (enchantCell.GetEnchantLevel() == 0)
                        {
                            MessageManager.Instance.SendMessage(SystemMessageType.AddNewAbility, Localization.Get("N" + enchantID.ToString()));
                            
                        }
                        else if (enchantCell.IsLevelFull())
                        {
                            MessageManager.Instance.SendMessage(SystemMessageType.AbilityLevelMax);
                        }
                        else
                        {
                            MessageManager.Instance.SendMessage(SystemMessageType.AbilityLevelUp, Localization.Get("N" + enchantID.ToString()));
                        }
                    }
                    // Init has just deselected every cell, so this click selects the slot and
                    // shows its description.
                    enchantCell.OnClickCell();
                }
            }

            // Reset so the next result reports gains again.
            Root.IsEnchantPick = false;
        }

        public void OnClickEnchantButtom()
        {
            // While false, repeated presses send nothing; it is cleared when a request goes out.
            if (Root.IsEnchantEnd)
            {
                if (_ownTicket >= _needTicket)
                {
                    if (BasePlayerInfoMediator<MainUIMediator>.Instance.Money >= _needMoney)
                    {
                        Message2ButtonManager.Instance.Init("387", "266", (isExecute) => { Execute(isExecute); }, ItemDataUtility.GetItemName(_itemID));
                    }
                    else
                    {
                        MessageManager.Instance.SendMessage(SystemMessageType.MoneyNotEnough);
                    }
                }
                else
                {
                    MessageManager.Instance.SendMessage(SystemMessageType.EnchantVoucherNotEnough);
                }
            }
        }

        public void SetDiscribeText(string enchantDiscribe, int skillNum)
        {
            EnchantDiscribe.text = enchantDiscribe;

            // The calling slot is left as it is, because it manages its own selection.
            for (int i = 0; i < _totalEnchantSlot; i++)
            {
                if (i != skillNum)
                {
                    EnchantCells[i].SetSelect(false);
                }
            }
        }

        private void Execute(bool result)
        {
            if (result)
            {
                // The selected item's container position identifies what to enchant.
                int selectPos = BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem.Container.ContainerPos;
                BasePlayerInfoMediator<ContainerMediator>.Instance.SendEnchanEquip(new long[]{ selectPos });
                Root.IsEnchantEnd = false;
            }
        }

        private void ReturnAct()
        {
            // The selection list is restored before this panel closes.
            Root.SetSourceSelectAction();
            Root.TurnOnSelectList();

            if (TweenController != null)
            {
                TweenController.SetOnFinishedEvent(() => gameObject.SetActive(false));
                TweenController.PlayTweeners(false);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        private void SetUpItemText()
        {
            ItemIcon.spriteName = ItemDataUtility.GetIconSpriteName(_itemID);
            ItemName.text = ItemDataUtility.GetItemName(_itemID);
            ItemDataUtility.SetStar(StarObjects, ItemDataUtility.GetItemQuality(_itemBase.SrcType, _itemID));
            UIAtlasLoader.LoadAtlas(_itemID, ItemIcon, this);
            ItemQuantity.text = ItemDataUtility.GetEquipLevelContent(_equip);
            NeedMoney.text = _needMoney.ToString();
        }

        private void SetUpEnchantSlot()
        {
            _totalEnchant = _equipData.EnchantNum;
            _currentEnchant = _equip.EnchantOnEquipData.Count;
            // For example, two of three possible enchantments shows "2/3".
            TotalEnchantLabel.text = _currentEnchant.ToString() + "/" + _totalEnchant.ToString();

            // The same filled, empty and closed layout that EnchantChange.SetOriginalEnchant uses.
            for (int i = 0; i < _totalEnchantSlot; i++)
            {
                EnchantCells[i].Init(_itemBase, i);
            }

            for (int i = 0; i < _currentEnchant; i++)
            {
                EnchantCells[i].SetWithEnchant(true);
            }

            for (int i = _currentEnchant; i < _totalEnchant; i++)
            {
                EnchantCells[i].SetWithEnchant(false);
            }

            for (int i = _totalEnchant; i < _totalEnchantSlot; i++)
            {
                EnchantCells[i].SetCloseSet();
            }
        }
    }
}
