/*
 * Opens the GM report page when the decision button is pressed.
 */
using UnityEngine;

namespace OBDATEC
{
    public class OptionFAQ : MenuPage
    {

        protected override void OnClickDecision()
        {
            base.OnClickDecision();
            // Runs after the base decision handling. It opens the "GMReport" prefab with the
            // OptionGMReport script.
            ChangeTo("GMReport", "OptionGMReport", null);
        }
    }
}
