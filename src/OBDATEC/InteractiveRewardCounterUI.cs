/*
 * Shows a badge with the total of all interactive reward counts. Visibility is tracked from UI
 * show/hide events of type ALL or EXCEPT_CAPTION. While visible, the badge appears only when the
 * shared counter dictionary has entries, and its label shows the sum of the dictionary's values.
 * Reward updates recompute both.
 */
using UnityEngine;
using System.Collections.Generic;

namespace OBDATEC
{
public class InteractiveRewardCounterUI : MonoBehaviour
{
	public GameObject RewardCounterUI;
	public UILabel RewardCounter;

	private bool _isVisible;

	// Use this for initialization
	void Start ()
	{
		if (RewardCounterUI != null)
		{
			// The starting visibility is read from the badge object. Without one it counts as
			// hidden.
			_isVisible = RewardCounterUI.activeInHierarchy;
		}
		else
		{
			_isVisible = false;
		}

		Zenlebex.Framework.Singleton<Zenlebex.Framework.UserInputManager>.Instance.UIEvent.AddUIVisiableEvent(OnUIVisiable);

		AvatarHelper.Instance.UIInteractiveRewardUpdate += OnIneractiveRewardUpdate;
	}

	void OnDestroy()
	{
		Zenlebex.Framework.Singleton<Zenlebex.Framework.UserInputManager>.Instance.UIEvent.RemoveUIVisiableEvent(OnUIVisiable);
		AvatarHelper.Instance.UIInteractiveRewardUpdate -= OnIneractiveRewardUpdate;
	}

	void OnUIVisiable(int type, bool isVisible, string callerName)
	{
		if (type == (int)DisappearBtnType.ALL || type == (int)DisappearBtnType.EXCEPT_CAPTION)
		{
			// Acts only on an actual change of visibility, so repeated events with the same state
			// do nothing.
			if (_isVisible != isVisible)
			{
				_isVisible = isVisible;
				UpdateVisiable();
			}
		}
	}

	private bool intractiveRewardEmpty()
	{
		return AvatarHelper.Instance.UIInteractiveRewardCounterDic.Count <= 0;
	}

	private int intractiveTotalReward()
	{
		int counter = 0;
		// Sums the values, for example {coin: 3, item: 2} gives "5".
		foreach(KeyValuePair<string, int> kvp in AvatarHelper.Instance.UIInteractiveRewardCounterDic)
		{
			counter += kvp.Value;
		}

		return counter;
	}

	private void OnIneractiveRewardUpdate()
	{
		UpdateVisiable();
	}

	private void UpdateVisiable()
	{
		if (_isVisible)
		{
			if (intractiveRewardEmpty())
			{
				if (RewardCounterUI != null)
				{
					RewardCounterUI.SetActive(false);
				}
			}
			else
			{
				if (RewardCounterUI != null)
				{
					RewardCounterUI.SetActive(true);
				}
			}

			if (_isVisible && RewardCounter != null)
			{
				RewardCounter.text = intractiveTotalReward().ToString();
			}
		}
		else if (RewardCounterUI != null)
		{
			// When hidden, the badge stays off even if rewards change.
			RewardCounterUI.SetActive(false);
		}
	}
}
}
