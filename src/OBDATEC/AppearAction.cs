/*
 * Shows or hides the actor at one of the drama manager's pivot positions. The actor's Appear call
 * receives OnActionFinished as a callback and uses it to report completion.
 */
using UnityEngine;

namespace OBDATEC
{
    /// <summary>
    /// アクティブにする
    /// 対象==Pivot || 対象==キャラクター
    /// </summary>
    public class AppearAction : BaseDramaAction
    {
        public AppearAction(BaseDramaActor actor)
            :
            base(actor)
        {

        }

        public override void Play(string[] actionParams)
        {
            int isActive = int.Parse(actionParams[0]);
            int pivotindex = int.Parse(actionParams[1]);

            // Only a DramaCharacter uses the pivot index from the parameters; every other actor is
            // forced to pivot 2.
            pivotindex = _actor is DramaCharacter ? pivotindex : 2;

            // With no pivots or an index past the end, the action finishes at once so the sequence
            // is not left waiting.
            if (DramaManager.Instance.Pivots == null || DramaManager.Instance.Pivots.Length <= pivotindex)
            {
                OnActionFinished();
                return;
            }

            Transform pivot = DramaManager.Instance.Pivots[pivotindex];
            if (pivot == null)
            {
                OnActionFinished();
                return;
            }

            BaseDramaActor appear = _actor;
            appear.transform.localPosition = pivot.localPosition;
            appear.Appear(isActive == 0 ? false : true,OnActionFinished);
        }
        public override void Skip()
        {
            base.Skip();
        }

        protected override void OnActionFinished()
        {
            base.OnActionFinished();
        }
    }
}
