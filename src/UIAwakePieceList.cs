/*
 * Panel listing fragment cells. TurnOn refreshes every cell's owned count and plays the opening
 * tweens, and the close button plays them in reverse and deactivates the panel when they finish.
 */
using UnityEngine;

using OBDATEC;
using OBDATEC.Common;

public class UIAwakePieceList : MonoBehaviour
{
	public PlayTweenController TweenController;
	public UIAwakePieceCell[] AwakePieces;
	public void OnCloseButtonClicked()
	{
		TweenController.SetOnFinishedEvent(() => { gameObject.SetActive(false); });
		TweenController.PlayTweeners(false);
	}
	public void TurnOn()
	{
		if (AwakePieces == null)
		{
			Zenlebex.Framework.Logging.CommonLogger.Error("[UIAwakePieceList.TurnOn] AwakePieces is null");
			return;
		}
		for (int i = 0; i < AwakePieces.Length; i++)
		{
			AwakePieces[i].TurnOn();
		}
		TweenController.PlayTweeners(true);
	}
}
