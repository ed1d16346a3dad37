namespace OBDATEC
{
    /// <summary>
    /// Stackable is 0 and the default; Accessory is 1 and Avatar 2.
    /// </summary>
    public enum InfoUIType
    {

        /// <summary>
        /// スタック可能アイテム情報の詳細UI
        /// </summary>
        Stackable,

        /// <summary>
        /// 装備情報の詳細UI
        /// </summary>
        Accessory,

        /// <summary>
        /// アバター情報の詳細UI
        /// </summary>
        Avatar,
    }
}
