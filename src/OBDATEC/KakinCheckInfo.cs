/*
 * Shows a modal confirmation dialog for spending in-game currency: buying AP, gacha draws paid
 * with money, diamonds or a substitute item, an extra character slot, or a rules notice. A caller
 * picks a KakinType through TurnOn. _stateRefresh then fills one of three info pages and enables
 * or disables the OK button by comparing the cost with the player's balance. The OK and cancel
 * controllers both report into BtnResult, and _kakinStateController acts on the answer. It either
 * sends the purchase request and closes, or moves to a follow-up state and refreshes. Start must
 * bind the UI references before any refresh, because the page and label fields are read without
 * null checks.
 */
using System.Collections.Generic;
using LitJson;
using Zenlebex.Framework.ProtocolContract;
using Zenlebex.Framework.SyncEntityFramework;
using OBDATEC.Common;
using static OBDATEC.Common.Const;
using Zenlebex.Framework;
using UnityEngine;
using OBDATEC.ClientPlugin;
using Zenlebex.Framework.Logging;
using OBDATEC.Protocol;
using GMLocalization = Localization;

namespace OBDATEC{

	public class KakinCheckInfo : MonoBehaviour {
		/// <summary>
		/// Callers pass these as plain ints through TurnOn, so the order fixes the numbers:
		/// APNotEnoughCheck is 0 and each later member is one higher, for example Idel is 5 and
		/// AddFigureSlot is 10.
		/// </summary>
		public enum KakinType {
			APNotEnoughCheck = 0, 
			APBuyCheck, 
			APBuyDiamondCheck,
			Diamond, 
			Money, 
			Idel, 
			EggFree, 
			Egg1BuyCheck,
			Egg10BuyCheck,
			UseRule,
			AddFigureSlot
		}

		/// <summary>
		/// Key into the MallTable data whose sale price, or else list price, is charged for the AP
		/// purchase; it is public, so a scene can override it.
		/// </summary>
		public int ItemAPFull = 20900400;
		
		/// <summary>
		/// Multicast callback that both button controllers reach through _btnResult; TurnOn
		/// subscribes _kakinStateController to it and TurnOff removes it.
		/// </summary>
		public System.Action<bool> BtnResult = delegate { };
		
		//Info01
		#region Outlook Setting
		public UILabel UITitle;

		public UISprite Info01Page;
		public UILabel UIInfo01GachaName;
		public UILabel UIInfo01Cost;
		public UILabel UIInfo01CostNumber;
		public UILabel UIInfo01CostUnit;
		public UILabel UIInfo01Own;
		public UILabel UIInfo01OwnNumbe;
		public UILabel UIInfo01OwnUnit;
		
		//info02
		public UISprite Info02Page;
		
		//info03
		public UISprite Info03Page;
		public UILabel UIInfo03;
		
		public KakinOKBtnController KakinOKBtnController;
		public KakinCancelBtnController KakinCancelBtnController;  
		
		public UILabel ItemInfo;
		
		public UISprite Icon1;
		public UISprite Icon2;
		
		public GameObject CloseButtonObject;
		
		/// <summary>
		/// Lets Start run its lookup only once, even though TurnOn calls it by hand and Unity may
		/// call it again later.
		/// </summary>
		private bool _startFlag = true;
		
		#endregion
		
		/// <summary>
		/// Mall row for the gacha being confirmed; the egg states read it, and the params overload
		/// of TurnOn sets it to null.
		/// </summary>
		public MallTableList KakinData;
		
		/// <summary>
		/// Current dialog step; _stateRefresh draws it and _kakinStateController moves it on or
		/// resets it to Idel when closing.
		/// </summary>
		KakinType _kakinState;
		UIObjMainPageButtons itemBtn;
		
		/// <summary>
		/// Cost and balance used only by AddFigureSlot; _stateRefresh fills them and
		/// _kakinStateController compares them when OK is pressed.
		/// </summary>
		long _needNum;
		long _ownNum;
		/// <summary>
		/// Extra TurnOn arguments; AddFigureSlot reads element 0 as the owned balance.
		/// </summary>
		object[] _messageParams;
		
