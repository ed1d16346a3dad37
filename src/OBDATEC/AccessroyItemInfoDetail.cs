/*
 * Shows the enchantments of one equipment item in a panel that takes the place of an older detail
 * view. TurnOn hides the old view, blanks the caller's old labels and looks up the EquipData. With
 * no Equip instance it fills only the original-enchant group from table data; otherwise it fills
 * one cell per enchant in the Equip's list, plus the original enchant. Each enchant group in
 * EnchantData.GroupData gives icon, name and rarity colour from its first entry, and one
 * description from every entry. Two buttons switch CurrentState between a summary tab and a detail
 * tab, and RefreshAllTab applies that state to the cells and to the original-enchant group.
 */
using UnityEngine;
using System.Collections.Generic;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
    public class AccessroyItemInfoDetail : MonoBehaviour
    {
        /// <summary>
        /// Selected tab. TurnOn resets it to AbilityCommon, each button sets it, and RefreshAllTab
        /// reads it to decide which objects are visible.
        /// </summary>
        [HideInInspector]
        public DetailState CurrentState = DetailState.AbilityCommon;

        // 一般「配件物品資訊」
        public GameObject DetailOld = null;
        // 舊版「配件卡資訊」
        public GameObject DetailNew = null;
        /// <summary>
        /// The onClick lists of both buttons are replaced by SetButtonEvent on every TurnOn.
        /// </summary>
        public UIButton ButtonCommon;
        public UIButton ButtonDetail;
        /// <summary>
        /// CenterCommon is active in the AbilityCommon state and CenterDetail in the AbilityDetail
        /// state, never both.
        /// </summary>
        public GameObject CenterCommon;
        public GameObject CenterDetail;             // 顯示整隊屬性時的Object
        /// <summary>
        /// TurnOn walks AbilityCommonCell.Length and uses the same index into AbilityCommonIcon and
        /// AbilityDetailTexts, so those arrays need at least as many entries as AbilityCommonCell.
        /// </summary>
        public UISprite[] AbilityCommonIcon = null; // 咒力圖示陣列
        /// <summary>
        /// SetCommonCell indexes the name and level arrays with the same cell index, so they must
        /// match AbilityCommonCell in length.
        /// </summary>
        public UILabel[] AbilityCommonTextName = null;         // 咒力名稱文字陣列
        public UILabel[] AbilityCommonTextLevel = null;         // 咒力等級文字陣列
        public GameObject[] AbilityCommonCell = null;   // 顯示咒力檢視的Object陣列
        public UILabel[] AbilityDetailTexts = null;     // 咒力詳細文字陣列
        /// <summary>
        /// RefreshAllTab uses indices 0 and 1 only: index 0 is active when its tab is selected and
        /// index 1 when it is not.
        /// </summary>
        public GameObject[] AbilityCommonTabs;          // 「配件卡資訊」Tab
        public GameObject[] AbilityDetailTabs;
        /// <summary>
        /// SetTabTitle walks AbilityCommonTitle.Length and indexes this array with the same index,
        /// so it needs at least that many entries.
        /// </summary>
        public UILabel[] AbilityDetailTitle;
        public UILabel[] AbilityCommonTitle;
        // 「配件物品資訊」的Detail
        [SerializeField]
        private EnchantShowGroup _originalEnchantDataSet;

        /// <summary>
        /// Display of a single enchant (icon, name, level and joined description), used here for
        /// the item's original enchant; serializable so the inspector can wire its widgets.
        /// </summary>
        [System.Serializable]
        public class EnchantShowGroup
        {
            public GameObject TextSet;  //EnchantName EnchantDesc
            public UISprite Icon = null;
            public UILabel NameText = null;
            public UILabel DetailText = null;
            public UILabel LevelText = null;

            /// <summary>
            /// Shows the name label for the summary tab and the description label for the detail
            /// tab; the icon, level and TextSet are left as they are.
            /// </summary>
            public void SetState(DetailState currentState)
            {
                switch (currentState)
                {
                    case DetailState.AbilityCommon:
                        UIUtility.ObjectSetActive(NameText, true);
                        UIUtility.ObjectSetActive(DetailText, false);
                        break;
                    case DetailState.AbilityDetail:
                        UIUtility.ObjectSetActive(NameText, false);
                        UIUtility.ObjectSetActive(DetailText, true);
                        break;
                }
            }
            /// <summary>
            /// Fills the group from an enchant ID and level. It returns without changes when the
            /// group is unknown, and logs and returns before writing any label when the icon entry
            /// is missing, so earlier content stays visible in both cases.
            /// </summary>
            public void SetUpData(EnchantOnEquip enchantOnEquip, EquipData equipData)
            {
                List<EnchantData> enchantDataList = new List<EnchantData>();
                int enchantLevel = enchantOnEquip.EnchantLV;
                int groupID = enchantOnEquip.EnchantID;

                if (!EnchantData.GroupData.ContainsKey(groupID))
                {
                    return;
                }

                // Works on a copy of the group list; the first entry is read below, so a
                // registered group must not be empty.
                enchantDataList = new List<EnchantData>(EnchantData.GroupData[groupID]);

                EnchantData enchantData = enchantDataList[0];
                // The icon table is keyed by the enchant ID as text, e.g. ID 305 looks up "305".
                string key = enchantData.ID.ToString();

                if (!BaseData<string, Icontable>.Data.ContainsKey(key))
                {
                    Debug.LogError("[AccessroyItemInfoDetail.SetCommonCell] Icontable not contain key [" + key + "]");
                    return;
                }

                if (Icon != null)
                {
                    UIAtlasLoader.LoadAtlas(enchantData.AtlasName,Icon, AvatarHelper.Instance);
                    Icon.spriteName = BaseData<string, Icontable>.Data[key].IconID;
                    UIUtility.ObjectSetActive(Icon, true);
                }

                Color enchantColor = ItemDataUtility.GetEnchantRareColor(enchantData.Rare);

                // The localization key is "N" followed by the enchant ID, e.g. "N305".
                UIUtility.SetLabelText(NameText, Localization.Get("N" + enchantData.ID));
                NameText.text = Localization.Get("N" + enchantData.ID);
                UIUtility.SetLabelColor(NameText, enchantColor);

                // The level reads "MAX" when it equals the equipment's EnchantLVLimit, otherwise
                // "Lv." plus the level: level 3 with limit 5 gives "Lv.3", level 5 gives "MAX".
                LevelText.text = enchantLevel == equipData.EnchantLVLimit ? "MAX" : "Lv." + enchantLevel;
                UIUtility.SetLabelColor(LevelText, enchantColor);

                UIUtility.ObjectSetActive(TextSet, true);

                // Cleared first because the loop below appends to the label's current text.
                UIUtility.SetLabelText(DetailText, string.Empty);
                List<string> enchantDescList = new List<string>();
                // Every entry of the group contributes one description, each formatted with the
                // same enchant level.
                foreach (EnchantData ed in enchantDataList)
                {
                    string localString = Localization.Get(ed.Desc);
                    string desc = ItemDataUtility.ConvertEnchantDesc(localString, enchantLevel, ed);
                    enchantDescList.Add(desc);
                }
                // Joins with "、" between items and not after the last, e.g. descriptions A, B, C
                // give "A、B、C"; a single entry gives just "A".
                for (int i = 0; i < enchantDescList.Count; i++)
                {
                    UIUtility.SetLabelText(DetailText, DetailText.text + enchantDescList[i]);
                    if (i < enchantDescList.Count - 1)
                    {
                        UIUtility.SetLabelText(DetailText, DetailText.text + "、");
                    }
                }
                UIUtility.SetLabelColor(DetailText, enchantColor);
                // Activated regardless of the tab; the RefreshAllTab call at the end of TurnOn
                // then hides it again through SetState when the summary tab is selected.
                UIUtility.ObjectSetActive(DetailText, true);

                UIUtility.ObjectSetActive(Icon, true);
                UIUtility.ObjectSetActive(LevelText, true);
            }
            /// <summary>
            /// Placeholder state: hides icon and level, puts the "C1000" localized text in both
            /// name and description, and resets all three labels to white.
            /// </summary>
            public void SetEmpty()
            {
                UIUtility.ObjectSetActive(Icon, false);
                UIUtility.ObjectSetActive(LevelText, false);

                UIUtility.SetLabelText(NameText, Localization.Get("C1000"));
                UIUtility.SetLabelText(DetailText, Localization.Get("C1000"));

                UIUtility.SetLabelColor(NameText, Color.white);
                UIUtility.SetLabelColor(DetailText, Color.white);
                UIUtility.SetLabelColor(LevelText, Color.white);
            }
        }

        private enum DetailButtonState
        {
            On,
            Off,
        }
        /// <summary>
        /// The two tabs the panel can show: enchant names and levels, or enchant descriptions.
        /// </summary>
        public enum DetailState
        {
            AbilityCommon,
            AbilityDetail,
        }
        /// <summary>
        /// Which of the two mutually exclusive panels SetBottomDetail makes visible.
        /// </summary>
        private enum DetailStyle
        {
            Old,
            New,
        }

        public void TurnOn(int equipID, Equip current, UILabel[] oldDetails)
        {
            // With an Equip instance, its ItemID is used and equipID is ignored; equipID is used
            // only for a preview with no instance.
            int key = (current == null) ? equipID : current.ItemID;
            // These setup steps run before the EquipData check, so when the key is missing this
            // panel is still shown and the old labels are still blanked.
            SetTabTitle();
            SetButtonEvent();
            SetBottomDetail(DetailStyle.New);
            ClearAllOldDetail(oldDetails);
            // A missing EquipData logs and returns before CurrentState is reset and before
            // RefreshAllTab runs.
            if (!BaseData<int, EquipData>.Data.ContainsKey(key))
            {
                Debug.LogError("[AccessroyItemInfoDetail.RefreshCommon] EquipData not contain key [" + key + "]");
                return;
            }
            EquipData equipData = BaseData<int, EquipData>.Data[key];

            // Preview path: the original enchant is built from the table's EnchantInitID and
            // EnchantInitLV, and an EnchantInitID of 0 means there is none, which shows the
            // placeholder.
            if (current == null)
            {
                if (equipData.EnchantInitID != 0)
                {
                    EnchantOnEquip eoe = new EnchantOnEquip();
                    eoe.EnchantID = BaseData<int, EquipData>.Data[key].EnchantInitID;
                    eoe.EnchantLV = BaseData<int, EquipData>.Data[key].EnchantInitLV;
                    _originalEnchantDataSet.SetUpData(eoe, equipData);
                }
                else
                {
                    _originalEnchantDataSet.SetEmpty();
                }
                // The preview has no added enchants, so every cell, icon and detail text is
                // hidden.
                for (int i = 0; i < AbilityCommonCell.Length; i++)
                {
                    UIUtility.ObjectSetActive(AbilityCommonIcon[i], false);
                    UIUtility.ObjectSetActive(AbilityCommonCell[i], false);
                    UIUtility.ObjectSetActive(AbilityDetailTexts[i], false);
                }
            }
            else
            {
                List<EnchantOnEquip> eoeList = current.EnchantOnEquipData;
                int enchantCount = eoeList.Count;
                // Cells past the enchant count are hidden, e.g. 4 cells and 2 enchants fill cells
                // 0 and 1 and hide 2 and 3; enchants beyond the number of cells are not shown.
                for (int i = 0, max = AbilityCommonCell.Length; i < max; i++)
                {
                    GameObject enchantCell = AbilityCommonCell[i];
                    GameObject enchantDDetail = AbilityDetailTexts[i].gameObject;
                    if (i >= enchantCount)
                    {
                        UIUtility.ObjectSetActive(AbilityCommonIcon[i], false);
                        UIUtility.ObjectSetActive(enchantCell, false);
                        UIUtility.ObjectSetActive(enchantDDetail, false);
                    }
                    else
                    {
                        EnchantOnEquip eoe = eoeList[i];
                        int groupID = eoe.EnchantID;
                        int enchantLevel = eoe.EnchantLV;

                        // An unknown group logs and skips only this index, so its cell keeps
                        // whatever state it had before.
                        if (!EnchantData.GroupData.ContainsKey(groupID))
                        {
                            Debug.LogError("[AccessroyItemInfoDetail.TurnOn] EnchantData not contain key [" + groupID + "]");
                            continue;
                        }
                        // 取出EnchantID的EnchantData List
                        List<EnchantData> enchantDataList = EnchantData.GroupData[groupID];

                        // 設定附魔圖示
                        SetEnchantIcon(i, enchantDataList);
                        // 設定附魔介面
                        SetCommonCell(i, enchantLevel, enchantDataList, equipData);
                        // 設定詳細屬性
                        SetDetailCell(i, enchantLevel, enchantDataList);
                    }
                }

                // 原始附魔
                if (current.OriginalEnchant != null)
                {
                    _originalEnchantDataSet.SetUpData(current.OriginalEnchant, equipData);
                }
                else
                {
                    _originalEnchantDataSet.SetEmpty();
                }
            }
            // Each TurnOn opens on the summary tab, and RefreshAllTab applies that visibility to
            // the cells and the original-enchant group.
            CurrentState = DetailState.AbilityCommon;
            RefreshAllTab();
        }

        /// <summary>
        /// Makes DetailOld visible again and deactivates this panel's own GameObject.
        /// </summary>
        public void TurnOff()
        {
            SetBottomDetail(DetailStyle.Old);
        }
        private void SetTabTitle()
        {
            for (int i = 0; i < AbilityCommonTitle.Length; i++)
            {
                AbilityCommonTitle[i].text = Localization.Get("1112");
                AbilityDetailTitle[i].text = Localization.Get("1113");
            }
        }
        /// <summary>
        /// 設定Button功能
        /// </summary>
        private void SetButtonEvent()
        {
            // Both callbacks set the state and then refresh, so a button click takes effect at
            // once.
            EventDelegate.Callback onClick_Common = () =>
            {
                CurrentState = DetailState.AbilityCommon;
                RefreshAllTab();
            };
            EventDelegate.Callback onClick_Detail = () =>
            {
                CurrentState = DetailState.AbilityDetail;
                RefreshAllTab();
            };

            // Cleared before Add so repeated TurnOn calls leave one handler per button instead of
            // stacking them.
            ButtonCommon.onClick.Clear();
            ButtonCommon.onClick.Add(new EventDelegate(onClick_Common));
            ButtonDetail.onClick.Clear();
            ButtonDetail.onClick.Add(new EventDelegate(onClick_Detail));
        }
        /// <summary>
        /// 設定附魔圖示
        /// </summary>
        /// <param name="index"></param>
        /// <param name="enchantList"></param>
        private void SetEnchantIcon(int index, List<EnchantData> enchantList)
        {
            // The icon comes from the group's first entry; a missing icon-table key logs and
            // leaves the icon sprite unchanged and inactive state as before.
            EnchantData enchantData = enchantList[0];
            string key = enchantData.ID.ToString();

            if (!BaseData<string, Icontable>.Data.ContainsKey(key))
            {
                Debug.LogError("[AccessroyItemInfoDetail.SetCommonCell] Icontable not contain key [" + key + "]");
                return;
            }

            // 設定附魔圖示
            UISprite enchantIcon = AbilityCommonIcon[index];
            // The atlas is loaded onto the sprite before its spriteName is set, so the name
            // resolves against that atlas.
            UIAtlasLoader.LoadAtlas(enchantData.AtlasName,enchantIcon, AvatarHelper.Instance);
            enchantIcon.spriteName = BaseData<string, Icontable>.Data[key].IconID;
            enchantIcon.gameObject.SetActive(true);
        }

        /// <summary>
        /// 設定咒文名稱、咒文等級(概觀)
        /// </summary>
        /// <param name="index"></param>
        /// <param name="enchantLevel"></param>
        /// <param name="enchantList"></param>
        /// <param name="equipData"></param>
        private void SetCommonCell(int index, int enchantLevel, List<EnchantData> enchantList, EquipData equipData)
        {
            // The name key and the MAX/"Lv." rule are the same as in EnchantShowGroup.SetUpData,
            // with the colour taken from the first entry's rarity.
            EnchantData enchantData = enchantList[0];
            Color enchantColor = ItemDataUtility.GetEnchantRareColor(enchantData.Rare);

            UILabel enchantName = AbilityCommonTextName[index];
            UILabel enchantLv = AbilityCommonTextLevel[index];

            enchantName.text = Localization.Get("N" + enchantData.ID);
            enchantName.color = enchantColor;

            enchantLv.text = enchantLevel == equipData.EnchantLVLimit ? "MAX" : "Lv." + enchantLevel;
            enchantLv.color = enchantColor;

            AbilityCommonCell[index].SetActive(true);
        }
        /// <summary>
        /// 設定咒文詳細效果內容
        /// </summary>
        /// <param name="index"></param>
        /// <param name="enchantLevel"></param>
        /// <param name="enchantList"></param>
        private void SetDetailCell(int index, int enchantLevel, List<EnchantData> enchantList)
        {
            // Builds the same "、"-joined description as SetUpData, but writes the label's text
            // directly and colours it from the first entry's rarity.
            EnchantData enchantData = enchantList[0];
            Color enchantColor = ItemDataUtility.GetEnchantRareColor(enchantData.Rare);

            // 附魔Detail文字
            UILabel enchantDetailText = AbilityDetailTexts[index];
            enchantDetailText.text = string.Empty;
            List<string> enchantDescList = new List<string>();
            foreach (EnchantData ed in enchantList)
            {
                string localString = Localization.Get(ed.Desc);
                string desc = ItemDataUtility.ConvertEnchantDesc(localString, enchantLevel, ed);
                enchantDescList.Add(desc);
            }
            for (int i = 0; i < enchantDescList.Count; i++)
            {
                enchantDetailText.text += enchantDescList[i];
                if (i < enchantDescList.Count - 1)
                {
                    enchantDetailText.text += "、";
                }
            }
            enchantDetailText.color = enchantColor;

            enchantDetailText.gameObject.SetActive(true);
        }
        /// <summary>
        /// 清除所有附魔介面
        /// </summary>
        private void ClearAllOldDetail(UILabel[] oldDetails)
        {
            // Only the text is blanked; the old labels keep their active state and colour.
            for (int i = 0; i < oldDetails.Length; i++)
            {
                oldDetails[i].text = string.Empty;
            }
        }
        /// <summary>
        /// 設定功能界面表現形式(新或舊)
        /// </summary>
        /// <param name="style"></param>
        private void SetBottomDetail(DetailStyle style)
        {
            // The two styles are exclusive: one of DetailOld and this object is activated and the
            // other deactivated.
            switch (style)
            {
                case DetailStyle.Old:
                    UIUtility.ObjectSetActive(DetailOld, true);
                    UIUtility.ObjectSetActive(gameObject, false);
                    break;
                case DetailStyle.New:
                    UIUtility.ObjectSetActive(DetailOld, false);
                    UIUtility.ObjectSetActive(gameObject, true);
                    break;
            }
        }
        /// <summary>
        /// 刷新Tab及內容
        /// </summary>
        private void RefreshAllTab()
        {
            // The original-enchant group follows the same tab state as the cells, showing its name
            // or its description.
            _originalEnchantDataSet.SetState(CurrentState);
            switch (CurrentState)
            {
                case DetailState.AbilityCommon:
                    CenterCommon.SetActive(true);
                    CenterDetail.SetActive(false);
                    AbilityCommonTabs[0].SetActive(true);
                    AbilityCommonTabs[1].SetActive(false);
                    AbilityDetailTabs[0].SetActive(false);
                    AbilityDetailTabs[1].SetActive(true);
                    break;
                case DetailState.AbilityDetail:
                    CenterCommon.SetActive(false);
                    CenterDetail.SetActive(true);
                    AbilityCommonTabs[0].SetActive(false);
                    AbilityCommonTabs[1].SetActive(true);
                    AbilityDetailTabs[0].SetActive(true);
                    AbilityDetailTabs[1].SetActive(false);
                    break;
            }
        }
    }
}
