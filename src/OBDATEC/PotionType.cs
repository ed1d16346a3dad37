/*
 * Error is -1, so the default value 0 is HPPotion.
 */
namespace OBDATEC
{
    public enum PotionType
    {
        Error = -1,
        HPPotion,
        STPotion
    }
}
