/*
 * Drama action that shakes an actor. Play reads a direction from the parameters and creates a
 * temporary helper object under the actor's parent. The ShakeOnFinished component on that helper
 * runs the shake and calls back OnActionFinished, which deactivates and destroys the helper before
 * finishing.
 */
using UnityEngine;
using System;

namespace OBDATEC
{
    public class ShakeAction : BaseDramaAction
    {
        GameObject _shakeActor;

        GameObject ShakeActor
        {
            get { return _shakeActor; }
            set { _shakeActor = value; }
        }

        public ShakeAction(BaseDramaActor actor) : base(actor) { }

        /// <summary>
        /// Act [Shake] Action
        /// </summary>
        /// <param name="actionParams">[0] Direction</param>
        public override void Play(string[] actionParams)
        {
            // int.Parse throws when the first parameter is not a number.
            int shakeDirection = int.Parse(actionParams[0]);
            BaseDramaActor actor = _actor;
            GameObject shakeActor = new GameObject("Shake.Actor");
            shakeActor.transform.SetParent(actor.transform.parent);
            ShakeActor = shakeActor;

            ShakeOnFinished tessenController = shakeActor.GetComponent<ShakeOnFinished>();
            // The helper object is newly created, so GetComponent finds nothing and the component
            // is added.
            tessenController = tessenController == null ? shakeActor.gameObject.AddComponent<ShakeOnFinished>() : tessenController;
            tessenController.Shake(actor.gameObject, OnActionFinished, shakeDirection);
        }

        public override void Skip() { }

        protected override void OnActionFinished()
        {
            GameObject shakeActor = ShakeActor;
            // The field is cleared before the destroy, so a repeat call does not reach the same
            // object again.
            ShakeActor = null;
            if (shakeActor)
            {
                shakeActor.SetActive(false);
                GameObject.Destroy(shakeActor);
            }
            base.OnActionFinished();
        }
    }
}
