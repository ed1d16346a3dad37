/*
 * Lists the main player's base combat attributes for their class and level, next to the bonus
 * coming from the final attributes. Refresh first makes sure the displayer array exists, building
 * it from children named after the Index values under Widget/ScrollView/Table, and then writes
 * each displayer. The Index enum ties these together: slot i of Abilitys and of AbilityLocalize,
 * and the dictionary key for that slot, all come from the enum value numbered i.
 */
namespace OBDATEC
{
    using System;
    using UnityEngine;
    using Zenlebex.Framework.Logging;
    using OBDATEC.ClientPlugin;
    using System.Linq;
    using OBDATEC.Protocol;
    using OBDATEC.Common;

    public class UIObjAbliltyInfoSeek : MonoBehaviour
    {
        /// <summary>
        /// Order matters: each name is both a child object name and an attribute key, and Count
        /// gives the number of slots.
        /// </summary>
        public enum Index
        {
            HP_MAX,
            SP_MAX,

            ATK_LIGHT,
            ATK_DARK,
            DEF_LIGHT,
            DEF_DARK,
            ATK_BOSS_BONUS,
            CRITICAL,

            Count
        }

        public AbilityDisplayerPlus[] Abilitys;
        public string[] AbilityLocalize;

        public void OnTurnOn()
        {
            Refresh();
        }
        public void OnTurnOff()
        {
            this.gameObject.SetActive(false);
        }

        public void Refresh()
        {
            SetUIComponent();

            PlayerInfo player = null;
            if (player == null)
            {
                if (!MainPlayerInfoComponent.IsCurrentNull())
                    player = MainPlayerInfoComponent.Current.Info as PlayerInfo;
            }

            CombatData comdata = player.CombatInfo;
            if(CharAttrMainData.DataDict.ContainsKey((int)player.PlayerClass))
            {
                // Base values for the class at the player's level; delta is how far the final
                // value exceeds them.
                CharAttrMainData data = CharAttrMainData.DataDict[(int)player.PlayerClass][player.PlayerLevel];

                int delta = 0;
                for (int i = 0; i < Abilitys.Length; i++)
                {
                    if (Abilitys[i] != null)
                    {
                        // Parsing the numeric string gives the enum value numbered i; for example
                        // 2 gives ATK_LIGHT, whose name is then the key in both dictionaries.
                        UIObjAbliltyInfoSeek.Index type = (UIObjAbliltyInfoSeek.Index)((int)(Enum.Parse(typeof(UIObjAbliltyInfoSeek.Index), i.ToString())));
                        delta = comdata.FinalAttrData[type.ToString()] - data.CombatAttrData[type.ToString()];

                        // CRITICAL values are divided by 100 and shown with a percent sign, so a
                        // base of 500 and a delta of 150 show 5% and +1.5%. Other values are shown
                        // whole. Only positive deltas get a plus, so negative ones keep their
                        // minus and zero shows 0.
                        if(type == UIObjAbliltyInfoSeek.Index.CRITICAL)
                            Abilitys[i].Show(Localization.Get(AbilityLocalize[i]),
                                             (data.CombatAttrData[type.ToString()] / 100.0f).ToString() + "%",
                                             (delta > 0 ? "+" : string.Empty) + (delta / 100.0f).ToString() + "%");
                        else
                            Abilitys[i].Show(Localization.Get(AbilityLocalize[i]),
                                             (data.CombatAttrData[type.ToString()]).ToString(),
                                             (delta > 0 ? "+" : string.Empty) + delta.ToString());
                    }

                }
            }
            
        }

        /// <summary>
        /// Runs only while Abilitys is unset or empty, so an array filled in the inspector is kept.
        /// A missing Widget, ScrollView or Table logs an error and leaves Abilitys as it was.
        /// </summary>
        private void SetUIComponent()
        {
            if (Abilitys == null || Abilitys.Length <= 0)
            {
                Transform widgetInstance = this.transform.FindChild("Widget");
                if (widgetInstance == null)
                {
                    CommonLogger.Error("[UIObjAbliltyInfoSeek.SetUIComponent] GameObject name [" + this.gameObject.name + "] can not find child [Widget]");
                    return;
                }
                Transform scrollInstance = widgetInstance.FindChild("ScrollView");
                if (scrollInstance == null)
                {
                    CommonLogger.Error("[UIObjAbliltyInfoSeek.SetUIComponent] GameObject name [" + widgetInstance.name + "] can not find child [ScrollView]");
                    return;
                }
                Transform tableInstance = scrollInstance.FindChild("Table");
                if (tableInstance == null)
                {
                    CommonLogger.Error("[UIObjAbliltyInfoSeek.SetUIComponent] GameObject name [" + scrollInstance.name + "] can not find child [Table]");
                    return;
                }

                Abilitys = new AbilityDisplayerPlus[(int)UIObjAbliltyInfoSeek.Index.Count];
                for (int i = 0; i < (int)UIObjAbliltyInfoSeek.Index.Count; i++)
                {
                    UIObjAbliltyInfoSeek.Index type = (UIObjAbliltyInfoSeek.Index)((int)(Enum.Parse(typeof(UIObjAbliltyInfoSeek.Index), i.ToString())));
                    Transform abilityInstance = tableInstance.FindChild(type.ToString());
                    // A missing child leaves a null slot, which Refresh skips.
                    if (abilityInstance == null)
                        continue;

                    AbilityDisplayerPlus ability = abilityInstance.GetComponent<AbilityDisplayerPlus>();
                    if (ability == null)
                    {
                        CommonLogger.Error("[UIObjAbliltyInfoSeek.SetUIComponent] GameObject name [" + abilityInstance.name + "] not contain component [AbilityDisplayerPlus]");
                        continue;
                    }

                    Abilitys[i] = ability;

                }

                // Localization keys in Index order, one per slot; they are assigned only together
                // with the array built above.
                AbilityLocalize = new string[]{
                    "145",
                    "146",
                    "148",
                    "149",
                    "150",
                    "151",
                    "147",
                    "155"
                };

            }
        }
    }
}
