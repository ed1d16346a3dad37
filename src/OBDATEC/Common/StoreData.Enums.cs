namespace OBDATEC.Common
{
    /// <summary>
    /// Starts at 1 with no zero member.
    /// </summary>
    public enum StoreDataMoneyType
    {
        Money = 1,
        Diamond = 2,
    }

    /// <summary>
    /// Column positions from ID at 0 to LVCond at 6.
    /// </summary>
    public enum StoreDataParam
    {
        ID, //商品ID
        ItemID, //商品编号
		ItemStack,	//商品堆叠数
		MoneyType, //货币编号
        MoneyVal, //货币数量
        CareerCond, //职业限制
        LVCond, //等级限制
    }
}
