/*
 * Chat channels 0 to 10; Count is 11, one past the last channel.
 */
namespace OBDATEC.Protocol.EntityBase
{

	public enum ChatChannel : byte
	{
		SecretFrom = 0,
		SecretTo = 1,
		General = 2,
		Area = 3,
		Team = 4,
		Clan = 5,
		Face = 6,
		GM1 = 7,
		GM2 = 8,
		GM3 = 9,
		GM4 = 10,
		Count = 11,
	}
}
