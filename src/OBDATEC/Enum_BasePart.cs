namespace OBDATEC
{
    /// <summary>
    /// The base parts every player model is built from before its equipment: hair, head, upper
    /// and lower body, the first four slots of AvatarPosType. Max is their count.
    /// </summary>
    public enum Enum_BasePart
    {
        Max = 4,
    }
}
