/*
 * Fills a purchase-confirmation panel from an InputKakinInfo. It picks the message text from the
 * page type of its KakinData, or uses a supplied Context string instead, and shows or hides the
 * optional detail object. It then shows the cost and the player's owned amount in the data's
 * currency. The panel returns no input value and does nothing on TurnOff.
 */
using UnityEngine;


namespace OBDATEC
{
    /// <summary>
    /// 課金購買確認 控制UI元件
    /// </summary>
    public class InputKakinController : InputAbstractController
    {
        public UILabel	ContentLabel;
        public GameObject DetailInfo;
    
       public MoneyWidget	CostWidget;
       public MoneyWidget	OwnWidget;


        /// <summary>
        /// Always empty, because this panel only asks for confirmation, so a caller reading the
        /// value gets nothing to parse.
        /// </summary>
        public override string GetInputValue()
        {
            return string.Empty;
        }

        public override void TurnOn(InputInfo valueInfo)
        {
			// A wrong info type, including null, or a null KakinData logs an error and returns
			// before any widget is touched, so the panel keeps whatever it showed last.
			if (!(valueInfo is InputKakinInfo))
			{
				Zenlebex.Framework.Logging.CommonLogger.Error("[InputValueController.TurnOn] valueInfo is not InputKakinInfo");
                return;
			}
			
			var info = valueInfo as InputKakinInfo;
			
			if (info.KakinData == null)
			{
				Zenlebex.Framework.Logging.CommonLogger.Error("[InputValueController.TurnOn] info.KakinData is null");
				return;     
			}
			
			
			// Page 1 (gacha) uses key 652 for a single item and 653 otherwise. Page 2 (item) uses the
			// goods' own description. Any other type leaves the label text unchanged, but the cost
			// widgets below are still filled in.
			if (info.KakinData.Page == 1)
			{
	        	// A non-empty Context replaces the localized text on either page.
	        	if (string.IsNullOrEmpty(info.Context))
				{
					if (info.BuyItemCount == 1)
					{
						ContentLabel.text 	= string.Format(Localization.Get("652"), Localization.Get(info.KakinData.GoodsNameID));
					}
					else
					{
						ContentLabel.text 	= string.Format(Localization.Get("653"), Localization.Get(info.KakinData.GoodsNameID));
					}
				}
				else
				{
					 ContentLabel.text = info.Context;    
				}

				if (DetailInfo != null)
				{
					DetailInfo.SetActive(info.IsNeedDetailIText);
				}
	        }
			else if (info.KakinData.Page == 2)
			{
	        	if (string.IsNullOrEmpty(info.Context))
				{
					ContentLabel.text 	         = string.Format(Localization.Get(info.KakinData.DescriptionID));
				}
				else
				{
					 ContentLabel.text = info.Context;    
				}
				
				if (DetailInfo != null)
				{
					DetailInfo.SetActive(info.IsNeedDetailIText);
				}
	        }
			
		
			CostWidget.Value     = info.CostValue.ToString();
	        CostWidget.Mode      = info.KakinData.CurrencyType;
			
			// The cost turns red only when the owned amount is strictly less than it. For example,
			// owning 100 against a cost of 100 stays white, while owning 99 turns red.
			if (info.OwnValue < info.CostValue)
			{
				CostWidget.TextColor = Color.red;	
			}
			else
			{
				CostWidget.TextColor = Color.white;	
			}
			
	        // The owned amount is always drawn white, whatever the comparison above decided for
	        // the cost.
	        OwnWidget.Value      = info.OwnValue.ToString();
	        OwnWidget.Mode       = info.KakinData.CurrencyType;
		    OwnWidget.TextColor  = Color.white;		
        }
	
		public override void TurnOff()				
		{
			
		}	
    }
}
