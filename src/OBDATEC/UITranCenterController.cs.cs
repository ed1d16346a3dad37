/*
 * Drives the client side of a two-player trade window: each side's offered items, money and lock
 * flags live in a UITransactionPlayerInfo, and the matching UITranCenterList redraws from it
 * whenever TurnOn is called on that list. TurnOn builds both sides and subscribes to the
 * mediator's trade events through SetEvent. Button handlers send RPCs through the main PlayerInfo,
 * and server events come back into the OnTransaction* handlers, which update the state and redraw.
 * Item choice goes through a separately loaded selection page, and the chosen list is cached until
 * the self item update arrives. TurnOff unsubscribes first and tweens out; only OnTurnOffFinished
 * releases the state and destroys the object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zenlebex.Framework.Logging;
using Zenlebex.WB;
using OBDATEC.Common;
using OBDATEC.ClientPlugin;
using Zenlebex.Framework;

namespace OBDATEC
{
    /// <summary>
    /// View state for one side of a trade. DataType holds the UITransactionPlayerDataType value (Self
    /// or Trader).
    /// </summary>
    public class UITransactionPlayerInfo
    {
        public int DataType;
        public int Money;
        /// <summary>
        /// Set only for the Self side while it is locked, and toggled locally by
        /// OnSubmitBtnClicked; a Trader update always writes false here.
        /// </summary>
        public bool IsOpenListMask;
        public bool IsOpenLock;
        public bool IsOpenLockWindow;
        public string Name;
        public List<UITransactionItemInfo> ItemInfoList;

        /// <summary>
        /// Pre-fills initCellCount empty cells (ItemID -1). UpdateItemList never adds or removes
        /// cells, so this count is the fixed number of slots shown for the side.
        /// </summary>
        public UITransactionPlayerInfo( int dataType, int initCellCount, string name )
        {
            Money = 0;
            Name = name;
            DataType = dataType;
            ItemInfoList = new List<UITransactionItemInfo>( );
            for( int i = 0; i < initCellCount; i++ )
            {
                ItemInfoList.Add( new UITransactionItemInfo( ) );
            }
        }
        /// <summary>
        /// After Release, ItemInfoList is null, so the instance cannot be used again; a new trade
        /// builds fresh instances in TurnOn.
        /// </summary>
        public void Release( )
        {
            ItemInfoList.Clear( );
            ItemInfoList = null;
            Name = null;
        }
        public void ResetViewState( )
        {
            IsOpenListMask = false;
            IsOpenLock = false;
            IsOpenLockWindow = false;
        }
        /// <summary>
        /// Copies the list into the fixed cells by position and resets every cell past its end.
        /// Example: with 6 cells and 2 items, cells 0 and 1 get icon, quality, ID and stack, and
        /// cells 2 to 5 go back to ItemID -1.
        /// </summary>
        public void UpdateItemList( List<SelectItemInfo> itemList )
        {
            for( int i = 0; i < ItemInfoList.Count; i++ )
            {
                if( i >= itemList.Count )
                {
                    ItemInfoList[i].Reset( );
                    continue;
                }
                ItemInfoList[i].Icon = ItemDataUtility.GetIconSpriteName( itemList[i].ItemID );
                // Quality is looked up by item type plus ID, so the type is resolved from the ID
                // first.
                ItemInfoList[i].Quality = ItemDataUtility.GetItemQuality( ItemDataUtility.GetItemType( itemList[i].ItemID ), itemList[i].ItemID );
                ItemInfoList[i].ItemID = itemList[i].ItemID;
                ItemInfoList[i].StackNum = itemList[i].ItemStackNum;
            }
        }
    }

    /// <summary>
    /// One trade slot. ItemID -1 marks an empty cell; Reset clears only ItemID, so Icon, Quality
    /// and StackNum keep their last values and -1 is the only empty marker.
    /// </summary>
    public class UITransactionItemInfo
    {
        public int ItemID;
        public int Quality;
        public int StackNum;
        public string Icon;

        public UITransactionItemInfo( )
        {
            ItemID = -1;
        }
        public void Reset( )
        {
            ItemID = -1;
        }
    }

    public class UITranCenterController : MonoBehaviour
    {
        //static space
        const int _transactionItemMax = 6;
        /// <summary>
        /// Each selected item is flattened into this many longs (ID, position, stack) in the update
        /// RPC payload.
        /// </summary>
        const int _itemUpdateParamCount = 3;
        /// <summary>
        /// Page keys passed to SelectTop.Init; OnCloseBtnClicked compares SelectTop.CurrentPage
        /// against them to decide between cancelling the trade and leaving item selection.
        /// </summary>
        const string _tradeList = "TradeList";
        const string _tradingOptions = "TradingOptions";

        //public variable
        public PlayTweenController BackgroundTweenController;
        public PlayTweenController TweenController;
        public UITranSelectController SelectController;
        public UITranSelectTop SelectTop;
        public UITranCenterResult CenterResult;
        //index 0 for self, index 1 for trader
        public UITranCenterList SelfList;
        public UITranCenterList TraderList;
        public UILabel SubmitLabel;
        public UIButton SubmitButton;
        public UIButton ConfirmButton;
        public UIWidget ConfirmWidget;
        public Color EnableColor;
        public Color DisableColor;
        public BoxCollider ConfirmBtnCollider;
        public UIInput InputMoney;
        public GameObject SelectItemSet;

        //private or protected variable
        //unit info
        private OBDATEC.ClientPlugin.PlayerInfo _currentPlayer = null;
        /// <summary>
        /// Holds the list the player just picked, from OnSelectItemFinished until the self branch
        /// of OnTransactionItemUpdate copies it into the Self cells.
        /// </summary>
        private List<SelectItemInfo> _itemSelectListCache;

        //UI info
        private UITransactionPlayerInfo _curSelfTranInfo;
        private UITransactionPlayerInfo _curTraderTranInfo;

        //Method space
        //private or protected method
        private void ResetAllViewState( )
        {
            // Clears lock, lock window and mask on both sides, because an unlock or a failed
            // confirm voids both players' locks, not just one.
            _curSelfTranInfo.ResetViewState( );
            _curTraderTranInfo.ResetViewState( );
            SelfList.TurnOn( _curSelfTranInfo, null );
            TraderList.TurnOn( _curTraderTranInfo, null );
            ConfirmBtnCollider.enabled = false;
            ConfirmWidget.color = DisableColor;
            // Money input is re-enabled here; OnSubmitBtnClicked disables it while the player is
            // locked.
            InputMoney.collider.enabled = true;
            SubmitLabel.text = Localization.Get( "409" );
        }

        /// <summary>
        /// Runs as the TweenController finish callback set in TurnOff, so the state stays alive
        /// until the closing tween ends. Events were already unsubscribed, so no handler can touch
        /// the nulled fields afterwards.
        /// </summary>
        private void OnTurnOffFinished( )
        {
            if( _itemSelectListCache != null )
            {
                _itemSelectListCache.Clear( );
                _itemSelectListCache = null;
            }
            _curSelfTranInfo.Release( );
            _curSelfTranInfo = null;
            _curTraderTranInfo.Release( );
            _curTraderTranInfo = null;
            _currentPlayer = null;

            this.gameObject.SetActive( false );
            Destroy( this.gameObject );
        }

        private void OnTransactionConfirmResult( bool isTradeConfirmSuccess, int messageType )
        {
            //server message
            if( isTradeConfirmSuccess )
            {
                
                // On success the result panel shows the trader's side, and clicking it runs
                // OnTransactionCenterResultClicked, which closes the window.
                CenterResult.TurnOn( _curTraderTranInfo, OnTransactionCenterResultClicked );
            }
            else
            {
                // The server's integer code is cast straight to SystemMessageType, so both enums
                // must share values.
                MessageManager.Instance.SendMessage( ( SystemMessageType )messageType );
                ResetAllViewState( );
            }
        }
        private void OnTransactionConfirm( long[] submitData )
        {
            // Greys out the confirm button once a confirm event arrives, so it cannot be pressed
            // again until both sides lock anew.
            ConfirmBtnCollider.enabled = false;
            ConfirmWidget.color = DisableColor;
        }
        /// <summary>
        /// submitData[0] is the lock flag (non-zero = locked) and submitData[1] is the side; any
        /// value other than Trader is treated as Self.
        /// </summary>
        private void OnTransactionSubmit( long[] submitData )
        {
            bool isTradeLock = Convert.ToBoolean( (int)submitData[0] );
            int tradeTargetPlayerIndex = (int)submitData[1];

            if( isTradeLock )
            {
                UITransactionPlayerInfo curTraderInfo = ( tradeTargetPlayerIndex == (int)UITransactionPlayerDataType.Trader ) ? _curTraderTranInfo : _curSelfTranInfo;
                UITranCenterList curTraderList = ( tradeTargetPlayerIndex == (int)UITransactionPlayerDataType.Trader ) ? TraderList : SelfList;
                curTraderInfo.IsOpenLock = isTradeLock;
                curTraderInfo.IsOpenLockWindow = isTradeLock;
                // Only the Self list gets the mask, which covers the player's own cells while
                // locked; the trader's list stays unmasked.
                curTraderInfo.IsOpenListMask = ( tradeTargetPlayerIndex == (int)UITransactionPlayerDataType.Trader ) ? false : isTradeLock;
                curTraderList.TurnOn( curTraderInfo, null );

                // Confirm becomes clickable only when both sides are locked. Otherwise the
                // collider is disabled, and the colour stays as it was rather than being set to
                // DisableColor.
                ConfirmBtnCollider.enabled = ( _curSelfTranInfo.IsOpenLock && _curTraderTranInfo.IsOpenLock ) ? true : false;
                ConfirmWidget.color = ( _curSelfTranInfo.IsOpenLock && _curTraderTranInfo.IsOpenLock ) ? EnableColor : ConfirmWidget.color;
                if( tradeTargetPlayerIndex == (int)UITransactionPlayerDataType.Self )
                {
                    SubmitLabel.text = Localization.Get( isTradeLock ? "958" : "409" );
                }
            }
            else
            {
                // An unlock from either side resets both sides through ResetAllViewState.
                ResetAllViewState( );
            }
        }
        private void OnTransactionCancel( int type )
        {
            // Type 1 also shows the cancellation message; every type closes the window.
            if( type == 1 )
            {
                MessageManager.Instance.SendMessage( SystemMessageType.TradeHasBeenCancled );
            }
            TurnOff( );
        }
        private void OnTransactionMoneyUpdate( long[] moneyUpdateData )
        {
            int tradeMoneyValue = (int)moneyUpdateData[0];
            int tradeTargetPlayerIndex = (int)moneyUpdateData[1];
            // Both sides' money is clamped to the MaxTradeZeny constant. Example: with a limit of
            // 1000000, an update of 1500000 is stored as 1000000.
            int moneyLimit = BaseData<string, Constant>.Data["MaxTradeZeny"].Value01;
            UITransactionPlayerInfo curTraderInfo = ( tradeTargetPlayerIndex == (int)UITransactionPlayerDataType.Trader ) ? _curTraderTranInfo : _curSelfTranInfo;
            UITranCenterList curTraderList = ( tradeTargetPlayerIndex == (int)UITransactionPlayerDataType.Trader ) ? TraderList : SelfList;
            curTraderInfo.Money = tradeMoneyValue > moneyLimit ? moneyLimit : tradeMoneyValue;
            curTraderList.TurnOn( curTraderInfo, null );
        }
        /// <summary>
        /// For the trader, itemID and itemStackNum are parallel arrays, so itemStackNum must be at
        /// least as long as itemID. For self, the cached selection is used and the arguments are
        /// ignored.
        /// </summary>
        private void OnTransactionItemUpdate( int traderType, int[] itemID, int[] itemStackNum )
        {
            //trader's item has updated
            if( traderType == (int)UITransactionPlayerDataType.Trader )
            {
                // Empty arrays give an empty list, which resets every trader cell.
                List<SelectItemInfo> itemList = new List<SelectItemInfo>( );
                if( itemID.Length != 0 )
                {
                    for( int i = 0; i < itemID.Length; i++ )
                    {
                        SelectItemInfo itemInfo;
                        itemInfo = new SelectItemInfo( );
                        itemInfo.ItemID = itemID[i];
                        itemInfo.ItemStackNum = itemStackNum[i];
                        itemList.Add( itemInfo );
                    }
                }
                _curTraderTranInfo.UpdateItemList( itemList );
                itemList.Clear( );
                itemList = null;
                TraderList.TurnOn( _curTraderTranInfo, null );
                return;
            }

            //self has updated
            _curSelfTranInfo.UpdateItemList( _itemSelectListCache );
            SelfList.TurnOn( _curSelfTranInfo, null );
            SelectController.TurnOff( );
            // After a 0.1 s wait, restores the trade-list page, hides the selector and turns off
            // the blocking panel that OnSelectItemFinished turned on.
            StartCoroutine( 
				        FpsChecker.WaitTimeThenExecute( this, 0.1f, () =>
                {
                    SelectTop.Init( _tradeList );
                    SelectItemSet.SetActive( false );
                    TweenController.PlayTweeners( true );
                    Singleton<BlockingPanel>.Instance.TurnOff( BlockingPanel.BlockingType.UITranCenterController );
                } ) 
            );
        }
        private void OnSelectItemFinished( List<SelectItemInfo> itemList )
        {
            // An empty selection still sends an update, with an empty array, so the server clears
            // this side's items.
            if( itemList.Count == 0 )
            {
                Singleton<BlockingPanel>.Instance.TurnOn(
                    BlockingPanel.BlockingType.UITranCenterController,
                    50 );
                _itemSelectListCache = itemList;
                _currentPlayer.SendRPCTransactionUpdate( new long[] { }, _curTraderTranInfo.Name );
                return;
            }

            int curParaIndex = 0;
            // Flattened payload, three longs per item. Example: 2 items give 6 entries [id0, pos0,
            // stack0, id1, pos1, stack1].
            long[] submitListID = new long[itemList.Count * _itemUpdateParamCount];
            for( int i = 0; i < itemList.Count; i++ )
            {
                //1.itemID
                //2.itemPos;
                //3.itemStackNum
                submitListID[curParaIndex++] = itemList[i].ItemID;
                submitListID[curParaIndex++] = itemList[i].ItemPos;
                submitListID[curParaIndex++] = itemList[i].ItemStackNum;
            }

            // Blocks input until the matching self item update arrives; the panel is released in
            // the delayed step of OnTransactionItemUpdate.
            Singleton<BlockingPanel>.Instance.TurnOn(
                BlockingPanel.BlockingType.UITranCenterController,
                50 );
            _itemSelectListCache = itemList;
            _currentPlayer.SendRPCTransactionUpdate( submitListID, _curTraderTranInfo.Name );
        }
        /// <summary>
        /// Runs when the item-selection prefab finishes loading. A null object is logged and
        /// ignored, leaving the trade page as it was.
        /// </summary>
        private void OnUITranSelectListCallback( GameObject downloadedGameObject, List<object> paraObj )
        {
            if( downloadedGameObject == null )
            {
                CommonLogger.Error( "[UITranCenterController.UITranSelectListCallback] downloadedGameObject is null" );
                return;
            }
            // The list component is added at runtime and configured before
            // SelectController.TurnOn, which caps the selection at _transactionItemMax.
            SelectController.SelectList = downloadedGameObject.AddComponent<UITranSelectList>( );
            SelectController.SelectList.ItemPopulator = downloadedGameObject.GetComponentInChildren<InfiniteListPopulator>( );
            SelectController.SelectList.ListFilterUIType = FilterUIType.BegPage;
            SelectController.SelectList.ListType = ItemFilterType.All;
            SelectController.SelectList.CurPageType = PageType.BegPage;
            SelectController.SelectList.CurFilterClickType = FilterClickType.Single;
            SelectController.TurnOn( _transactionItemMax );

            SelectItemSet.SetActive( true );
            // Switching SelectTop to the options page makes the close button leave selection
            // instead of cancelling the trade.
            SelectTop.Init( _tradingOptions );

            TweenController.PlayTweeners( false );
        }

        //public method
        //call back event
        public void OnConfirmBtnClicked( )
        {
            _currentPlayer.SendRPCTransactionConfirm( _curTraderTranInfo.Name );
        }
        public void OnSubmitBtnClicked( )
        {
            // The lock flag sent is the opposite of the current mask: unlocked sends true and
            // locked sends false. The collider then takes the old mask value, so money input is
            // off while locked, and the mask flips locally ahead of the server echo.
            _currentPlayer.SendRPCTransactionSubmit( _curSelfTranInfo.IsOpenListMask ? false : true, _curTraderTranInfo.Name );
            InputMoney.collider.enabled = _curSelfTranInfo.IsOpenListMask;
            _curSelfTranInfo.IsOpenListMask = !_curSelfTranInfo.IsOpenListMask;
        }
        public void OnInputBtnClicked( )
        {
            int moneyInput;
            // A failed parse leaves moneyInput at 0, so non-numeric text sends 0.
            int.TryParse( InputMoney.value, out moneyInput );
            // Clamps to the player's balance and writes the clamped text back. Example: balance
            // 500 and input 800 show and send 500.
            InputMoney.value = moneyInput > BasePlayerInfoMediator<MainUIMediator>.Instance.Money ? BasePlayerInfoMediator<MainUIMediator>.Instance.Money.ToString( ) : moneyInput.ToString( );
            _curSelfTranInfo.Money = moneyInput > BasePlayerInfoMediator<MainUIMediator>.Instance.Money ? BasePlayerInfoMediator<MainUIMediator>.Instance.Money : moneyInput;
            _currentPlayer.SendRPCTransactionMoneyUpdate( _curSelfTranInfo.Money, _curTraderTranInfo.Name );
        }
        public void OnItemCellClicked( )
        {
            // Loads the selection page asynchronously; setup continues in
            // OnUITranSelectListCallback.
            StartCoroutine(
                Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(
                    this.gameObject,
                    OnUITranSelectListCallback,
                    "ResourcesAB/CommonUINew/BaseItemPage",
                    true ) );
        }
        public void OnCloseBtnClicked( )
        {
            switch( SelectTop.CurrentPage )
            {
                // On the trade list, close cancels the trade on the server, releases the selector
                // and closes the window.
                case _tradeList:
                    _currentPlayer.SendRPCTransactionCancel( _curTraderTranInfo.Name );
                    SelectController.Release( );
                    TurnOff( );
                    break;
                // On the selection page, close only returns to the trade list; any other page
                // value does nothing.
                case _tradingOptions:
                    SelectItemSet.SetActive( false );
                    SelectController.TurnOff( );
                    TweenController.PlayTweeners( true );
                    SelectTop.Init( _tradeList );
                    break;
            }
        }
        public void OnTransactionCenterResultClicked( )
        {
            // CenterResult closes first and runs TurnOff when it is done.
            CenterResult.TurnOff( TurnOff );
            MessageManager.Instance.SendMessage( SystemMessageType.TradeSuccess );
        }
        public void TurnOn( string traderName )
        {
            // Both sides start with _transactionItemMax empty cells and zero money.
            _curSelfTranInfo = new UITransactionPlayerInfo( (int)UITransactionPlayerDataType.Self, _transactionItemMax, ( ( MainPlayerInfoComponent.Current.Info as PlayerInfo ).PlayerName ) );
            _curTraderTranInfo = new UITransactionPlayerInfo( (int)UITransactionPlayerDataType.Trader, _transactionItemMax, traderName );
            _currentPlayer = MainPlayerInfoComponent.Current.Info as PlayerInfo;
            //call back action
            SubmitButton.onClick.Clear( );
            SubmitButton.onClick.Add( new EventDelegate( OnSubmitBtnClicked ) );
            ConfirmButton.onClick.Clear( );
            ConfirmButton.onClick.Add( new EventDelegate( OnConfirmBtnClicked ) );
            ConfirmBtnCollider.enabled = false;
            ConfirmWidget.color = DisableColor;
            InputMoney.onSubmit.Clear( );
            InputMoney.onSubmit.Add( new EventDelegate( OnInputBtnClicked ) );

            SelectTop.Init( _tradeList );
            // Only the Self list gets the cell-click callback, so only the player's own cells open
            // item selection.
            SelfList.TurnOn( _curSelfTranInfo, OnItemCellClicked );
            TraderList.TurnOn( _curTraderTranInfo, null );
            SetEvent( true );
            // Registering TurnOff with UIStateRecorder lets it close this window; TurnOff removes
            // the record again.
            UIStateRecorder.Instance.Add( new UIStateRecord( this.name, this.TurnOff ) );
            Singleton<UserInputManager>.Instance.UIEvent.UIVisiable((int)UIVisiableType.Start, false, "[UITranCenterController.TurnOn]");
            BackgroundTweenController.PlayTweeners( true );
            TweenController.PlayTweeners( true );
        }
        /// <summary>
        /// Unsubscribing comes before the tween, so no server event can arrive after state is
        /// released in OnTurnOffFinished.
        /// </summary>
        public void TurnOff( )
        {
            SetEvent( false );
            BackgroundTweenController.PlayTweeners( false );
            TweenController.SetOnFinishedEvent( OnTurnOffFinished );
            TweenController.PlayTweeners( false );

            ItemDataUtility.ReleaseAllItemInfo( );
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnBaseItemListDestroy( );
            Singleton<UserInputManager>.Instance.UIEvent.UIVisiable( (int)UIVisiableType.Start, true, "[UITranCenterController.TurnOff]" );
            UIStateRecorder.Instance.Remove( this.name );
            UIStateRecorder.Instance.TurnOffAllOpenedUI( );
        }
        /// <summary>
        /// Adds or removes all seven mediator handlers together; TurnOn and TurnOff must stay
        /// paired, or a handler would stay subscribed to a destroyed controller.
        /// </summary>
        private void SetEvent( bool value )
        {
            if( value )
            {
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnReceiveTradeMoneyRPC += OnTransactionMoneyUpdate;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnSelectItemFinished += OnSelectItemFinished;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnReceiveTradeUpdateRPC += OnTransactionItemUpdate;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnReceiveTradeCancelRPC += OnTransactionCancel;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnReceiveTraderSubmit += OnTransactionSubmit;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnReceiveTraderConfirm += OnTransactionConfirm;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnReceiveTradeConfirmResultRPC += OnTransactionConfirmResult;
            }
            else
            {
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnSelectItemFinished -= OnSelectItemFinished;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnReceiveTradeMoneyRPC -= OnTransactionMoneyUpdate;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnReceiveTradeUpdateRPC -= OnTransactionItemUpdate;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnReceiveTradeCancelRPC -= OnTransactionCancel;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnReceiveTraderSubmit -= OnTransactionSubmit;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnReceiveTraderConfirm -= OnTransactionConfirm;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnReceiveTradeConfirmResultRPC -= OnTransactionConfirmResult;
            }
        }
    }
}
