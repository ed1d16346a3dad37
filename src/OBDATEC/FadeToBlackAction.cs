/*
 * Tints an actor's widget, and every child widget including inactive ones, either gray or white
 * depending on a numeric mode parameter.
 */
using UnityEngine;

namespace OBDATEC
{
    public class FadeToBlackAction : BaseDramaAction
    {
        private enum FadeMode
        {
            ToNormal,
            ToGray
        }
        public FadeToBlackAction(BaseDramaActor actor) : base(actor)
        {
        }

        public override void Play(string[] actionParams)
        {
            // Mode 1 (ToGray) gives gray; 0 and any other value give white, which restores the
            // normal tint.
            var type = int.Parse(actionParams[0]);

            BaseDramaActor mSelf = _actor;

            var color = type == (int)FadeMode.ToGray ? Color.gray : Color.white;

            UIWidget widget = null;
            widget = mSelf.GetComponent<UIWidget>();
            widget = widget == null ? mSelf.gameObject.AddComponent<UIWidget>() : widget;
            widget.color = color;

            UIWidget[] widgets = null;
            // Passing true includes inactive children, so widgets that are currently hidden are
            // tinted too.
            widgets = mSelf.GetComponentsInChildren<UIWidget>(true);
            widgets = widgets == null ? new UIWidget[1] : widgets;
            for(int i = 0; i < widgets.Length; i++)
            {
                if(widgets[i] == null)
                    continue;
                widgets[i].color = color;
            }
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
