/*
 * Talk event kinds; the values do not form a bit set.
 */
namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// 会話イベントタイプ
    /// </summary>
    public enum TalkQuestType
    {
        /// <summary>
        /// 会話イベント
        /// </summary>
        Talk = 0X1,

        Learning = 0X2,

        Strength = 0X4,

        /// <summary>
        /// 0XB is 11 and 0XC is 12, followed by 13.
        /// </summary>
        Recasting = 0XB,

        Enchanting = 0XC,

        UITutorial = 13
    }
}
