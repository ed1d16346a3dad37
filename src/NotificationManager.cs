using System;
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Framework;

/// <summary>
/// The device notifications the game schedules (e.g. "AP recovered", "event starts"), each under
/// its message text with the time it fires. Refresh drops the ones whose time has passed.
/// </summary>
public class NotificationManager : Singleton<NotificationManager>
{
    public class NotificationMsg
    {
        public string Message;
        public string SubMessage;
        public DateTime FireTime;
        public bool Repeat;
    }

    private readonly List<NotificationMsg> _scheduled = new List<NotificationMsg>();

    public List<NotificationMsg> Scheduled
    {
        get { return _scheduled; }
    }

    public void AddNewNotificationMsg(string message, int seconds, bool repeat)
    {
        AddNewNotificationMsg(message, DateTime.Now.AddSeconds(seconds), repeat);
    }

    public void AddNewNotificationMsg(string message, DateTime fireTime, bool repeat)
    {
        Add(message, string.Empty, fireTime, repeat);
    }

    public void AddNewNotificationMsgWithSubMessage(string message, string subMessage, DateTime fireTime)
    {
        Add(message, subMessage, fireTime, false);
    }

    /// <summary>
    /// Removes the notifications scheduled under the message; with onlyPending, only those not yet
    /// fired.
    /// </summary>
    public void RemoveNotificationMsg(string message, bool onlyPending = true)
    {
        DateTime now = DateTime.Now;
        _scheduled.RemoveAll(n => n.Message == message && (!onlyPending || n.FireTime > now));
    }

    /// <summary>
    /// Drops the notifications that have fired and are not repeating.
    /// </summary>
    public void Refresh()
    {
        DateTime now = DateTime.Now;
        _scheduled.RemoveAll(n => !n.Repeat && n.FireTime <= now);
    }

    private void Add(string message, string subMessage, DateTime fireTime, bool repeat)
    {
        if (fireTime <= DateTime.Now)
        {
            return;
        }
        RemoveNotificationMsg(message);
        _scheduled.Add(new NotificationMsg { Message = message, SubMessage = subMessage, FireTime = fireTime, Repeat = repeat });
    }
}
