namespace OBDATEC
{
    /// <summary>
    /// ページ種類
    /// </summary>
    public enum PageType
    {
        /// <summary>
        /// None is -1, kept apart from the real pages numbered from 0.
        /// </summary>
        None = -1,

        BegPage = 0,

        /// <summary>
        /// アバターページ
        /// </summary>
        AvatarPage  = 1,

        /// <summary>
        /// 製造ページ
        /// </summary>
        ManufacturePage  = 2,
    }
}
