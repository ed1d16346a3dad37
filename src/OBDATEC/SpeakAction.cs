/*
 * Speak action: localizes the text by ID, looks up the speaker's name and talker prefab in the
 * actor data, and passes them to a DramaSpeaker's Display. Display gets OnActionFinished as its
 * callback.
 */
using UnityEngine;
using OBDATEC.Common;

namespace OBDATEC
{
    public class SpeakAction : BaseDramaAction
    {
        public SpeakAction(BaseDramaActor actor) : base(actor) { }

        /// <summary>
        /// Speak action
        /// </summary>
        /// <param name="actionParams">
        /// [0] TextID
        /// [1] Talker
        /// </param>
        public override void Play(string[] actionParams)
        {
            string content = Localization.Get(actionParams[0]);
            string speakerIDText = actionParams[1];

            // A speaker ID of "0" is rejected, and the action finishes at once without showing
            // anything.
            if (speakerIDText == "0")
            {
                Debug.LogError("[SpeakAction.Play] Invalid speaker");
                OnActionFinished();
                return;
            }

            BaseDramaActor actor = _actor;
            if (!(actor is DramaSpeaker))
            {
                Debug.LogError("[SpeakAction.Play] DramaActorData not implement interface [ISpeakActorSkill]");
                OnActionFinished();
                return;
            }

            // int.Parse throws when the speaker ID is not a number.
            int speakerID = int.Parse(speakerIDText);
            var speakerName = string.Empty;
            var talkerPath = string.Empty;
            // An ID missing from the actor data leaves the name and prefab path empty, but the
            // text is still displayed.
            if (BaseData<int, DramaActorData>.Data.ContainsKey(speakerID))
            {
                var data = BaseData<int, DramaActorData>.Data[speakerID];
                speakerName = Localization.Get(data.NPCID.ToString());
                talkerPath = data.PrefabName;
            }

            DramaSpeaker speaker = (DramaSpeaker)actor;
            // Array order matches DramaSpeaker.ActionDataIndex: name, content, talker prefab.
            speaker.Display(speakerID, new string[] { speakerName, content, talkerPath }, OnActionFinished);
        }

        public override void Skip()
        {
            if (_actor is DramaSpeaker)
            {
                DramaSpeaker speaker = _actor as DramaSpeaker;
                // The speaker shows the full text first; then the base Skip runs.
                speaker.Skip();
            }
            base.Skip();
        }

        protected override void OnActionFinished()
        {
            base.OnActionFinished();
        }
    }
}
