/*
 * Plays a gift box opening. Init splits a flat array of ID and count pairs, fills as many reward
 * icons as there are slots, and starts GiftBoxPlay. GiftBoxPlay waits OpenTime, shows the icon
 * base, then reveals one icon every ItemPopTime. _waitTimeList holds those delays in play order
 * and _waitTimeListIndex walks through it. _waitEnd becomes true at the end, and only then does a
 * background click destroy the prefab.
 */
using UnityEngine;
using System.Collections.Generic;

public class GiftBoxRoot : MonoBehaviour {

    /// <summary>
    /// 此UI用於顯示禮物盒內的禮物
    /// </summary>
    public UILabel BoxText;
    public GameObject ItemIconBase;
    public float OpenTime = 3.0f;
    public float ItemPopTime = 1.0f;
    public float WaitEndTime = 2.0f;
    public OBDATEC.BaseItemInfoNew[] ItemInfoLabel;
    public OBDATEC.UIMissionRewardIconController[] Items;
    private long[] itemList;
    private long[] itemCountList;

    private List<float> _waitTimeList = new List<float>();
    private int _waitTimeListIndex;
    private bool _waitEnd;
    private System.Collections.IEnumerator _waitFunction;
    private int _maxVale;


    /// <summary>
    /// Even positions are IDs and odd positions are counts: {101, 2, 205, 1} gives IDs {101, 205}
    /// and counts {2, 1}. The loop reads list[a+1], so the length must be even.
    /// </summary>
    public void Init(long[] list) {
        itemList = new long[list.Length / 2];
        itemCountList = new long[list.Length / 2];
        for (int a = 0; a < list.Length; a+= 2) {
            itemList[a/2] = list[a];
            itemCountList[a / 2] = list[a+1];
        }

        // The delays list holds OpenTime and then one ItemPopTime per shown icon, which is
        // _maxVale + 1 entries, matching the reads in GiftBoxPlay.
        _waitTimeList.Add(OpenTime);
        // Caps the count at the number of icon slots: 5 pairs with 3 Items gives 3, and the extra
        // pairs are ignored.
        _maxVale = (itemList.Length > Items.Length ? Items.Length : itemList.Length);
        for (int a = 0; a < _maxVale; a++) {
            Items[a].ItemID = (int)itemList[a];
            Items[a].ItemCount = (int)itemCountList[a];
            Items[a].ItemIndex = a;
            Items[a].OnClickAct = OnClickItemButton;
            _waitTimeList.Add(ItemPopTime);
        }
        
        ItemTweenTimeSetUp();
        StartCoroutine(GiftBoxPlay());

        _waitEnd = false;
        _waitTimeListIndex = 0;
        _waitFunction = WaitTime();

        // The caption comes from the mall table entry for the current purchase ID; without an
        // entry the label keeps its text.
        if (OBDATEC.Common.BaseData<int, OBDATEC.Common.MallTable>.Data.ContainsKey(OBDATEC.KakinUtility.KakinData.ID)) {
            OBDATEC.UIUtility.SetLabelText(BoxText, Localization.Get(OBDATEC.Common.BaseData<int, OBDATEC.Common.MallTable>.Data[OBDATEC.KakinUtility.KakinData.ID].GitfBoxLanguageID));
        }

    }

    public void OnClickItemButton(int itemID, int itemCount) {
        OBDATEC.ItemDataUtility.TurnOnItemInfoUIAysnc(itemID, itemCount, "285", this);
    }

    public void OnClickBackGroundButton() {
        // Clicks made before the reveal sequence finishes are ignored.
        if (_waitEnd) {
            Zenlebex.Framework.Singleton<OBDATEC.UIPrefabManager>.Instance.DestroyPrefabObj(gameObject);
        }
    }

    System.Collections.IEnumerator WaitTime()
    {
        yield return new WaitForSeconds(_waitTimeList[_waitTimeListIndex]);
        _waitEnd = true;
        _waitTimeListIndex++;
    }

    System.Collections.IEnumerator GiftBoxPlay() {
        
        yield return new WaitForSeconds(_waitTimeList[_waitTimeListIndex]);
        ItemIconBase.SetActive(true);
        _waitTimeListIndex++;

        for (int a = 0; a < _maxVale; a++) {
            yield return new WaitForSeconds(_waitTimeList[_waitTimeListIndex]);
            Items[a].Refresh();
            Items[a].gameObject.SetActive(true);
            _waitTimeListIndex++;
        }

        _waitEnd = true;
    }

    void ItemTweenTimeSetUp() {
        foreach (OBDATEC.UIMissionRewardIconController item in Items)
        {
            // The fade lasts a fifth of the pop time: an ItemPopTime of 1.0 gives a 0.2 s alpha
            // tween and a 1.0 s scale tween. Every Items element needs both tween components.
            item.gameObject.GetComponent<TweenAlpha>().duration = (ItemPopTime * 0.2f);
            item.gameObject.GetComponent<TweenScale>().duration = ItemPopTime;
        }
    }

    public enum ItemInfoLabelType { 
        Item, Accessory, Avatar, Count
    }

}