		/// <summary>
		/// Overload for states that carry no mall row (AP and slot states); AddFigureSlot needs
		/// messageParams[0] to be a boxed long, since the unboxing cast in _stateRefresh throws for
		/// any other type.
		/// </summary>
		public void TurnOn(int type,params object[] messageParams){
			_messageParams = messageParams;
			// Start has to run before the state is set, because its one-time pass resets
			// _kakinState to Idel and hides every page.
			Start();
			_getPrivateObjLink();
			_kakinState = (KakinType)type;
			KakinData = null;		
			_stateRefresh();
			KakinOKBtnController.OKBtnResult = _btnResult;
			KakinCancelBtnController.CancelBtnResult = _btnResult;
			// Each TurnOn adds one subscription, and each TurnOff removes one.
			BtnResult += _kakinStateController;
			
			this.gameObject.SetActive(true);
		}
		
		/// <summary>
		/// Overload for the gacha states; the mall row must be present, and mallTable must contain
		/// its ID, or the refresh throws.
		/// </summary>
		public void TurnOn(int type,MallTableList kakinData){
			Start();
			_kakinState = (KakinType)type;
			KakinData = kakinData;
			_stateRefresh();
			KakinOKBtnController.OKBtnResult = _btnResult;
			KakinCancelBtnController.CancelBtnResult = _btnResult;
			BtnResult += _kakinStateController;
			
			this.gameObject.SetActive(true);
		}
		
		/// <summary>
		/// Hides the dialog and clears both controller callbacks, so a late click cannot reach a
		/// closed dialog, before handing the object to UIPrefabManager for destruction.
		/// </summary>
		public void TurnOff(){
			this.gameObject.SetActive(false);
			KakinOKBtnController.OKBtnResult = delegate { }; 
			KakinCancelBtnController.CancelBtnResult = delegate { };
			BtnResult -= _kakinStateController;
			
			Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(gameObject, false);
		}
		
		/// <summary>
		/// Sets the state to Idel before closing, so a stray callback has no case to act on in
		/// _kakinStateController.
		/// </summary>
		public void CloseKakinInfo(){
			_kakinState = KakinType.Idel;
			TurnOff();
		}
		
		/// <summary>
		/// Starts BtnResult empty, so invoking it with no subscribers does nothing instead of
		/// failing.
		/// </summary>
		void Awake(){
			BtnResult = delegate { };
		}
		
		/// <summary>
		/// Binds any UI reference left null in the inspector by finding children by name; fields
		/// that are already set are kept as they are.
		/// </summary>
		void Start () {
			if (_startFlag) {
				_startFlag = false;
				Transform selfTransform = this.gameObject.GetComponent<Transform>();
				Transform tempTransForm;
				// Title label is expected at bk_01/Sprite/Label; if the Label child is missing,
				// the GetComponent call throws.
				if(UITitle == null){
					tempTransForm = selfTransform.Find("bk_01");
					if(tempTransForm != null){
						tempTransForm = tempTransForm.Find("Sprite");
						if(tempTransForm != null){
							tempTransForm = tempTransForm.Find("Label");
							UITitle = tempTransForm.gameObject.GetComponent<UILabel>();
						}
					}				
				}
				if(Info01Page == null){
					tempTransForm = selfTransform.Find("Info_01");
					if(tempTransForm != null){
						Info01Page = tempTransForm.gameObject.GetComponent<UISprite>();
						if(UIInfo01GachaName == null){
							tempTransForm = selfTransform.Find("GachaName_Label");
							if(tempTransForm != null){
								UIInfo01GachaName = tempTransForm.gameObject.GetComponent<UILabel>();
							}
						}
						// The Table_02 check only gates the lookups below; the labels themselves
						// are searched directly under this object.
						tempTransForm = selfTransform.Find("Table_02");
						if(tempTransForm != null){
							if(UIInfo01Cost == null){
								tempTransForm = selfTransform.Find("Cost_Label");
								if(tempTransForm != null){
									UIInfo01Cost = tempTransForm.gameObject.GetComponent<UILabel>();
								}
							}					
							if(UIInfo01Own == null){
								tempTransForm = selfTransform.Find("Own_Label");
								if(tempTransForm != null){
									UIInfo01Own = tempTransForm.gameObject.GetComponent<UILabel>();
								}
							}
							if(UIInfo01CostNumber == null){
								tempTransForm = selfTransform.Find("Cost_Number_Label");
								if(tempTransForm != null){
									UIInfo01CostNumber = tempTransForm.gameObject.GetComponent<UILabel>();
									if(UIInfo01CostUnit == null){
										Transform tempUnitTransForm = selfTransform.Find("Cost_Unit_Label");
										if(tempUnitTransForm != null){
											UIInfo01CostUnit = tempUnitTransForm.gameObject.GetComponent<UILabel>();
										}
									}
								}
							}
							if(UIInfo01OwnNumbe == null){
								tempTransForm = selfTransform.Find("Own_Number_Label");
								if(tempTransForm != null){
									UIInfo01OwnNumbe = tempTransForm.gameObject.GetComponent<UILabel>();
									if(UIInfo01OwnUnit == null){
										Transform tempUnitTransForm = selfTransform.Find("Own_Number_Label");
										if(tempUnitTransForm != null){
											UIInfo01OwnUnit = tempUnitTransForm.gameObject.GetComponent<UILabel>();
										}
									}
								}
							}
						}
					}
				}
				
				if(Info02Page == null){
					tempTransForm = selfTransform.Find("Info_02");
					if(tempTransForm != null){
						Info02Page = tempTransForm.gameObject.GetComponent<UISprite>();
					}
				}
				
				if(Info03Page == null){
					tempTransForm = selfTransform.Find("Info_03");
					if(tempTransForm != null){
						Info03Page = tempTransForm.gameObject.GetComponent<UISprite>();
						if(UIInfo03 == null){
							tempTransForm = selfTransform.Find("Label");
							if(tempTransForm != null){
								UIInfo03 = tempTransForm.gameObject.GetComponent<UILabel>();
							}
						}
					}
				}

				if(ItemInfo == null){
					tempTransForm = selfTransform.Find("info");
					if(tempTransForm != null){
						ItemInfo = tempTransForm.gameObject.GetComponent<UILabel>();
					}
				}
				
				// Pre-sets the explanatory line and hides it; only the APBuyCheck state shows it.
				if(ItemInfo != null){
					ItemInfo.text = GMLocalization.Get("701"); 				
					ItemInfo.gameObject.SetActive(false);
				}
				
				_getPrivateObjLink();
				
				// Starts with every page hidden; _turnOffInfo needs all three page sprites bound
				// by this point.
				_turnOffInfo();
				_kakinState = KakinType.Idel; 
			}
		}
		
