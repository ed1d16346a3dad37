/*
 * Builds the data behind one tab of a reward list screen. CreateRewardModel picks a concrete
 * subclass for the requested RewardUIType. SetRewardDataTemplate then asks that subclass for its
 * filter, loads the matching reward rows, turns each row into a RewardModelCell, and lets the
 * subclass mark cells against the current player's info, one row at a time in table order. It
 * finishes by storing the subclass's title, content and cron job key, together with the tab
 * buttons for the tab's group. The viewer reads these through the read-only properties, and
 * Release empties them and turns off RewardController.
 */
using System.Collections.Generic;
using Zenlebex.Framework.Logging;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;

namespace OBDATEC
{
    public abstract class RewardModel
    {
        protected const string _clearPersonalRP = "clearPersonalRP";
        /// <summary>
        /// Subclasses hand these finalize keys out as RewardCronJobKey, and the viewer passes the
        /// chosen key to BillboardController.GetNextRefreshTime to show when the list next
        /// refreshes.
        /// </summary>
        protected const string _finalizeNewBillboard = "FinalizeNewBillboard";
        protected const string _finalizeNewTraining = "FinalizeNewTraining";
        protected const string _finalizeBossRaid = "FinalizeBossRaid";

        /// <summary>
        /// Values are cast to int both for RewardType and for each tab's BottomBtnModelType, and
        /// the viewer compares the two to pick the toggle that starts active, so both sides rely on
        /// the same enum values.
        /// </summary>
        public enum RewardUIType
        {
            RPWeek,
            RPRank,
            RPAccumulation,
            TrainAttackRank,
            TrainAttackWeek,
            BossRank,
            BossWeek,
        }

        private int _rewardType;
        private string _rewardTitle;
        private string _rewardContent;
        private string _rewardCronJobKey;
        /// <summary>
        /// Tabs shown under the list; Init assigns a new list for each model instead of editing the
        /// old one.
        /// </summary>
        private List<RewardBottomBtnParam> _rewardBottomBtnModelTypeList;
        private List<RewardModelCell> _modelCellList;

        /// <summary>
        /// 取得底部 BTN 列模式列表
        /// </summary>
        public List<RewardBottomBtnParam> RewardBottomBtnModelTypeList { get { return _rewardBottomBtnModelTypeList; } }
        /// <summary>
        /// 取得獎勵清單
        /// </summary>
        public List<RewardModelCell> ModelCellList { get { return _modelCellList; } }
        /// <summary>
        /// 取得獎勵類型
        /// </summary>
        public int RewardType { get { return _rewardType; } }
        /// <summary>
        /// 取得標題字串
        /// </summary>
        public string RewardTitle { get { return _rewardTitle; } }
        /// <summary>
        /// 取得獎勵內容
        /// </summary>
        public string RewardContent { get { return _rewardContent; } }
        /// <summary>
        /// 取得獎勵執行的 CONJOB KEY
        /// </summary>
        public string RewardCronJobKey { get { return _rewardCronJobKey; } }

        /// <summary>
        /// 根據傳入的模式類型，建立新的 RewardModel
        /// </summary>
        public static RewardModel CreateRewardModel(RewardUIType rewardUIType)
        {
            // CreateInstance falls back to RewardModelNull when there is no main player info or
            // the type has no case, so the caller still gets an object.
            RewardModel model = CreateInstance(rewardUIType);
            // The data is filled in here, so a returned model can be read without a separate setup
            // call.
            model.SetRewardDataTemplate(MainPlayerInfoComponent.Current.Info as PlayerInfo);
            
            return model;
        }

        /// <summary>
        /// 釋放所有 RewardModel
        /// </summary>
        public virtual void Release()
        {
            _rewardTitle = null;
            _rewardContent = null;
            _rewardCronJobKey = null;
            // Both lists are set to null, so ModelCellList and RewardBottomBtnModelTypeList return
            // null after Release; in the viewer this runs from its own Release once the close
            // tween has finished.
            _modelCellList.Clear();
            _modelCellList = null;
            _rewardBottomBtnModelTypeList.Clear();
            _rewardBottomBtnModelTypeList = null;

            RewardController.TurnOff();
        }

        protected void SetRewardDataTemplate(PlayerInfo info)
        {
            // The subclass's filter decides which rows are loaded and, through its RewardUIType,
            // which tab group is built below.
            var rewardListParm = this.GetRewardListParam();
            var cellList = new List<RewardModelCell>();
            var currentRewardList = RewardModelHelper.GetCurrentRewardList(rewardListParm);
            for (int i = 0; i < currentRewardList.Count; i++)
            {
                // Every cell of this model gets the same subtitle text. ExecuteCustomAction runs
                // right after each cell is built, so subclasses that keep state between calls see
                // the cells in table order.
                var cell = GetBaseRewardModelCellData(GetRewardSubTitleLocalizeID(), currentRewardList[i]);
                cellList.Add(cell);
                ExecuteCustomAction(cell, currentRewardList[i], info);
            }

            var initParam = GetRewardInitParam();
            var modelTypeList = GetBottomBtnModelTypeListByRewardType(rewardListParm.RewardUIType);
            this.Init(initParam, cellList, modelTypeList);
        }

