/*
 * Turns one JSON text into an Equip, Item, UnUsableltem or AvatarEquip. It returns null for a
 * non-JSON codec type, empty text, unparsable JSON, an object without Type or ItemID, or an
 * unknown Type. The type-specific fields are read first, then the shared ItemID, GetTime and Bind.
 * Keys read through GetInt default to 0, and a missing GetTime or Bind defaults to 0 or false.
 */
using System;
using LitJson;

namespace OBDATEC.Protocol
{
    /// <summary>
    /// Reads an item from the text the server sends with ItemAdd. The JSON form is an object:
    /// Type (ItemType), ItemID, GetTime, Bind, and by type Stack (usable, material), EnhanceLevel,
    /// EnhanceExp, ReforgeNum, EquipingPos, Enchants [[id, lv], ...] (equip), EquipingPos (avatar).
    /// </summary>
    public static class ItemCodec
    {
        /// <summary>
        /// The item, or null when the text is not an item of a known type.
        /// </summary>
        public static ItemBase Decode(string data, ItemCodecType codecType)
        {
            if (codecType != ItemCodecType.JSON || string.IsNullOrEmpty(data))
            {
                return null;
            }

            JsonData json;
            try
            {
                json = JsonMapper.ToObject(data);
            }
            catch (Exception)
            {
                return null;
            }

            if (!json.IsObject || !json.ContainsKey("Type") || !json.ContainsKey("ItemID"))
            {
                return null;
            }

            ItemBase item;
            switch ((ItemType)(int)json["Type"])
            {
                case ItemType.Equip:
                    Equip equip = new Equip();
                    equip.EnhanceLevel = GetInt(json, "EnhanceLevel");
                    equip.EnhanceExp = GetInt(json, "EnhanceExp");
                    equip.ReforgeNum = GetInt(json, "ReforgeNum");
                    ReadPositions(json, equip.EquipingPos);
                    if (json.ContainsKey("Enchants"))
                    {
                        // Each entry is a two-element array read in order, so [[12, 3]] gives one
                        // enchant with EnchantID 12 and EnchantLV 3. OriginalEnchant is not set
                        // here and stays null.
                        foreach (JsonData pair in json["Enchants"])
                        {
                            EnchantOnEquip enchant = new EnchantOnEquip();
                            enchant.EnchantID = (int)pair[0];
                            enchant.EnchantLV = (int)pair[1];
                            equip.EnchantOnEquipData.Add(enchant);
                        }
                    }
                    item = equip;
                    break;
                case ItemType.UsableItem:
                    item = new Item { StackNum = GetInt(json, "Stack") };
                    break;
                case ItemType.UnUsableItem:
                    // The class name UnUsableltem is used as it stands; like Item, it gets only a
                    // stack count here.
                    item = new UnUsableltem { StackNum = GetInt(json, "Stack") };
                    break;
                case ItemType.Avatar:
                    AvatarEquip avatar = new AvatarEquip();
                    // Avatars read the same EquipingPos key as equips, but into AvatarEquipingPos.
                    ReadPositions(json, avatar.AvatarEquipingPos);
                    item = avatar;
                    break;
                default:
                    return null;
            }

            item.ItemID = (int)json["ItemID"];
            // Going through ToString lets long.Parse accept the number whether the JSON held it as
            // a small or a large integer; for example, 638000000000000000 keeps its full 64 bits.
            item.ItemGetTime = json.ContainsKey("GetTime") ? long.Parse(json["GetTime"].ToString()) : 0;
            item._bind = json.ContainsKey("Bind") && (bool)json["Bind"];
            return item;
        }

        private static int GetInt(JsonData json, string key)
        {
            return json.ContainsKey(key) ? (int)json[key] : 0;
        }

        /// <summary>
        /// Appends each string of the EquipingPos array, in order, to the list passed in, so
        /// IsEquiping turns true as soon as one position is read.
        /// </summary>
        private static void ReadPositions(JsonData json, System.Collections.Generic.List<string> positions)
        {
            if (json.ContainsKey("EquipingPos"))
            {
                foreach (JsonData pos in json["EquipingPos"])
                {
                    positions.Add((string)pos);
                }
            }
        }
    }
}
