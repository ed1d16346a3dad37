/*
 * Reads a flag from the first parameter and passes it to the actor's Disappear together with
 * OnActionFinished, which reports when the action is done.
 */
using UnityEngine;
using OBDATEC;

namespace OBDATEC
{
    /// <summary>
    /// 非アクティブにする
    /// 対象==Pivot || キャラクター
    /// </summary>
    public class DisappearAction : BaseDramaAction
    {
        public DisappearAction(BaseDramaActor actor)
            :
            base(actor)
        {

        }
        public override void Play(string[] dramaParams)
        {
            BaseDramaActor appear = _actor;
            // Any nonzero value becomes true; a value that is not a number makes int.Parse throw.
            int active = int.Parse(dramaParams[0]);
            appear.Disappear(active != 0,OnActionFinished);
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
