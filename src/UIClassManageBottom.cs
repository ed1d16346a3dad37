/*
 * Bottom dialogue panel that, on turning on, fills the NPC name and line from fixed localization
 * keys before the base turn-on runs.
 */
using UnityEngine;
using OBDATEC;
using Protocol;

public class UIClassManageBottom : UIObject
{
    public UILabel NPCName;
    public UILabel DialogueLabel;

    protected override void OnTurnOn()
    {
        NPCName.text = Localization.Get("50099992");
        DialogueLabel.text = Localization.Get("NPCT99992");
        base.OnTurnOn();
    }

    protected override void OnTurnOff()
    {
        base.OnTurnOff();
    }
}
