/*
 * Displays one money row: Init sets the title and amount labels and the icon, defaulting to the
 * coin sprite.
 */
using UnityEngine;

namespace OBDATEC
{
    public class UIManufactureCashInfo : MonoBehaviour
    {
        public UISprite CashIcon;
        public UILabel CashText;
        public UILabel CashTitle;

        public void Init(string title, string text, string iconName = "iconUI_coin")
        {
            CashText.text = text;
            CashTitle.text = title;
            CashIcon.spriteName = iconName;
        }      
    }
}
