/*
 * A page whose three click handlers have empty bodies, and whose turning on and off only run
 * UIObject's base behavior.
 */
using OBDATEC;

public class UIObjFriendPage : UIObject
{
    public void OnClickSearch()
    {

    }

    public void OnClickArea()
    {

    }

    public void OnClickFriend()
    {

    }

    protected override void OnTurnOn()
    {
        base.OnTurnOn();
    }

    protected override void OnTurnOff()
    {
        base.OnTurnOff();
    }
}
