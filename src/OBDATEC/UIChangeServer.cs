/*
 * Runs the server and channel selection window as a singleton that loads late. Instance first
 * makes a placeholder object. Calling TurnOn on the placeholder queues the arguments and starts
 * loading the prefab, and ExecuteEntryPoint later calls TurnOn again with the queued string on
 * whatever _instance then is. TurnOn reads a JSON description of the current server, the server
 * list and the channel count, and builds toggle buttons for each. Choosing another channel asks
 * for confirmation and then sends a teleport request. OnClickReturn plays the closing tweens, then
 * clears the singleton and destroys the window.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using LitJson;
using OBDATEC.Common;

using Zenlebex.Framework;
using DivUInt64 = System.UInt64;

namespace OBDATEC
{
	public class UIChangeServer : FakeBehaviour
	{
		public PlayTweenController TweenController = null;
		public AbilityDisplayer CurrentDisplayer = null;
		public Zenlebex.WB.UITableController Server = null;
		public Zenlebex.WB.UITableController Channel = null;
		public UIButton ButtonCancel = null;
		public GameObject ServerInfoPrefab = null;
		public GameObject ChannelInfoPrefab = null;

		public UIToggle CurrentServer = null;
		public UIToggle CurrentChannel = null;
		
		/// <summary>
		/// These are localization keys for load levels. GetResponseCondition returns an index from
		/// 0 to 4 into this array.
		/// </summary>
		public string[] Status = new string[]{"600","601","602","603","604"};
		bool _isQuit = false;
		
		
		private static UIChangeServer _instance = null;
		public static UIChangeServer Instance
		{
			get
			{
				if(_instance == null)
				{
					GameObject ChangeServer = new GameObject("Fake_UIChangeServer");
					_instance = ChangeServer.AddComponent<UIChangeServer>();
					_instance.IsDownloadingFake = true;
				}
				
				return _instance;
			}
		}
		/// <summary>
		/// Lets the loading code swap in the loaded copy as the singleton.
		/// </summary>
		public override MonoBehaviour FakeInstance
		{
			get { return _instance; }
			set { _instance = value as UIChangeServer; }
		}
		public override void ExecuteEntryPoint (Queue funParams)
		{
			_instance.TurnOn((string)funParams.Dequeue());
		}		
		
		/*----- Method -----*/
		public void TurnOn(string args)
		{
			if(IsDownloadingFake)
			{
				Queue funParams = new Queue();
				funParams.Enqueue(args);
				
				FakeDownloadInstance FDI = new FakeDownloadInstance();
				FDI.SetStartSetting(this, funParams, "OBDATEC", "UIChangeServer");
				StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(gameObject, FDI.DownloadCallback, "ResourcesAB/CommonUINew/UIChangeServer", DownloadParent, true)); 
				return;
			}
			
			// Registers the window with UIStateRecorder, using OnClickReturn as its close action.
			// OnClickReturn removes that record again.
			UIStateRecorder.Instance.Add(new UIStateRecord(gameObject.name, OnClickReturn));
			
			ButtonCancel.onClick.Clear();
			ButtonCancel.onClick.Add(new EventDelegate(OnClickReturn));
			
			Server.ClearButton();
			Channel.ClearButton();
			
			/* 以下邏輯，假設小心地假設了同ServerName的Toggle不會同時出現在Server和Channel
			   不過，現狀就是假設你can not choose same ServerName的名字
			   ( Current State ) */
			
			JsonData jd = JsonMapper.ToObject(args);
			// The JSON must contain Name, FlowIndex, NumFlow and ServerList, and each server entry
			// needs Name and Connections.
			string CurrentServerName = jd["Name"].ToString();
			string Local = "333";
			int CurrentFlowIndex = (int)jd["FlowIndex"];
			int NumFlow = (int)jd["NumFlow"];
			
			// Clicking the current server selects the current channel again. Clicking any other
			// server clears the active toggle in group 2, so a channel has to be chosen.
			UIEventListener.VoidDelegate DoToServerToggle = delegate(GameObject btnServer)
			{
				if(btnServer.name.CompareTo(CurrentServerName) == 0)
				{
					CurrentChannel.value = true;
				}
				else
				{
					UIToggle activeChannel = UIToggle.GetActiveToggle(2);
					if(activeChannel != null) activeChannel.value = false;
				}
			};
			
			JsonData svlist = jd["ServerList"];
			for(int i = 0; i < svlist.Count; i++)
			{
				string svname = svlist[i]["Name"].ToString();
				GameObject svobj = Server.AddButton(ServerInfoPrefab, DoToServerToggle, svname, string.Empty);
				AbilityDisplayer ad = svobj.GetComponent<AbilityDisplayer>();
				// The connection count is turned into a load level that picks the status text
				// shown for the server.
				ad.Show(svname, Localization.Get(Status[GetResponseCondition((int)svlist[i]["Connections"])]));
				
				if(svname.CompareTo(CurrentServerName) == 0)
				{
					CurrentServer = svobj.GetComponent<UIToggle>();
					CurrentServer.value = true;
				}
			}
			
			/* 如果選擇的Channel和已有的Channel是一樣的話，就會有問題
			   所以要再做一個確認機制，來確認動作是否是合法用的 */
			
			UIEventListener.VoidDelegate DoToChannelToggle = delegate(GameObject btnChannel)
			{
				// Casting to bool uses Unity's object check, so this returns false when no toggle
				// in group 2 is active.
				UIToggle serverToggle = UIToggle.GetActiveToggle(2);
				
				if((bool)serverToggle)
				{
					string DestinationServerName = UIToggle.GetActiveToggle(1).gameObject.name;
					int DestinationChannelIndex = int.Parse(serverToggle.gameObject.name);
					
					// Choosing the same server and channel already in use does nothing.
					if(DestinationChannelIndex == CurrentFlowIndex)
					{
						if(DestinationServerName.CompareTo(CurrentServerName) == 0)
						{
							return;
						}
					}
					
					OnClickEvt DoNewChange = delegate(bool result)
					{
						if(result)
						{
							// These values are read again from the active toggles when the dialog
							// is answered, not taken from the values captured when it opened.
							int DestinationChannelIndex1 = int.Parse(UIToggle.GetActiveToggle(2).gameObject.name);
							string DestinationServerName1 = UIToggle.GetActiveToggle(1).gameObject.name;
							
							OBDATEC.ClientPlugin.PlayerInfo playerInfoBase = MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo;
							playerInfoBase.SendRPCRequestTeleport(DestinationServerName1, DestinationChannelIndex1);
							BasePlayerInfoMediator<MainUIMediator>.Instance.SetFlowIndex(DestinationChannelIndex1);
						}
						else
						{
							// On cancel, the toggles for the current server and channel are
							// switched back on.
							CurrentServer.value = true;
							CurrentChannel.value = true;
						}
					};
					
					Message2ButtonManager.Instance.Init("606","605",DoNewChange,new object[]{DestinationServerName,DestinationChannelIndex});
				}			
			};
			
			// Makes channel toggles 0 to NumFlow - 1. For example, NumFlow 3 and FlowIndex 2 give
			// toggles 0, 1 and 2, with 2 turned on.
			for(int i = 0; i < NumFlow; i++)
			{
				GameObject CIobj = Channel.AddButton(ChannelInfoPrefab , DoToChannelToggle , (i).ToString() , string.Empty);
				AbilityDisplayer ad = CIobj.GetComponent<AbilityDisplayer>();
				ad.Show(Localization.Get(Local), (i).ToString());
				// This lets a channel toggle end up with nothing selected, which the server toggle
				// handler needs when it clears the channel.
				CIobj.GetComponent<UIToggle>().optionCanBeNone = true;
				
				if(i == CurrentFlowIndex)
				{
					CurrentChannel = CIobj.GetComponent<UIToggle>();
					CurrentChannel.value = true;
				}
			}
			
			Server.Reposition();
			Channel.Reposition();
			
			CurrentDisplayer.Show(CurrentServerName,Localization.Get(Local) + " " + CurrentFlowIndex.ToString());
			
			TweenController.PlayTweeners(true);
		}
						
		public void OnClickReturn()
		{
			// The singleton is cleared and the object destroyed only after the closing tweens
			// finish.
			System.Action onfinish = delegate()
			{
				_instance = null;
				UIPrefabManager.Instance.DestroyPrefabObj(gameObject, false);
			};
			
			UIStateRecorder.Instance.Remove(gameObject.name);
			
			TweenController.SetOnFinishedEvent(onfinish);
			TweenController.PlayTweeners(false);
		}
		
		/// <summary>
		/// Compares the count with the Connections constant's Value01 to Value04 thresholds. For
		/// example, with thresholds 100, 200, 300 and 400, a count of 250 gives 2, a count of 50
		/// gives 0, and 400 or more gives 4.
		/// </summary>
		private int GetResponseCondition(int connections)
		{
			int rc = 4;
			
			if(connections < BaseData<string, Constant>.Data["Connections"].Value01)
			{
				rc = 0;
			}
			else if(connections >= BaseData<string, Constant>.Data["Connections"].Value01 && 
			        connections < BaseData<string, Constant>.Data["Connections"].Value02)
			{
				rc = 1;
			}
			else if(connections >= BaseData<string, Constant>.Data["Connections"].Value02 && 
			        connections < BaseData<string, Constant>.Data["Connections"].Value03)
			{
				rc = 2;
			}
			else if(connections >= BaseData<string, Constant>.Data["Connections"].Value03 && 
			        connections < BaseData<string, Constant>.Data["Connections"].Value04)
			{
				rc = 3;
			}
			else
			{
				rc = 4;
			}
			
			return rc;
		}
	}
}
