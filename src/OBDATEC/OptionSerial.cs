/*
 * Sends a serial code entered by the player. Open finds the label named "Label625", which holds
 * the typed code. The decision button turns that text through CodeTable.Conversion and sends it to
 * the server as the SerialNumber subcommand of the MiscCmd player RPC.
 */
using UnityEngine;

using OBDATEC.Common;

using OBDATEC.Protocol;
using Zenlebex.Framework.SyncEntityFramework;

namespace OBDATEC
{
	public class OptionSerial : MenuPage
	{
		UILabel _input = null;
		public override void Open (int depth, OnReturn evt)
		{
			base.Open (depth, evt);
			
			UILabel[] labelList = GetComponentsInChildren<UILabel>(true);
			
			for(int i=0;i<labelList.Length;i++)
			{
				if(labelList[i].name == "Label625")
				{
					_input = labelList[i];
				}
			}
		}
		
		protected override void OnClickDecision()
		{
			base.OnClickDecision();
			// The text is converted through CodeTable before it is sent, so the server gets the
			// converted string and not the raw text.
			string code = CodeTable.Instance.Conversion(_input.text);

			OBDATEC.ClientPlugin.PlayerInfo pi = MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo;
			// The MiscCmd RPC carries the SerialNumber subcommand, an empty long array and the
			// converted code.
			pi.SendRPC((byte)OBDATEC.Protocol.EntityBase.PlayerInfoRPC.MiscCmd, (int)OBDATEC.Protocol.EntityBase.PlayerInfoRPC_MiscCmd.SerialNumber, new long[0], code);
		}
	}
}
