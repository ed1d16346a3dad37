/*
 * Disables a UIButton, or hides the whole GameObject, when the flag parsed from
 * ConfigManager.IsDebugVersion is true, or when it is false if DebugOnly is set. OnEnable and
 * Update run the same check, so the result applies on activation and again every frame after;
 * nothing here turns the button or the object back on.
 */
using UnityEngine;
using OBDATEC;
public class DebugVersionToggle : MonoBehaviour
{
    public bool IsButton;

    public UIButton Button;

    public bool DebugOnly;    

    public void OnEnable()
    { 
        bool debugVersion = bool.Parse(ConfigManager.IsDebugVersion);

        // DebugOnly inverts the flag, so the object stays usable only while IsDebugVersion is
        // true.
        if (DebugOnly == true)
        {
            debugVersion = !debugVersion;
        }

        if (debugVersion == true)
        {
            if (IsButton == true)
            {
                if (Button == null)
                {
                    // With no Button assigned, the UIButton on the same GameObject is used; if
                    // there is none, nothing is changed.
                    Button = gameObject.GetComponent<UIButton>();
                }

                if (Button != null && Button.isEnabled == true)
                {
                    Button.isEnabled = false;
                }
            }
            else
            {
                gameObject.SetActive(false);
            }
        }      
    }

    private void Update()
    {
        bool debugVersion = bool.Parse(ConfigManager.IsDebugVersion);

        if (DebugOnly == true)
        {
            debugVersion = !debugVersion;
        }

        if (debugVersion == true)
        {
            if (IsButton == true)
            {
                if (Button == null)
                {
                    Button = gameObject.GetComponent<UIButton>();
                }

                if (Button != null && Button.isEnabled == true)
                {
                    Button.isEnabled = false;
                }
            }
            else
            {
                gameObject.SetActive(false);
            }
        }           
    }    
}
