/*
 * Fills one reward row of an infinite list from a RewardModelCell: the title and content labels,
 * the main icon, the finished-state markers, and either a sub-rank icon or sub-content text. Data
 * of any other type is logged and the row is left as it was.
 */
using System.Collections.Generic;
using Zenlebex.Framework.Logging;
using OBDATEC;

namespace OBDATEC
{
    public class RewardViewerBehavior : InfiniteItemBehavior
    {
        #region Property

        public UISprite RewardIcon;
        public UISprite RewardFinishedIcon;
        public UISprite RewardFinishedBackgroundLeft;
        public UISprite RewardFinishedBackgroundRight;
        public UISprite RewardSubIcon;
        public UILabel RewardTitle;
        public UILabel RewardContent;
        public UILabel RewardSubTitle;
        public UILabel RewardSubContent;

        #endregion

        /// <summary>
        /// Maps RewardGroup 1 to 3 to sub-icon sprite names, the same names UIClassHelper uses for
        /// its top-three rank icons; any other group gets an empty sprite name.
        /// </summary>
        private static Dictionary<int, string> _keyToLocalizeIDDict = new Dictionary<int, string>
            {
                {1,"60670010"},
                {2,"60670011"},
                {3,"60670012"}
            };
        #region Public Methods

        public override void Init(object data)
        {
            if (!(data is RewardModelCell))
            {
                CommonLogger.Error("[RewardViewerBehavior.Init] data is not RewardModelCell");
                return;
            }

            RewardModelCell cell = data as RewardModelCell;

            RewardIcon.spriteName = cell.RewardIcon;
            RewardIcon.MakePixelPerfect();
            RewardTitle.text = cell.RewardTitle;
            RewardContent.text = cell.RewardContent;
            RewardSubTitle.text = cell.RewardSubTitle;
            RewardFinishedIcon.gameObject.SetActive(cell.IsFinishedReward);
            RewardFinishedBackgroundLeft.gameObject.SetActive(cell.IsFinishedReward);
            RewardFinishedBackgroundRight.gameObject.SetActive(cell.IsFinishedReward);
            RewardSubContent.text = cell.RewardSubContent;
            // The sub-content label and the sub-rank icon are shown as alternatives, so exactly
            // one of the two is active.
            RewardSubContent.gameObject.SetActive(!cell.IsOpenSubRankIcon);
            RewardSubIcon.spriteName = _keyToLocalizeIDDict.ContainsKey(cell.RewardGroup) ? _keyToLocalizeIDDict[cell.RewardGroup] : string.Empty;
            RewardSubIcon.gameObject.SetActive(cell.IsOpenSubRankIcon);
            // The icon's atlas is loaded only after its sprite name has been set, with this
            // behaviour passed to the loader.
            UIAtlasLoader.LoadAtlas(cell.RewardIconAtlas, RewardIcon, this);
        }

        #endregion
    }
}
