/*
 * Fills one row of ability slots. Each slot is an icon sprite, a lock sprite, a description label
 * and a cell object, all at the same array index. Execute collects those arrays from child objects
 * in the editor. One TurnOn overload shows an avatar's enchant in slot 0 followed by its
 * sub-avatar enchants; the other shows an equip's enchant slots with their levels. Both overloads
 * first rebind the row's button so a click hands their inputs back to the caller, then fill the
 * slots and hide unused cells.
 */
namespace OBDATEC
{
    using System.Collections.Generic;
    using UnityEngine;
    using OBDATEC.ClientPlugin;
    using OBDATEC.Common;
    using OBDATEC.Protocol;

    public class UIObjAbilityPlusPageCell : MonoBehaviour
    {
        const string _maxEnchantField = "MaxEnchantField";
        /// <summary>
        /// Sprite name shown in a slot with nothing to display; SetEmptyIconState pairs it with the
        /// avatar atlas.
        /// </summary>
        const string _emptyIcon = "Item_Sub";

        public UISprite[] Icons;
        public UISprite[] Locks;
        public UILabel[] Descriptions;
        public GameObject[] IconCells;
        public UIButton Button;

        /// <summary>
        /// Atlas names that sort child sprites in Execute: sprites from _iconAtlas become Icons,
        /// sprites from _lockAtlas become Locks, and any other sprite is ignored.
        /// </summary>
        [SerializeField]
        string _iconAtlas;

        [SerializeField]
        string _lockAtlas;

        /// <summary>
        /// Editor helper run from the component's context menu. It rebuilds all four slot arrays
        /// from every child, inactive ones included. Index i in each array is treated as the same
        /// slot, so the child order in the hierarchy decides which icon, lock, label and cell
        /// belong together.
        /// </summary>
        [ContextMenu("Execute")]
        public void Execute()
        {
            Button = GetComponent<UIButton>();
            UISprite[] sprites = GetComponentsInChildren<UISprite>(true);
            UILabel[] labels = GetComponentsInChildren<UILabel>(true);
            UIGetComponentTarget[] cells = GetComponentsInChildren<UIGetComponentTarget>(true);
            List<UISprite> iconCollection = new List<UISprite>();
            List<UISprite> lockCollection = new List<UISprite>();
            List<UILabel> descCollection = new List<UILabel>();
            List<GameObject> cellCollection = new List<GameObject>();
            for (int i = 0; i < cells.Length; i++)
                cellCollection.Add(cells[i].gameObject);

            for (int i = 0; i < sprites.Length; i++)
            {
                string atlas = sprites[i].atlas.name;
                if (atlas != _iconAtlas && atlas != _lockAtlas)
                    continue;

                if (atlas == _iconAtlas)
                    iconCollection.Add(sprites[i]);
                else
                    lockCollection.Add(sprites[i]);
            }

            for (int i = 0; i < labels.Length; i++)
            {
                // Labels named "Name" are not slot descriptions; every other label is.
                if (labels[i].name == "Name")
                    continue;

                descCollection.Add(labels[i]);
            }

            IconCells = cellCollection.ToArray();
            Icons = iconCollection.ToArray();
            Locks = lockCollection.ToArray();
            Descriptions = descCollection.ToArray();
        }

