/*
 * Fills the recasting page from the equip selected on MainUIMediator. It shows the item's name,
 * quality and level display, the chosen probability-stone count, material progress, the success
 * rate, the gold cost, and one row comparing the level limit now and after the next reforge.
 * AddStone and SubStone change the shared ProbStone between zero and the next step's allowance,
 * then redraw. While the page is turned on, RecastingUpdate is subscribed to
 * ContainerMediator.AddItemCallback, so inventory changes reset the stones and redraw. The lower
 * panel shows the first entry of MaterialItemList, or a placeholder when that list is empty.
 */
using Zenlebex.Framework.Logging;
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;

public class UIObjRecastingM : OBDATEC.UIObject
{
    public UILabel NameLabel;
    public ItemQualityInfo QualityDisplayer;
    public ItemLevelReforge LevelUpExpDisplayer;
    public UILabel TableLabel;
    public UILabel TableLabel2;
    public UILabel EquipLevel;
    public UILabel ReforgeNum;
    public UILabel ProbStoneLable;
    public UILabel NeedStoneLable;
    public UILabel ProbLable;
    public UILabel NeedMoney;
    public UILabel HaveMoney;
    public UISprite Material;
    public UISprite BackGround;
    public UILabel ItemName;
    public UISprite Star;
    public UIObjStrengBottom StrengBottomSC;

    /// <summary>
    /// The four attribute rows share indexes across these arrays. DisLabel and Arrow2 entries may
    /// be left empty, but RefreshInfo dereferences the other arrays' entries without null checks.
    /// </summary>
    public UISprite[] AttrType = new UISprite[4];
    public UILabel[] OrigLabel = new UILabel[4];
    public UILabel[] NewLabel = new UILabel[4];
    public UILabel[] DisLabel = new UILabel[4];
    public GameObject[] Arrow1 = new GameObject[4];
    public GameObject[] Arrow2 = new GameObject[4];

    // ** method

    public void AddStone()
    {
        var selectItem = BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem;

        if(selectItem != null)
        {
            if(selectItem is Equip)
            {
                Equip equip = selectItem as Equip;

                int reforgeLevel = equip.ReforgeNum + 1;

                // The allowance comes from the next step's ReforgeData row. With
                // ProbItemNumAllowed 5, the count climbs to 5 and further clicks do nothing.
                if(BasePlayerInfoMediator<MainUIMediator>.Instance.ProbStone < BaseData<int, ReforgeData>.Data[reforgeLevel].ProbItemNumAllowed)
                {
                    BasePlayerInfoMediator<MainUIMediator>.Instance.ProbStone++;
                    RefreshInfo();
                }
            }
        }
    }

