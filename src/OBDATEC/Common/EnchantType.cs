namespace OBDATEC.Common
{
    /// <summary>
    /// The kinds of an enchant ability, as EnchantData.EnchantType numbers them: 1 raises an
    /// attribute (EnchantArg1 names it), the kill kinds work when the wearer kills (with a skill
    /// group in EnchantArg1 for the skill-triggered one).
    /// </summary>
    public enum EnchantType
    {
        attribute = 1,
        kill = 2,
        killSkillTrigger = 3,
    }
}
