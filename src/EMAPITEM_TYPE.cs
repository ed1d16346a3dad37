/// <summary>
/// The mini map's item types (NJGMapItem.type) the game sets by name: the mission target's
/// marker is type 25, as UIMissionAzimuth also marks it.
/// </summary>
public enum EMAPITEM_TYPE
{
    eMIT_TARGET = 25,
}
