/*
 * Base type for one step of a drama script: CreateAction maps a DramaActionType to a concrete
 * subclass bound to an actor, and falls back to NullAction for types it does not list. A caller
 * sets OnFinishedCallback and then calls Play with string parameters, or calls Skip. Subclasses
 * end by calling OnActionFinished, which fires the callback once and clears it, so a later Skip or
 * finish does nothing. SetBlockPanel lazily builds one input-blocking NGUI panel that every action
 * shares through a static field.
 */
using System;
using UnityEngine;

namespace OBDATEC
{
    public class BaseDramaAction
    {
        protected const int _blockDimensions = 5000;
        protected const int _blockPanelDepth = 1000;

        /// <summary>
        /// Cleared after its first invocation in OnActionFinished, so it must be set again before
        /// an action instance is reused.
        /// </summary>
        public Action<BaseDramaAction> OnFinishedCallback;

        /// <summary>
        /// Static, so the block panel is created once and shared across all actions and actors, and
        /// it stays parented under the parent of whichever actor first requested it.
        /// </summary>
        protected static GameObject _blockPanel;
        protected BaseDramaActor _actor;

        public BaseDramaAction(BaseDramaActor actor)
        {
            _actor = actor;
        }

        private GameObject BlockPanel
        {
            get { return _blockPanel; }
            set { _blockPanel = value; }
        }

        public static BaseDramaAction CreateAction(DramaActionType actionType, BaseDramaActor actor)
        {
            switch(actionType)
            {
                case DramaActionType.Appear:
                    return new AppearAction(actor);
                case DramaActionType.Disappear:
                    return new DisappearAction(actor);
                case DramaActionType.Speak:
                    return new SpeakAction(actor);
                case DramaActionType.Emotion:
                    return new EmotionAction(actor);
                case DramaActionType.Move:
                    return new MoveAction(actor);
                case DramaActionType.Shake:
                    return new ShakeAction(actor);
                case DramaActionType.Scale:
                    return new ScaleAction(actor);
                case DramaActionType.Guide:
                    return new GuideAction(actor);
                case DramaActionType.FadeToBlack:
                    return new FadeToBlackAction(actor);
                case DramaActionType.PlayEffect:
                    return new EffectAction(actor);
                case DramaActionType.PlayAudio:
                    return new AudioAction(actor);
                case DramaActionType.PlayMusic:
                    return new MusicAction(actor);
                case DramaActionType.PlayVoice:
                    return new VoiceAction(actor);
                // Any value not listed above yields a NullAction rather than throwing.
                default:
                    return new NullAction(actor);
            }
        }

        // Event Invoked when press skip button
        public virtual void Skip()
        {
            // The base skip only finishes; subclasses such as MoveAction and EmotionAction first
            // snap their effect to its end state and then call this.
            OnActionFinished();
        }

        // Event Invoked when need to Play Action
        public virtual void Play(string[] actionParams)
        {
        }

        protected void SetBlockPanel(bool value, BaseDramaActor actor)
        {
            var blockPanel = this.BlockPanel;
            if(blockPanel == null)
            {
                blockPanel = new GameObject("Guide_Block");
                blockPanel.layer = LayerMask.NameToLayer("NGUI");
                var uiWidget = blockPanel.AddComponent<UIWidget>();
                var uiPanel = blockPanel.AddComponent<UIPanel>();
                var boxCollider = blockPanel.AddComponent<BoxCollider>();
                // A 5000 by 5000 widget with a collider resized to match covers the view and
                // catches clicks, and panel depth 1000 draws it above lower-depth panels.
                uiWidget.SetDimensions(_blockDimensions, _blockDimensions);
                uiWidget.ResizeCollider();
                uiPanel.depth = _blockPanelDepth;
                blockPanel.transform.SetParent(actor.transform.parent);
                this.BlockPanel = blockPanel;
            }
            // This runs on every call, so passing false hides the panel without destroying it, and
            // it is reused on the next call.
            blockPanel.SetActive(value);
        }

        protected virtual void OnActionFinished()
        {
            // The null check plus clearing makes finishing idempotent, so a tween callback that
            // arrives after Skip has already finished is ignored.
            if(OnFinishedCallback != null)
            {
                OnFinishedCallback(this);
                OnFinishedCallback = null;
            }
        }
    }
}
