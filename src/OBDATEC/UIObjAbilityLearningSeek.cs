/*
 * Fills the learning tab with four experience totals and twelve mastery skill cells read from a
 * PlayerInfo. OnTurnOn takes the main player's info when none is set. It then finds each skill
 * cell inside its group's "Grid" child by mastery id, hiding one class-dependent skill, and fills
 * the lookup arrays before writing any values. That order matters, because SetUIExp and
 * SetUILearnInfo read the arrays and cells that the earlier two steps set up. OnTurnOff clears the
 * info and the cell table and hides the object, so each turn-on rebuilds them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using OBDATEC.Common;
using Zenlebex.Framework.Logging;
using Zenlebex.Framework;
using Zenlebex.WB;

namespace OBDATEC
{
    public class UIObjAbilityLearningSeek : MonoBehaviour
    {
        /// <summary>
        /// Member names are "T" followed by a CharacterMastery group id and are parsed by name, so
        /// a group id with no matching member makes Enum.Parse throw. Each ordinal indexes
        /// ExpDisplay, AttribName and AbilityLocalize.
        /// </summary>
        public enum GroupIndex
        {
            T10500000,
            T10500300,
            T10500400,
            T10500500,
            Count,
        }
        /// <summary>
        /// Member names are "Class_" followed by a mastery id. The ordinals index Abilitys and
        /// LearningIndex, so this order must match LearningIndex.
        /// </summary>
        public enum Index
        {
            Class_10601000,
            Class_10602000,
            Class_10604000,
            Class_10605000,
            Class_10606000,
            Class_10607000,
            Class_10609000,
            Class_10611000,
            Class_10612000,
            Class_10613000,
            Class_10614000,
            Class_10615000,
            Count,
        }

        /// <summary>
        /// One entry per GroupIndex. Each is used both as an experience display and as the parent
        /// of that group's "Grid" of skill cells.
        /// </summary>
        public AbilityDisplayer[] ExpDisplay;
        public AbilityDisplayerPlus[] Abilitys;
        public OBDATEC.ClientPlugin.PlayerInfo CurrentInfo;
        public string[] AttribName;
        public string[] AbilityLocalize;
        public string[] ValueLocalize;
        public int[] LearningIndex;

		public void OnTurnOn ()
		{
            // An info object already assigned is kept. The main player's info is taken only when
            // the field is null and a current component exists.
            if (CurrentInfo == null && !MainPlayerInfoComponent.IsCurrentNull())
            {
                CurrentInfo = MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo;
            }

            SetUIComponent();
            SetUILocalizeData();

            SetUIExp();
            SetUILearnInfo();
		}

        public void OnTurnOff()
        {
            CurrentInfo = null;
            Abilitys = null;
            gameObject.SetActive(false);
        }

        void SetUIComponent()
        {
            // OnTurnOff clears the cell table, so it is built again at each turn-on and the hidden
            // skill follows the current player's class; a table still set is kept as is.
            if (Abilitys != null && Abilitys.Length > 0)
                return;

            Abilitys = new AbilityDisplayerPlus[(int)Index.Count];
            // The skill id chosen here, which depends on the player's class, is found and stored
            // like the others but its cell is hidden.
            int ignoreID = CurrentInfo.PlayerClass == (int)PlayerClass.Warrior ? 10602000 : 10601000;
            IEnumerator<int> keyGRP = CharacterMastery.GroupIDs.Keys.GetEnumerator();
            while (keyGRP.MoveNext())
            {
                // For example, group key 10500300 becomes "T10500300", which is GroupIndex ordinal
                // 1 and selects ExpDisplay[1].
                GroupIndex grpType = (GroupIndex)Enum.Parse(typeof(GroupIndex), ("T" + keyGRP.Current));
                IEnumerator<int> valIDs = CharacterMastery.GroupIDs[keyGRP.Current].GetEnumerator();
                while (valIDs.MoveNext())
                {
                    // For example, id 10604000 becomes "Class_10604000", which is ordinal 2 and
                    // fills Abilitys[2].
                    Index index = (Index)Enum.Parse(typeof(Index), "Class_" + valIDs.Current);
                    int group = (int)grpType;
                    // Each failed lookup below is logged and the id skipped. That leaves its
                    // Abilitys slot null, and SetUILearnInfo skips null slots.
                    if (ExpDisplay[group] == null)
                    {
                        CommonLogger.Error("[UIObjAbilityLearningSeek.OnInit] ExpDisplay index [" + group + "] is null");
                    }
                    else
                    {
                        Transform tfGroup = ExpDisplay[(int)grpType].transform.FindChild("Grid");
                        if (tfGroup == null)
                        {
                            CommonLogger.Error("[UIObjAbilityLearningSeek.OnInit] ExpDisplay index [" + group + "] can not find child [Grid]");
                        }
                        else
                        {
                            Transform tfValue = tfGroup.FindChild(valIDs.Current.ToString());
                            if (tfValue == null)
                            {
                                CommonLogger.Error("[UIObjAbilityLearningSeek.OnInit] ExpDisplay index [" + group + "]'s child [Grid] can not find its child [" + valIDs.Current.ToString()+ "]");
                            }
                            else
                            {
                                AbilityDisplayerPlus cell = tfValue.GetComponent<AbilityDisplayerPlus>();
                                if (cell == null)
                                {
                                    CommonLogger.Error("[UIObjAbilityLearningSeek.OnInit] GameObject [" + tfValue + "] not contain component [AbilityDisplayerPlus]");
                                }
                                else
                                {
                                    int group2 = (int)index;
                                    Abilitys[group2] = cell;
                                    // The cell is stored even when hidden, so SetUILearnInfo still
                                    // fills it in.
                                    Abilitys[group2].gameObject.SetActive(valIDs.Current != ignoreID);
                                }
                            }
                        }
                    }
                }
            }
        }

        void SetUILocalizeData()
        {
            // Entry i of AbilityLocalize and entry i of AttribName both belong to GroupIndex i.
            AbilityLocalize = new string[] {"206", "207", "208", "209"};
            AttribName = new string[] 
            { 
                "BattleExp", 
                "HeathExp", 
                "SaviorExp", 
                "CommonExp" 
            };
            LearningIndex = new int[]
            {
                10601000, 10602000, 10604000, 10605000, 10606000, 10607000,
                10609000, 10611000, 10612000, 10613000, 10614000, 10615000
            };
            // These formats are indexed by AttributeType - 1: type 1 uses "+{0}%", type 2 uses
            // "{0}% off" and type 3 uses "-{0}sec".
            ValueLocalize = new string[] 
            { 
                "+{0}%", 
                "{0}% off", 
                "-{0}sec" 
            };
        }

        void SetUIExp()
        {
            for (int i = 0; i < (int)(GroupIndex.Count); i++)
            {
                if (ExpDisplay[i] == null)
                {
                    CommonLogger.Error("[UIObjAbilityLearningSeek.SetUIExp] ExpDisplay index [" + i + "] is null");
                    continue;
                }
                if (AttribName[i] == null)
                {
                    CommonLogger.Error("[UIObjAbilityLearningSeek.SetUIExp] AttribName index [" + i + "] is null");
                    continue;
                }
                if (AbilityLocalize[i] == null)
                {
                    CommonLogger.Error("[UIObjAbilityLearningSeek.SetUIExp] AbilityLocalize index [" + i + "] is null");
                    continue;
                }

                // The experience total is read as a player property named by AttribName[i], for
                // example "BattleExp" for group 0.
                long value = CurrentInfo.GetCurPropVal(AttribName[i]);
                ExpDisplay[i].Show(Localization.Get(AbilityLocalize[i]), value.ToString());
            }
        }

        void SetUILearnInfo()
        {
            for (int i = 0; i < (int)(Index.Count); i++)
            {
                if (Abilitys[i] == null)
                    continue;
                
                // Enum.Parse accepts a numeric string, so "3" gives the member with value 3,
                // Class_10605000.
                Index index = (Index)Enum.Parse(typeof(Index), i.ToString());
                
                string value;
                // The property named after the member, for example "Class_10605000", is used as
                // the key of the player's CharacterMastery entry.
                int key = (int)CurrentInfo.GetCurPropVal(index.ToString());
                int learnLv = 0;
                // There are three cases. If the player's entry exists, its level and its value
                // divided by the learning divisor are shown. Otherwise, if the skill's base entry
                // exists, level 0 and value 0 are shown in that entry's format. If neither exists,
                // the error is logged and the cell is left unchanged.
                if (CharacterMastery.Data.ContainsKey(key))
                {
                    CharacterMastery learningData = CharacterMastery.Data[key];
                    learnLv = learningData.LV;
                    float divisor = UILearningController.Instance.GetLearningDivisor();
                    float tmpValue = (float)learningData.AttributeValue;
                    // For example, with AttributeValue 150, a divisor of 100 and type 1, the text
                    // is "+1.5%".
                    value = string.Format(ValueLocalize[learningData.AttributeType - 1], (tmpValue / divisor));
                }
                else if (CharacterMastery.Data.ContainsKey(LearningIndex[i]))
                {
                    CharacterMastery learningInfo = CharacterMastery.Data[LearningIndex[i]];
                    value = string.Format(ValueLocalize[learningInfo.AttributeType - 1], 0);
                }
                else
                {
                    CommonLogger.Error("[UIObjAbilityLearningSeek.SetUILearnInfo] CharacterMastery not contain key [" + LearningIndex[i] + "]");
                    continue;
                }

                // The skill name key is "N" followed by the mastery id at the same position in
                // LearningIndex.
                Abilitys[i].Show(Localization.Get("N" + LearningIndex[i].ToString()), Localization.Get("281") + " " + learnLv, value);
            }
        }
	}
}
