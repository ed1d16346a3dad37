namespace OBDATEC
{
    /// <summary>
    /// キャラクター関係性
    /// </summary>
    public enum RelationType
    {
        /// <summary>
        /// モンスター
        /// </summary>
        Mob = 0,

        /// <summary>
        /// NPC
        /// </summary>
        NPC = 0X1,

        /// <summary>
        /// インタラクティブキャラ
        /// </summary>
        InterActive = 0X2,

        /// <summary>
        /// プレイヤー
        /// </summary>
        Player = 0x3,

        /// <summary>
        /// フレンドリー
        /// </summary>
        FriendToAll = 100
    }
}
