using UnityEngine;

namespace OBDATEC
{
    /// <summary>
    /// A money line of a dialog: a localized caption and an amount.
    /// </summary>
    public class MoneyWidget : MonoBehaviour
    {
        public UILabel CaptionLabel;
        public UILabel ValueLabel;

        /// <summary>The localization key of the caption.</summary>
        public string LocalizeKey
        {
            set { CaptionLabel.text = Localization.Get(value); }
        }

        public string Value
        {
            set { ValueLabel.text = value; }
        }

        /// <summary>The currency the amount is in.</summary>
        public OBDATEC.Protocol.PlayerAccumulatePropBase.CoinType Mode { get; set; }

        public Color TextColor
        {
            set { ValueLabel.color = value; }
        }
    }
}
