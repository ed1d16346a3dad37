using UnityEngine;

namespace OBDATEC
{
    /// <summary>
    /// The town's NPC placement: the one in the loaded scene is Instance (null where the scene has
    /// none), and TaskMenuBackground names the background that task menus show there.
    /// </summary>
    public class NPCDeploy : MonoBehaviour
    {
        public static NPCDeploy Instance { get; private set; }

        public string TaskMenuBackground;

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
