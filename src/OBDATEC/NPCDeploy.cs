using System.Collections.Generic;

using UnityEngine;

namespace OBDATEC
{
    /// <summary>
    /// The town scene's NPC layout: where each NPC model stands (by model ID), and the background
    /// the NPC menus of this scene show. Set in the scene; one per scene.
    /// </summary>
    public class NPCDeploy : MonoBehaviour
    {
        [System.Serializable]
        public class NPC
        {
            public string ID;
            public Vector3 Position;
            public Vector3 Rotation;
        }

        public static NPCDeploy Instance { get; private set; }

        public string TaskMenuBackground = string.Empty;

        public List<NPC> NPCs = new List<NPC>();

        /// <summary>
        /// The NPC placed with this model ID, or null when the scene has none.
        /// </summary>
        public NPC GetNPCById(string id)
        {
            for (int i = 0; i < NPCs.Count; i++)
            {
                if (NPCs[i].ID == id)
                {
                    return NPCs[i];
                }
            }
            return null;
        }

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
