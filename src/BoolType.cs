/// <summary>
/// An index chosen by a yes/no state (e.g. UIObjTeamPage's team title: False = in a team, True = none).
/// </summary>
public enum BoolType
{
    False = 0,
    True = 1
}
