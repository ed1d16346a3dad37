using UnityEngine;
using OBDATEC;
using Zenlebex.Framework;

namespace Zenlebex.WB
{
    /// <summary>
    /// Plays an animation trigger on what the player interacts with: a spawned actor (by its ActorInfoID)
    /// or an NPC's menu toggle.
    /// </summary>
    public static class PlayerInfoMecanimeTrigger
    {
        public enum TriggerType
        {
            OnInterAct
        }

        /// <summary>
        /// The actor spawned under actorInfoID; nothing plays when none is spawned.
        /// </summary>
        public static void MecanimeTrigger(int actorInfoID, TriggerType type)
        {
            GameObject obj;
            if (!Singleton<UnitySpawnContainer>.Instance.GameObjects.TryGetValue(actorInfoID, out obj) || obj == null)
            {
                return;
            }
            PlayerInfoComponent component = obj.GetComponent<PlayerInfoComponent>();
            if (component != null && type == TriggerType.OnInterAct)
            {
                component.OnInterAct();
            }
        }

        /// <summary>
        /// The NPC that carries the toggle; an NPC without an EmotionController plays nothing.
        /// </summary>
        public static void MecanimeTrigger(MenuToggle npc, TriggerType type)
        {
            EmotionController emotion = npc == null ? null : npc.GetComponentInChildren<EmotionController>();
            if (emotion != null && type == TriggerType.OnInterAct)
            {
                emotion.OnInterAct();
            }
        }
    }
}
