/*
 * A skill cell: Init takes a boxed int skill ID and shows its localized name. If the info label is
 * set, it also shows text keyed by the skill's GroupID. It then looks for a shared name label. A
 * click notifies the skill mediator, copies the name into that label and selects the skill in the
 * enclosing PashanCellSelectController.
 */
using UnityEngine;
using OBDATEC.Common;

namespace OBDATEC
{
    public class PashanCellBehavior : InfiniteItemBehavior
    {		
		public UISprite IconSprite;

        public UILabel PashanCellInfo;

        public TweenAlpha ToggleAlpha;

        public UILabel Label;

        public UILabel PashNameLabel;

        private int _skillID;

        public int SkillID { get { return this._skillID; } }

		public override void Init(object data)
		{
			// data must be a boxed int; any other type throws InvalidCastException here.
			this._skillID = (int)data;

			this.Label.text = Localization.Get("N" + this._skillID);

            if (PashanCellInfo != null)
            {
                PashanCellInfo.text = Localization.Get("E" + BaseData<int, SkillMainData>.Data[this._skillID].GroupID);
            }

            if (PashNameLabel == null)
            {
                // Walks up from this cell to the first ancestor with a direct child named
                // PashanInfo and borrows that page's PashNameLabel. Cells under the same page
                // therefore all write one label.
                Transform fatherT = this.gameObject.GetComponent<Transform>();
                if (fatherT != null)
                {
                    while (fatherT.Find("PashanInfo") == null)
                    {
                        fatherT = fatherT.parent;

                        if (fatherT == null)
                        {
                            Debug.LogError("[PashanCellBehavior.Init] PashNameLabel No Found");

                            break;
                        }
                    }

                    fatherT = fatherT.Find("PashanInfo");
                    if (fatherT != null)
                    {
                        PashanInfoPage pip = fatherT.gameObject.GetComponent<PashanInfoPage>();
                        if (pip != null)
                        {
                            PashNameLabel = pip.PashNameLabel;
                        }
                    }
                }
            }
		}

        public void OnCellClicked()
        {
            // The mediator is notified before the name label and the selection change.
            BasePlayerInfoMediator<SkillMediator>.Instance.OnPashanCellClicked.Invoke(this._skillID);

            if (PashNameLabel != null)
            {
                PashNameLabel.text = Localization.Get("N" + this._skillID);
            }

            PashanCellSelectController controller = this.gameObject.GetComponentInParent<PashanCellSelectController>();

            // ToggleAlpha is shown only when a select controller is found above the cell.
            if (controller != null)
            {
                controller.SetSelect(this._skillID);

                if (ToggleAlpha != null)
                {
                    ToggleAlpha.gameObject.SetActive(true);
                }
            }
        }
    }
}
