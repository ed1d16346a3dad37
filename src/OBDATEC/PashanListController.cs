/*
 * Fills the derived-skill list for an original skill and marks the selected skill in it. The
 * two-argument Refresh records the selected skill first; the one-argument Refresh rebuilds the
 * list and re-marks whatever _skillID holds.
 */
using UnityEngine;

namespace OBDATEC
{
    public class PashanListController : MonoBehaviour
    {

        # region config
        public InfiniteListPopulator SkillPopulator;
        # endregion

        private int _skillID;

        public int SkillID
        {
            get { return _skillID; }
        }
		private int _oriSkillID;

        public void Refresh(int skillID,int oriSkillID)
        {
			_skillID = skillID;

			Refresh(oriSkillID);

        }

		/// <summary>
		/// Uses the _skillID already stored, so calling this overload alone keeps the previous
		/// selection.
		/// </summary>
		public void Refresh(int oriSkillID)
		{
			_oriSkillID = oriSkillID;
			
			SkillPopulator.InitTableView(BasePlayerInfoMediator<SkillMediator>.Instance.GetPashanSkills(oriSkillID));

			// Only the first PashanCellSelectController under the populator receives the
			// selection.
			SkillPopulator.gameObject.GetComponentInChildren<PashanCellSelectController>().SetSelect(_skillID);
		}

    }
}
