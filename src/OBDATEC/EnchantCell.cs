/*
 * Shows one enchantment slot of the selected equipment. Init reads the slot's entry from the
 * equipment's enchant list and its EquipData row, fills in the name, level and icon, and keeps the
 * unformatted description templates. After Init, the owning panel calls SetWithEnchant or
 * SetCloseSet to show the slot as filled, empty or closed. A click toggles selection; when it
 * selects, it formats each template with the value for the current level and passes the joined
 * text to the parent EnchantConfrim. _enchantLV is kept zero-based, so every displayed level adds
 * one.
 */
using System.Collections.Generic;
using OBDATEC.Common;
using OBDATEC.Protocol;
using UnityEngine;

namespace OBDATEC
{
    public class EnchantCell : MonoBehaviour
    {
        public EnchantConfrim Parent;
        public GameObject GlowObject;
        public GameObject BackGroundObject;
        public UISprite SkillIcon;
        public GameObject SkillIconBackGroundObject;
        public UILabel SkillName;
        public UILabel SkillLevel;
        public UILabel SkillLevelMax;
        public GameObject NoSkillObject;
        public GameObject[] OpenWithEnchantSet;
        public GameObject[] OpenWithoutEnchantSet;
        public GameObject[] CloseSet;


        /// <summary>
        /// All enchant data entries that share this enchantment ID. Entry i pairs with
        /// _introStrList[i], and its EnchantVal array is indexed by _enchantLV.
        /// </summary>
        protected List<EnchantData> _enchantDataGroup = new List<EnchantData>();
        protected List<EnchantOnEquip> _enchantDataList = new List<EnchantOnEquip>();
        /// <summary>
        /// Rebuilt on each Init, with one localized template per group entry in group order.
        /// </summary>
        protected List<string> _introStrList;
        protected ItemBase _itemBase;
        protected Equip _equip;
        protected EquipData _equipData;
        protected EnchantData _enchantData;
        protected int _skillNumber;
        protected bool _isSelect;
        protected bool _isEnchanted;
        protected int _enchantID;
        /// <summary>
        /// Zero-based: an equipment entry with EnchantLV 3 is stored here as 2.
        /// </summary>
        protected int _enchantLV;
        protected string _introStr;

        /// <summary>
        /// Expects itemBase to be an Equip whose ItemID has a row in the EquipData table.
        /// </summary>
        public virtual void Init(ItemBase itemBase, int skillNumber)
        {
            _isSelect = false;
            _itemBase = itemBase;
            _equip = _itemBase as Equip;
            _equipData = BaseData<int, EquipData>.Data[_itemBase.ItemID];
            _introStrList = new List<string>();
            _skillNumber = skillNumber;
            _enchantDataList = _equip.EnchantOnEquipData;

            // Hides the labels and clears the glow first, so a reused cell keeps nothing from an
            // earlier item.
            SkillLevel.gameObject.SetActive(false);
            SkillName.gameObject.SetActive(false);
            SkillLevelMax.gameObject.SetActive(false);
            SetSelect(false);

            // A slot past either the equipment's actual enchantments or its capacity is left blank
            // and not clickable. For example, with two enchantments and EnchantNum 3, slots 2 and
            // 3 take this branch.
            if (_skillNumber >= _enchantDataList.Count || _skillNumber >= _equipData.EnchantNum)
            {
                SkillIcon.gameObject.SetActive(false);
                _introStr = string.Empty;
                _isEnchanted = false;
                return;
            }
            else if (_skillNumber < _enchantDataList.Count)
            {
                _enchantID = _enchantDataList[skillNumber].EnchantID;
                _enchantLV = _enchantDataList[skillNumber].EnchantLV - 1;
                _enchantDataGroup = EnchantData.GroupData[_enchantID];
                // The first group entry supplies the atlas for the icon.
                _enchantData = _enchantDataGroup[0];

                // The max marker was hidden above and is shown only here. For example, with
                // EnchantLVLimit 5, a stored level of 4 gives 4+1 >= 5.
                if (_enchantLV + 1 >= _equipData.EnchantLVLimit)
                {
                    SkillLevelMax.gameObject.SetActive(true);
                }
                SkillLevel.text = "Lv." + (_enchantLV + 1).ToString();
                // The localization key is "N" followed by the ID, so ID 12 reads "N12".
                SkillName.text = Localization.Get("N" + _enchantID.ToString());

                SkillLevel.gameObject.SetActive(true);
                SkillName.gameObject.SetActive(true);
                SkillIcon.gameObject.SetActive(true);


                // The atlas is loaded before the sprite name is set on the same UISprite.
                UIAtlasLoader.LoadAtlas(_enchantData.AtlasName, SkillIcon, this);
                SkillIcon.spriteName = ItemDataUtility.GetIconSpriteName(_enchantID);

                // Templates stay unformatted here; values are filled in at click time using
                // _enchantLV.
                for (int i = 0; i < _enchantDataGroup.Count; i++)
                {
                    _introStr = Localization.Get(_enchantDataGroup[i].Desc);
                    _introStrList.Add(_introStr);
                }
                _isEnchanted = true;
            }
        }