    public void SubStone()
    {
        // Zero is the floor, so extra clicks at zero change nothing and skip the redraw.
        if(BasePlayerInfoMediator<MainUIMediator>.Instance.ProbStone > 0)
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.ProbStone--;
            RefreshInfo();
        }
    }

    public void RecastingUpdate()
    {
        // This runs through AddItemCallback while the page is on, clearing the stone choice and
        // redrawing from the current inventory.
        BasePlayerInfoMediator<MainUIMediator>.Instance.ProbStone = 0;
        RefreshInfo();
    }

    public void RefreshInfo()
    {
        var selectItem = BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem;

        if(selectItem != null)
        {
            if(selectItem is Equip)
            {
                var equip = selectItem as Equip;

                if(equip == null)
                {
                    StrengBottomSC.OnClickPrePage();
                    return;
                }

                int reforgeLevel = equip.ReforgeNum + 1;

                if(NameLabel != null)
                {
                    // The item name key is "N" followed by the item ID, so item 1001 reads key
                    // "N1001".
                    NameLabel.text = Localization.Get("N" + selectItem.ItemID.ToString());
                    NameLabel.gameObject.SetActive(true);
                }
                else
                {
                    CommonLogger.Error("[UIObjRecastingM.RefreshInfo]NameLabel is null");
                }

                if(TableLabel != null)
                {
                    TableLabel.text = Localization.Get("260");
                }

                if(TableLabel2 != null)
                {
                    TableLabel2.text = Localization.Get("258");
                }

                if(QualityDisplayer != null)
                {
                    QualityDisplayer.Init(selectItem);
                }
                else
                {
                    CommonLogger.Error("[UIObjRecastingM.RefreshInfo]QualityDisplayer is null");
                }

                if(LevelUpExpDisplayer != null)
                {
                    LevelUpExpDisplayer.Init(selectItem);
                }
                else
                {
                    CommonLogger.Error("[UIObjRecastingM.RefreshInfo]LevelUpExpDisplayer is null");
                }
                
                if(ProbStoneLable != null)
                {
                    ProbStoneLable.text = BasePlayerInfoMediator<MainUIMediator>.Instance.ProbStone.ToString();
                }

                if(NeedStoneLable != null)
                {
                    // Shows owned over required for the next step's material, such as "3/5".
                    NeedStoneLable.text = string.Format("{0}/{1}",BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(BaseData<int, ReforgeData>.Data[reforgeLevel].ItemID, ItemFilterType.Material), BaseData<int, ReforgeData>.Data[reforgeLevel].ItemNum);
                }

                if(ProbLable != null)
                {
                    // The table rate is divided by 100 and each chosen stone adds one percentage
                    // point. For example, Rate 5000 with 3 stones displays "53%".
                    ProbLable.text = (BaseData<int, ReforgeData>.Data[reforgeLevel].Rate / 100 + BasePlayerInfoMediator<MainUIMediator>.Instance.ProbStone).ToString() + "%";               
                }

                if(NeedMoney != null)
                {
                    int needMoney = 0;
                    // Quality 1 to 5 selects Value01 to Value05 of the "Recast_Money" constant,
                    // and any other quality leaves the displayed cost at 0.
                    int quality = BaseData<int, EquipData>.Data[selectItem.ItemID].Quality;
                    switch(quality)
                    {
                        case 1:
                            needMoney = BaseData<string, Constant>.Data["Recast_Money"].Value01;
                            break;

                        case 2:
                            needMoney = BaseData<string, Constant>.Data["Recast_Money"].Value02;
                            break;

                        case 3:          
                            needMoney = BaseData<string, Constant>.Data["Recast_Money"].Value03;
                            break;

                        case 4:
                            needMoney = BaseData<string, Constant>.Data["Recast_Money"].Value04;
                            break;

                        case 5:
                            needMoney = BaseData<string, Constant>.Data["Recast_Money"].Value05;
                            break;
                    }

                    NeedMoney.text = needMoney.ToString(); 
                }

                if(HaveMoney != null)
                {
                    HaveMoney.text = BasePlayerInfoMediator<MainUIMediator>.Instance.Money.ToString();
                }
                
                // All four rows are hidden first, so only the rows filled below end up visible.
                for(int i = 0; i < 4; i++)
                {
                    AttrType[i].gameObject.SetActive(false);
                    OrigLabel[i].gameObject.SetActive(false);
                    NewLabel[i].gameObject.SetActive(false);
                    if(DisLabel[i] != null)
                        DisLabel[i].gameObject.SetActive(false);
                    Arrow1[i].SetActive(false);
                    if(Arrow2[i] != null)
                        Arrow2[i].SetActive(false);
                }

                int index = 0;

                int targetLv;
                int nextLv;
                int disLv;

                // A row appears only while the equip is below its reforge cap, so at the cap every
                // row stays hidden.
                if(equip.ReforgeNum < BaseData<int, EquipData>.Data[equip.ItemID].ReforgeNum)
                {  
                    AttrType[index].gameObject.SetActive(true);

                    Arrow1[index].SetActive(true);
                    if(Arrow2[index] != null)
                        Arrow2[index].SetActive(true);
                    OrigLabel[index].gameObject.SetActive(true);
                    NewLabel[index].gameObject.SetActive(true);
                    if(DisLabel[index] != null)
                        DisLabel[index].gameObject.SetActive(true);
                    
                    AttrType[index].spriteName = "outputUI_MAX_bk01";
                    // The current limit comes from row ReforgeNum + 1 and the next from row
                    // ReforgeNum + 2. With LevelLimit values 30 and 40, the row shows 30, then 40,
                    // with a difference of 10.
                    targetLv = BaseData<int, ReforgeData>.Data[equip.ReforgeNum+1].LevelLimit;
                    nextLv = BaseData<int, ReforgeData>.Data[equip.ReforgeNum+2].LevelLimit;
                    disLv = nextLv - targetLv;
                    
                    OrigLabel[index].text = targetLv.ToString();
                    NewLabel[index].text = nextLv.ToString();
                    if(DisLabel[index] != null)
                        DisLabel[index].text = disLv.ToString();
                    index ++;
                }              
            }
        }

 
        // This block runs whether or not an equip is selected, because it sits outside the
        // selection checks.
        if(BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList.Count > 0 )
        {
            var selectMaterial = BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList[0];

            string iconIndex = selectMaterial.ItemID.ToString();

            // The icon table is keyed by the item ID as a string. If there is no entry, the ID
            // itself becomes the sprite name and the background is left as it was.
            if(BaseData<string,Icontable>.Data.ContainsKey(iconIndex))
            {
                if(Material != null)
                { 
                    Material.spriteName = BaseData<string,Icontable>.Data[iconIndex].IconID;
                }

                if(BackGround != null)
                {
                    BackGround.spriteName = BaseData<string,Icontable>.Data[iconIndex].RimID;
                }
            }
            else
            {
                if(Material != null)
                { 
                    Material.spriteName = iconIndex;
                }
            }

            if(ItemName != null)
            {
                ItemName.text = Localization.Get("N" + selectMaterial.ItemID.ToString());
            }

            if(Star != null)
            {
                Star.gameObject.SetActive(true);
            }
        }
        else
        {
            // This placeholder branch writes to Material, BackGround and ItemName without null
            // checks, so all three must be assigned.
            Material.spriteName = "60630005";
            BackGround.spriteName =string.Empty;
            ItemName.text = Localization.Get("782");
            if(Star != null)
            { 
                Star.gameObject.SetActive(false);
            }
        }
    }

    protected override void OnTurnOn()
    {
        // Subscribing before the first refresh keeps later inventory changes in sync, and
        // OnTurnOff removes the same handler.
        BasePlayerInfoMediator<ContainerMediator>.Instance.AddItemCallback += RecastingUpdate;

        // Opening the page always starts with no stones chosen.
        BasePlayerInfoMediator<MainUIMediator>.Instance.ProbStone = 0;
        RefreshInfo();
        
        base.OnTurnOn();
    }

    protected override void OnTurnOff()
    {
        BasePlayerInfoMediator<ContainerMediator>.Instance.AddItemCallback -= RecastingUpdate;
        
        base.OnTurnOff();
    }
}
