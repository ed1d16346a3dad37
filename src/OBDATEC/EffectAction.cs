/*
 * Spawns a named effect from the Effect pool as a child of the actor. It places the effect at an x
 * derived from a pivot and a fixed EffectHeight, and makes each of its transforms render in front
 * of the actor's widget. The effect is scheduled for destruction after EffectDuration, and the
 * action finishes at once instead of waiting for it.
 */
using System;
using UnityEngine;

namespace OBDATEC
{
    public class EffectAction : BaseDramaAction
    {
        public EffectAction(BaseDramaActor actor) : base(actor)
        {
        }

        public override void Play(string[] actionParams)
        {
            // Expects two parameters: the effect name and a pivot index as a decimal string;
            // int.Parse throws on a non-numeric index.
            string effectName = actionParams[0];
            string pivot = actionParams[1];
            string tag = "Effect";
            string ab = "ResourcesAB/Effect/";

            BaseDramaActor mSelf = _actor;

            GameObject obj = null;
            obj = PoolHelper.Spawn(tag, ab + effectName, mSelf.gameObject);
            // A missing effect still finishes the action, so the drama sequence does not stall on
            // it.
            if(obj == null)
            {
                Debug.LogError("[EffectAction.Play] Effect pool not contain [" + effectName + "]");
                OnActionFinished();
                return;
            }

            UIWidget widget = null;
            widget = mSelf.GetComponent<UIWidget>();
            // A widget is added when absent so the render queue components have a widget to order
            // against.
            widget = widget == null ? mSelf.gameObject.AddComponent<UIWidget>() : widget;

            UIlayerSettingHelper.SettingLayer(obj, "NGUI", true);

            Transform[] trans = null;
            trans = obj.GetComponentsInChildren<Transform>();
            trans = trans == null ? new Transform[1] : trans;

            for(int i = 0; i < trans.Length; i++)
            {
                if(trans[i] == null)
                    continue;
                SZUIRenderQueue item = null;
                item = trans[i].gameObject.AddComponent<SZUIRenderQueue>();
                item.Widget = widget;
                item.FrontOfWidget = true;
            }

            int pivotIndex = int.Parse(pivot);
            Vector3 offset = new Vector3();
            // Example: a pivot x of -200 and a widget width of 300 give x = -50; the integer width
            // is halved with integer division, so an odd width loses half a unit.
            offset.x = DramaManager.Instance.Pivots[pivotIndex].localPosition.x + widget.width / 2;
            offset.y = DramaManager.Instance.EffectHeight;
            offset.z = 0;

            
            obj.transform.parent = mSelf.gameObject.transform;
            obj.transform.localPosition = offset;

            UIlayerSettingHelper.SettingLayer(obj, mSelf.gameObject.layer, true);

            UnityEngine.Object.Destroy(obj, DramaManager.Instance.EffectDuration);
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
