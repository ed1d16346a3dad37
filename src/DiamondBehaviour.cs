/*
 * Fills a shop cell for one diamond product from a GoogleSkuInfo. Init sets the name, price and
 * currency labels. SetUpRemainTime then adds the purchase-limit banner and the reward description
 * from the DiamondTable row keyed by product ID. SetSalesPrice compares the displayed price with
 * the row's OriginalPrice to show a discount, so it must run after Price.text is filled, because
 * it parses that text rather than the product. OnClick hands the stored product to MainUIMediator.
 */
using OBDATEC;
using OBDATEC.Common;
using Zenlebex.Framework.Logging;

public class DiamondBehaviour : InfiniteItemBehavior
{
    public UILabel ItemName;
    public UILabel Description;
    public UILabel Price;
    public UILabel DiscountPrice;
    public UILabel Symbol;
    public UILabel DiscountSymbol;
    public UISprite LabelSpr;
    public UISprite Icon;
    public UILabel RemainTimeLabel;

    public UnityEngine.GameObject GreenBackGround;
    public UnityEngine.GameObject YellowBackGround;
    public UnityEngine.GameObject SaleGroupObject;
    public UILabel DiscountLabel;

    /// <summary>
    /// Set with an as-cast, so data of any other type leaves it null and Init takes the clearing
    /// branch.
    /// </summary>
    private GoogleSkuInfo _product;
    private string _productID;

    public override void Init(object data)
    {
        _product = data as GoogleSkuInfo;

        if (_product != null)
        {
            _productID = _product.productId;
            // Without a table row for the ID the name is left empty.
            ItemName.text = BaseData<string, DiamondTable>.Data.ContainsKey(_productID) ? Localization.Get(BaseData<string, DiamondTable>.Data[_productID].TitleID) : string.Empty;
            Description.text = string.Empty;
            Price.text = _product.price;
            Symbol.text = _product.priceCurrencyCode;
            DiscountSymbol.text = _product.priceCurrencyCode;
            if (Icon != null)
            {
                // A row whose Icon is "0" leaves the sprite name unchanged.
                if (BaseData<string, DiamondTable>.Data.ContainsKey(_productID) && BaseData<string, DiamondTable>.Data[_productID].Icon != "0")
                {
                    Icon.spriteName = BaseData<string, DiamondTable>.Data[_productID].Icon;
                }
            }
        }
        else
        {
            ItemName.text = string.Empty;
            Description.text = string.Empty;
            Price.text = string.Empty;
            Symbol.text = string.Empty;
        }

        // In the null case Price.text is empty, so SetSalesPrice fails to parse it and hides the
        // discount widgets.
        SetUpRemainTime();

        SetSalesPrice(Price.text);
    }

