/*
 * Walker kinds start at 1 and weapon model columns at 0. The weapon states begin with Null at -1,
 * below None.
 */
namespace OBDATEC.Common
{
    public enum WalkerType
    {
        Mob = 1, 
        Player = 2,
    }

    public enum WeapomModelDataIndex
    {
        ID = 0,
        Name,
        SkillID_Man,
        SkillID_WoMan,
    }

    public enum WeaponState
    {
        Null = -1,
        None,
        TakeOut,
    }
}
