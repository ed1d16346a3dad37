namespace OBDATEC
{
    /// <summary>
    /// アイテムがドロップ可能を識別する値
    /// </summary>
    public enum IsDrop
    {
        /// <summary>
        /// ドロップ可能
        /// </summary>
        Yes = 0x01,
    }
}
