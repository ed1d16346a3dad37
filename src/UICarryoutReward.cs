/*
 * Fills a fixed row of reward widgets from the ShowItems list of a map's SceneMain entry.
 * Equipment IDs are shown only when their CareerLimit matches the current player's class; other
 * IDs go straight to _setRewardItemID. That method fills a slot only when the icon table has the
 * ID, and then bumps _setItemCount, so shown items pack into consecutive slots. Unused widgets are
 * hidden with their colliders off. IsListEmpty is set when the map is unknown or nothing was
 * shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// NodeInfo結束後獲得道具
/// </summary>
public class UICarryoutReward : MonoBehaviour
{
    public bool IsListEmpty = false;                 //掉落道具列表是否為空
    public GameObject[] Item;
    public UISprite[] ItemIcon;
    public UILabel[] ItemLabel;
    public UILabel[] ItemXLabel;
    public UILabel[] ItemQuantityLabel;
    public GameObject GetItemLabel;

    /// <summary>
    /// Serves both as the number of filled slots and as the index of the next free slot.
    /// </summary>
    private int _setItemCount;
    private List<int> _itemID = new List<int>();
    private List<int> _showAbleIndex = new List<int>();
    private List<OBDATEC.Common.MissionReward.Reward> _itemReward = new List<OBDATEC.Common.MissionReward.Reward>();

    /// <summary>
    /// 設置掉落道具
    /// </summary>
    /// <param name="mapID">透過地圖ＩＤ來抓ＳｃｅｎｅＭａｉｎ裡的道具Ｉｄ</param>
    public void SetUpReward(int mapID)
    {
        _setItemCount = 0;
        IsListEmpty = false;
        _itemID.Clear();
        _itemReward.Clear();

        var widgetCount = this.Item.Length;

        // For an unknown map, every widget is hidden and the list is flagged empty; GetItemLabel
        // is left as it was.
        if (!OBDATEC.Common.BaseData<int, OBDATEC.Common.SceneMain>.Data.ContainsKey(mapID))
        {
            while (_setItemCount < widgetCount)
            {
                if (this.Item[_setItemCount] != null)
                {
                    OBDATEC.UIUtility.TurnCollider(this.Item[_setItemCount], false, null);
                    OBDATEC.UIUtility.ObjectSetActive(this.Item[_setItemCount], false, null);
                }
                ++_setItemCount;
            }

            IsListEmpty = true;
            return;
        }

        var SceneData = OBDATEC.Common.BaseData<int, OBDATEC.Common.SceneMain>.Data[mapID];

        // Stops when the widgets are full. With 3 widgets and ShowItems A, B, C, D where B has no
        // icon entry, A goes in slot 0, C in slot 1 and D in slot 2.
        for (int index = 0; index < SceneData.ShowItems.Count && _setItemCount < widgetCount; ++index)
        {                    
            if (OBDATEC.Common.BaseData<int, OBDATEC.Common.EquipData>.Data.ContainsKey(SceneData.ShowItems[index]))               
            {
                var equipData = OBDATEC.Common.BaseData<int, OBDATEC.Common.EquipData>.Data[SceneData.ShowItems[index]];
                var _cur = OBDATEC.MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo;
                // Equipment for another class is skipped and takes no slot.
                if(equipData.CareerLimit == _cur.PlayerClass)
                {
                    _setRewardItemID(SceneData.ShowItems[index], _setItemCount);
                }
            }
            else
                _setRewardItemID(SceneData.ShowItems[index], _setItemCount);
        }

        if (_setItemCount <= 0)
        {
            OBDATEC.UIUtility.ObjectSetActive(GetItemLabel, false, this);
            IsListEmpty = true;
        }
        else
        {
            OBDATEC.UIUtility.ObjectSetActive(GetItemLabel, true, this);
        }

        // Hides and disables the colliders of every slot left unfilled.
        while (_setItemCount < widgetCount)
        {
            if (this.Item[_setItemCount] != null)
            {
                OBDATEC.UIUtility.TurnCollider(this.Item[_setItemCount], false, null);
                OBDATEC.UIUtility.ObjectSetActive(this.Item[_setItemCount], false, null);
            }
            ++_setItemCount;
        }
    }

    /// <summary>
    /// 設置獲得道具螢幕
    /// </summary>
    /// <param name="reward">掉落道具</param>
    /// <param name="index">被選中道具</param>
    private void _setRewardItem(OBDATEC.Common.MissionReward.Reward reward, int index)
    {
        // Chooses the display path by which table holds the ID. Stackable tables are shown
        // directly, equipment is filtered by class, and any other ID is ignored.
        var widgetCount = this.Item.Length;
        if (index >= widgetCount)
            return;

        //顯示可堆疊道具
		if (OBDATEC.Common.BaseData<int, OBDATEC.Common.UsableItemData>.Data.ContainsKey(reward.ID) || 
			OBDATEC.Common.BaseData<int, OBDATEC.Common.UnUsableItemData>.Data.ContainsKey(reward.ID) ||
			OBDATEC.Common.BaseData<int, OBDATEC.Common.AvatarGroupData>.Data.ContainsKey(reward.ID))
        {
            _setRewardItemID(reward.ID, index);
        }
        //顯示未堆疊道具
        else if (OBDATEC.Common.BaseData<int, OBDATEC.Common.EquipData>.Data.ContainsKey(reward.ID))
        {
            var equipData = OBDATEC.Common.BaseData<int, OBDATEC.Common.EquipData>.Data[reward.ID];
            var _cur = OBDATEC.MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo;
            if (equipData.CareerLimit == _cur.PlayerClass)
            {
                _setRewardItemID(reward.ID, index);
            }
        }
    }

    /// <summary>
    /// 透過ＩＤ設置掉落道具
    /// </summary>
    /// <param name="id">被選中道具的Ｉｄ</param>
    /// <param name="index">被選中道具</param>
    private void _setRewardItemID(int id, int index)
    {
        // The icon table is keyed by the ID as a string, and an ID with no entry fills nothing.
        if (OBDATEC.Common.BaseData<string, OBDATEC.Common.Icontable>.Data.ContainsKey(id.ToString()))
        {
            var IconTable = OBDATEC.Common.BaseData<string, OBDATEC.Common.Icontable>.Data[id.ToString()];
            OBDATEC.UIUtility.TurnCollider(this.Item[index], true, null);
            this.Item[index].SetActive(true);
            this.ItemIcon[index].spriteName = IconTable.IconID;
            OBDATEC.UIAtlasLoader.LoadAtlas(id, this.ItemIcon[index], AvatarHelper.Instance);            
            // The name comes from the localisation key "N" plus the ID, for example 1001 gives
            // "N1001".
            this.ItemLabel[index].text = Localization.Get("N" + id.ToString());
            this.ItemXLabel[index].text = string.Empty;
            this.ItemQuantityLabel[index].text = string.Empty;
            // Counting only inside this branch is what keeps filled slots contiguous.
            _setItemCount++;
        }
    }

    /// <summary>
    /// 道具轉換成可承墜的ＶＡＲ
    /// </summary>
    private void _showAbleParse(int showAble)
    {
        // Collects each decimal digit once, least significant first. For example, 3213 adds 3, 1
        // and 2, the second 3 being a duplicate, and 105 adds 5, 0 and 1. A value of zero or below
        // adds nothing.
        for (; showAble > 0; showAble /= 10)
        {
            int index = showAble % 10;
            if (!_showAbleIndex.Contains(index))
            {
                _showAbleIndex.Add(index);
            }
        }
    }
}
