/*
 * Three entry points numbered 0 to 2, with AllTaskMenuController as the default.
 */
namespace OBDATEC
{
    public enum BillboardEntryPoint
    {
        AllTaskMenuController,

        UIGroupManager,

        PlayTweenController,
    }
}
