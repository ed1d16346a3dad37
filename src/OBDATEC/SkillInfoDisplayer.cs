/*
 * Fills a skill's labels, or blanks them when the ID has no SkillMainData entry. The level label
 * joins localized text "281" with either localized text "695" for derivation skills or the numeric
 * level. Effect, name and introduction use the localization keys "C"+ID, "N"+ID and "E"+GroupID.
 * The SP label shows the ConsumeSP value. Introduction, SkillName and SP are optional and skipped
 * when not assigned.
 */
using UnityEngine;
using OBDATEC.Common;

namespace OBDATEC
{
    public class SkillInfoDisplayer : MonoBehaviour
    {
        #region config
        public UILabel SkillLevel;
        public UILabel EffectDescription;
        public UILabel SPLabel;
        public UILabel Introduction;
        public UILabel SkillName;
        public UILabel SP;
        #endregion

        public void Refresh(int skillID)
        {
            if (BaseData<int, SkillMainData>.Data.ContainsKey(skillID))
            {
                if (SkillShowInfo.IsDerivation(skillID))
                {
                    SkillLevel.text = Localization.Get("281") + Localization.Get("695");
                }
                else
                {
                    SkillLevel.text = Localization.Get("281") + BaseData<int, SkillMainData>.Data[skillID].Level.ToString();
                }
                EffectDescription.text = Localization.Get("C" + skillID);
                // Assumes that every ID with a SkillMainData entry also has a SkillDamageData
                // entry.
                SPLabel.text = BaseData<int, SkillDamageData>.Data[skillID].ConsumeSP.ToString();

                if (Introduction != null)
                {
                    Introduction.text = Localization.Get("E" + BaseData<int, SkillDamageData>.Data[skillID].GroupID);
                }

                if (SkillName != null)
                {
                    SkillName.text = Localization.Get("N" + skillID);
                }
                // The SP object is shown only when there is data, so a blank skill shows no SP
                // cost.
                if (SP != null)
                {
                    SP.gameObject.SetActive(true);
                }
            }
            else
            {
                SkillLevel.text = string.Empty;
                EffectDescription.text = string.Empty;
                SPLabel.text = string.Empty;

                if (Introduction != null)
                {
                    Introduction.text = string.Empty;
                }

                if (SkillName != null)
                {
                    SkillName.text = string.Empty;
                }

                if (SP != null)
                {
                    SP.gameObject.SetActive(false);
                }
            }
        }
    }
}
