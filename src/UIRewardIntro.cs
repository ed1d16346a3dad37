/*
 * Shows the RP reward introduction text, and its return button sends the player back to the
 * ClassMain group. OnTurnOn clears the button's click list before adding the handler, so reopening
 * the page does not add the handler twice.
 */
using UnityEngine;
using OBDATEC;

/// <summary>
/// This class is attach to the UI RPIntro
/// </summary>
public class UIRewardIntro : UIObject
{
    public UILabel RPIntroLabel;
    public UILabel RPIntroTitle;
    public UIButton ReturnButton;

    public void OnReturnBtnClicked()
    {
        Manager.Change("ClassMain");
    }

    protected override void OnTurnOn()
    {
        RPIntroTitle.text = Localization.Get("309");
        RPIntroLabel.text = Localization.Get("338");
        ReturnButton.onClick.Clear();
        ReturnButton.onClick.Add(new EventDelegate(OnReturnBtnClicked));
    }

    protected override void OnTurnOff()
    {
    }
}
