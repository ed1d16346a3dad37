/*
 * Fills one row of the leaderboard list from a BillboardModelCell: name, point title, point,
 * remark, a self or other background colour, and a rank shown either as text or as an icon. The
 * cut-off between the two comes from Value01 of the BillboardRank constant, and Init leaves the
 * row untouched if the data is not a cell or that constant is missing.
 */
using OBDATEC.Common;
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Framework.Logging;

namespace OBDATEC
{
    /// <summary>
    /// 排行榜 Viewer - 單一個 cell 的行為腳本
    /// </summary>
    public class BillboardViewerBehavior : InfiniteItemBehavior
    {
        #region 私有變數
        private const int _theThreeFirst = 3;
        private const string _billboardConstKey = "BillboardRank";
        private const string _bronzeIcon = "60670013";

        /// <summary>
        /// 第三名內
        /// </summary>
        private static Dictionary<int, string> _rankToIconNameDict;
        #endregion

        #region SET IN UNITY
        public Color SelfColor;
        public Color OtherColor;

        public UISprite Background;
        public UISprite RankIcon;
        public UISprite TheThreeFirstIcon;

        public UILabel Rank;
        public UILabel CellName;
        public UILabel PointName;
        public UILabel Point;
        public UILabel Message;
        #endregion

        /// <summary>
        /// Only ranks 1 to 3 have their own sprite; SetRankState gives every other rank within the
        /// cut-off the bronze sprite.
        /// </summary>
        static BillboardViewerBehavior()
        {
            _rankToIconNameDict = new Dictionary<int, string>()
            {
                { 1, "60670010" },{ 2, "60670011" },{ 3, "60670012" },
            };
        }

        public override void Init(object data)
        {
            if (!(data is BillboardModelCell))
            {
                CommonLogger.Error("[BillboardViewerBehavior.Init] data is not BillboardModelCell");
                return;
            }

            if (!BaseData<string, Constant>.Data.ContainsKey(_billboardConstKey))
            {
                CommonLogger.Error("[BillboardViewerBehavior.Init] Constant not contain key [BillboardRank]");
                return;
            }

            BillboardModelCell cell = data as BillboardModelCell;
            CellName.text = cell.Name;
            PointName.text = cell.PointTitle;
            Point.text = cell.Point;
            Message.text = cell.Remark;
            // IsMainPlayer picks SelfColor for the player's own row and OtherColor for the rest.
            Background.color = cell.IsMainPlayer ? SelfColor : OtherColor;
            SetRankState(cell.Rank);
        }

        /// <summary>
        /// 前三名在設定上需要額外放個徽章, 因此使用第二套 UI
        /// </summary>
        private void SetRankState(int rank)
        {
            // If Value01 were 10, rank 2 gets its own sprite plus the top-three badge, rank 7 the
            // bronze sprite without a badge, and rank 11 plain text; the -1 rank of a cell with no
            // rank is never above a non-negative cut-off, so it shows the bronze sprite.
            if (rank > BaseData<string, Constant>.Data[_billboardConstKey].Value01)
            {
                Rank.text = rank.ToString();
                Rank.gameObject.SetActive(true);
                RankIcon.gameObject.SetActive(false);
                TheThreeFirstIcon.gameObject.SetActive(false);

            }
            else
            {
                RankIcon.spriteName = _rankToIconNameDict.ContainsKey(rank) ? _rankToIconNameDict[rank] : _bronzeIcon;
                RankIcon.gameObject.SetActive(true);
                Rank.gameObject.SetActive(false);
                TheThreeFirstIcon.gameObject.SetActive(_rankToIconNameDict.ContainsKey(rank));
            }
        }
    }
}
