/*
 * Writes the previous and current rank, percentile, point and point title into the right-hand
 * labels.
 */
using System;
using UnityEngine;
using OBDATEC.ClientPlugin;

namespace OBDATEC
{
    public class BillboardViewerRight : MonoBehaviour
    {
        #region Set from window editor
        public UILabel Title;
        public UILabel PreviosRank;
        public UILabel CurrentRank;
        public UILabel PreviosRoint;
        public UILabel CurrentRoint;
        public UILabel PreviosPointTitle;
        public UILabel CurrentPointTitle;
        #endregion

        /// <summary>
        /// 打開時依據參數設定文字
        /// </summary>
        public void TurnOn(string title, string ruleTitleID, string ruleContentID, BillboardModelCell modelPre, BillboardModelCell modelCur)
        {
            Title.text = title;
            // Rank 0 shows ---; otherwise the percentile is cut to two decimals before ##%
            // formatting, e.g. 0.1234 becomes 0.12 and shows as 12%.
            Action<int, double, UILabel> setPlayerRank = (rank, rankPersent, rankLabel) =>
            { rankLabel.text = rank == 0 ? "---" : rank + Localization.Get("922") + "(" + (Math.Floor(rankPersent * 100) / 100).ToString("##%") + ")"; };
            setPlayerRank(modelPre.Rank, modelPre.Persent, PreviosRank);
            setPlayerRank(modelCur.Rank, modelCur.Persent, CurrentRank);
            // Points use the same rank 0 check, so an unranked entry shows --- for both rank and
            // point.
            PreviosRoint.text = modelPre.Rank == 0 ? "---" : modelPre.Point;
            PreviosPointTitle.text = modelPre.PointTitle;
            CurrentRoint.text = modelCur.Rank == 0 ? "---" : modelCur.Point;
            CurrentPointTitle.text = modelCur.PointTitle;
        }
    }
}
