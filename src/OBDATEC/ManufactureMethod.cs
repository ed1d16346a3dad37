namespace OBDATEC
{
    /// <summary>
    /// The two ways of the manufacture menu, as ManufactureData's ManufactureType column numbers
    /// them: 0 makes an equip from materials (the manufacture table), any other raises one into
    /// another (the evolution table).
    /// </summary>
    public enum ManufactureMethod
    {
        Clone = 0,
        Evolution = 1,
    }
}
