using UnityEngine;

namespace OBDATEC
{
    /// <summary>
    /// すぐ次に移る
    /// 
    /// 対象 = キャラクター
    /// </summary>
    public class ScaleAction : BaseDramaAction
    {
        public ScaleAction(BaseDramaActor actor)
            :
            base(actor)
        {

        }

        public override void Play(string[] actionParams)
        {
            // float.Parse uses the invariant culture, so "1.5" reads the same where the
            // decimal separator is a comma.
            float scale = float.Parse(actionParams[0], System.Globalization.CultureInfo.InvariantCulture);

            Transform tRoot = null;
            tRoot = _actor.transform;

            // The same value is used on all three axes, so proportions are kept. For example, 0.5
            // halves the size. A value of 0 makes the actor vanish from view without hiding it.
            tRoot.localScale = new Vector3(scale,scale,scale);

            OnActionFinished();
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
