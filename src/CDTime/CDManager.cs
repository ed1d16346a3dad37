/*
 * Records, per skill ID, when a skill was last used and its cooldown length, in one static
 * dictionary shared by every caller; lookups return that record, or null for an unused skill.
 */
using System;
using System.Collections.Generic;

namespace CDTime
{
    public class CDManager
    {
        static Dictionary<int, cddata> _allCDData = new Dictionary<int, cddata>();
        public static void UseSkill(int skillID, int cdtime)
        {
            if (!_allCDData.ContainsKey(skillID))
            {
                cddata aData = new cddata();
                aData.TriggerTime = DateTime.Now;
                aData.Cdtime = cdtime;
                _allCDData.Add(skillID, aData);
            }
            else
            {
                // A repeat use only refreshes the trigger time, so the cooldown passed now is
                // ignored and the first value stays.
                _allCDData[skillID].TriggerTime = DateTime.Now;
            }
        }
        public static cddata GetSkillLastTime(int skillID)
        {
            if (_allCDData.ContainsKey(skillID))
            {
                return _allCDData[skillID];
            }
            return null;
        }
    }
}
