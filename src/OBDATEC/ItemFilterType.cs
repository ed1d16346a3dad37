namespace OBDATEC
{
    /// <summary>
    /// None is -1, then All and Usable take 0 and 1; Material, Decoration and Avatar are single
    /// bits 4, 8 and 0x10.
    /// </summary>
    public enum ItemFilterType
    {
        None = -1,
        
        All,
        
        Usable,
        
        /// <summary>
        /// 精錬素材
        /// </summary>
        Material = 0x0004,

        /// <summary>
        /// インテリア家具
        /// </summary>
        Decoration = 0x0008,

        /// <summary>
        /// アバターチケット
        /// </summary>
        Avatar = 0x0010,

        /// <summary>
        /// ポーション
        /// </summary>
        Portion,

        /// <summary>
        /// アイテム
        /// </summary>
        Item,

        /// <summary>
        /// Counts on from Avatar: Portion is 0x11, Item 0x12, so this is 0x13.
        /// </summary>
        Furniture
    }
}
