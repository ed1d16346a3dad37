/*
 * Names the three coordinate axes, with X as 0, the default.
 */
namespace OBDATEC
{
    public enum AxisType
    {
        X,
		Y,
		Z
    }
}
