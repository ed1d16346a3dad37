/*
 * Tutorial page for the guided gacha pull, run as a chain of callbacks: turning on plays drama
 * DramaID. Its end calls _onGachaTask, which sends the MallKakin request for TutorialGachaID and
 * registers _gachaAnimationEnd for the end of the gacha animation. That plays drama PostDramaID,
 * and its end restores the title and tutorial UI and raises PageFinish.
 */
using UnityEngine;
using LitJson;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using Zenlebex.Framework;
using System;
using OBDATEC.Protocol;

namespace OBDATEC
{
	public class GachaPage : BaseEventPage
	{

		private bool _uictiveFlag = false;
		private bool _gachaTaskFlag = false;

		public int DramaID = 91200100;
		public int PostDramaID = 91200100;
		public int TutorialGachaID = 20900600;
		public string EventTitleID = "90000531-1";

		public float MainMenuTweenTime = .3f;

		public override void TurnOn()
		{
			base.TurnOn();
			if (EventTitle != null) 
			{
				// GetComponentInParent also matches the label's own Transform, so this activates
				// the label's direct parent.
				EventTitle.gameObject.GetComponentInParent<Transform>().parent.gameObject.SetActive(true);
				EventTitle.text = Localization.Get (EventTitleID);
			}
			_uictiveFlag = true;
			_gachaTaskFlag = false;
			Singleton<UserInputManager>.Instance.UIEvent.UIVisiable( (int)UserInputManager.UIEnum.UI_Tutorial, false, "GachaPage.TurnOn" );
			_onDisplayStandPainting();
		}

		public override void TurnOff()
		{
			base.TurnOff();
			if(_uictiveFlag)
			{
				_uictiveFlag = false;
			}
		}
		
		protected override void _refreshInfo()
		{
			base._refreshInfo();
		}

		private void OnDestroy()
		{
		}

		private void _onGachaTask()
		{
			// The flag makes this run once per TurnOn; it is set only after SetGroup returns, so a
			// drama that called back synchronously would find it false and skip the request.
			if(_gachaTaskFlag)
			{
				_gachaTaskFlag = false;
				Singleton<EventRegister>.Instance.TriggerTitle(false);
				Singleton<UserInputManager>.Instance.UIEvent.UIVisiable( (int)UserInputManager.UIEnum.UI_Tutorial, false, "GachaPage._onGachaTask" );

				BasePlayerInfoMediator<MainUIMediator>.Instance.CurrentGachaMachineID = TutorialGachaID;
				// The request array carries MallTable.Version and TutorialGachaID, the same id
				// just stored as CurrentGachaMachineID.
				long[] req = new long[] { 3, MallTable.Version, 
												TutorialGachaID, 1, 1 };
				JsonData reqJSON = new JsonData();
				( MainPlayerInfoComponent.Current.Info as PlayerInfo ).SendRPC( (byte)Protocol.EntityBase.PlayerInfoRPC.MiscCmd, 
					(int)Protocol.EntityBase.PlayerInfoRPC_MiscCmd.MallKakin, req, reqJSON.ToJson()  );
				Singleton<BlockingPanel>.Instance.TurnOff( BlockingPanel.BlockingType.TutorialPreLoading );

				// The page advances only when MainUIMediator invokes this callback; if it never
				// does, the page never finishes.
				BasePlayerInfoMediator<MainUIMediator>.Instance.OnTutorialGachaEnd = _gachaAnimationEnd;
			}
		}

		private void _gachaAnimationEnd()
		{
			DramaManager.DelayTurnOffTime = 0.01f;
			DramaManager.Instance.SetGroup(PostDramaID, _onPostDramaEnd, true );
		}

		private void _onDisplayStandPainting()
		{
			Singleton<EventRegister>.Instance.TriggerTitle(false);
			Singleton<UserInputManager>.Instance.UIEvent.UIVisiable((int)UserInputManager.UIEnum.UI_Tutorial, false, "GachaPage._onDisplayStandPainting");

			DramaManager.DelayTurnOffTime = 0.01f;
			DramaManager.Instance.SetGroup(DramaID, _onGachaTask, true );
			_gachaTaskFlag = true;
		}

		private void _onPostDramaEnd()
		{
			Singleton<EventRegister>.Instance.TriggerTitle(true);
			Singleton<UserInputManager>.Instance.UIEvent.UIVisiable((int)UserInputManager.UIEnum.UI_Tutorial, true, "GachaPage._onPostDramaEnd");
			_onFinish();
		}

		private void _onFinish()
		{
			PageFinish();
		}

	}
}
