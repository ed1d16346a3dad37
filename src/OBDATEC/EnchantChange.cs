/*
 * Lets the player choose which existing enchantment a newly rolled one replaces, or keep the old
 * ones. Init shows the new enchantment and resets the choice. It lays out four EnchantChangeCell
 * slots as filled, empty or closed, the same way EnchantConfrim does. A click on a filled slot
 * reaches OnSelectEnchantSlot, which records the index here and on Root and previews that
 * enchantment. Accept and abort each open a two-button confirmation. On confirmation, each sends a
 * one-element pick array through the container mediator, updates Root's flags and hides the page.
 */
using OBDATEC.Common;
using OBDATEC.Protocol;
using UnityEngine;

namespace OBDATEC
{
    public class EnchantChange : MonoBehaviour
    {
        /// <summary>
        /// OriginalEnchant needs at least four entries, because every loop here runs to this count.
        /// </summary>
        private const int _totalEnchantSlot = 4;
        /// <summary>
        /// Means no slot has been chosen; OnAcceptChange refuses to proceed while it holds.
        /// </summary>
        private const int _clearSelectSkillNumber = -1;
        /// <summary>
        /// Sent in place of a slot index when the player declines; it lies outside the slot range
        /// 0–3.
        /// </summary>
        private const long _dontPickNumber = 10;

        public EnchantRoot Root;
        public EnchantChangeCell[] OriginalEnchant;
        public EnchantChangeCell NewEnchant;
        public EnchantChangeCell SelectEnchant;

        private ItemBase _itemBase;
        private Equip _equip;
        private EquipData _equipData;
        private int _itemID;
        private int _totalEnchant;
        private int _currentEnchant;
        private int _replaceSelectSkill;
        private int _newEnchantID;

        public void Init(ItemBase newItemBase, int newEnchantID)
        {
            gameObject.SetActive(true);
            _itemBase = newItemBase;
            _itemID = _itemBase.ItemID;
            _equip = _itemBase as Equip;
            _equipData = BaseData<int, EquipData>.Data[_itemBase.ItemID];
            NewEnchant.Init(newEnchantID);

            _newEnchantID = newEnchantID;
            // While true, EnchantConfrim.InitNewItem skips its gain messages; that method resets
            // the flag afterwards.
            Root.IsEnchantPick = true;

            _replaceSelectSkill = _clearSelectSkillNumber;

            SetOriginalEnchant();
        }

        public void OnAcceptChange()
        {
            // A slot must be chosen first; otherwise only a system message is shown.
            if (_replaceSelectSkill >= 0)
            {
                // The dialog receives the names of both the replaced and the new enchantment, and
                // DoChange runs with the player's answer.
                Message2ButtonManager.Instance.Init(
                    "660",
                    "669",
                    DoChange,
                    Localization.Get("N" + _equip.EnchantOnEquipData[_replaceSelectSkill].EnchantID.ToString()),
                    Localization.Get("N" + _newEnchantID.ToString()));
            }
            else
            {
                MessageManager.Instance.SendMessage(SystemMessageType.EnchantUnchance);
            }
        }

        public void OnAbortChange()
        {
            // DontPick runs with the player's answer.
            Message2ButtonManager.Instance.Init("835", "833", DontPick, Localization.Get("N" + _newEnchantID.ToString()));
        }

        public void OnSelectEnchantSlot(int skillNum,int enchantID) 
        {
            // Exactly one slot stays highlighted: the one passed in.
            for (int i = 0; i < _totalEnchantSlot; i++)
            {
                if (i != skillNum)
                {
                    OriginalEnchant[i].SetSelect(false);
                }
                else
                {
                    OriginalEnchant[i].SetSelect(true);
                }
            }

            _replaceSelectSkill = skillNum;

            // Root keeps the index so that EnchantConfrim.InitNewItem can name the replaced
            // enchantment afterwards.
            Root.SelectSkillNumber = _replaceSelectSkill;

            // The preview takes the zero-based level, matching EnchantCell's convention.
            SelectEnchant.Init(enchantID, _equip.EnchantOnEquipData[skillNum].EnchantLV - 1);
        }

        private void TurnOffChangePage() 
        {
            _replaceSelectSkill = _clearSelectSkillNumber;
            // The preview cell returns to its empty hint state before the page hides.
            SelectEnchant.SelectCellClear();
            gameObject.SetActive(false);
        }

        private void SetOriginalEnchant()
        {
            // For example, with EnchantNum 3 and two enchantments, slots 0–1 are filled, slot 2 is
            // empty and slot 3 is closed.
            _totalEnchant = _equipData.EnchantNum;
            _currentEnchant = _equip.EnchantOnEquipData.Count;

            for (int i = 0; i < _totalEnchantSlot; i++)
            {
                // Every cell is initialised before any set is toggled.
                OriginalEnchant[i].Init(_itemBase, i);
            }

            for (int i = 0; i < _currentEnchant; i++)
            {
                OriginalEnchant[i].SetWithEnchant(true);
            }

            for (int i = _currentEnchant; i < _totalEnchant; i++)
            {
                OriginalEnchant[i].SetWithEnchant(false);
            }

            for (int i = _totalEnchant; i < _totalEnchantSlot; i++)
            {
                OriginalEnchant[i].SetCloseSet();
            }
        }

        private void DoChange(bool result)
        {
            // A false result means the dialog was cancelled, and nothing changes.
            if (result)
            {
                long[] pickList = new long[1];
                // The chosen slot index, 0–3, is sent as the pick.
                pickList[0] = _replaceSelectSkill;
                BasePlayerInfoMediator<ContainerMediator>.Instance.SendPickEquip(pickList);
                // Root records the new ID, and then IsEnchantChange tells InitNewItem to report a
                // replacement.
                Root.NewEnchantID = _newEnchantID;
                TurnOffChangePage();
                Root.IsEnchantChange = true;
            }
        }

        private void DontPick(bool result)
        {
            if (result)
            {
                long[] pickList = new long[1];
                // Sends the decline value instead of a slot index.
                pickList[0] = _dontPickNumber;
                BasePlayerInfoMediator<ContainerMediator>.Instance.SendPickEquip(pickList);
                Root.IsEnchantChange = false;
                TurnOffChangePage();
            }
        }
    }
}
