/*
 * Displays one enchant: the title is localized from "N" plus the enchant ID, and the icon sprite
 * name comes from that ID's Icontable row before the enchant's own atlas is loaded.
 * Non-EnchantData input or a missing icon row is logged and stops Init, the latter only after the
 * title is set.
 */
using UnityEngine;
using OBDATEC.Common;
using Zenlebex.Framework.Logging;

namespace OBDATEC
{
    public class AbilityBehavior : InfiniteItemBehavior  
    {
        public UISprite EnhantIcon;
        public UILabel EnhantContent;

        public override void Init(object data)
        {
            if (!(data is EnchantData))
            {
                CommonLogger.Error("[AbilityBehavior.Init] data isn't EnchantData");
                return;
            }

            EnchantData enchantData = data as EnchantData;
            int id = enchantData.ID;

            // Init Title
            EnhantContent.text = Localization.Get("N" + id);

            // Init Icon
            if (!BaseData<string, Icontable>.Data.ContainsKey(id.ToString()))
            {
                CommonLogger.Error("[AbilityBehavior.Init] Icontable not contain key [" + id + "]");
                return;
            }
            EnhantIcon.spriteName = BaseData<string, Icontable>.Data[id.ToString()].IconID;
            UIAtlasLoader.LoadAtlas(enchantData.AtlasName, EnhantIcon, this);
        }
    }
}
