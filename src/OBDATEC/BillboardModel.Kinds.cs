/*
 * Supplies the concrete settings for several ranking boards by subclassing BillboardModel and
 * overriding its two hooks. GetBillboardInitSetting gives the board type, localized header title,
 * cron job key, right-hand viewer title and rule text IDs. GetBillboardCastKey names the fields in
 * a ranking row that hold rank, name, remark, percent and point, plus the point column title. The
 * guild, boss raid and attack training kinds differ only in these values, while the null kind
 * returns both objects with every property left at its default.
 */
using UnityEngine;


namespace OBDATEC
{
    /// <summary>
    /// 排行榜数据类
    /// </summary>
    public class BillboardModelGuild : BillboardModel
    {
        public BillboardModelGuild ()
                        : base ()
        {
        }

        /// <summary>
        /// Builds a new object on each call, so the localized title and CurrentPlayer.GuildName are
        /// read at that moment. BillboardRewardType is left unset here, unlike the raid and
        /// training kinds.
        /// </summary>
        protected override BillboardModel.BillboardInitParam GetBillboardInitSetting ()
        {
            var initparam =new  BillboardModel.BillboardInitParam
            {
                BillboardType = (int)global::Protocol.BillBoardType.NewBillboardGuildRP,
                BillboardTopTitle = Localization.Get ("467"),
                BillboardCronJobKey = "FinalizeNewBillboard",
                BillboardViewerRightTitle = CurrentPlayer.GuildName,
                RuleTitleID = "309",
                RuleContentID = "338"
            };
            return initparam;
        }

        /// <summary>
        /// BillboardType matches the value in GetBillboardInitSetting. The name and remark keys use
        /// guild_ prefixes and the point comes from guild_rp, where the player boards use
        /// role_name, mood_msg and a damage or score field.
        /// </summary>
        protected override OBDATEC.BillboardModel.BillboardModelCellKey GetBillboardCastKey(){
            var models = new BillboardModel.BillboardModelCellKey(){
                BillboardType = (int)global::Protocol.BillBoardType.NewBillboardGuildRP,
                RankKey = "rank",
                NameKey = "guild_name",
                RemarkKey = "guild_remark",
                PersentKey = "percent",
                PointKey = "guild_rp",
                PointTitleKey = Localization.Get ("628"),
            };
            return models;
        }
    }

    /// <summary>
    /// Fills no property in either object, so any use of these settings gets only the default
    /// values of the two parameter types.
    /// </summary>
    public class BillboardModelNull : BillboardModel
    {
        public BillboardModelNull ()
                        : base ()
        {
        }

        protected override BillboardModel.BillboardInitParam GetBillboardInitSetting ()
        {
            return new BillboardModel.BillboardInitParam();
        }
        
        protected override OBDATEC.BillboardModel.BillboardModelCellKey GetBillboardCastKey(){
            return new BillboardModel.BillboardModelCellKey();
        }
    }

    public class BillboardModelRaid : BillboardModel
    {
        public BillboardModelRaid ()
                        : base ()
        {
        }

        /// <summary>
        /// Player-based board, so the right-hand viewer title is the player's name rather than a
        /// guild name, and the boss rank reward UI type is set alongside the board type.
        /// </summary>
        protected override BillboardModel.BillboardInitParam GetBillboardInitSetting ()
        {
            var initparam =new  BillboardModel.BillboardInitParam
            {
                BillboardType = (int)global::Protocol.BillBoardType.BossRank,
                BillboardRewardType = (int)RewardModel.RewardUIType.BossRank,
                BillboardTopTitle = Localization.Get ("951"),
                BillboardCronJobKey = "FinalizeBossRaid",
                BillboardViewerRightTitle = CurrentPlayer.PlayerName,
                RuleTitleID = "1059",
                RuleContentID = "1058"
            };
            return initparam;
        }

        /// <summary>
        /// Ranks rows by the damage field, titled with localized text 946.
        /// </summary>
        protected override OBDATEC.BillboardModel.BillboardModelCellKey GetBillboardCastKey(){
            var models = new BillboardModel.BillboardModelCellKey(){
                BillboardType = (int)global::Protocol.BillBoardType.BossRank,
                RankKey = "rank",
                NameKey = "role_name",
                RemarkKey = "mood_msg",
                PersentKey = "percent",
                PointKey = "damage",
                PointTitleKey = Localization.Get ("946"),
            };
            return models;
        }
    }

    public class BillboardModelTrainingAttack : BillboardModel
    {
        public BillboardModelTrainingAttack ()
                        : base ()
        {
        }

        protected override BillboardModel.BillboardInitParam GetBillboardInitSetting ()
        {
            // Same pattern as the raid board, but it uses the attack training type, reward UI type
            // and cron job key.
            var initparam =new BillboardModel.BillboardInitParam
            {
                BillboardType = (int)global::Protocol.BillBoardType.NewAtkTraining,
                BillboardRewardType = (int)RewardModel.RewardUIType.TrainAttackRank,
                BillboardTopTitle = Localization.Get ("644"),
                BillboardCronJobKey = "FinalizeNewTraining",
                BillboardViewerRightTitle = CurrentPlayer.PlayerName,
                RuleTitleID = "933",
                RuleContentID = "932"
            };
            return initparam;
        }

        /// <summary>
        /// Identical to the raid keys except PointKey, which reads the score field instead of
        /// damage.
        /// </summary>
        protected override OBDATEC.BillboardModel.BillboardModelCellKey GetBillboardCastKey(){
            var models = new BillboardModel.BillboardModelCellKey(){
                BillboardType = (int)global::Protocol.BillBoardType.NewAtkTraining,
                RankKey = "rank",
                NameKey = "role_name",
                RemarkKey = "mood_msg",
                PersentKey = "percent",
                PointKey = "score",
                PointTitleKey = Localization.Get ("931"),
            };
            return models;
        }
    }
}
