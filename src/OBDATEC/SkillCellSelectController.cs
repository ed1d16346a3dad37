/*
 * Highlights the selected skill cell. Each active SkillCellBehavior child has its ToggleAlpha
 * object switched on only when its SkillID equals the selected ID. Inactive cells are not found
 * and keep their state.
 */
using UnityEngine;

namespace OBDATEC
{
    public class SkillCellSelectController : MonoBehaviour
    {
        private int _skillID;

        public int SkillID
        {
            get { return _skillID; }
        }

        public void SetSelect(int skillID)
        {
            _skillID = skillID;
            var cells = gameObject.GetComponentsInChildren<SkillCellBehavior>();

            for (int i = 0; i < cells.Length; i++)
            {
                cells[i].ToggleAlpha.gameObject.SetActive(skillID == cells[i].SkillID);
            }
        }

    }
}
