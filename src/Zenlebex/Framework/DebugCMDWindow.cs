/*
 * A debug command console. OnSendMessage reads the input, echoes it as "[CMD]:" and passes it to
 * the handlers registered through AddSendMessageEvent, while DisplayMessage adds replies as
 * "[Recv]:". Start must run first, because the other methods use the input field and text list it
 * finds among the children.
 */
using System;

using UnityEngine;

using Zenlebex.Framework;
using OBDATEC;
using OBDATEC.Common;

namespace Zenlebex.Framework
{
    public class DebugCMDWindow : MonoBehaviour, ICMDWindow 
    {
        Action<string> _sendMessageEvent;
        UIInput _input;
        UITextList _uiTextList;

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
            _uiTextList.Add("[Recv]:" + message);
        }

        public void OnSendMessage()
        {
            string sendMessage = NGUIText.StripSymbols(_input.value);

            // Matches "Client" anywhere in the text and runs before the empty check, so this input
            // is neither echoed nor sent. For example, "Client Foo Bar" becomes "FooBar" for
            // BaseData.ReloadAttribute.
            if(sendMessage.Contains("Client"))
            {
                sendMessage = sendMessage.Replace("Client" , string.Empty);
                sendMessage = sendMessage.Replace(" " , string.Empty);
                BaseData.ReloadAttribute(sendMessage);
                _input.value = string.Empty;
                return;
            }
            
            if(!string.IsNullOrEmpty(sendMessage))
            {
                _uiTextList.Add("[CMD]:" + sendMessage);
                
                if(_sendMessageEvent != null)
                {                
                    _sendMessageEvent(sendMessage);
                }
                
                _input.value = string.Empty;
            }
        }
        
        public void AddStringToInput(string msg)
        {
            // Appends rather than replaces; the controller uses it to add the id of a clicked
            // actor.
            _input.value += msg;
        }
        
        void Start()
        {
            _input = GetComponentInChildren<UIInput>();
            _uiTextList = GetComponentInChildren<UITextList>();
        }
    }
}