        /// <summary>
        /// Shows the avatar slot and sub-avatar slots for the avatar position given by type;
        /// clicking the row calls buttonEvent with the same type and mapSub captured here.
        /// </summary>
        public void TurnOn(int type, Dictionary<string, SubAvatarUtility.SubAvatarData> mapSub, System.Action<int, Dictionary<string, SubAvatarUtility.SubAvatarData>> buttonEvent)
        {
            // Clearing first keeps repeated TurnOn calls from stacking click handlers.
            Button.onClick.Clear();
            Button.onClick.Add(new EventDelegate(() =>
            {
                if (buttonEvent != null)
                    buttonEvent(type, mapSub);
            }));

            int index = 0;
            int itemID = (BasePlayerInfoMediator<AvatarMediator>.Instance).GetCurrentItemID(type);
            PlayerInfo playerInfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;

            AvatarData avatarData = AvatarGroupData.GetAvatarDataByGender(itemID, (int)playerInfo.PlayerGender);
            // The avatar's enchant takes slot 0 unless the item is a jumpsuit whose EquipPos
            // differs from type. SetAvatarAbilityInfo leaves index at 0 when it fills that slot
            // and sets it to -1 when it cannot, so the increment in the loop below starts
            // sub-avatars at slot 1 or slot 0.
            if (!AvatarGroupData.IsEquipJumpSuit(itemID) || (AvatarGroupData.IsEquipJumpSuit(itemID) && avatarData.EquipPos == type))
            {
                SetAvatarAbilityInfo(ref index, itemID, avatarData);
            }
            else
            {
                // -1 so the first sub-avatar lands in slot 0.
                index = -1;
            }

            foreach (var item in mapSub.Values)
            {
                index++;

                // ItemPos -2 shows the lock; -2 and -1 both get the empty icon, and any other
                // value is used as a backpack position below.
                Locks[index].gameObject.SetActive(item.ItemPos == -2);
                IconCells[index].SetActive(true);
                if (item.ItemPos == -1 || item.ItemPos == -2)
                {
                    SetEmptyIconState(Icons[index], Descriptions[index]);
                    continue;
                }

                ItemBase subItem = (BasePlayerInfoMediator<ContainerMediator>.Instance).GetItem("BackPack", item.ItemPos);
                // Looks the item up with gender 1 first and falls back to gender 0.
                avatarData = AvatarGroupData.GetAvatarDataByGender(subItem.ItemID, 1);

                if (avatarData == null)
                    avatarData = AvatarGroupData.GetAvatarDataByGender(subItem.ItemID, 0);

                if (!EnchantData.GroupData.ContainsKey(avatarData.EnchantID))
                {
                    Debug.LogError("[UIObjAbilityPlusPageCell.TurnOn] EnchantData not contain key [" + avatarData.EnchantID + "]");
                    // The cell stays active with whatever icon and text it had before.
                    continue;
                }

                List<EnchantData> enchantList = EnchantData.GroupData[avatarData.EnchantID];
                // Only the first entry of an enchant group supplies the icon and atlas.
                EnchantData enchant = enchantList[0];
                Icons[index].spriteName = BaseData<string, Icontable>.Data[enchant.ID.ToString()].IconID;
                UIAtlasLoader.LoadAtlas(enchant.AtlasName, Icons[index], this);
                Descriptions[index].text = string.Empty;
            }

            // Hides every cell after the last one used. Example: the avatar in slot 0 and two
            // sub-avatars leave index at 2, so cells 3 onward are hidden; with the avatar skipped
            // and no sub-avatars, index is -1 and all cells are hidden.
            for (int i = index + 1; i < Icons.Length; i++)
                IconCells[i].SetActive(false);
        }

