/*
 * Fills the strengthen main page from the item currently selected on MainUIMediator, initializing
 * each optional display component that is assigned; it refreshes every time the page turns on.
 */
using UnityEngine;
using OBDATEC;
using OBDATEC.Protocol;

public class UIObjStrengM : OBDATEC.UIObject
{
    public UILabel NameLabel;
    public ItemQualityInfo QualityDisplayer;
    public ItemLevelUpExpInfo LevelUpExpDisplayer;
    public ItemLevelUpAfterExpInfo LevelUpExpAfterDisplayer;
    public ItemLevelUpMoneyInfo LevelUpMoneyDisplayer;
    public ItemDataAttrInfo LevelDataDisplayer;

    public UIObjStrengBottom StrengBottomSC;

    /// <summary>
    /// A null selection leaves the page untouched; a selection that is not an Equip sends the
    /// bottom bar back one page instead of showing data.
    /// </summary>
    public void RefreshInfo()
    {
        var item = BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem;
        if (item != null)
        {
            var equip = item as Equip;
            if (equip == null)
            {
                //回到選擇裝備
                StrengBottomSC.OnClickPrePage();
                return;
            }

            if (this.NameLabel != null)
            {
                NameLabel.text = Localization.Get("N" + item.ItemID);
                NameLabel.gameObject.SetActive(true);
            }
            if (this.QualityDisplayer != null)
            {
                this.QualityDisplayer.Init(item);
            }
            if (this.LevelUpExpDisplayer != null)
            {
                this.LevelUpExpDisplayer.Init();
            }
            if (this.LevelUpExpAfterDisplayer != null)
            {
                this.LevelUpExpAfterDisplayer.Init();
            }
            if (this.LevelUpMoneyDisplayer != null)
            {
                this.LevelUpMoneyDisplayer.Init();
            }
            if (this.LevelDataDisplayer != null)
            {
                this.LevelDataDisplayer.Init();
            }
        }
    }

    /// <summary>
    /// 開啟
    /// </summary>
    protected override void OnTurnOn()
    {
        // The refresh runs before the base turn-on logic.
        RefreshInfo();
        base.OnTurnOn();
    }
    /// <summary>
    /// 關閉
    /// </summary>
    protected override void OnTurnOff()
    {
        base.OnTurnOff();
    }
}
