/*
 * Turns one encoded leaderboard string into a display model. CreateBillboardModel picks a concrete
 * subclass by board type, then DecodeTemplate splits the payload into the previous entry, the
 * current entry and the top list. It converts each dictionary into a BillboardModelCell through
 * key names the subclass supplies. Init then merges the current entry into the list, re-sorting
 * and re-ranking it, and copies the subclass's fixed settings into private fields that the
 * read-only properties expose. Release clears those fields, so the reference properties return
 * null afterwards.
 */
using System;
using System.Collections.Generic;
using Protocol;
using OBDATEC.Protocol;
using Zenlebex.Framework.Logging;
using OBDATEC.Common;

namespace OBDATEC
{
    /// <summary>
    /// 排行榜資料模型
    /// </summary>
    public abstract class BillboardModel
    {
        #region BillboardInitParam
        /// <summary>
        /// Fixed per-board settings a subclass returns from GetBillboardInitSetting; Init copies
        /// every field into the matching private field.
        /// </summary>
        protected class BillboardInitParam
        {
            public int BillboardType;
            public int BillboardRewardType;
            public string BillboardTopTitle;
            public string BillboardCronJobKey;
            public string BillboardViewerRightTitle;
            public string RuleTitleID;
            public string RuleContentID;
        }
        #endregion

        #region BillboardModelCellKey
        /// <summary>
        /// Dictionary key names a subclass returns from GetBillboardCastKey; GetCastModelInstance
        /// reads each entry under these names, and uses BillboardType only when it builds a cell
        /// from an empty dictionary.
        /// </summary>
        protected class BillboardModelCellKey
        {
            public int BillboardType;
            public string RankKey;
            public string NameKey;
            public string PersentKey;
            public string PointKey;
            public string PointTitleKey;
            public string RemarkKey;
        }
        #endregion

        #region 變數宣告
        private int _billboardRewardType;
        private int _billboardType;
        private string _billboardCronJobKey;
        private string _billboardTitle;
        private string _billboardViewerRightTitle;
        private string _ruleContentID;
        private string _ruleTitleID;
        private List<BillboardModelCell> _modelCellList;
        private BillboardModelCell _currentInfo;
        private BillboardModelCell _previosInfo;
        #endregion

        #region BillboardModel 抽換方法
        /// <summary>
        /// 透過抽換方法得到各個排行榜特定的 "INIT" 常數
        /// </summary>
        protected abstract BillboardInitParam GetBillboardInitSetting();

        /// <summary>
        /// 透過抽換方法得到各個排行榜特定的 "字典 KEY"
        /// </summary>
        protected abstract BillboardModelCellKey GetBillboardCastKey();
        #endregion

        #region 公開屬性
        public List<BillboardModelCell> ModelCellList
        {
            get { return _modelCellList; }
        }

        public BillboardModelCell CurrentInfo
        {
            get { return _currentInfo; }
        }

        public BillboardModelCell PreviosInfo
        {
            get { return _previosInfo; }
        }

        public int BillboardType
        {
            get { return _billboardType; }
        }

        public int BillboardRewardType
        {
            get { return _billboardRewardType; }
        }

        public string BillboardTitle
        {
            get { return _billboardTitle; }
        }

        public string BillboardCronJobKey
        {
            get { return _billboardCronJobKey; }
        }

        public string BillboardViewerRightTitle
        {
            get { return _billboardViewerRightTitle; }
        }

        public string RuleTitleID
        {
            get { return _ruleTitleID; }
        }

        public string RuleContentID
        {
            get { return _ruleContentID; }
        }

        /// <summary>
        /// 當前玩家資訊
        /// </summary>
        protected OBDATEC.ClientPlugin.PlayerInfo CurrentPlayer
        {
            // Logs and returns null when no main player component or info exists; otherwise
            // returns the info cast with as, which is also null if it is a different type.
            get
            {
                if (MainPlayerInfoComponent.Current == null || MainPlayerInfoComponent.Current.Info == null)
                {
                    CommonLogger.Error("[BillboardModelGuild.Decode] MainPlayerInfoComponent is null");
                    return null;
                }
                return MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo;
            }
        }
        #endregion

        #region 公開方法
        /// <summary>
        /// 創建各個排行榜所屬的 BillboardModel 實例
        /// 並解析排行榜資料模板
        /// </summary>
        public static BillboardModel CreateBillboardModel(BillBoardType type, string billboardData)
        {
            // CreateInstance never returns null, since unknown types fall back to
            // BillboardModelNull, so DecodeTemplate always runs on a real instance.
            var createModel = CreateInstance(type);
            createModel.DecodeTemplate(billboardData, type);
            return createModel;
        }

