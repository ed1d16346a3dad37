/*
 * Holds label references for a course entry's consume, level, time and reward title/content pairs.
 * Its Unity callbacks are empty, so the labels are set by other code.
 */
using UnityEngine;

using OBDATEC.Common;

namespace Zenlebex.WB
{
    public class UILearningCourseItem : MonoBehaviour
    {
        public UILabel ConsumeTitle;
        public UILabel ConsumeContent;

        public UILabel LvTitle;
        public UILabel LvContent;

        public UILabel TimeTitle;
        public UILabel TimeContent;

        public UILabel RewardTitle;
        public UILabel RewardContent;

        void Awake()
        {
            
        }

        // Use this for initialization
        void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {

        }

        void OnEnable()
        { 
        }

        void OnDisable()
        {
        }

        void OnDestroy()
        {
        }
    }
}
