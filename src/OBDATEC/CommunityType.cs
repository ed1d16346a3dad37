namespace OBDATEC
{
    /// <summary>
    /// The views of the community menu, as its buttons open them (CommunityMenu.Open takes the
    /// number; -1 is "none open").
    /// </summary>
    public enum CommunityType
    {
        Search,
        Class,
        ClassChatBoard,
        Friend,
        Team,
    }
}
