using UnityEngine;
using Zenlebex.Framework;

namespace OBDATEC
{
	/// <summary>
	/// Binds one tutorial step to a page: turning on shows the page and, when the page raises
	/// PageFinish, reports this step's EventID through TriggerNextID once.
	/// </summary>
	public class EventStep : BaseStep
	{
		public BaseEventPage BaseEventPage;

		public override void SelfTurnOff()
		{
			BaseEventPage.TurnOff();
		}

		public override void SelfTurnOn()
		{
			BaseEventPage.TurnOn();
			BaseEventPage.PageFinish -= _stepFinish;
			BaseEventPage.PageFinish += _stepFinish;
		}

		private void _stepFinish()
		{
			Singleton<EventRegister>.Instance.TriggerNextID( EventID );
			BaseEventPage.PageFinish -= _stepFinish;
		}
	}
}