        /// <summary>
        /// Shows the enchant slots of one equip; clicking with no equip sends a system message
        /// instead of calling buttonEvent.
        /// </summary>
        public void TurnOn(Equip equip, System.Action<Equip> buttonEvent)
        {
            Button.onClick.Clear();
            Button.onClick.Add(new EventDelegate(() =>
            {
                if (equip == null)
                {
                    MessageManager.Instance.SendMessage(SystemMessageType.NotHasAnyEqiup);
                    return;
                }

                if (buttonEvent != null)
                    buttonEvent(equip);
            }));

            if (equip == null)
            {
                // No equip: every cell is hidden.
                SetAllLockState();
                return;
            }

            if (!BaseData<int, EquipData>.Data.ContainsKey(equip.ItemID))
            {
                Debug.LogError("[UIObjAbilityPlusPageCell.TurnOn] EquipData not contain key [" + equip.ItemID + "]");
                return;
            }

            EquipData data = BaseData<int, EquipData>.Data[equip.ItemID];

            int enchantCount = equip.EnchantOnEquipData.Count;
            for (int i = 0; i < Icons.Length; i++)
            {
                // Only the first EnchantNum cells from the equip's data are shown; slots at or
                // past the number of enchants actually on the equip show the empty icon. Example:
                // EnchantNum 3 with one enchant fills slot 0, leaves slots 1 and 2 empty and hides
                // the rest.
                IconCells[i].gameObject.SetActive(i < data.EnchantNum);
                if (i >= data.EnchantNum)
                    continue;

                Locks[i].gameObject.SetActive(false);

                if (i >= enchantCount)
                {
                    SetEmptyIconState(Icons[i], Descriptions[i]);
                    continue;
                }

                List<EnchantOnEquip> datas = equip.EnchantOnEquipData;
                if (!EnchantData.GroupData.ContainsKey(datas[i].EnchantID))
                {
                    Debug.LogError("[UIObjAbilityPlusPageCell.TurnOn] EnchantData not contain key [" + datas[i].EnchantID + "]");
                    continue;
                }

                List<EnchantData> enchantList = EnchantData.GroupData[datas[i].EnchantID];
                EnchantData enchant = enchantList[0];
                // A level equal to EnchantLVLimit prints MAX; otherwise level 2, for example,
                // prints Lv.2.
                Descriptions[i].text = (datas[i].EnchantLV == data.EnchantLVLimit) ? "MAX" : "Lv." + datas[i].EnchantLV;

                string id = enchant.ID.ToString();
                if (!BaseData<string, Icontable>.Data.ContainsKey(id))
                {
                    Debug.LogError("[UIObjAbilityPlusPageCell.TurnOn] Icontable not contain key [" + id + "]");
                    continue;
                }

                Icons[i].spriteName = BaseData<string, Icontable>.Data[id].IconID;
                UIAtlasLoader.LoadAtlas(enchant.AtlasName, Icons[i], this);
            }
        }

        /// <summary>
        /// Fills the slot at index with the avatar's enchant icon. When there is no item (itemID
        /// -1), no enchant group or no icon entry, it sets index to -1 without touching any slot;
        /// only the last case logs an error.
        /// </summary>
        void SetAvatarAbilityInfo(ref int index, int itemID, AvatarData avatarData)
        {
            if (itemID == -1)
            {
                index = -1;
                return;
            }

            if (!EnchantData.GroupData.ContainsKey(avatarData.EnchantID))
            {
                index = -1;
                return;
            }

            List<EnchantData> enchantList = EnchantData.GroupData[avatarData.EnchantID];
            EnchantData enchant = enchantList[0];

            string id = enchant.ID.ToString();
            if (!BaseData<string, Icontable>.Data.ContainsKey(id))
            {
                index = -1;
                Debug.LogError("[UIObjAbilityPlusPageCell.SetAvatarAbilityInfo] Icontable not contain key [" + id + "]");
                return;
            }

            IconCells[index].SetActive(true);
            Locks[index].gameObject.SetActive(false);
            Descriptions[index].text = string.Empty;
            Icons[index].spriteName = BaseData<string, Icontable>.Data[id].IconID;
            UIAtlasLoader.LoadAtlas(enchant.AtlasName, Icons[index], this);
        }

        /// <summary>
        /// Deactivates every cell of the row.
        /// </summary>
        void SetAllLockState()
        {
            for (int i = 0; i < Icons.Length; i++)
            {
                IconCells[i].SetActive(false);
            }
        }

        /// <summary>
        /// Shows the empty-slot sprite from the avatar atlas and clears the text.
        /// </summary>
        void SetEmptyIconState(UISprite icon, UILabel desc)
        {
            icon.spriteName = _emptyIcon;
            UIAtlasLoader.LoadAtlas("UItexture_Avatar_0", icon, this);
            desc.text = string.Empty;
        }
    }
}
