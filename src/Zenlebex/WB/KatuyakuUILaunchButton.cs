/*
 * A launch button for the daily quest page that shows a glowing notice. Awake subscribes to the
 * adapter's update and reward-success events and to UI visibility events. Either adapter event
 * scans every task and shows the notice if any has reached its target without being claimed. The
 * button hides itself on battle maps. When the UI is shown with type ALL, it consumes ShowInform
 * and sends one system message.
 */
using UnityEngine;
using System.Collections.Generic;
using OBDATEC;
using OBDATEC.Common;
using Zenlebex.Framework;

namespace Zenlebex.WB {
public class KatuyakuUILaunchButton : MonoBehaviour
{
    //variables
	public bool EnableKatuyakuOperation = false;
	public GameObject IncomingNotice;

	private TweenAlpha _incomingNoticeGlow;

	//Monobehavior function
    void Awake()
    {
        IncomingNotice.SetActive(false);
		KatuyakuDataAdapter.Instance.UpdateEventDel += UpdateIncomingNotice;
		KatuyakuDataAdapter.Instance.OnRewardSucceed += UpdateIncomingNotice;
		Singleton<Zenlebex.Framework.UserInputManager>.Instance.UIEvent.AddUIVisiableEvent(OnUIVisiable); //ui hide or show

		// Deactivates itself on battle maps from the start. The subscriptions above are still
		// made, and OnDestroy removes them.
		if (Singleton<Zenlebex.Framework.SceneManager>.Instance.IsBattleMap())
		{
		   gameObject.SetActive(false);
		}
    }

	void Start () {
		// The glow is looked up in Start. ShowIncomingNotice checks it for null, so a notice
		// raised before Start shows without glow.
		_incomingNoticeGlow = GetComponentInChildren<TweenAlpha>();
	}

	void OnDestroy()
	{
		KatuyakuDataAdapter.Instance.UpdateEventDel -= UpdateIncomingNotice;
		KatuyakuDataAdapter.Instance.OnRewardSucceed -= UpdateIncomingNotice;
		Singleton<Zenlebex.Framework.UserInputManager>.Instance.UIEvent.RemoveUIVisiableEvent(OnUIVisiable);
	}
	
	public void ShowKatuyakuPage()
	{
		// Multi-touch presses are ignored.
		if(Input.touchCount > 1) return;

		if (EnableKatuyakuOperation && KatuyakuUIMain.Instance == null)
		{
		    Debug.LogError("[KatuyakuUILaunchButton.ShowKatuyakuPage] KatuyakuUIMain.Instance not found.");
		}
		
		Debug.Log("[KatuyakuUILaunchButton.ShowKatuyakuPage] is call.");
	}

	// ui hide or show
	void OnUIVisiable(int type, bool isVisible, string callerName)
	{
		if (Singleton<Zenlebex.Framework.SceneManager>.Instance.IsBattleMap())
		{
			gameObject.SetActive(false);
			return;
		}

		if(type == (int)DisappearBtnType.ALL)
		{
			gameObject.SetActive(isVisible);

			if (isVisible && KatuyakuDataAdapter.Instance.ShowInform)
			{
				// The flag is cleared before sending, so each raise produces one message.
				KatuyakuDataAdapter.Instance.ShowInform = false;
				MessageManager.Instance.SendMessage((SystemMessageType)573, string.Empty);
			}
		}
	}

	//others
	void UpdateIncomingNotice()
	{
		CheckRewardRecieveYet();
	}

	/// <summary>
	/// This overload matches the Action&lt;int&gt; signature of OnRewardSucceed; the other matches
	/// UpdateEventDel.
	/// </summary>
	void UpdateIncomingNotice(int taskID)
	{
		CheckRewardRecieveYet();
	}
	
	void CheckRewardRecieveYet()
	{
		// Each key must also exist in the DailyQuestData table, or the lookup throws. The first
		// unclaimed completed task is enough to show the notice.
		var keysList = new List<int>(KatuyakuDataAdapter.Instance.RewardState.Keys);
        for(int i = 0; i < keysList.Count; ++i)
        {
            if (KatuyakuDataAdapter.Instance.RewardState[keysList[i]].FinishedTimes == BaseData<int, DailyQuestData>.Data[keysList[i]].TargetValue
                && !KatuyakuDataAdapter.Instance.RewardState[keysList[i]].IsClaimReward)
            {
                ShowIncomingNotice(true);
                return;
            }
        }
		ShowIncomingNotice(false);
	}
	
	//control incoming button appear
	void ShowIncomingNotice(bool value = true)
	{
		if (value)
		{
			IncomingNotice.SetActive(true);
			if(_incomingNoticeGlow)
			{
				// Restarts the glow from its beginning on every show.
				_incomingNoticeGlow.ResetToBeginning();
				_incomingNoticeGlow.PlayForward();
			}
		}else {
			IncomingNotice.SetActive(false);
		}
	}
}
}
