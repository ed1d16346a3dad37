/*
 * Preview kinds; None is 0, the default, followed by Effect, Bullet and Action.
 */
namespace OBDATEC.EffectPreviewer
{
	public enum PreviewType
	{
		None,
		Effect,
		Bullet,
		Action
	}
}
