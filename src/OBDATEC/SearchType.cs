namespace OBDATEC
{
    /// <summary>
    /// What the player search looks through: Area, the players around (the default), or Friend,
    /// a name asked of the server. (Protocol's Interact has the same kinds but starts at 1, so its
    /// zero would be neither.)
    /// </summary>
    public enum SearchType
    {
        Area,
        Friend
    }
}