    public void OnClick()
    {
        // The product is passed even when Init received no valid product, so the mediator can get
        // null.
        BasePlayerInfoMediator<MainUIMediator>.Instance.OnDiamondClick(_product);
    }

    
    /// <summary>
    /// Both banner widgets start hidden, and only the two buy-limit branches turn them on. Products
    /// without a limit, or without an entry in ProductIDTimeGroup, show no remaining count.
    /// </summary>
    private void SetUpRemainTime()
    {
        Symbol.pivot = UIWidget.Pivot.Left;

        UIUtility.ObjectSetActive(RemainTimeLabel, false, null);
        UIUtility.ObjectSetActive(YellowBackGround, false, null);

        if (!string.IsNullOrEmpty(_productID) && BaseData<string, DiamondTable>.Data.ContainsKey(_productID))
        {
            // A reset-type product whose DiamondReset activity is not running gets its ID and
            // flags written as chat errors. The method then returns with the banner hidden and
            // Description still empty from Init.
            if (BaseData<string,DiamondTable>.Data[_productID].IsReset && !CalendarComponent.Instance.IsActivityRunning(OBDATEC.Protocol.CommonActivityID.DiamondReset,_productID))
            {
                BasePlayerInfoMediator<ChatMediator>.Instance.ChatError
                ("[UIObjKaKinDiamondList.SetUpRemainTime] _productID :" + _productID);

                BasePlayerInfoMediator<ChatMediator>.Instance.ChatError
                ("[UIObjKaKinDiamondList.SetUpRemainTime] IsReset :" + BaseData<string, DiamondTable>.Data[_productID].IsReset);

                BasePlayerInfoMediator<ChatMediator>.Instance.ChatError
                ("[UIObjKaKinDiamondList.SetUpRemainTime] IsActivityRunning :" + !CalendarComponent.Instance.IsActivityRunning(OBDATEC.Protocol.CommonActivityID.DiamondReset,_productID));

                return;
            }

            // Monthly limits show only while purchases remain. BuyLimit 3 with BuyCount 1 gives
            // remainStack 2, shown in bold yellow after the localized prefix; at BuyCount 3 the
            // value is 0 and nothing is shown.
            if (BaseData<string, DiamondTable>.Data[_productID].DataBuyLimitType ==
                DiamondTable.BuyLimitType.EveryMonth)
            {
                if (BasePlayerInfoMediator<MainUIMediator>.Instance.ProductIDTimeGroup.ContainsKey(_productID))
                {
                    int remainStack =
                    BaseData<string, DiamondTable>.Data[_productID].BuyLimit -
                    BasePlayerInfoMediator<MainUIMediator>.Instance.ProductIDTimeGroup[_productID].BuyCount;

                    if (remainStack > 0)
                    {
                        UIUtility.ObjectSetActive(YellowBackGround, true, null);
                        UIUtility.SetLabelText(RemainTimeLabel,
                        "[ffff00][b]" + Localization.Get("823") + remainStack + "[/b][-] ", null);
                        UIUtility.ObjectSetActive(RemainTimeLabel, true, null);
                        string itemDescription = string.Empty;

                        // Cash entries are skipped, stamina renders as count plus a localized
                        // suffix, and any other kind as name " x " count. Each entry replaces the
                        // text rather than appending, so the label ends with the last non-cash
                        // entry in iteration order.
                        foreach (var item in BaseData<string, DiamondTable>.Data[_productID].Dict)
                        {
                            if (item.Key == (int) ItemKindType.Cash)
                            {
                                continue;
                            }

                            if (item.Key == (int) ItemKindType.Stamina)
                            {
                                itemDescription = "[ffff00][b]" + item.Value.Cnt + Localization.Get("278") + "[/b][-]";
                                continue;
                            }

                            itemDescription = "[ffff00][b]" + ItemDataUtility.GetItemName(item.Key) + " x " +
                                              item.Value.Cnt + "[/b][-]";
                        }

                        UIUtility.SetLabelText(Description, itemDescription, null);
                    }
                }
            }
            else if (BaseData<string, DiamondTable>.Data[_productID].DataBuyLimitType ==
                DiamondTable.BuyLimitType.Total &&
                BasePlayerInfoMediator<MainUIMediator>.Instance.ProductIDTimeGroup.ContainsKey(_productID))
            {
                int remainStack =
                    BaseData<string, DiamondTable>.Data[_productID].BuyLimit -
                    BasePlayerInfoMediator<MainUIMediator>.Instance.ProductIDTimeGroup[_productID].BuyCount;

                UIUtility.ObjectSetActive(YellowBackGround, true, null);
                UIUtility.SetLabelText(RemainTimeLabel,
                    "[ffff00]" + Localization.Get("823") + remainStack + "[-] ", null);
                UIUtility.ObjectSetActive(RemainTimeLabel, true, null);

                string itemDescription = string.Empty;

                foreach (var item in BaseData<string, DiamondTable>.Data[_productID].Dict)
                {
                    if (item.Key == (int) ItemKindType.Cash)
                    {
                        continue;
                    }

                    if (item.Key == (int) ItemKindType.Stamina)
                    {
                        itemDescription = "[ffff00][b]" + item.Value.Cnt +
                            Localization.Get("278")
                            + "[/b][-]";
                        continue;
                    }

                    itemDescription = "[ffff00][b]" + ItemDataUtility.GetItemName(item.Key) + " x " +
                                     item.Value.Cnt + "[/b][-]";
                }

                UIUtility.SetLabelText(Description, itemDescription, null);
            }    
        }
        else
        {
            // Reached when the product ID is empty or has no DiamondTable row; only a chat error
            // is logged.
            BasePlayerInfoMediator<ChatMediator>.Instance.ChatError
                ("[UIObjKaKinDiamondList.SetUpRemainTime] _productID :" + _productID);
        }
    }

    /// <summary>
    /// Needs both a numeric price string and a table row; otherwise the discount label and sale
    /// group are hidden. TryParse is checked first, so an empty price from a null product never
    /// reaches the lookup by ID.
    /// </summary>
    private void SetSalesPrice(string realPriceStr)
    {
        int realPrice = 0;

        if (!int.TryParse(realPriceStr, out realPrice) || !BaseData<string, DiamondTable>.Data.ContainsKey(_productID))
        {
            UIUtility.ObjectSetActive(DiscountPrice, false, null);
            UIUtility.ObjectSetActive(SaleGroupObject, false, null);

            return;
        }


        // In the discount case this full-width text is replaced below by the struck-through
        // original price.
        UIUtility.SetLabelText(Price, UIUtility.ToFullWidthNumberString(Price.text), null);

        if (realPrice < BaseData<string, DiamondTable>.Data[_productID].OriginalPrice)
        {
            // The discount is 100 minus the price as a percentage of OriginalPrice. A price of 80
            // against 100 gives 0.8, then 80, then 20, shown as "20% OFF"; 2 against 3 gives
            // 33.33, which "#0" formats as "33".
            float salePercent = (float)realPrice / BaseData<string, DiamondTable>.Data[_productID].OriginalPrice;
            salePercent *= 100;
            salePercent = 100f - salePercent;

            UIUtility.SetLabelText(DiscountPrice, realPriceStr, null);
            UIUtility.ObjectSetActive(DiscountPrice, true, null);
            UIUtility.SetLabelText(Price, "[s]" + BaseData<string, DiamondTable>.Data[_productID].OriginalPrice + "[/s]", null);
            UIUtility.SetLabelText(DiscountLabel, salePercent.ToString("#0") + "% OFF", null);
            UIUtility.ObjectSetActive(SaleGroupObject, true, null);
        }
        else
        {
            UIUtility.ObjectSetActive(DiscountPrice, false, null);
            UIUtility.ObjectSetActive(SaleGroupObject, false, null);
        }


        // This runs in both branches, so the hidden label in the non-discount case is converted
        // too.
        UIUtility.SetLabelText(DiscountPrice, UIUtility.ToFullWidthNumberString(DiscountPrice.text), null);
    }
}
