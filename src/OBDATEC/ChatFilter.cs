/*
 * On start, sets the attached toggle and sprite to show whether the chat list's channel set
 * already holds this channel, then sets the list's Isbegin entry at Index to true.
 */
using UnityEngine;
using OBDATEC.Common;
using OBDATEC.Protocol.EntityBase;

namespace OBDATEC
{
	public class ChatFilter : MonoBehaviour
	{
		public ChatChannel Channel;
		public int Index = 0;
		public ChatList Script;
		public UISprite Spr;
		
		void Start () 
		{
						UIToggle Toggle = GetComponent<UIToggle>();
						if (Script.Channel.Contains((byte)Channel))
						{
								Toggle.value = true;
								Spr.gameObject.SetActive(true);
						}
						else
						{
								Toggle.value = false;
								Spr.gameObject.SetActive(false);
						}
						Script.Isbegin[Index] = true;
		}
		
		
	}
}
