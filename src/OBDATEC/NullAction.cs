/*
 * Does nothing when played or skipped, and OnActionFinished only forwards to the base class.
 */
using UnityEngine;

namespace OBDATEC
{
    ///<summary>
    ///振る舞いのない動作
    ///</summary>
	public class NullAction : BaseDramaAction
	{
        public NullAction(BaseDramaActor actor)
            :
            base(actor)
        {
            
        }

        public override void Play(string[] actionParams)
        {
           //なんもしない
        }

        /// <summary>
        /// Leaves out base.Skip, so the base class's skip behaviour does not run for this action.
        /// </summary>
        public override void Skip()
        {
            //なんもない
        }

        protected override void OnActionFinished()
        {
            base.OnActionFinished();
        }
	}
}
