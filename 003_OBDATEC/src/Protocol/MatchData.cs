namespace Protocol
{
    /// <summary>
    /// A party quest's match as the party screens pass it around (MainUIMediator.OnPartyQuestCellClicked).
    /// </summary>
    public class MatchData
    {
    }
}
