/*
 * Byte friend command codes 1 to 13; zero names no command, so a default value matches none.
 */
namespace OBDATEC.Protocol.EntityBase
{

    public enum FriendCmd : byte
    {
        Add = 1,
        Del = 2,
        JoinSuccess = 3,
        Joined = 4,
        JoinLimit = 5,
        DelSuccess = 6,
        NoThisFriend = 7,
        Search = 8,
        GetMood = 9,
        View = 10,
        SearchFail = 11,
        Init = 12,
        ShowList = 13,
    }
}