		/// <summary>
		/// Finds the main page buttons that a cancel in APBuyCheck reopens. It tries the controller
		/// singleton first, then a fixed path under the UI Root, and leaves itemBtn unchanged if
		/// neither is found.
		/// </summary>
		void _getPrivateObjLink(){
			if (MainUIButtonController.Instance != null) {
				itemBtn = MainUIButtonController.Instance.MainPageButtons;
			}
			if (itemBtn == null) {
				GameObject uiroot = GameObject.Find("UI Root");
				if (uiroot != null) {
					Transform snetTransform = uiroot.gameObject.GetComponent<Transform>();
				    if(snetTransform != null){
						snetTransform = snetTransform.Find("mainUI(Clone)001");
					    if(snetTransform != null){
					        snetTransform = snetTransform.Find("MainUI_Start");
						    if(snetTransform != null){
							    snetTransform = snetTransform.Find("bottom");
						        if(snetTransform != null){
						            snetTransform = snetTransform.Find("Start_Buttons");
						    	    if(snetTransform != null){
						   		  	     itemBtn = snetTransform.gameObject.GetComponent<UIObjMainPageButtons>();
										 // When the component is not on Start_Buttons itself, this
										 // dialog's own children are searched as a last resort.
										 if(itemBtn == null){
											itemBtn = gameObject.GetComponentInChildren<UIObjMainPageButtons>();
										 }
						    	    }
						        }
						    }
					    }
					}
				}
			}
		}
		
