/*
 * Writes "LV " plus the level, the localized effect text ("C"+ID) and the SP cost for a skill.
 * There is no existence check, so an ID missing from either table fails at the lookup.
 */
using UnityEngine;
using OBDATEC.Common;

namespace OBDATEC
{
    public class SkillLearnInfoDisplayer : MonoBehaviour
    {
        #region config
        public UILabel SkillLevel;
        public UILabel EffectDescription;
        public UILabel SPLabel;
        #endregion

        public void Refresh(int skillID)
        {
            SkillLevel.text = "LV " + BaseData<int, SkillMainData>.Data[skillID].Level.ToString();
            EffectDescription.text = Localization.Get("C" + skillID);
            SPLabel.text = BaseData<int, SkillDamageData>.Data[skillID].ConsumeSP.ToString();
        }
    }
}
