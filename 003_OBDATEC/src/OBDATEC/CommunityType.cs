namespace OBDATEC
{
    /// <summary>
    /// The pages of the community menu, sent as int to CommunityMenu.Open.
    /// </summary>
    public enum CommunityType
    {
        Search,
        Class,
        ClassChatBoard,
        Friend,
        Team
    }
}
