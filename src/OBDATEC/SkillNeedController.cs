/*
 * Fills the requirement rows for learning a skill. Needs[0] shows the player-level requirement.
 * The remaining rows show the prerequisite skills from a different SkillFamilyID, each with its
 * level and learned state. Rows left over are hidden. A skill with no SkillLearnData entry leaves
 * every row as it was.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.Common;

namespace OBDATEC
{
    public class SkillNeedController : MonoBehaviour
    {
        # region config
        public SkillNeed[] Needs;
        # endregion

        public enum NeedType
        {
            LimitLevel = 0,
            PreSkill1 = 1,
            PreSkill2 = 2,
        }

        public void Refresh(int skillID)
        {
            if (BaseData<int, SkillLearnData>.Data.ContainsKey(skillID))
            {
                int level = BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.PlayerLevel;
                int levelReq = BaseData<int, SkillLearnData>.Data[skillID].PlayerLevelReq;
                // For example, player level 20 against a requirement of 25 gives false, so the
                // row's color tweeners run.
                bool isLocalSatisfied = (levelReq <= level);
                Needs[0].Display(Localization.Get("432"), "LV" + levelReq, isLocalSatisfied);

                List<int> prereq = new List<int>();
                foreach (var preSkillID in BaseData<int, SkillLearnData>.Data[skillID].SkillIDPreReq)
                {
                    prereq.Add(preSkillID);
                }

                // j walks the prerequisites and i walks the rows from 1. A same-family
                // prerequisite advances j, while i-- cancels the loop's i++, so that row is
                // reused. For prerequisites [A from the same family, B] and three rows, B goes
                // into Needs[1] and Needs[2] is hidden. Prerequisites beyond the available rows
                // are not shown.
                int j = 0;
                for (int i = 1; i < Needs.Length; i++)
                {
                    if (j < prereq.Count)
                    {
                        int preSkillID = prereq[j];

                        if (BaseData<int, SkillLearnData>.Data[preSkillID].SkillFamilyID == BaseData<int, SkillLearnData>.Data[skillID].SkillFamilyID)
                        {
                            j++;
                            i--;
                            continue;
                        }

                        // The learned state comes from SkillLearnInfo.LearnInfoMap, which must
                        // hold an entry for every prerequisite that is displayed.
                        bool isSkillReqSatisfied = SkillLearnInfo.LearnInfoMap[preSkillID].Learned;
                        Needs[i].gameObject.SetActive(true);
                        Needs[i].Display(Localization.Get("N" + preSkillID), BaseData<int, SkillMainData>.Data[preSkillID].Level.ToString(), isSkillReqSatisfied);
                        j++;
                    }
                    else
                    {
                        Needs[i].gameObject.SetActive(false);
                    }
                }

            }
        }
    }
}