		/// <summary>
		/// Called before each refresh, so exactly the page the new state turns on is visible.
		/// </summary>
		void _turnOffInfo(){
			Info01Page.gameObject.SetActive(false);
			Info02Page.gameObject.SetActive(false);
			Info03Page.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Indirection so the controllers hold a fixed method while the subscribers on BtnResult
		/// can change.
		/// </summary>
		void _btnResult(bool resultFlag){
			BtnResult(resultFlag);
		}
		
		#region Check system
		/// <summary>
		/// Inclusive check: with a cost of 50 and 50 diamonds it returns true.
		/// </summary>
		bool DiamondEnoughCheck(int needNum){
			int nowMoney = BasePlayerInfoMediator<MainUIMediator>.Instance.Diamond;
			if(needNum <= nowMoney){
				return true;
			}
			else{
				return false;
			}
		}
		
		bool MoneyEnoughCheck(int  needNum){
			int nowMoney = BasePlayerInfoMediator<MainUIMediator>.Instance.Money;
			if(needNum <= nowMoney){
				return true;
			}
			else{
				return false;
			}
		}
		#endregion
		
		/// <summary>
		/// Handles a button press for the current state. false means cancel and true means OK. Some
		/// states chain to another state and redraw instead of closing.
		/// </summary>
		void _kakinStateController(bool resultFlag){
			Dictionary<int, MallTable> mallTable = BaseData<int,MallTable>.Data;
			int  needMoney = 99;
			// Every cancel closes the dialog; cancelling the AP offer also returns the player to
			// the main menu's item info view.
			if (resultFlag == false) {
				if (_kakinState == KakinType.APBuyCheck) {
					UIRootTopInfomation.Instance.OnClickMainUIOpen();
					// The main menu is made when it first opens: its buttons are looked up again.
					_getPrivateObjLink();
					itemBtn.OnItemInfoPressed();
				}
				CloseKakinInfo();
				return;
			}

			// AP flow: APNotEnoughCheck goes to APBuyCheck on OK; if diamonds are then short it
			// goes to APBuyDiamondCheck, whose OK opens the diamond purchase.
			switch(_kakinState){
				case KakinType.APBuyCheck:
					//推薦的會顯示,所以隱藏無法購買的提醒
					ItemInfo.gameObject.SetActive(false);
					
					// The price is read again here instead of reusing the refresh value, so the
					// balance check uses current table data; a sale price of 30 with a list price
					// of 50 charges 30, and a sale price of 0 charges 50.
					if(mallTable.ContainsKey(ItemAPFull)){
						
						if(mallTable[ItemAPFull].CurrencyValue_sales != 0){
							needMoney = mallTable[ItemAPFull].CurrencyValue_sales;
						}
						else{
							needMoney = mallTable[ItemAPFull].CurrencyValue;
						}
					
						if(DiamondEnoughCheck(needMoney)){
							// The AP purchase sends a one-element zeroed array; the item is not
							// named in the payload.
							long[] KakinDataItem = new long[1];
							LitJson.JsonData param = new LitJson.JsonData();
							((PlayerInfo)MainPlayerInfoComponent.Current.Info).SendRPC((byte)OBDATEC.Protocol.EntityBase.PlayerInfoRPC.MiscCmd, (int)OBDATEC.Protocol.EntityBase.PlayerInfoRPC_MiscCmd.MallKakin, KakinDataItem, param.ToJson());
							
							MetapsController.Instance.AddTrackSpend(MetapsController.SpendCategory.Service, ItemAPFull.ToString(), needMoney);
							
							CloseKakinInfo();
						}
						else{
							// Short on diamonds: the dialog stays open and redraws as the prompt
							// to buy diamonds.
							_kakinState = KakinType.APBuyDiamondCheck;
							_stateRefresh();
						}
					}
					else{
						UnityEngine.Debug.LogError("[KakinCheckInfo._kakinStateController]Not found item itemAPFull: " + ItemAPFull);
						CloseKakinInfo();
					}
					
					break;
				case KakinType.APBuyDiamondCheck:
					UIRootTopInfomation.Instance.OnDiamondPlus();
					CloseKakinInfo();
					break;
				case KakinType.APNotEnoughCheck:
					_kakinState = KakinType.APBuyCheck;
					_stateRefresh();
					break;
				case KakinType.AddFigureSlot:
					// _needNum and _ownNum come from the last _stateRefresh of this state, so the
					// decision matches what the dialog showed.
					if (_ownNum >= _needNum) {
						// Builds a create-role request with operation code 10 that asks for a new
						// slot, and sends it only if network services exist.
						OBDATEC.Protocol.RequestLoginCreateRole role_p = new OBDATEC.Protocol.RequestLoginCreateRole((byte)10);
						role_p.NewRoleSlotStr = "1";
						if (Singleton<NetworkManager>.Instance.Services != null) {
		                		Singleton<NetworkManager>.Instance.Services.Peer.SendPeerOperationRequest((byte)10, role_p.Parameters, true, (byte)0, true);
						}
						CloseKakinInfo();
						// The spend is reported under the name of the KakinService enum member for
						// this item id, or its digits if that id has no named member.
						MetapsController.Instance.AddTrackSpend(MetapsController.SpendCategory.Service, ((Const.KakinService)20900402).ToString(), (int)_needNum);
					} else {
						BasePlayerInfoMediator<MainUIMediator>.Instance.OpenDiamondMenu();
						CloseKakinInfo();
					}
					break;
				// The rules notice hides the cancel button while shown; it is turned back on
				// before closing so the shared controller is left visible.
				case KakinType.UseRule:
					KakinCancelBtnController.gameObject.SetActive(true);
					CloseKakinInfo();
					break;
				case KakinType.EggFree:
				{
					// Payload layout is {currency code, mall item id, draw count}; the free draw
					// sends the fixed code 3 with one draw.
					long[] data = new long[]{3, KakinData.ID, 1};
					PlayerInfo playerInfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;
					LitJson.JsonData param = new LitJson.JsonData();
					playerInfo.SendRPC((byte)OBDATEC.Protocol.EntityBase.PlayerInfoRPC.MiscCmd, (int)OBDATEC.Protocol.EntityBase.PlayerInfoRPC_MiscCmd.MallKakin, data, param.ToJson());
					// The refresh may have swapped the icons to coin or substitute-item sprites;
					// they are reset before the dialog is destroyed.
					Icon1.spriteName = "iconUI_mallcoin";
					Icon2.spriteName = "iconUI_mallcoin";
					CloseKakinInfo();
				}
					break;
				case KakinType.Egg1BuyCheck:
				{
					long[] data;
					
					// The currency code sent follows the mall table row; any type other than
					// Bronze or Diamond is sent as NormalGachaTicket.
					if(mallTable[KakinData.ID].CurrencyType == PlayerAccumulatePropBase.CoinType.Bronze)
					{
						data = new long[]{(long)PlayerAccumulatePropBase.CoinType.Bronze, KakinData.ID, 1};
					}
					else if (mallTable[KakinData.ID].CurrencyType == PlayerAccumulatePropBase.CoinType.Diamond) {
						data = new long[]{ (long)PlayerAccumulatePropBase.CoinType.Diamond, KakinData.ID, 1};
					} else {
						data = new long[]{ (long)PlayerAccumulatePropBase.CoinType.NormalGachaTicket, KakinData.ID, 1};
					}
					LitJson.JsonData param = new LitJson.JsonData();
					PlayerInfo playerInfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;
					playerInfo.SendRPC((byte)OBDATEC.Protocol.EntityBase.PlayerInfoRPC.MiscCmd, (int)OBDATEC.Protocol.EntityBase.PlayerInfoRPC_MiscCmd.MallKakin, data, param.ToJson());
					// Reports spend using payload element 1, the mall item id, and the current
					// _needNum cast to int.
					MetapsController.Instance.AddTrackSpend(MetapsController.SpendCategory.Item, data[1].ToString(), (int)_needNum);
					Icon1.spriteName = "iconUI_mallcoin";
					Icon2.spriteName = "iconUI_mallcoin";
					CloseKakinInfo();
				}
					break;
				// Same as the single draw, but with a count of 10 in the third payload slot.
				case KakinType.Egg10BuyCheck:
				{
					long[] data;
					if(mallTable[KakinData.ID].CurrencyType == PlayerAccumulatePropBase.CoinType.Bronze)
					{
						data = new long[]{(long)PlayerAccumulatePropBase.CoinType.Bronze, KakinData.ID, 10};
					}
					else if (mallTable[KakinData.ID].CurrencyType == PlayerAccumulatePropBase.CoinType.Diamond) {
						data = new long[]{ (long)PlayerAccumulatePropBase.CoinType.Diamond, KakinData.ID, 10};
					} else {
						data = new long[]{ (long)PlayerAccumulatePropBase.CoinType.NormalGachaTicket, KakinData.ID, 10};
					}

					LitJson.JsonData param = new LitJson.JsonData();
					PlayerInfo playerInfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;
					playerInfo.SendRPC((byte)OBDATEC.Protocol.EntityBase.PlayerInfoRPC.MiscCmd, (int)OBDATEC.Protocol.EntityBase.PlayerInfoRPC_MiscCmd.MallKakin, data, param.ToJson());
					MetapsController.Instance.AddTrackSpend(MetapsController.SpendCategory.Item, data[1].ToString(), (int)_needNum);
					Icon1.spriteName = "iconUI_mallcoin";
					Icon2.spriteName = "iconUI_mallcoin";
					CloseKakinInfo();
				}
					break;
				default:
					break;
			}
		}
		
		/// <summary>
		/// Redraws the dialog for _kakinState. It hides all pages and the close button, then shows
		/// one page, fills its labels and enables or disables OK according to affordability.
		/// needMoney keeps 99 only when the AP item is missing from the table.
		/// </summary>
		void _stateRefresh(){
			Dictionary<int, MallTable> mallTable = BaseData<int,MallTable>.Data;
			_turnOffInfo();
			int  needMoney = 99;
			UIUtility.ObjectSetActive(CloseButtonObject, false);
			switch(_kakinState){
				case KakinType.EggFree:
					Info01Page.gameObject.SetActive(true);
					UITitle.text = GMLocalization.Get("666");
					// Formats the gacha's localized name into the heading template.
					UIInfo01GachaName.text = string.Format(GMLocalization.Get("652"), new object[]{GMLocalization.Get(KakinData.GoodsNameID)});
					// A cost of 0 makes ShowMoneyText blank every cost and balance field.
					ShowMoneyText(0);
					KakinOKBtnController.Refresh(true);
					KakinCancelBtnController.Refresh();
					break;
				case KakinType.Egg1BuyCheck:
					Info01Page.gameObject.SetActive(true);
					UITitle.text = GMLocalization.Get("666");
					UIInfo01GachaName.text = string.Format(GMLocalization.Get("652"), new object[]{GMLocalization.Get(KakinData.GoodsNameID)});
					// If the player owns any of the substitute item, the dialog offers it instead
					// of currency, even when the owned count is below what is needed.
					bool changeIcon = false;
					int itemCnt = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(KakinData.SubstituteItem, ItemFilterType.All);
					if(itemCnt > 0){
						changeIcon = true;
					}
					
					if(changeIcon){
						ShowSubstituteItemText(itemCnt);
					}
					else{
						// A sale price above 0 replaces the list price; for example, sale 0 with
						// list 100 shows 100.
						if(KakinData.CurrencyValueSales > 0){
							needMoney = KakinData.CurrencyValueSales;
						}
						else{
							needMoney = KakinData.CurrencyValue;
						}
						// Only the Diamond currency type is checked against diamonds; every other
						// type is checked against money.
						if(mallTable[KakinData.ID].CurrencyType == PlayerAccumulatePropBase.CoinType.Diamond)
						{
							ShowDiamondText(needMoney);
						}
						else
						{
							ShowMoneyText(needMoney);
						}
					}
					KakinOKBtnController.Refresh(true);
					KakinCancelBtnController.Refresh();
					break;
				case KakinType.Egg10BuyCheck:
					Info01Page.gameObject.SetActive(true);
					UITitle.text = GMLocalization.Get("666");
					UIInfo01GachaName.text = string.Format(GMLocalization.Get("653"), new object[]{GMLocalization.Get(KakinData.GoodsNameID)});
					// Ten draws cost ten times the unit price: a sale price of 30 shows 300, and
					// with no sale a list price of 50 shows 500.
					if(KakinData.CurrencyValueSales > 0){
						needMoney = KakinData.CurrencyValueSales * 10;
					}
					else{
						needMoney = KakinData.CurrencyValue * 10;
					}
					if(mallTable[KakinData.ID].CurrencyType == PlayerAccumulatePropBase.CoinType.Diamond)
					{
						ShowDiamondText(needMoney);
					}
					else
					{
						ShowMoneyText(needMoney);
					}
					KakinOKBtnController.Refresh(true);
					KakinCancelBtnController.Refresh();
					break;
				// The only state that shows the close button and the explanatory line.
				case KakinType.APBuyCheck:
					Info01Page.gameObject.SetActive(true);
					ItemInfo.gameObject.SetActive(true);
					//20140915 体力购买画面 回退键需要
					UIUtility.ObjectSetActive(CloseButtonObject, true);
					
					// A missing AP item is logged but the dialog still draws, using the
					// placeholder cost of 99.
					if(mallTable.ContainsKey(ItemAPFull))
					{
						if(mallTable[ItemAPFull].CurrencyValue_sales != 0)
						{
							needMoney = mallTable[ItemAPFull].CurrencyValue_sales;
						}
						else
						{
							needMoney = mallTable[ItemAPFull].CurrencyValue;
						}
					}
					else
					{
						UnityEngine.Debug.LogError("[KakinCheckInfo._kakinStateController]Not found item itemAPFull: " + ItemAPFull);
					}
					
					UITitle.text = GMLocalization.Get("667");
					UIInfo01GachaName.text = GMLocalization.Get("659");
					UIInfo01Cost.text = GMLocalization.Get("654");
					UIInfo01Own.text = GMLocalization.Get("655");
					UIInfo01OwnNumbe.text = BasePlayerInfoMediator<MainUIMediator>.Instance.Diamond.ToString();
					UIInfo01OwnUnit.text = GMLocalization.Get("656");
					// When short, the cost is wrapped in an NGUI colour tag and OK is disabled,
					// yet both button labels are set so either look shows the same text.
					if(DiamondEnoughCheck(needMoney)){
						UIInfo01CostNumber.text = needMoney.ToString();
						UIInfo01CostUnit.text = GMLocalization.Get("656");
						KakinOKBtnController.Refresh(true);
						KakinOKBtnController.EnableLabel.text = GMLocalization.Get("700");
					}
					else{
						UIInfo01CostNumber.text = "[DC0300]" + needMoney.ToString() + "[-]";
						UIInfo01CostUnit.text = "[DC0300]" + GMLocalization.Get("656") + "[-]";
						KakinOKBtnController.Refresh(false);
						KakinOKBtnController.DisableLabel.text = GMLocalization.Get("700");
					}
					KakinCancelBtnController.Refresh();
					KakinCancelBtnController.Label.text = GMLocalization.Get("699");
					break;
				// Text-only page whose OK leads to the diamond purchase screen.
				case KakinType.APBuyDiamondCheck:
					Info03Page.gameObject.SetActive(true);
					UITitle.text = GMLocalization.Get("672");
					UIInfo03.text = GMLocalization.Get("657");
					KakinOKBtnController.Refresh(true);
					KakinCancelBtnController.Refresh();
					break;
				case KakinType.APNotEnoughCheck:
					Info03Page.gameObject.SetActive(true);
					UITitle.text = GMLocalization.Get("667");
					UIInfo03.text = GMLocalization.Get("658");
					KakinOKBtnController.Refresh(true);
					KakinCancelBtnController.Refresh();
					break;
				case KakinType.UseRule:
					Info03Page.gameObject.SetActive(true);
					UITitle.text = GMLocalization.Get("755");
					UIInfo03.text = GMLocalization.Get("756");
					KakinOKBtnController.Refresh(true);
					// Hides the cancel button, leaving OK as the only choice;
					// _kakinStateController shows it again on OK.
					KakinCancelBtnController.gameObject.SetActive(false);
					break;
				// Slot price comes from mall item 20900402, preferring a non-zero sale price; the
				// owned balance is taken from the TurnOn arguments, not looked up.
				case KakinType.AddFigureSlot:
					Info01Page.gameObject.SetActive(true);
					int item = 20900402;
					if(mallTable[item].CurrencyValue_sales != 0){
						_needNum = mallTable[item].CurrencyValue_sales;
					}
					else{
						_needNum = mallTable[item].CurrencyValue;
					}
					UITitle.text = GMLocalization.Get("103");
					_ownNum = (long)_messageParams[0];
					// Short balance: for example, a need of 100 with 80 owned colours both cost
					// labels. OK stays enabled, so pressing it opens the diamond menu.
					if (_needNum > _ownNum) {
						UIInfo01CostNumber.text = "[DC0300]" + _needNum.ToString() + "[-]";
						UIInfo01CostUnit.text = "[DC0300]" + GMLocalization.Get("656") + "[-]";
						UIInfo01GachaName.text = string.Format(GMLocalization.Get("657"), new object[]{});
					} else {
						UIInfo01CostNumber.text = _needNum.ToString();
						UIInfo01CostUnit.text = GMLocalization.Get("656");
						UIInfo01GachaName.text = string.Format(GMLocalization.Get("104"), _needNum.ToString());
					}
					UIInfo01OwnNumbe.text = _ownNum.ToString();
					UIInfo01OwnUnit.text = GMLocalization.Get("656");
					KakinOKBtnController.Refresh(true);
					ItemInfo.gameObject.SetActive(false);
					KakinCancelBtnController.Refresh();
				    break;
				default:
					break;
			}
		}
		
		/// <summary>
		/// Cost view for paying with the substitute item: the balance is the owned item count, and
		/// both icons use the item's icon id from Icontable, prefixed with N.
		/// </summary>
		void ShowSubstituteItemText(int itemCnt){
			UIInfo01Cost.text = GMLocalization.Get("654"); 
			UIInfo01Own.text = GMLocalization.Get("655");
			UIInfo01OwnNumbe.text = itemCnt.ToString();
			UIInfo01OwnUnit.text = GMLocalization.Get("656");
			Icon1.spriteName = "N" + BaseData<string, Icontable>.Data[KakinData.SubstituteItem.ToString()].IconID;
			Icon2.spriteName = "N" + BaseData<string, Icontable>.Data[KakinData.SubstituteItem.ToString()].IconID;
			// Inclusive: with 3 owned and 3 needed OK is enabled; with 2 owned the cost is
			// coloured and OK is disabled.
			if(itemCnt >= KakinData.SubstituteCount){
				UIInfo01CostUnit.text = GMLocalization.Get("656");
				UIInfo01CostNumber.text = KakinData.SubstituteCount.ToString();
				KakinOKBtnController.Refresh(true);
			}
			else{
				UIInfo01CostUnit.text = "[DC0300]" + GMLocalization.Get("656") + "[-]";
				UIInfo01CostNumber.text = "[DC0300]" + KakinData.SubstituteCount.ToString() + "[-]";
				KakinOKBtnController.Refresh(false);
			}
			KakinCancelBtnController.Refresh();
		}
		
		/// <summary>
		/// Cost view for diamond prices; it shows the current diamond balance and compares it with
		/// needmoney through DiamondEnoughCheck.
		/// </summary>
		void ShowDiamondText(int needmoney){
			UIInfo01Cost.text = GMLocalization.Get("654"); 
			UIInfo01Own.text = GMLocalization.Get("655");
			UIInfo01OwnNumbe.text = BasePlayerInfoMediator<MainUIMediator>.Instance.Diamond.ToString();
			UIInfo01OwnUnit.text = GMLocalization.Get("656");
			if(DiamondEnoughCheck(needmoney)){
				UIInfo01CostUnit.text = GMLocalization.Get("656");
				UIInfo01CostNumber.text = needmoney.ToString();
				KakinOKBtnController.Refresh(true);
			}
			else{
				UIInfo01CostUnit.text = "[DC0300]" + GMLocalization.Get("656") + "[-]";
				UIInfo01CostNumber.text = "[DC0300]" + needmoney.ToString() + "[-]";
				KakinOKBtnController.Refresh(false);
			}
			KakinCancelBtnController.Refresh();
		}
		
		/// <summary>
		/// Cost view for money prices, with coin icons; a cost of 0 is the free-draw case and
		/// blanks the view instead.
		/// </summary>
		void ShowMoneyText(int needmoney){
			// The zero path leaves the OK button as it was, so the caller sets its state.
			if(needmoney == 0){
				UIInfo01Cost.text = string.Empty; 
				UIInfo01Own.text = string.Empty;
				UIInfo01OwnNumbe.text = string.Empty;
				UIInfo01OwnUnit.text = string.Empty;
				UIInfo01CostUnit.text = string.Empty;
				UIInfo01CostNumber.text = string.Empty;
				Icon1.spriteName = string.Empty;
				Icon2.spriteName = string.Empty;
				KakinCancelBtnController.Refresh();
				return;
			}
			
			UIInfo01Cost.text = GMLocalization.Get("654"); 
			UIInfo01Own.text = GMLocalization.Get("655");
			UIInfo01OwnNumbe.text = BasePlayerInfoMediator<MainUIMediator>.Instance.Money.ToString();
			UIInfo01OwnUnit.text = GMLocalization.Get("656");
			if(MoneyEnoughCheck(needmoney)){
				UIInfo01CostUnit.text = GMLocalization.Get("656");
				UIInfo01CostNumber.text = needmoney.ToString();
				KakinOKBtnController.Refresh(true);
			}
			else{
				UIInfo01CostUnit.text = "[DC0300]" + GMLocalization.Get("656") + "[-]";
				UIInfo01CostNumber.text = "[DC0300]" + needmoney.ToString() + "[-]";
				KakinOKBtnController.Refresh(false);
			}
			// The icons are set after the affordability check, so they show coins whatever the
			// result.
			Icon1.spriteName = "iconUI_coin";
			Icon2.spriteName = "iconUI_coin";
			KakinCancelBtnController.Refresh();
		}
	}
}
