/*
 * Storage owner kinds; only Character, value 0, is defined.
 */
namespace OBDATEC.Common
{
	public enum StorageOwnerIndex
	{
		Character = 0,
	}
}
