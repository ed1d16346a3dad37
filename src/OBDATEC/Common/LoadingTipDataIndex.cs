/*
 * Loading tip field positions 0–7; DataLength, 8, is the field total.
 */
namespace OBDATEC.Common
{
	public enum LoadingTipDataIndex
	{
		TipID,
		Group,
		TextureID,
		ShiftX,
		ShiftY,
		Mirror,
		Title,
		Content,
		DataLength,
	}
}
