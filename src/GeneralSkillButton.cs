/*
 * A skill button with a cooldown that follows a global "use skill button" enable or disable
 * action. It shows the remaining cooldown as whole seconds on a child label and flashes a child
 * effect for one second when the cooldown ends. It registers with the input manager in Start and
 * unregisters in OnDestroy. The click fires when the button is pressed down, not when it is
 * released.
 */
using UnityEngine;

public class GeneralSkillButton : CDButton {

    public GameObject CDFinishEffect;

    public override void Start()
    {
        base.Start();
        
        // Removing the handler before adding it keeps ActionSet registered only once, even if it
        // was already registered.
        Zenlebex.Framework.Singleton<Zenlebex.Framework.UserInputManager>.Instance.UIEvent.RemoveActionEvent(ActionSet);
        Zenlebex.Framework.Singleton<Zenlebex.Framework.UserInputManager>.Instance.UIEvent.AddActionEvent(ActionSet);

        // Both child objects are optional and are found by name, so the methods below null-check
        // them.
        if (this.transform.FindChild("E_UI_Click_C"))
        {
            CDFinishEffect = transform.FindChild("E_UI_Click_C").gameObject;
            CDFinishEffect.SetActive(false);
        }

        if (this.transform.FindChild("Label"))
        {
            CountDownLabel = this.transform.FindChild("Label").GetComponent<UILabel>();
            // The label's GameObject stays active and only the component is disabled, so the
            // cooldown code can show it by toggling enabled alone.
            CountDownLabel.gameObject.SetActive(true);
            CountDownLabel.enabled = false;
        }
    }

    public new void OnDestroy()
    {
        base.OnDestroy();
        // Unregisters the handler added in Start so the input manager does not keep calling into a
        // destroyed button.
        Zenlebex.Framework.Singleton<Zenlebex.Framework.UserInputManager>.Instance.UIEvent.RemoveActionEvent(ActionSet);
    }

    public void ActionSet(int actionType, bool enable) {
        if (actionType == (int)OBDATEC.UserInput.ActionType.UseSkillButton) {
            this.SetEnableAction(enable);
        }
    }

    public override void SetCountDownLabel()
    {
        if (CountDownLabel != null)
        {
            if (_isCD && _isShowCDText)
            {
                CountDownLabel.enabled = _isVisible && _isCD;

                // Truncating and then adding one rounds the time up: 2.3 s shows "3" and 0.4 s
                // shows "1".
                CountDownLabel.text = ((int)_cdtime+1).ToString();

            }
            else
            {
                CountDownLabel.enabled = false;
            }
        }

        base.SetCountDownLabel();
    }

    public override void HideButtonAction()
    {
        if (CDFinishEffect != null) CDFinishEffect.SetActive(false);
        if (CountDownLabel != null) CountDownLabel.enabled = false ;
        base.HideButtonAction();
    }

    public override void CDFinishAction()
    {
        if (CDFinishEffect != null)
        {
            // The effect appears only while the UI is visible, but the one-second timer below
            // turns it off either way.
            CDFinishEffect.SetActive(true && _isVisible);

            StartCoroutine(OBDATEC.FpsChecker.WaitTimeThenExecute(this, 1f, () => { CDFinishEffect.SetActive(false); }));

        }
        base.CDFinishAction();
    }


    protected override void OnPress(bool isPressed)
    {
        base.OnPress(isPressed);
        // The base click runs on press down; OnClick below is empty, so the release does not
        // trigger a second click.
        if (isPressed) {
            base.OnClick();
        }
    }

    protected override void OnClick()
    {
    }

    protected override void OnUIVisiable(int type, bool isVisible, string callerName)
    {
        // Only Start-type notifications update _isVisible; becoming visible re-enables the label
        // only during cooldown, and hiding switches off a running finish effect.
        if (type == (int)OBDATEC.UIVisiableType.Start)
        {
            this._isVisible = isVisible;
            if (CountDownLabel != null && this._isVisible)
            {
                CountDownLabel.enabled = (isVisible && _isCD); 
            }
            if (CDFinishEffect != null  && this._isVisible == false)
            {
                if (CDFinishEffect.activeSelf)
                    CDFinishEffect.SetActive(false);
            }
        }
        base.OnUIVisiable(type, isVisible, callerName);
    }
}
