/*
 * Copies one MallTable row, field for field and with no conversion, into a flat object that the
 * premium page lists; nothing in this class updates it afterwards.
 */
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// One mall good as the premium page lists it: the row of MallTable it was made from, with the
    /// sale price under the name the pages read.
    /// </summary>
    public class MallTableList
    {
        public int ID;
        public int Page;
        public PlayerAccumulatePropBase.CoinType CurrencyType;
        public int CurrencyValue;
        public int CurrencyValueSales;
        public string GoodsNameID;
        public string DescriptionID;
        public string DescriptionRuleID;
        public string Banner;
        public int Icon;
        public string IconAtlas;
        public int SpecialLabel;
        public int SkillTen;
        public int Sort;
        public int LimitTime;
        public int SubstituteItem;
        public int SubstituteCount;

        /// <summary>
        /// The record must not be null, or the first read of record.ID throws. Each field holds the
        /// row's value at construction, so a later change to the row's fields does not show here.
        /// </summary>
        public MallTableList(MallTable record)
        {
            ID = record.ID;
            Page = record.Page;
            CurrencyType = record.CurrencyType;
            CurrencyValue = record.CurrencyValue;
            // Only this field's name differs from its column, CurrencyValue_sales, so a rename on
            // either side has to be matched on this line.
            CurrencyValueSales = record.CurrencyValue_sales;
            GoodsNameID = record.GoodsNameID;
            DescriptionID = record.DescriptionID;
            DescriptionRuleID = record.DescriptionRuleID;
            Banner = record.Banner;
            Icon = record.Icon;
            IconAtlas = record.IconAtlas;
            SpecialLabel = record.SpecialLabel;
            SkillTen = record.SkillTen;
            Sort = record.Sort;
            LimitTime = record.LimitTime;
            SubstituteItem = record.SubstituteItem;
            SubstituteCount = record.SubstituteCount;
        }
    }
}
