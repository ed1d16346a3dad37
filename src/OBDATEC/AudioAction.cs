/*
 * Starts a named sound through the shared audio controller, then finishes at once.
 */
using UnityEngine;
using OBDATEC;

namespace OBDATEC
{
    /// <summary>
    /// すぐ次に移る
    /// 
    /// 対象null
    /// </summary>
    public class AudioAction : BaseDramaAction
    {
        public AudioAction(BaseDramaActor actor)
            :
            base(actor)
        {

        }
        public override void Play(string[] actionParams)
        {
            AudioPrefabController.Instance.PlayAudio(actionParams[0], AudioPrefabController.AudioType.Sound);
            // Finishing right after PlayAudio lets the next action start without waiting for the
            // sound.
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
