/*
 * An expandable panel that lists reward icons with their counts. A click toggles the open state
 * and plays the tween; further clicks are ignored until OnInteractiveTweenFinished clears the busy
 * flag. Opening syncs one child row per sprite name from AvatarHelper's shared counter dictionary.
 * While open, reward-update events resync the rows. A hide event of type ALL or EXCEPT_CAPTION
 * closes an open panel. Subscriptions are made in Start and removed in OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace OBDATEC
{
public class InteractiveRewardCounterInfo : MonoBehaviour {

    public UIPlayTween PlayTween;
    public UILabel ItemLable;
    public UILabel CoinLable;
    public UILabel MemoryLable;

	public UIGrid IconGrid;
	public UIScrollView IconScrollView;
	public GameObject RewardItem;

    /// <summary>
    /// Maps each sprite name to its spawned row, so a name gets exactly one child. Entries are only
    /// ever added here.
    /// </summary>
    private Dictionary<string, InteractiveRewardItem> _nameToRewardItem = new Dictionary<string, InteractiveRewardItem>();
    
    private bool isopen = false;
    /// <summary>
    /// Set when a click starts the tween and cleared only by the tween-finished callback, so clicks
    /// in between do nothing.
    /// </summary>
    private bool istween = false;

    public	void OnInteractiveBoxClick()
    {
        if (!istween)
        {
            istween = true;
            isopen = !isopen;

            if (isopen)
            {
                // Rows are refreshed only on opening, not on closing.
                UpdateInteractiveRewardIcon();
            }

            PlayTween.Play(true);
        }
    }

    public void OnInteractiveTweenFinished()
    {
        istween = false;
    }

    void OnEnable()
    {
        IconGrid.Reposition();
    }

    // Use this for initialization
    void Start()
    {
        Zenlebex.Framework.Singleton<Zenlebex.Framework.UserInputManager>.Instance.UIEvent.AddUIVisiableEvent(OnUIVisiable);
        AvatarHelper.Instance.UIInteractiveRewardUpdate += OnIneractiveRewardUpdate;
    }

    void OnDestroy()
    {
        Zenlebex.Framework.Singleton<Zenlebex.Framework.UserInputManager>.Instance.UIEvent.RemoveUIVisiableEvent(OnUIVisiable);
        AvatarHelper.Instance.UIInteractiveRewardUpdate -= OnIneractiveRewardUpdate;
    }

	private void UpdateInteractiveRewardIcon()
	{
        foreach (KeyValuePair<string, int> kvp in AvatarHelper.Instance.UIInteractiveRewardCounterDic)
        {
            if (!_nameToRewardItem.ContainsKey(kvp.Key))
            {
                AddRewardItem(kvp.Key, kvp.Value);
            }
            else
            {
                // An existing row just takes the new count; its setter ignores counts that are not
                // positive.
                _nameToRewardItem[kvp.Key].ItemCount = kvp.Value;
            }
		}

        IconGrid.Reposition();
	}

    private void AddRewardItem(string spriteName, int itemNum)
    {
		// New rows are cloned from the RewardItem template under the grid, then activated after
		// setup.
		var item = NGUITools.AddChild(IconGrid.gameObject, RewardItem);
        var rewardItem = item.GetComponent<InteractiveRewardItem>();
		
        _nameToRewardItem.Add(spriteName, rewardItem);

        rewardItem.SetIconSprite(spriteName);
        rewardItem.ItemCount = itemNum;
        item.SetActive(true);
    }

    //Action equal to Update Event
    private void OnIneractiveRewardUpdate()
    {
        if (isopen)
        {
            UpdateInteractiveRewardIcon();
        }
    }

    private void OnUIVisiable(int type, bool isVisible, string callerName)
    {
        if ((type == (int)DisappearBtnType.ALL) || (type == (int)DisappearBtnType.EXCEPT_CAPTION))
        {
            if (isopen && !isVisible)
            {
                // This close does not set istween, so it does not block the next click.
                isopen = !isopen;
                PlayTween.Play(true);
            }
        }
    }
}
}
