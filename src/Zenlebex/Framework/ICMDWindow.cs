using System;

namespace Zenlebex.Framework
{
    /// <summary>
    /// A command console window: lines typed in it go to the send-event subscribers, replies are
    /// shown with DisplayMessage.
    /// </summary>
    public interface ICMDWindow
    {
        void AddSendMessageEvent(Action<string> action);

        void RemoveSendMessageEvent(Action<string> action);

        void DisplayMessage(string message);

        void AddStringToInput(string msg);
    }
}
