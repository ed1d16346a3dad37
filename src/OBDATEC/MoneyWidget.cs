using UnityEngine;

namespace OBDATEC
{
    /// <summary>
    /// A money line of a dialog: a localized caption, an amount and the currency's icon.
    /// </summary>
    public class MoneyWidget : MonoBehaviour
    {
        public UILabel CaptionLabel;
        public UILabel ValueLabel;
        public UISprite IconSprite;

        /// <summary>The localization key of the caption.</summary>
        public string LocalizeKey
        {
            set { CaptionLabel.text = Localization.Get(value); }
        }

        public string Value
        {
            set { ValueLabel.text = value; }
        }

        /// <summary>
        /// The currency shown: the mall coin icon for diamonds (and free goods), the coin icon for
        /// game coins, as the kakin buttons show them; other currencies keep the prefab's icon.
        /// </summary>
        public OBDATEC.Protocol.PlayerAccumulatePropBase.CoinType Mode
        {
            set
            {
                if (IconSprite == null)
                {
                    return;
                }
                if (value == OBDATEC.Protocol.PlayerAccumulatePropBase.CoinType.Diamond || value == OBDATEC.Protocol.PlayerAccumulatePropBase.CoinType.Free)
                {
                    IconSprite.spriteName = "iconUI_mallcoin";
                }
                else if (value == OBDATEC.Protocol.PlayerAccumulatePropBase.CoinType.GameCoin)
                {
                    IconSprite.spriteName = "iconUI_coin";
                }
            }
        }

        public Color TextColor
        {
            set { ValueLabel.color = value; }
        }
    }
}