        protected void Init(RewardInitParam initParam, List<RewardModelCell> modelList, List<RewardBottomBtnParam> bottomBtnModelList)
        {
            // Old lists are cleared before the new ones are assigned; the null checks let the
            // first Init run while both fields are still unset.
            if (_modelCellList != null && _modelCellList.Count != 0)
            {
                _modelCellList.Clear();
            }
            if (_rewardBottomBtnModelTypeList != null && _rewardBottomBtnModelTypeList.Count != 0)
            {
                _rewardBottomBtnModelTypeList.Clear();
            }

            _rewardType = initParam.RewardType;
            _rewardTitle = initParam.RewardTitle;
            _rewardContent = initParam.RewardContent;
            _rewardCronJobKey = initParam.RewardCronJobKey;

            _modelCellList = modelList;
            _rewardBottomBtnModelTypeList = bottomBtnModelList;
        }

        protected abstract void ExecuteCustomAction(RewardModelCell modelCell, SystemRewardData rewardData, PlayerInfo info);

        protected abstract string GetRewardSubTitleLocalizeID();

        protected abstract RewardListParam GetRewardListParam();

        protected abstract RewardInitParam GetRewardInitParam();

        private static RewardModel CreateInstance(RewardUIType type)
        {
            // Without the main player's info there is nothing to compare ranks against, so an
            // error is logged and the empty RewardModelNull is returned.
            if (null == MainPlayerInfoComponent.Current || null == MainPlayerInfoComponent.Current.Info)
            {
                CommonLogger.Error("[RewardModel.CreateInstance] MainPlayerInfoComponent is null");
                return new RewardModelNull();
            }

            switch (type)
            {
                case RewardUIType.RPWeek:
                    return new RewardModelRPWeek();
                case RewardUIType.RPRank:
                    return new RewardModelRPRank();
                case RewardUIType.RPAccumulation:
                    return new RewardModelRPAccumulation();
                case RewardUIType.TrainAttackRank:
                    return new RewardModelTrainRank();
                case RewardUIType.TrainAttackWeek:
                    return new RewardModelTrainWeek();
                case RewardUIType.BossRank:
                    return new RewardModelRaidRank();
                case RewardUIType.BossWeek:
                    return new RewardModelRaidWeek();
                default:
                    return new RewardModelNull();
            }
        }

        /// <summary>
        /// The row's mission rewards are split into coins and items first, because the content text
        /// is built from those two lists; the subcontent is the rank range text chosen by the row's
        /// SubTypeParam.
        /// </summary>
        private RewardModelCell GetBaseRewardModelCellData(string rewardSubTitle, SystemRewardData reward)
        {
            List<MissionReward.Reward> rewardCoinList;
            List<MissionReward.Reward> rewardItemList;
            RewardModelHelper.SetMissionRewardList(reward, out rewardCoinList, out rewardItemList);

            var cell = new RewardModelCell()
            {
                RewardIcon = reward.RewardIcon,
                RewardIconAtlas = reward.RewardIconAtlas,
                RewardTitle = Localization.Get(reward.RewardTitle),
                RewardContent = RewardModelHelper.GetRewardContent(reward, rewardCoinList, rewardItemList),
                RewardSubContent = RewardModelHelper.GetRewardRankSubContent(reward.SubTypeParam, reward.RangeStartValue, reward.RangeEndValue),
                RewardSubTitle = rewardSubTitle
            };
            return cell;
        }

        /// <summary>
        /// Every type in one group returns the same tab list, so switching tabs inside a group
        /// keeps the same buttons and only the selected toggle moves. RP tabs are listed Week,
        /// Rank, Accumulation, while train and boss tabs put Week before Rank. An unknown type gets
        /// an empty list, which hides every bottom button in the viewer.
        /// </summary>
        private List<RewardBottomBtnParam> GetBottomBtnModelTypeListByRewardType(RewardUIType type)
        {
            switch (type)
            {
                case RewardModel.RewardUIType.RPWeek:
                case RewardModel.RewardUIType.RPRank:
                case RewardModel.RewardUIType.RPAccumulation:
                    var rbbpList = new List<RewardBottomBtnParam>();
                    rbbpList.Add(new RewardBottomBtnParam((int)RewardModel.RewardUIType.RPWeek, Localization.Get("1151")));
                    rbbpList.Add(new RewardBottomBtnParam((int)RewardModel.RewardUIType.RPRank, Localization.Get("926")));
                    rbbpList.Add(new RewardBottomBtnParam((int)RewardModel.RewardUIType.RPAccumulation, Localization.Get("927")));
                    return rbbpList;
                case RewardModel.RewardUIType.TrainAttackRank:
                case RewardModel.RewardUIType.TrainAttackWeek:
                    rbbpList = new List<RewardBottomBtnParam>();
                    rbbpList.Add(new RewardBottomBtnParam((int)RewardModel.RewardUIType.TrainAttackWeek, Localization.Get("935")));
                    rbbpList.Add(new RewardBottomBtnParam((int)RewardModel.RewardUIType.TrainAttackRank, Localization.Get("934")));
                    return rbbpList;
                case RewardModel.RewardUIType.BossRank:
                case RewardModel.RewardUIType.BossWeek:
                    rbbpList = new List<RewardBottomBtnParam>();
                    rbbpList.Add(new RewardBottomBtnParam((int)RewardModel.RewardUIType.BossWeek, Localization.Get("948")));
                    rbbpList.Add(new RewardBottomBtnParam((int)RewardModel.RewardUIType.BossRank, Localization.Get("947")));
                    return rbbpList;
                default:
                    break;
            }
            return new List<RewardBottomBtnParam>();
        }

        /// <summary>
        /// Plain bundle returned by subclasses so that Init can copy type, title, content and cron
        /// job key in one step.
        /// </summary>
        protected class RewardInitParam
        {
            public int RewardType;
            public string RewardTitle;
            public string RewardContent;
            public string RewardCronJobKey;
        }
    }
}
