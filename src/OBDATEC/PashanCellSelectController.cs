/*
 * Tracks the selected Pashan cell. SetSelect stores the id, shows ToggleAlpha only on active child
 * cells whose SkillID matches, and re-targets OkBtnController through RefreshPashan. Refresh
 * stores the id without touching the cells or the button.
 */
using UnityEngine;


namespace OBDATEC
{
    public class PashanCellSelectController : MonoBehaviour 
    {

        public OkBtnController OkBtnController;

        private int _skillID;
        public int SkillID { get { return _skillID; } }

        public void SetSelect(int skillID)
        {
            _skillID = skillID;

            PashanCellBehavior[] cell = gameObject.GetComponentsInChildren<PashanCellBehavior>();
            foreach(PashanCellBehavior item in cell)
            {
                item.ToggleAlpha.gameObject.SetActive(skillID == item.SkillID);
            }


            OkBtnController.RefreshPashan( skillID);
        }

        public void Refresh(int skillID)
        {
            _skillID = skillID;
        }

    }
}