        /// <summary>
        /// 釋放 BillboardModel 實例化的資源
        /// 接著把該實例的指標設為 Null
        /// </summary>
        public virtual void Release()
        {
            // Clear runs before the field is nulled; after this the list, info and string
            // properties return null, while the two int properties keep their values.
            _modelCellList.Clear();
            _modelCellList = null;
            _currentInfo = null;
            _previosInfo = null;
            _billboardTitle = null;
            _billboardViewerRightTitle = null;
            _billboardCronJobKey = null;
            _ruleTitleID = null;
            _ruleContentID = null;
            BillboardController.TurnOff();
        }
        #endregion

        #region 實作方法
        /// <summary>
        /// 解析各個排行榜的資料模板
        /// </summary>
        protected void DecodeTemplate(string data, BillBoardType type)
        {
            // Every board type is decoded as a GuildBillboard payload, whatever subclass was
            // chosen.
            GuildBillboard billboardProtocol = BillboardCodec.DecodeGuildBillboard(data);
            List<BillboardModelCell> modelCellList = new List<BillboardModelCell>();
            Dictionary<string, object> encodePre;  // 前一名的資料
            Dictionary<string, object> encodeCur;  // 目前的資料
            List<Dictionary<string, object>> encodeCellList;  // 排名資料列表
            // Empty parts come back as empty containers, so the conversions below receive empty
            // data rather than null.
            SetBillboardData(billboardProtocol, out encodePre, out encodeCur, out encodeCellList);

            // The subclass key names are fetched once and shared by the previous, current and list
            // conversions.
            var castKey = GetBillboardCastKey();
            var previosInfo = GetCastModelInstance(type, encodePre, castKey);
            var currentInfo = GetCastModelInstance(type, encodeCur, castKey);
            for (int i = 0; i < encodeCellList.Count; i++)
            {
                var cellData = GetCastModelInstance(type, encodeCellList[i], castKey);
                // A row whose name equals the logged-in player's name takes the current entry's
                // point, so the list shows the same score as the current panel; CurrentPlayer is
                // read again for every row.
                cellData.Point = (cellData.Name == CurrentPlayer.PlayerName) ? currentInfo.Point : cellData.Point;
                modelCellList.Add(cellData);
            }

            // Init runs last because it reorders the list built above and then stores it.
            var initParam = GetBillboardInitSetting();
            Init(previosInfo, currentInfo, modelCellList, initParam);
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// 產生各個排行榜特定的 "Cell 資料實例"
        /// </summary>
        protected BillboardModelCell GetCastModelInstance(BillBoardType type, Dictionary<string, object> dataDict, BillboardModelCellKey modelCastKey)
        {
            // Null input gives a null cell; the empty containers from SetBillboardData take the
            // next branch instead.
            if (dataDict == null)
            {
                CommonLogger.Error("[BillboardModel.GetCastModelInstance] dataDict is null");
                return null;
            }

            // An empty dictionary yields a placeholder cell holding only the key set's board type
            // and the localized point title.
            if (dataDict.Count == 0)
            {
                return new BillboardModelCell(modelCastKey.BillboardType, Localization.Get(modelCastKey.PointTitleKey));
            }

            // Missing keys default to Rank -1, Persent -1 and empty Name, Remark and Point. The
            // rank and persent casts are unboxing casts, so those values must be stored exactly as
            // int and double; a boxed long or float throws InvalidCastException.
            BillboardModelCell cell = new BillboardModelCell
            {
                BillboardType = (int)type,
                Rank = IsContainKey(dataDict, modelCastKey.RankKey) ? (int)dataDict[modelCastKey.RankKey] : -1,
                Name = IsContainKey(dataDict, modelCastKey.NameKey) ? dataDict[modelCastKey.NameKey].ToString() : string.Empty,
                Remark = IsContainKey(dataDict, modelCastKey.RemarkKey) ? dataDict[modelCastKey.RemarkKey].ToString() : string.Empty,
                Persent = IsContainKey(dataDict, modelCastKey.PersentKey) ? (double)dataDict[modelCastKey.PersentKey] : -1,
                Point = IsContainKey(dataDict, modelCastKey.PointKey) ? dataDict[modelCastKey.PointKey].ToString() : string.Empty,
                PointTitle = Localization.Get(modelCastKey.PointTitleKey)
            };

            // Names are compared only when a main player exists: for the guild board the cell is
            // matched against the player's guild name, for every other board against the player
            // name.
            if (!MainPlayerInfoComponent.IsCurrentNull())
            {
                var playerInfo = MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo;
                if (playerInfo == null)
                {
                    CommonLogger.Error("[BillboardModel.GetCastModelInstance] Main info is null");
                    return cell;
                }

                var wantcompareName = (type == BillBoardType.NewBillboardGuildRP) ? playerInfo.GuildName : playerInfo.PlayerName;
                cell.CompareName(wantcompareName);
            }

            return cell;
        }

        /// <summary>
        /// current must be non-null, since CorrectCurrentListData reads its Rank first. The list is
        /// corrected in place before being stored, so the stored list and the caller's list are the
        /// same object.
        /// </summary>
        protected void Init(BillboardModelCell previos, BillboardModelCell current, List<BillboardModelCell> list, BillboardInitParam initParams)
        {
            CorrectCurrentListData(current, list);
            _previosInfo = previos;
            _currentInfo = current;
            _modelCellList = list;
            _billboardType = initParams.BillboardType;
            _billboardRewardType = initParams.BillboardRewardType;
            _billboardTitle = initParams.BillboardTopTitle;
            _billboardCronJobKey = initParams.BillboardCronJobKey;
            _billboardViewerRightTitle = initParams.BillboardViewerRightTitle;
            _ruleTitleID = initParams.RuleTitleID;
            _ruleContentID = initParams.RuleContentID;
        }

        /// <summary>
        /// Throws if data is null, and Dictionary.ContainsKey also rejects a null key.
        /// </summary>
        protected bool IsContainKey(Dictionary<string, object> data, string key)
        {
            return data.ContainsKey(key) ? true : false;
        }

        /// <summary>
        /// 分割各別解析公會排行榜的資料成三部分, 並且盡量不要 DECODE 出的資料實例可能為 NULL , 造成程式流程不順
        /// </summary>
        protected void SetBillboardData(GuildBillboard billboard, out Dictionary<string, object> encodePre, out Dictionary<string, object> encodeCur, out List<Dictionary<string, object>> encodeCellList)
        {
            // Last fills the previous entry and New the current one; each is a single encoded
            // dictionary, and a null or empty string gives an empty dictionary.
            encodePre = string.IsNullOrEmpty(billboard.Last)
                               ? new Dictionary<string, object>()
                               : (Dictionary<string, object>)NormalDictCodec.Decode(billboard.Last);

            encodeCur = string.IsNullOrEmpty(billboard.New)
                              ? new Dictionary<string, object>()
                              : (Dictionary<string, object>)NormalDictCodec.Decode(billboard.New);

            // Top is a dictionary whose content entry holds the row list as a second encoded
            // string, so it is decoded twice; a Top without a content entry throws
            // KeyNotFoundException.
            encodeCellList = string.IsNullOrEmpty(billboard.Top)
                                   ? new List<Dictionary<string, object>>()
                                   : (List<Dictionary<string, object>>)ListOfDictCodec.Decode(((Dictionary<string, object>)NormalDictCodec.Decode(billboard.Top))["content"].ToString());
        }

        /// <summary>
        /// Maps the three known board types to their subclasses; any other type gets
        /// BillboardModelNull.
        /// </summary>
        private static BillboardModel CreateInstance(BillBoardType type)
        {
            switch (type)
            {
                case BillBoardType.NewBillboardGuildRP:
                    return new BillboardModelGuild();
                case BillBoardType.NewAtkTraining:
                    return new BillboardModelTrainingAttack();
                case BillBoardType.BossRank:
                    return new BillboardModelRaid();
                default:
                    return new BillboardModelNull();
            }
        }

        private void CorrectCurrentListData(BillboardModelCell current, List<BillboardModelCell> list)
        {
            // Only a current entry ranked 1 to 50 is merged; rank 0, the -1 default and anything
            // above 50 leave the list as decoded.
            if (current.Rank > 0 && current.Rank <= 50)
            {
                Action executeSort = new Action(() =>
                {
                    // Sorts by Point parsed as long, highest first. A pair where either point is
                    // empty compares equal, and List.Sort is not stable, so such rows may move; a
                    // non-numeric point makes long.Parse throw.
                    list.Sort((BillboardModelCell x, BillboardModelCell y) =>
                    {
                        if (string.IsNullOrEmpty(x.Point) || string.IsNullOrEmpty(y.Point))
                        {
                            return 0;
                        }

                        var xValue = long.Parse(x.Point);
                        var yValue = long.Parse(y.Point);
                        return xValue == yValue ? 0 : xValue < yValue ? 1 : -1;
                    });

                    // Ranks are rewritten from list position, e.g. points 300, 500, 100 sort to
                    // 500, 300, 100 and get ranks 1, 2, 3.
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i] == null)
                        {
                            continue;
                        }
                        list[i].Rank = i + 1;
                    }
                });

                // Entries are matched by Name; the first match takes the current point and the
                // sort runs once, returning before the append below.
                foreach (var item in list)
                {
                    if (item.Name == current.Name)
                    {
                        item.Point = current.Point;
                        executeSort.Invoke();
                        return;
                    }
                }

                // No row carries the current entry's name, so it is appended and ranked by its
                // point.
                list.Add(current);
                executeSort.Invoke();
            }
        }
        #endregion
    }
}
