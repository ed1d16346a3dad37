/*
 * Shows a skill's experience requirement from SkillLearnData, truncated to an int and written as
 * text.
 */
using UnityEngine;
using OBDATEC.Common;

namespace OBDATEC
{
    public class SkillExpRequest : MonoBehaviour
    {
        #region config
        public UILabel ExpLabel;
        #endregion

        public void Refresh(int skillID)
        {
            ExpLabel.text = ((int)BaseData<int, SkillLearnData>.Data[skillID].SkillLearnExpReq).ToString();
        }
    }
}
