/*
 * Search page that keeps a SearchType mode, toggled by the Area and Friend buttons, and fills its
 * two labels with localized text on each turn-on.
 */
using OBDATEC;

public class UIObjSearchPage : UIObject
{
    public UIInput Input;
    public UIButton AreaButton;
    public UIButton FriendButton;
    public UILabel Local;
    public UILabel One;
    private SearchType _stype;

    public void OnClickSearch()
    {
        if (_stype == SearchType.Area)
        {

        }
        else if (_stype == SearchType.Friend)
        {

        }
    }

    /// <summary>
    /// Selecting a mode hides that mode's button and shows the other, so only the button for the
    /// opposite mode is visible.
    /// </summary>
    public void OnClickArea()
    {
        _stype = SearchType.Area;
        AreaButton.gameObject.SetActive(false);
        FriendButton.gameObject.SetActive(true);
    }

    public void OnClickFriend()
    {
        _stype = SearchType.Friend; 
        AreaButton.gameObject.SetActive(true);
        FriendButton.gameObject.SetActive(false);
    }

    protected override void OnTurnOn()
    {
        base.OnTurnOn();
        Local.text = Localization.Get("565");
        One.text = Localization.Get("566");
    }

    protected override void OnTurnOff()
    {
        base.OnTurnOff();
    }
}
