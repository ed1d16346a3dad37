/*
 * Displays one skill's localized name with its level and its description, and hands the skill ID
 * to the damage info panel. Awake hides the icon and both labels, and Init shows them again only
 * when the skill exists in SkillMainData, so an unknown ID leaves the cell blank.
 */
using UnityEngine;

using OBDATEC.Common;

namespace OBDATEC
{
    public class UIAwakeSkillCell : MonoBehaviour
    {
        public UILabel SkillName;
        public UILabel SkillInfo;
        public UISprite CellIcon;
        public UIObjSkillSlotRightDamageInfo DamageInfo;

        public void Init(int skillID)
        {
            if (!BaseData<int, SkillMainData>.Data.ContainsKey(skillID))
            {
                Zenlebex.Framework.Logging.CommonLogger.Error("[UIAwakeSkillCell.Init] SkillMainData not contain key [" + skillID + "]");
                return;
            }
            SkillMainData curMainData = BaseData<int, SkillMainData>.Data[skillID];
            // The name key is "N" plus the ID and the description key is "C" plus the ID. For
            // example, skill 1001 at level 3 shows the text for "N1001" followed by " Lv.3".
            SkillName.text = Localization.Get("N" + skillID) + " Lv." + curMainData.Level.ToString();
            SkillInfo.text = Localization.Get("C" + skillID);
            DamageInfo.SkillID = skillID;

            CellIcon.gameObject.SetActive(true);
            SkillName.gameObject.SetActive(true);
            SkillInfo.gameObject.SetActive(true);
        }

        private void Awake()
        {
            CellIcon.gameObject.SetActive(false);
            SkillName.gameObject.SetActive(false);
            SkillInfo.gameObject.SetActive(false);
        }
    }
}
