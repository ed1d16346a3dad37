/*
 * Acts as a tutorial trigger for a UIAwakeVertex. While tutorial mode is on and this trigger is
 * the current step, it checks whether the vertex's AwakeUID matches one of ItemIDs. If so, it
 * advances the tutorial three steps once the vertex is open, then runs the base trigger's Update.
 * Outside tutorial mode it disables itself.
 */
using UnityEngine;

namespace OBDATEC
{
    public class UITutorialAwakeVertex : UiTutorialTrigger
    {
        public string[] ItemIDs;

        public UIAwakeVertex AwakeVertex;

        // Use this for initialization
        void Start()
        {
            if (AwakeVertex == null)
            {
                AwakeVertex = gameObject.GetComponent<UIAwakeVertex>();
            }
        }

        // Update is called once per frame
        protected override void Update()
        {
            if (UITutorialMeditor.Instance.IsTutorialMode)
            {
                if (UITutorialMeditor.Instance.IsCurrentTutorialStep(this) && AwakeVertex != null)
                {
                    // The match compares AwakeUID.ToString() exactly with each string in ItemIDs.
                    if (IsThisItem(AwakeVertex.AwakeUID.ToString()))
                    {
                        CheckVertexState();
                        base.Update();
                    }
                }
            }
            else
            {
                this.enabled = false;
            }
        }

        private bool IsThisItem(string itemid)
        {
            for (int i = 0; i < ItemIDs.Length; i++)
            {
                if (ItemIDs[i] == itemid)
                {
                    return true;
                }
            }
            return false;
        }

        private void CheckVertexState()
        {
            if (AwakeVertex.IsOpen)
            {
                UITutorialMeditor.Instance.GoNextStep();
                UITutorialMeditor.Instance.GoNextStep();
                UITutorialMeditor.Instance.GoNextStep();
            }
        }
    }
}
