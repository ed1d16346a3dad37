/*
 * Runs the drop and use confirmation flows for inventory items through static fields that the UI
 * callbacks share. A click handler records the chosen item and action type, then opens a
 * confirmation dialog or a quantity input. The callback that fires later reads that same state to
 * send the removal or use request, and then clears it. Because the state is static, only one flow
 * can be pending at a time, and a new click overwrites the previous one.
 */
using UnityEngine;
using OBDATEC.Protocol;
using OBDATEC.Common;
namespace OBDATEC
{
    public class ItemButtonUtility
    {
        private static InputValueController _inputValueController;

        private static ItemBase _curSelectItem;

        private static ClickedType _curClickedType;
        /// <summary>
        /// 当前处理的数据类型
        /// </summary>
        public static ClickedType CurrentClickedType
        {
            get { return _curClickedType; }
        }

        /// <summary>
        /// Count sent with the removal request; it stays 0 on the direct confirmation path.
        /// </summary>
        private static int _curDropNum;

        private static float _maxCD;

        public static void OnDropItemClicked(ItemBase item, MonoBehaviour mono, ClickedType type)
        {
            _curSelectItem = item;
            _curClickedType = type;
            _curDropNum = 0;

            // Equipped items are refused before any dialog opens, but the selection fields set
            // above stay populated.
            if (item is IEquipable && (item as IEquipable).IsEquiping())
            {
                MessageManager.Instance.SendMessage(SystemMessageType.CannotDropItemWhenEquiping);
            }
            else if(BaseData<int,EquipData>.Data.ContainsKey(item.ItemID)|| BaseData<int, AvatarGroupData>.Data.ContainsKey(item.ItemID) || item.GetItemNum()==1)
            {
                // Equipment, avatar group items and single-item stacks skip the quantity input, so
                // RemoveItem sends with _curDropNum still at 0.
                Message2ButtonManager.Instance.Init("822", "821", RemoveItem, ItemDataUtility.GetItemName(item.ItemID));
            }
            else
            {
                var data = new InputValueInfo();
                data.Title = Localization.Get("952");
                data.Content = ItemDataUtility.GetItemName(_curSelectItem.ItemID);
                data.ItemUnitPrice = 0;
                // The input is bounded by the stack, so a stack of 5 allows 1 to 5.
                data.MaxValue = _curSelectItem.GetItemNum();
                data.MinValue = 1;
                data.DisplayType = CenterDisplayType.CPSetOff;
                InputBaseController.Init(mono, data, OnInputConfirmResult, OnInputCancelResult, InputBaseController.ControllerType.InputValue);
            }
        }

        public static void OnUseItemClicked(ItemBase item,float maxCD, ClickedType type)
        {
            _maxCD = maxCD;
            _curSelectItem = item;
            _curClickedType = type;

            // Only the UseItem type opens a dialog; any other type just stores the state.
            if (type == ClickedType.UseItem)
            {
                Message2ButtonManager.Instance.Init("855", "885", UseItem, ItemDataUtility.GetItemName(item.ItemID));
            }
        }

        public static void DisplaySystemMessage(int itemID,int itemNum)
        {
            // The message is chosen from the most recently recorded click type, not from an
            // argument.
            MessageManager.Instance.SendMessage(_curClickedType == ClickedType.DropItem ? SystemMessageType.TeamMemberDropThisItem : SystemMessageType.TeamMemberUse,ItemDataUtility.GetItemName(itemID),itemNum);
        }

        private static void UseItem(bool isUse)
        {
            if (isUse)
            {
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemUsed(_curSelectItem.ItemID, _curSelectItem.GetItemNum());
                // The cooldown takes maxCD truncated to an int, so 2.9 becomes 2.
                CDTime.CDManager.UseSkill(BaseData<int, UsableItemData>.Data[_curSelectItem.ItemID].SkillID, (int)_maxCD);
            }
            // The fields are reset whether the player confirmed or cancelled.
            _curDropNum = 0;
            _curSelectItem = null;
            _inputValueController = null;
        }

        private static void RemoveItem(bool isOK)
        {
            if (isOK)
            {
                BasePlayerInfoMediator<ContainerMediator>.Instance.SendRemoveItem(_curSelectItem, _curDropNum);
            }
            _curDropNum = 0;
            _curSelectItem = null;
            _inputValueController = null;
        }

        private static void OnInputConfirmResult(string value)
        {
            // The entered count is stored before the shared confirmation dialog opens, so
            // RemoveItem later sends this count.
            _curDropNum = int.Parse(value);
            //确认丢弃
            Message2ButtonManager.Instance.Init("822", "821", RemoveItem, ItemDataUtility.GetItemName(_curSelectItem.ItemID));
        }

        private static void OnInputCancelResult()
        {
            _curDropNum = 0;
            _curSelectItem = null;
            _inputValueController = null;
        }
    }

    
}
