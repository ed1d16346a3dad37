/*
 * Sets a DramaCharacter's emotion from a numeric parameter and lets the character call back when
 * it is done. Skip reapplies the same emotion with false as the second argument and no callback,
 * then finishes.
 */
using UnityEngine;

namespace OBDATEC
{
    public class EmotionAction : BaseDramaAction
    {
        private EmotionType _emotion;

        public EmotionAction(BaseDramaActor actor) : base(actor)
        {
        }

        public override void Play(string[] actionParams)
        {
            BaseDramaActor mSelf = _actor;
            // Actors that are not characters are logged and finished immediately.
            if(!(mSelf is DramaCharacter))
            {
                Debug.LogError("[EmotionAction.Play] actor is not [DramaCharacter]");
                OnActionFinished();
                return;
            }

            // The parameter is the integer value of an EmotionType, and it is stored so Skip can
            // reapply it.
            _emotion = (EmotionType)int.Parse(actionParams[0]);

            DramaCharacter character = null;
            character = (mSelf as DramaCharacter);

            character.SetEmotion(_emotion, true, OnActionFinished);
        }

        public override void Skip()
        {
            (_actor as DramaCharacter).SetEmotion(_emotion, false, null);
            base.Skip();
        }


        protected override void OnActionFinished()
        {
            base.OnActionFinished();
        }
    }
}
