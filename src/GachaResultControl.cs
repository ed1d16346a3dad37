/*
 * Stores the drawn item ids. ShowResult activates the reward object and passes the list to its
 * GachaUIRewardScript, which Init finds or adds, so Init must run first.
 */
using UnityEngine;

public class GachaResultControl : MonoBehaviour
{

	public GameObject GachaUIRewardObj;

	private long[] _itemList;
	private GachaUIRewardScript _gachaUIReward;

	public void Init(long[] itemList)
	{
	    _itemList = itemList;
	    _gachaUIReward = GachaUIRewardObj.GetComponent<GachaUIRewardScript>();

	    if (!_gachaUIReward) _gachaUIReward = GachaUIRewardObj.AddComponent<GachaUIRewardScript>();
	}

    public void ShowResult()
	{
        GachaUIRewardObj.SetActive(true);
		_gachaUIReward.Init(_itemList);
    }
}
