/*
 * Shows the trade result: money in CPLabel, one "name x count" line per item label, and a close
 * button bound to the caller's callback. Opening plays the main tweens and then, once they finish,
 * the step tweens. TurnOff plays the close tween and runs its callback when it ends.
 */
using System.Collections.Generic;
using UnityEngine;

namespace OBDATEC
{
	public class UITranCenterResult : MonoBehaviour
	{
		#region Components
		public PlayTweenController TweenController;
		public PlayTweenStepController StepTweenController;
		public UIPlayTween CloseTween;
		public UILabel CPLabel;
		public UILabel[] ItemLabels;
		public UIButton CloseButton;
		#endregion

		#region Public Method
		public void TurnOn(UITransactionPlayerInfo itemInfo, EventDelegate.Callback callback)
		{
			CPLabel.text = itemInfo.Money.ToString();
			CloseButton.onClick.Clear();
			CloseButton.onClick.Add(new EventDelegate(callback));
			
			string format = "{0} x {1}";
			List<UITransactionItemInfo> itemList = itemInfo.ItemInfoList;

			// The loop runs over ItemLabels, so ItemInfoList needs at least that many entries. ID
			// -1 blanks a label, while ID 42 with stack 3 shows the text for key "N42" followed by
			// " x 3".
			for (int i = 0; i < ItemLabels.Length; i++ )
			{
				ItemLabels[i].text = (-1 == itemList[i].ItemID) ? string.Empty : string.Format(format, Localization.Get("N" + itemList[i].ItemID), itemList[i].StackNum);
			}

			TweenController.SetOnFinishedEvent(OnTweenControllerTurnOnFinished);
			TweenController.PlayTweeners(true);
		}

		public void TurnOff(EventDelegate.Callback callback)
		{
			CloseTween.onFinished.Clear();
			CloseTween.onFinished.Add(new EventDelegate(callback));
			CloseTween.Play(true);
		}
		#endregion

		#region Private and Protected Method
		private void OnTweenControllerTurnOnFinished()
		{
			StepTweenController.Play(true);
		}
		#endregion
	}
}
