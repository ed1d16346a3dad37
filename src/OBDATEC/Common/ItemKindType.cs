namespace OBDATEC.Common
{
    /// <summary>
    /// What a diamond product gives besides items (DiamondTable.Dict keys; other keys are item IDs).
    /// </summary>
    public enum ItemKindType
    {
        Cash = 1,
        Stamina = 2,
    }
}
