using OBDATEC.Common;

namespace OBDATEC
{
    /// <summary>
    /// The buff row columns (BuffMainData.BuffData, by BuffMainDataParam) the skill damage text reads
    /// for a debuff: its first effect value (the dodge-rate cut) and its second (the chance).
    /// </summary>
    public static class BuffDataFuncType
    {
        public const int MINUS_DODGE_RATE_PERCENT = (int)BuffMainDataParam.EffectValue1;
        public const int CHANCE = (int)BuffMainDataParam.EffectValue2;
    }
}
