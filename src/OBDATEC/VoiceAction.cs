/*
 * Voice action: plays or stops a voice clip by name and finishes right away without waiting for
 * the audio.
 */
namespace OBDATEC
{
    public class VoiceAction : BaseDramaAction
    {
        public VoiceAction(BaseDramaActor actor) : base(actor) { }

        /// <summary>
        /// Play voice action
        /// </summary>
        public override void Play(string[] actionParams)
        {
            string clipName = actionParams[0];
            int isLoop = 0;
            // If parsing fails, TryParse leaves 0, so an unreadable flag stops the clip.
            int.TryParse(actionParams[1], out isLoop);
            if (isLoop == 0)
                AudioPrefabController.Instance.StopAudio(clipName);
            else
                AudioPrefabController.Instance.PlayAudio(clipName, AudioPrefabController.AudioType.Voice, false);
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
