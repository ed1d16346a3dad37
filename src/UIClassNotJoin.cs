using OBDATEC;
using UnityEngine;

/// <summary>
/// This class is attach to NotJoin GameObject in ClassMain UI Group
/// </summary>
public class UIClassNotJoin : UIObject
{
    public UILabel NotJoinClassLabel;

    protected override void OnTurnOn()
    {
        NotJoinClassLabel.text = Localization.Get("339");
    }

    /// <summary>
    /// Nothing is subscribed on turn-on, so there is nothing to undo here.
    /// </summary>
    protected override void OnTurnOff()
    {

    }
}
