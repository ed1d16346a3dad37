/*
 * A cell for the change page that can show either an equipment slot, through the base Init, or a
 * standalone enchantment given by ID and level. The standalone form is used for the new
 * enchantment and for the preview of the chosen slot. The ID overload takes the equipment from
 * MainUIMediator.SelectItem and writes the formatted description straight into CellText. A click
 * on a filled, unselected slot selects it and reports it to EnchantChange; deselecting is left to
 * EnchantChange.
 */
using UnityEngine;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
    public class EnchantChangeCell : EnchantCell
    {
        public EnchantChange ChangeCellParent;
        public UILabel CellText;
        public GameObject CellNotSelectHint;

        public override void Init(ItemBase itemBase, int skillNumber)
        {
            base.Init(itemBase, skillNumber);
        }


        /// <summary>
        /// enchantLv is zero-based, so the default of 0 shows "Lv.1". This overload sets neither
        /// _isEnchanted nor _skillNumber.
        /// </summary>
        public void Init(int enchantID,int enchantLv = 0)
        {
            _enchantID = enchantID;
            _enchantLV = enchantLv;
            _enchantDataGroup = EnchantData.GroupData[_enchantID];
            _enchantData = _enchantDataGroup[0];
            _itemBase = BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem;
            _equip = _itemBase as Equip;
            _equipData = BaseData<int, EquipData>.Data[_itemBase.ItemID];
            SkillLevel.text = "Lv." + (_enchantLV + 1).ToString();
            SkillName.text = Localization.Get("N" + _enchantID.ToString());

            UIAtlasLoader.LoadAtlas(_enchantData.AtlasName, SkillIcon, this);
            SkillIcon.spriteName = ItemDataUtility.GetIconSpriteName(_enchantID);


            // The marker is set both ways because this overload does not reset it first.
            if (_enchantLV + 1 >= _equipData.EnchantLVLimit)
            {
                SkillLevelMax.gameObject.SetActive(true);
            }
            else
            {
                SkillLevelMax.gameObject.SetActive(false);
            }

            string enchantContent = string.Empty;
            string valueStr = string.Empty;

            for (int i = 0; i < _enchantDataGroup.Count; i++)
            {
                valueStr = Localization.Get(_enchantDataGroup[i].Desc);

                // The same percent rule as EnchantCell.OnClickCell: values for templates with a
                // percent sign are divided by 100.
                if (valueStr.Contains("%") || valueStr.Contains("％"))
                {
                    valueStr = string.Format(valueStr, _enchantDataGroup[i].EnchantVal[_enchantLV] / 100f);
                }
                else
                {
                    valueStr = string.Format(valueStr, _enchantDataGroup[i].EnchantVal[_enchantLV]);
                }

                if (i == 0)
                {
                    enchantContent = valueStr;
                }
                else
                {
                    enchantContent = enchantContent + "," + valueStr;
                }
            }

            CellText.text = enchantContent;

            foreach (GameObject go in OpenWithEnchantSet)
            {
                go.SetActive(true);
            }

            foreach (GameObject go in OpenWithoutEnchantSet)
            {
                go.SetActive(false);
            }

            // Shows CellText and hides the not-selected hint.
            SetSpecialText(true);
        }

        public void SelectCellClear()
        {
            // Puts the preview back into its empty state, with the hint showing.
            foreach (GameObject go in OpenWithEnchantSet)
            {
                go.SetActive(false);
            }

            foreach (GameObject go in OpenWithoutEnchantSet)
            {
                go.SetActive(true);
            }

            foreach (GameObject go in CloseSet)
            {
                go.SetActive(false);
            }

            if (CellNotSelectHint != null)
            {
                CellNotSelectHint.SetActive(true);
            }
        }

        // brief: 因為NewSkill與欲撤換技能都不能按，所以將此異名牌框做特別處理(同時關閉孫物件與visible)
        public void SetSpecialText(bool isOpen)
        {
            // isOpen true shows the text and hides the hint, and false does the reverse; either
            // object may be absent.
            if (CellNotSelectHint != null)
            {
                CellNotSelectHint.gameObject.SetActive(!isOpen);
            }

            if (CellText != null)
            {
                CellText.gameObject.SetActive(isOpen);
            }
        }

        public override void OnClickCell()
        {
            // Clicking an already selected slot does nothing; OnSelectEnchantSlot deselects the
            // other slots.
            if (_isEnchanted&&!_isSelect)
            {
                SetSelect(!_isSelect);
                ChangeCellParent.OnSelectEnchantSlot(_skillNumber, _enchantID);
            }
        }
    }
}
