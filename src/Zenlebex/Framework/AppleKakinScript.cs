/*
 * Command window component: on Start it finds a UIInput and a UITextList among its children. It
 * appends received messages to the list with a "[Recv]:" prefix and appends text to the input
 * field.
 */
using System;
using UnityEngine;

namespace Zenlebex.Framework
{
	public class AppleKakinScript : MonoBehaviour, ICMDWindow
	{
		private UIInput _input;
		private UITextList _uiTextList;
		private Action<string> _sendMessageEvent;

		public void AddSendMessageEvent(Action<string> action)
		{
			// Subscribers are combined into one multicast delegate; removing a handler that was
			// never added changes nothing.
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

		public void AddStringToInput(string msg)
		{
			_input.value += msg;
		}

		private void Start()
		{
			_input = GetComponentInChildren<UIInput>();
			_uiTextList = GetComponentInChildren<UITextList>();
		}
	}
}
