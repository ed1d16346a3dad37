/*
 * After a 0.1-second delay, clears ShowSkillsTab on every active SkillCellBehavior child. Invoke
 * finds closeTab by its name string, so renaming that method breaks the call.
 */
using UnityEngine;

namespace OBDATEC
{
    public class SkillCellSetController : MonoBehaviour
    {
        public void CloseTab()
        {
            Invoke("closeTab", 0.1f);
        }

        private void closeTab()
        {
            var cells = gameObject.GetComponentsInChildren<SkillCellBehavior>();

            for (int i = 0; i < cells.Length; i++)
            {
                cells[i].ShowSkillsTab = false;
            }
        }
    }
}
