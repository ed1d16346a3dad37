/*
 * Runs the form that sends a report to the GM team. Open finds the page's labels, buttons, inputs
 * and service popup by their object names, fills the popup with localization IDs and links each ID
 * to a ReportServiceCategory. The page has two states. Unlocked lets the player edit and shows the
 * Check and Info buttons. Locked freezes the inputs and shows the Revise and Send buttons. Send
 * checks the form, encodes it and sends it as an RPC. The answer comes back through
 * MainUIMediator.OnGMReportFinished, which this page hooks when it opens.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.ClientPlugin;

namespace OBDATEC
{
    public class OptionGMReport : MenuPage
    {
    	/// <summary>
    	/// Unlocked means the form can be edited. Locked means the form is shown for confirmation
    	/// before it is sent. The field page holds 0 until Open sets it.
    	/// </summary>
    	private enum PageState : int
    	{
    		Unlocked = 1,
    		Locked = 2
    	}
        
        /// <summary>
        /// This is the rules page that OnClickRule opens: title key "1152", the shared announcement
        /// prefab and three content keys.
        /// </summary>
        private UIOptionAnnounceButton.ButtonSetting ButtonSetting = 
            new UIOptionAnnounceButton.ButtonSetting("1152", "AnnouncementCommonPage", "OptionAnnouncement", new string[]{ "1153-1", "1153-2", "1153-3" });

        /// <summary>
        /// These are the popup entries. Each one is also a key in _serviceTypeTable.
        /// </summary>
        private static readonly string[] ServiceLocalizeIDs = new string[]{
            "742",
            "743",
            "744",
            "745",
            "746",
            "747"
        };
        
        
    	/// <summary>
    	/// Holds the Check and Info buttons, which are shown only while the page is Unlocked.
    	/// </summary>
    	List<UIButton> _page1Button = null;
    	/// <summary>
    	/// Holds the Revise and Send buttons, which are shown only while the page is Locked.
    	/// </summary>
    	List<UIButton> _page2Button = null;
        
    	UILabel _headLabel = null;
    	UILabel _typeLabel = null;
        
    	UIPopupList pop = null;
    	UIInput input1 = null;
    	UIInput input2 = null;
    	UIInput input3 = null;
        
    	int page = 0;
        
        /// <summary>
        /// Maps each popup entry to a ReportServiceCategory value. OnClickSend looks up pop.value
        /// here.
        /// </summary>
        Dictionary<string,int> _serviceTypeTable = null;
        
    	public override void Open(int depth, OnReturn evt)
    	{
            
    		base.Open(depth,evt);
            _page1Button = new List<UIButton>();
            _page2Button = new List<UIButton>();
            page = (int)PageState.Unlocked;
            // Passing true also finds inactive children. The three input labels are cleared here
            // so an earlier report does not show when the page reopens.
            UILabel[] LablesInChild = GetComponentsInChildren<UILabel>(true);
            for(int i=0;i<LablesInChild.Length;i++)
            {
                if(LablesInChild[i].name == "Input1")
                {
                    LablesInChild[i].text = string.Empty;
                }
                else if(LablesInChild[i].name == "Input2")
                {
                    LablesInChild[i].text = string.Empty;
                }
                else if(LablesInChild[i].name == "Input3")
                {
                    LablesInChild[i].text = string.Empty;
                }
                else if(LablesInChild[i].name == "Head")
                {
                    _headLabel = LablesInChild[i];
                }
                else if(LablesInChild[i].name == "Type")
                {
                    _typeLabel = LablesInChild[i];
                }
                else if(LablesInChild[i].name == "PlayerName")
                {
                    // Shows the name of the current player, read from MainPlayerInfoComponent.
                    PlayerInfo playerInfoBase = MainPlayerInfoComponent.Current.Info as PlayerInfo;
                    LablesInChild[i].text = playerInfoBase.PlayerName;
                }
            }
            
            UIButton[] ButtonsInChild = GetComponentsInChildren<UIButton>(true);
            for(int i=0;i<ButtonsInChild.Length;i++)
            {
                if(ButtonsInChild[i].name == "Checkbutton")
    			{
    				_page1Button.Add(ButtonsInChild[i]);
    				EventDelegate.Add(ButtonsInChild[i].onClick, OnClickCheck);
    			}
                else if(ButtonsInChild[i].name == "Infobutton")
    			{
    				_page1Button.Add(ButtonsInChild[i]);
    				EventDelegate.Add(ButtonsInChild[i].onClick, OnClickRule);
    			}
    			else if(ButtonsInChild[i].name == "Revisebutton")
    			{
    				_page2Button.Add(ButtonsInChild[i]);
    				EventDelegate.Add(ButtonsInChild[i].onClick, OnClickRevise);
    			}
                else if(ButtonsInChild[i].name == "Sendbutton")
                {
                    _page2Button.Add(ButtonsInChild[i]);
    				EventDelegate.Add(ButtonsInChild[i].onClick, OnClickSend);
                }
            }

            UIInput[] inputsInChild = GetComponentsInChildren<UIInput>(true);
            for (int i = 0; i < inputsInChild.Length; i++)
            {
                if (inputsInChild[i].name == "Input1")
                {
                    input1 = inputsInChild[i];
                }
                else if (inputsInChild[i].name == "Input2")
                {
                    input2 = inputsInChild[i];
                }
                else if (inputsInChild[i].name == "Input3")
                {
                    input3 = inputsInChild[i];
                }
            }

            // The popup's items are cleared and its value set to the first ID before the list is
            // filled again from ServiceLocalizeIDs.
            UIPopupList[] popupListsInChild = GetComponentsInChildren<UIPopupList>(true);
            string[] ServiceLocalizeIDsLocal = ServiceLocalizeIDs;
            for (int i = 0; i < popupListsInChild.Length; i++)
            {
                if (popupListsInChild[i].name == "Popup List")
                {
                    pop = popupListsInChild[i];
                    pop.items.Clear();
                    pop.value = ServiceLocalizeIDsLocal[0];
                }
            }
            for (int i = 0; i < ServiceLocalizeIDsLocal.Length; ++i)
            {
                pop.items.Add(ServiceLocalizeIDsLocal[i]);
            }
            // Built only once per component. The six IDs map in order to Guide, Account, Suggest,
            // Hackers, System and Other.
            if (null == _serviceTypeTable)
            {
                _serviceTypeTable = new Dictionary<string, int>();
                _serviceTypeTable.Add(ServiceLocalizeIDs[0], (int)ReportServiceCategory.Guide);
                _serviceTypeTable.Add(ServiceLocalizeIDs[1], (int)ReportServiceCategory.Account);
                _serviceTypeTable.Add(ServiceLocalizeIDs[2], (int)ReportServiceCategory.Suggest);
                _serviceTypeTable.Add(ServiceLocalizeIDs[3], (int)ReportServiceCategory.Hackers);
                _serviceTypeTable.Add(ServiceLocalizeIDs[4], (int)ReportServiceCategory.System);
                _serviceTypeTable.Add(ServiceLocalizeIDs[5], (int)ReportServiceCategory.Other);
            }
            
    		ShowButton();
            
            // Hooks the server's answer to this page. The page must be open before a report is
            // sent, or the answer is not handled here.
            MainUIMediator.Instance.OnGMReportFinished = OnGMReportFinished;

            
    	}
        
    	public void OnClickRule()
    	{
            // Passes the rules setting, inside an object array, to the page that opens next.
            ChangeTo(ButtonSetting.PrefabName, ButtonSetting.ScriptName, new object[] { ButtonSetting });
        }

    	/// <summary>
    	/// Check moves the form to the Locked confirmation state.
    	/// </summary>
    	void OnClickCheck()
    	{
    		page = (int)PageState.Locked;
    		ShowButton();
    	}
    	
    	void OnClickRevise()
    	{
    		page = (int)PageState.Unlocked;
    		ShowButton();
    	}

        /// <summary>
        /// A result of 0 means the report failed, and the form is left as it is. Otherwise the
        /// thank-you message is shown, the title and content inputs are cleared while the e-mail is
        /// kept, and the form goes back to Unlocked.
        /// </summary>
        void OnGMReportFinished(int result)
        {
            if (0 == result)
            {
                CommonLogger.Error("[OptionGMReport.OnGMReportFinished] send gmReport fail");
                return;
            }
            MessageManager.Instance.SendMessage(SystemMessageType.ThankYouForYourQuestion);
            input2.value = string.Empty;
            input3.value = string.Empty;
            OnClickRevise();
        }
        void OnClickSend()
        {
            Dictionary<string, int> serviceTypeTable = _serviceTypeTable;
            // The checks run in order: a known service type, a valid e-mail, then a current
            // player. The first one that fails stops the send.
            if (false == serviceTypeTable.ContainsKey(pop.value))
            {
                CommonLogger.Error("[OptionGMReport.OnClickSend] serviceTypeTable not contain key [" + pop.value + "]");
                return;
            }
            if (false == RegexUtilities.IsValidEmail(input1.value))
            {
                MessageManager.Instance.SendMessage(SystemMessageType.MailAddressIsInvaild);
                return;
            }
            if (MainPlayerInfoComponent.IsCurrentNull())
            {
                CommonLogger.Error("[OptionGMReport.OnClickSend] MainPlayerInfoComponent is null");
                return;
            }
            PlayerInfo player = MainPlayerInfoComponent.Current.Info as PlayerInfo;
            if (null == player)
            {
                CommonLogger.Error("[OptionGMReport.OnClickSend] MainPlayerInfoComponent info is null");
                return;
            }
            // Builds the report. It holds the category number from the table under "type", and the
            // e-mail, title and content inputs. NormalDictCodec encodes it before it goes out as
            // the RPC.
            Dictionary<string, object> dataDict = new Dictionary<string, object>();
            dataDict.Add("type", serviceTypeTable[pop.value]);
            dataDict.Add("e-mail", input1.value);
            dataDict.Add("title", input2.value);
            dataDict.Add("content", input3.value);
            player.SendRPCGMReport(NormalDictCodec.Encode(dataDict));
        }
    	void ShowButton()
    	{
    			
    		// This local delegate hides the method's own name inside the method. It switches on
    		// every button in the first list and switches off every button in the second.
    		System.Action<List<UIButton>,List<UIButton>> ShowButton = delegate(List<UIButton> activeBtnList , List<UIButton> deactivateBtnList)
    		{
    			for(int i = 0;i < activeBtnList.Count; i++)
    			{
    				activeBtnList[i].gameObject.SetActive(true);
    			}
    			
    			for(int i = 0;i < deactivateBtnList.Count; i++)
    			{
    				deactivateBtnList[i].gameObject.SetActive(false);
    			}
    		};
    		
    		// Unlocked shows page 1 (Check, Info) and hides page 2 (Revise, Send). Locked does the
    		// opposite.
    		ShowButton(page == (int)PageState.Unlocked ? _page1Button : _page2Button ,
                       page == (int)PageState.Unlocked ? _page2Button : _page1Button);
    			
    		// The popup and the three inputs can be used only while the page is Unlocked.
    		pop.enabled = page == (int)PageState.Unlocked ? true : false;
    		input1.enabled = page == (int)PageState.Unlocked ? true : false;
    		input2.enabled = page == (int)PageState.Unlocked ? true : false;
    		input3.enabled = page == (int)PageState.Unlocked ? true : false;
    	}
    }
}
