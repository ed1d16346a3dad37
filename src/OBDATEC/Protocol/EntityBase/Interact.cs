/*
 * Byte-backed interaction scopes starting at 1: Area and Friend.
 */
namespace OBDATEC.Protocol.EntityBase
{
    public enum Interact : byte
    {
        Area = 1,
        Friend = 2,
    }
}
