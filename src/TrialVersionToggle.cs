/*
 * Disables a UIButton or deactivates its GameObject in trial builds, or in non-trial builds when
 * TrialOnly is set. It checks on enable and again every frame, so a later change back is undone.
 * When no button is assigned, it takes the one on the same GameObject. Once the object is inactive
 * Update no longer runs, and the check runs again on the next enable.
 */
using UnityEngine;

public class TrialVersionToggle : MonoBehaviour 
{
    public bool IsButton = false;

    public UIButton Button;

    public bool TrialOnly = false;

    public void OnEnable()
    {
        // bool.Parse throws unless the config string is "True" or "False", ignoring case.
        bool _isTrial = bool.Parse(OBDATEC.ConfigManager.IsTrialVersion);

        if ( TrialOnly ) { _isTrial = !_isTrial; }

        if (_isTrial)
        {
            if ( IsButton )
            {
                if (Button == null)
                {
                    Button = gameObject.GetComponent<UIButton>();
                }
                if (Button != null && Button.isEnabled)
                {
                    Button.isEnabled = false;
                }
            }
            else if ( gameObject.activeSelf )
            {
                gameObject.SetActive(false);
            }
        }
    }

    void Update()
    {
        bool _isTrial = bool.Parse(OBDATEC.ConfigManager.IsTrialVersion);

        if (TrialOnly) { _isTrial = !_isTrial; }

        if ( _isTrial )
        {
            if (IsButton)
            {
                if (Button == null)
                {
                    Button = gameObject.GetComponent<UIButton>();
                }
                if (Button != null && Button.isEnabled)
                {
                    Button.isEnabled = false;
                }
            }
            else if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
