using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Framework;

namespace OBDATEC
{
    /// <summary>
    /// A full-screen panel that blocks touches while any caller has it turned on. Each caller turns
    /// it on under its own BlockingType, so it stays up until the last one turns it off.
    /// </summary>
    public class BlockingPanel : Singleton<BlockingPanel>
    {
        public enum BlockingType
        {
            ALLType,
            AvatarItemInfoNew,
            AvatarWindowInstance,
            BaseItemListLoading,
            BillboardController,
            BusinessMenu,
            GachaLoading,
            GuidePreLoading,
            InfiniteListPopulator,
            InputBaseController,
            KakinVerification,
            LVUPAnime,
            LoadUI,
            Login,
            LoginbonusPlay,
            MissionPartyQuestInfo,
            QuestAnimationUI,
            RaidDataLoading,
            ReConnect,
            ResourceLoading,
            RewardController,
            RewardViewer,
            RuleController,
            SuccessAnime,
            TutorialPreLoading,
            UIAllTaskMenuController,
            UIAwakeController,
            UICharacterInfo,
            UIMailCenter,
            UIManufactureInfoController,
            UIObjAbilityPlusPage,
            UISliderShow,
            UITranCenterController,
            UITransactionHelper,
            UITweening,
        }

        // The depth each active type asked for.
        private readonly Dictionary<BlockingType, int> _active = new Dictionary<BlockingType, int>();

        public bool IsBlocking
        {
            get { return _active.Count > 0; }
        }

        /// <summary>
        /// The depth the panel is shown at: the highest depth any active type asked for.
        /// </summary>
        public int Depth
        {
            get
            {
                int depth = 0;
                foreach (int d in _active.Values)
                {
                    depth = Mathf.Max(depth, d);
                }
                return depth;
            }
        }

        public void TurnOn(BlockingType type, int depth = 50)
        {
            _active[type] = depth;
        }

        public void TurnOff(BlockingType type)
        {
            _active.Remove(type);
        }

        public void TurnALLOff()
        {
            _active.Clear();
        }
    }
}
