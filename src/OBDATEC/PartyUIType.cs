/*
 * Party UI kinds: Team 0, AutoParty 1, and Invalid last at 2.
 */
namespace OBDATEC
{
    public enum PartyUIType
    {
        Team,
        AutoParty,
        Invalid
    }
}
