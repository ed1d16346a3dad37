/*
 * A test command window for the debug console. Start finds the UIInput and UITextList among its
 * children, and the ICMDWindow methods append received messages to the text list, append text to
 * the input field and add or remove message listeners. test2 sends a purchase RPC through the main
 * player.
 */
using UnityEngine;
using System;
using OBDATEC.ClientPlugin;
using OBDATEC;

namespace Zenlebex.Framework
{
    public class DebugCMDWindow_Test : MonoBehaviour, ICMDWindow
    {
        Action<string> _sendMessageEvent;
		UIInput _input;

		UITextList _uiTextList;

        public void test2()
        {
            string a = "<APP_STORE_RECEIPT>";
            // Requires a current main player whose Info is a PlayerInfo; otherwise this line
            // throws.
            PlayerInfo info = (PlayerInfo)MainPlayerInfoComponent.Current.Info;
            info.SendRPCPurchase(a, 1, "0");
        }

        public void AddSendMessageEvent(Action<string> action)
        {
            _sendMessageEvent += action;
        }
        public void RemoveSendMessageEvent(Action<string> action)
        {
            _sendMessageEvent -= action;
        }

        public void DisplayMessage(string message)
        {
            // Received messages are shown with a "[Recv]:" prefix.
            _uiTextList.Add("[Recv]:" + message);
        }

        public void AddStringToInput(string msg)
        {
            // Appends to the existing input text rather than replacing it.
            _input.value += msg;
        }

        // Use this for initialization
        void Start()
        {
            // Both lookups happen in Start, so the other methods need Start to have run first.
            _input = GetComponentInChildren<UIInput>();
            _uiTextList = GetComponentInChildren<UITextList>();
        }
    }
}
