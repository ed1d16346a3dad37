/*
 * Death menu. It counts down to an automatic give-up, offers a use-item revive, and shows the
 * revive limit. The countdown lives on MainUIMediator, so it carries over to the confirm page. A
 * static Instance is set in Start and cleared in OnDestroy.
 */
using UnityEngine;
using OBDATEC.Common;

public class UIObjDie : OBDATEC.UIObject
{
    [SerializeField]
    private UILabel _timeLabel;
    [SerializeField]
    private UILabel _label;
    [SerializeField]
    private UIButton _buttonConfirm;

    private static UIObjDie _instance = null;

    public static UIObjDie Instance { get { return _instance; } }

    /// <summary>
    /// IsRelife tells the CheckRelife confirm page to work in revive mode.
    /// </summary>
    public void OnClickUseItem()
    {
        OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.IsRelife = true;
        Manager.Change("CheckRelife");
    }

    /// <summary>
    /// IsRelife false makes the confirm page work in give-up mode.
    /// </summary>
    public void GiveUp()
    {
        OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.IsRelife = false;
        Manager.Change("CheckGiveUp");
    }

    /// <summary>
    /// Does nothing without a current player and info. Otherwise it sends the give-up RPC, then
    /// closes the menu if a Manager is set.
    /// </summary>
    public void RealGiveUp()
    {
        if (OBDATEC.MainPlayerInfoComponent.Current == null
        || OBDATEC.MainPlayerInfoComponent.Current.Info == null) {
            return;
        }

        var playerInfo = OBDATEC.MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo;
        playerInfo.SendRPCGiveUp();

        if (Manager != null)
        {
            Manager.Close();
        }
    }

    /// <summary>
    /// When RebornLimit is 0, the label shows text "1121" and the confirm button is disabled; any
    /// other value shows "301" and enables it.
    /// </summary>
    protected override void OnTurnOn()
    {
        base.OnTurnOn();
        var playerInfo = OBDATEC.MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo;
        if(playerInfo.RebornLimit == 0) {
            _label.text = Localization.Get("1121");
            _buttonConfirm.isEnabled = false;
        } else {
            _label.text = Localization.Get("301");
            _buttonConfirm.isEnabled = true;
        }
    }

    protected override void OnTurnOff()
    {
        base.OnTurnOff();
    }


    void Update()
    {

        // Only runs while time remains. The tick that takes the countdown below 0 gives up, and
        // after that the value is no longer above 0, so the tick stops.
        if (OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.CountDown > 0)
        {
            OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.CountDown -= Time.deltaTime;

            if (OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.CountDown < 0)
            {
                RealGiveUp();
            }

            if (_timeLabel != null)
            {
                // Adding 0.5 before the int cast rounds the seconds: 2.4 shows "2" and 2.6 shows
                // "3".
                int value = (int)(OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.CountDown + 0.5f);
                _timeLabel.text = value.ToString();
            }
        }


    }

    void Start()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        _instance = null;
    }
}
