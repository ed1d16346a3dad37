/*
 * Base for actors that can speak. Display and Skip are left to subclasses, and ActionDataIndex
 * fixes the slot order of the actionData array passed to Display.
 */
using System;
namespace OBDATEC
{
    public abstract class DramaSpeaker : BaseDramaActor
    {
        /// <summary>
        /// Callers must build actionData in this order: name, content, talker prefab.
        /// </summary>
        public enum ActionDataIndex
        {
            Name,
            Content,
            TalkerPrefabName,
        }

        public abstract void Skip();
        public abstract void Display(int actorParams, string[] actionData, Action finishedCallback);
    }
}
