/*
 * Slots run 1 to 6, so default 0 has no name.
 */
namespace OBDATEC
{
    public enum EquipPosType
    {
        AccNeck = 0X1,
		AccWrist = 0X2,
		AccFinger = 0X3,
		AccAnkle = 0X4,
		AccWaist = 0X5,
        AllEquip = 0X6
    }
}
