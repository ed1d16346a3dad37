/*
 * Holds an action style shared by the left and right avatar views, seeded from the current player
 * on turn-on and flipped on request.
 */
namespace OBDATEC
{
	public class AvatarPageController : UIObject
	{
		public global::UIAvatarPosLeft AvatarLeft;
		public global::UIAvatarPosRight AvatarRight;
		public UISubAvatarPosRight SubAvatarRight;

		private int _actionStyle;
		
		public void OnSwitchAnimator()
		{
			// Any value other than 0 becomes 0.
			_actionStyle = _actionStyle == 0 ? 1 : 0;

			AvatarLeft.SetWeaponState(_actionStyle);
			AvatarRight.SetWeaponState(_actionStyle);
		}

		public void ResetSubAvatarInfo()
		{
			SubAvatarRight.Init();
		}

		protected override void OnTurnOn()
		{
			_actionStyle = CurrentPlayer.CurrnetWeaponState;

			base.OnTurnOn();
		}

		protected override void OnTurnOff()
		{
			base.OnTurnOff();
		}
	}
}
