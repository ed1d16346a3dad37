/*
 * Disables a button, or hides its whole GameObject, when the config's market-version flag is true.
 * MarketOnly inverts that flag. The check runs on enable and again on every frame.
 */
using UnityEngine;

public class MarketVersionToggle : MonoBehaviour {

    public bool IsButton = false;
    /// <summary>
    /// Filled from this GameObject's UIButton when it is left unassigned and IsButton is set.
    /// </summary>
    public UIButton Button;
    // market only , release onlyの場合trueをセットする
    public bool MarketOnly = false;   

    public void OnEnable()
    {
        // bool.Parse accepts only "True" or "False" in any letter case, and throws on anything
        // else, including null.
        bool isMarket = bool.Parse(OBDATEC.ConfigManager.IsMarketVersion);
        if (MarketOnly)
            isMarket = !isMarket;
        
        if ( isMarket )
        {
            if (IsButton)
            {
                if ( Button == null )
                    Button = gameObject.GetComponent<UIButton>();

                if ( Button != null && Button.isEnabled )
                    Button.isEnabled = false;
            }
            else
                gameObject.SetActive(false);
        }
    }

    void Update()
    {
        bool isMarket = bool.Parse(OBDATEC.ConfigManager.IsMarketVersion);
        if (MarketOnly)
            isMarket = !isMarket;

        if (isMarket)
        {
            if (IsButton)
            {
                if (Button == null)
                    Button = gameObject.GetComponent<UIButton>();

                if (Button != null && Button.isEnabled)
                    Button.isEnabled = false;
            }
            else
                gameObject.SetActive(false);
        }
    }
}