        // 效果如開啟的附魔框 是否有附魔 的GameObject開關
        public void SetWithEnchant(bool isWithEnchant)
        {
            // Called after Init. It shows either the filled set or the empty set, and always keeps
            // CloseSet visible.
            foreach (GameObject go in OpenWithEnchantSet)
            {
                go.SetActive(isWithEnchant);
            }

            foreach (GameObject go in OpenWithoutEnchantSet)
            {
                go.SetActive(!isWithEnchant);
            }

            foreach (GameObject go in CloseSet)
            {
                go.SetActive(true);
            }
        }

        public void SetCloseSet()
        {
            // Hides all three sets, as used for slots past the equipment's EnchantNum.
            foreach (GameObject go in OpenWithEnchantSet)
            {
                go.SetActive(false);
            }

            foreach (GameObject go in OpenWithoutEnchantSet)
            {
                go.SetActive(false);
            }

            foreach (GameObject go in CloseSet)
            {
                go.SetActive(false);
            }
        }

        public void SetSelect(bool isSelect)
        {
            _isSelect = isSelect;

            // The glow object is optional, so selection state is still tracked without it.
            if (GlowObject != null)
            {
                GlowObject.SetActive(_isSelect);
            }
        }

        public virtual void OnClickCell()
        {
            // Empty and closed slots ignore clicks.
            if (_isEnchanted)
            {
                SetSelect(!_isSelect);

                if (_isSelect)
                {
                    string enchantContent = string.Empty;
                    string valueStr = string.Empty;

                    for (int i = 0; i < _introStrList.Count; i++)
                    {
                        // Templates with a half-width or full-width percent sign get the stored
                        // value divided by 100, so 250 shows as 2.5. Other templates get the raw
                        // integer.
                        if (_introStrList[i].Contains("%") || _introStrList[i].Contains("％"))
                        {
                            valueStr = string.Format(_introStrList[i], _enchantDataGroup[i].EnchantVal[_enchantLV] / 100f);
                        }
                        else
                        {
                            valueStr = string.Format(_introStrList[i], _enchantDataGroup[i].EnchantVal[_enchantLV]);
                        }

                        // Entries are joined with commas, for example "A,B".
                        if (i == 0)
                        {
                            enchantContent = valueStr;
                        }
                        else
                        {
                            enchantContent = enchantContent + "," + valueStr;
                        }
                    }

                    // The parent shows the text and deselects every other slot.
                    Parent.SetDiscribeText(enchantContent, _skillNumber);
                }
                else
                {
                    // Deselecting clears the description text.
                    Parent.SetDiscribeText(string.Empty, _skillNumber);
                }
            }
        }

        public int GetEnchantID()
        {
            return _enchantID;
        }

        public int GetEnchantLevel()
        {
            // Zero-based, the same as _enchantLV.
            return _enchantLV;
        }

        public bool IsLevelFull()
        {
            // The same test Init uses to show the max marker.
            bool isLevelFull = _enchantLV + 1 >= _equipData.EnchantLVLimit;
            return isLevelFull;
        }
    }
}
