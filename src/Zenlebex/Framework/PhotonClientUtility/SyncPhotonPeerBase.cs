/*
 * Base for a Photon client peer that exchanges entity create, update, RPC and remove messages with
 * registered views. An incoming event whose code matches one of the seven receive codes is turned
 * into the matching sync contract. The contract's ViewType routes it to a view attached with
 * AttachView, and every event then also reaches OnPeerEvent. The SendSync methods go the other
 * way: they pack their arguments into a contract and send it with OpCustom, using the reliability,
 * channel and encryption fixed at construction.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

using Zenlebex.Framework.Logging;
using Zenlebex.Framework.ProtocolContract;
using Zenlebex.Framework.SyncEntityFramework;
using Zenlebex.Framework.SyncEntityFramework.ProtocolContract;

namespace Zenlebex.Framework.PhotonClientUtility
{
    /// <summary>
    /// 同步对等体-基类
    /// </summary>
    public abstract class SyncPhotonPeerBase<TPeer> : IPhotonPeerListener, ISyncPeer<TPeer>
        where TPeer : class
    {
        /// <summary>
        /// Maps a ViewType to its view. Values are stored as Object and cast to
        /// ISyncView&lt;TPeer&gt; on lookup, so anything put here directly, bypassing AttachView,
        /// must be of that type or event dispatch throws InvalidCastException.
        /// </summary>
        public Dictionary<Int32, Object> ViewTable { get; set; }

        public PhotonPeer Peer { get; private set; }
        public Boolean SyncSendReliable { get; private set; }
        public Byte SyncChannelID { get; private set; }
        public Boolean SyncEncrypt { get; private set; }

        private TPeer _syncPeerInstance;
        /// <summary>
        /// Holds the view found by the most recent successful lookup in ConvertAndGetView.
        /// </summary>
        private ISyncView<TPeer> _lastView;  // cached

        /// <summary>
        /// TPeer must be a type this object itself is, because the same instance is handed to every
        /// view callback as the peer. Otherwise the constructor throws, after the PhotonPeer has
        /// already been created with this object as its listener.
        /// </summary>
        public SyncPhotonPeerBase(ConnectionProtocol protocol, Boolean syncSendReliable, Byte syncChannelID, Boolean syncEncrypt)
        {
            this.SyncSendReliable = syncSendReliable;
            this.SyncChannelID = syncChannelID;
            this.SyncEncrypt = syncEncrypt;

            this.Peer = new PhotonPeer(this, protocol);

            this._syncPeerInstance = (Object)this as TPeer;
            this._lastView = null;
            this.ViewTable = new Dictionary<Int32, Object>();

            if (this._syncPeerInstance == null) 
            {
                throw new Exception("wrong instance type!");
            }
        }

        #region 事件编码

        /// <summary>
        /// These codes are static fields of a generic class, so each closed
        /// SyncPhotonPeerBase&lt;TPeer&gt; has its own set, shared by all its instances. The send
        /// and receive sets both default to 0x00 through 0x06 in the same order.
        /// </summary>
        static Byte _sendCreateEntityCode = 0x00;
        static Byte _sendCreateEntitiesCode = 0x01;
        static Byte _sendUpdateEntityCode = 0x02;
        static Byte _sendUpdateEntitiesCode = 0x03;
        static Byte _sendEntityRPCCode = 0x04;
        static Byte _sendRemoveEntityCode = 0x05;
        static Byte _sendRemoveEntitiesCode = 0x06;

        static Byte _receiveCreateEntityCode = 0x00;
        static Byte _receiveCreateEntitiesCode = 0x01;
        static Byte _receiveUpdateEntityCode = 0x02;
        static Byte _receiveUpdateEntitiesCode = 0x03;
        static Byte _receiveEntityRPCCode = 0x04;
        static Byte _receiveRemoveEntityCode = 0x05;
        static Byte _receiveRemoveEntitiesCode = 0x06;

        /// <summary>
        /// Replaces the operation codes used by the SendSync methods for all peers of this TPeer,
        /// including ones already constructed. Later sends use the new values.
        /// </summary>
        protected static void SetSendCode(Byte createEntityCode,
                                          Byte createEntitiesCode,
                                          Byte updateEntityCode,
                                          Byte updateEntitiesCode,
                                          Byte entityRPCCode,
                                          Byte removeEntityCode,
                                          Byte removeEntitiesCode)
        {
            SyncPhotonPeerBase<TPeer>._sendCreateEntityCode = createEntityCode;
            SyncPhotonPeerBase<TPeer>._sendCreateEntitiesCode = createEntitiesCode;
            SyncPhotonPeerBase<TPeer>._sendUpdateEntityCode = updateEntityCode;
            SyncPhotonPeerBase<TPeer>._sendUpdateEntitiesCode = updateEntitiesCode;
            SyncPhotonPeerBase<TPeer>._sendEntityRPCCode = entityRPCCode;
            SyncPhotonPeerBase<TPeer>._sendRemoveEntityCode = removeEntityCode;
            SyncPhotonPeerBase<TPeer>._sendRemoveEntitiesCode = removeEntitiesCode;
        }

        /// <summary>
        /// Replaces the event codes OnEvent matches against, for all instances of this TPeer.
        /// OnEvent tests them in the order create, creates, update, updates, RPC, remove, removes,
        /// so if two are given the same value only the first of those ever fires.
        /// </summary>
        protected static void SetReceiveCode(Byte createEntityCode,
                                             Byte createEntitiesCode,
                                             Byte updateEntityCode,
                                             Byte updateEntitiesCode,
                                             Byte entityRPCCode,
                                             Byte removeEntityCode,
                                             Byte removeEntitiesCode)
        {
            SyncPhotonPeerBase<TPeer>._receiveCreateEntityCode = createEntityCode;
            SyncPhotonPeerBase<TPeer>._receiveCreateEntitiesCode = createEntitiesCode;
            SyncPhotonPeerBase<TPeer>._receiveUpdateEntityCode = updateEntityCode;
            SyncPhotonPeerBase<TPeer>._receiveUpdateEntitiesCode = updateEntitiesCode;
            SyncPhotonPeerBase<TPeer>._receiveEntityRPCCode = entityRPCCode;
            SyncPhotonPeerBase<TPeer>._receiveRemoveEntityCode = removeEntityCode;
            SyncPhotonPeerBase<TPeer>._receiveRemoveEntitiesCode = removeEntitiesCode;
        }

        /// <summary>
        /// 转换成协议对象并获取对应视图。
        /// </summary>
        /// <typeparam name="TContract">协议类型</typeparam>
        /// <param name="eventData">事件数据</param>
        /// <param name="contract">协议对象输出</param>
        /// <param name="view">视图对象输出</param>
        /// <returns>成功返回true，否则返回false。</returns>
        Boolean ConvertAndGetView<TContract>(EventData eventData, out TContract contract, out ISyncView<TPeer> view)
            where TContract : ProtocolContractBase, ISyncContract, new()
        {
            // view is cleared first so that every false return leaves it null. contract is
            // assigned on every path after this, even when it is invalid.
            view = null;

            // The one-argument ToContract validates, so IsValid below reflects
            // TryValidateParameters. An invalid contract is logged with its ErrorMessage, and the
            // event never reaches a view.
            contract = eventData.ToContract<TContract>();
            if (!contract.IsValid)
            {
                CommonLogger.Warn(
                    "[SyncPeerBase<" + typeof(TPeer).Name + ">." +
                    "ConvertAndGetView<" + typeof(TContract).Name + ">] " +
                    contract.ErrorMessage);
                return false;
            }

            Int32 viewType = contract.ViewType;
            // Only the most recently used view is cached, keyed by its ViewType, so events that
            // alternate between view types fall back to a dictionary lookup each time. DetachView
            // clears this cache, so a detached view no longer receives events.
            if (this._lastView == null || this._lastView.ViewType != viewType)
            {
                Object value;
                // An unknown ViewType only logs a warning and returns false. _lastView is left as
                // it was, so the next event for the cached type still hits the cache.
                if (!this.ViewTable.TryGetValue(viewType, out value))
                {
                    CommonLogger.Warn(
                        "[SyncPeerBase<" + typeof(TPeer).Name + ">." +
                        "ConvertAndGetView<" + typeof(TContract).Name + ">] " +
                        "View not found! contract=" + contract.ToString());
                    return false;
                }

                this._lastView = (ISyncView<TPeer>)value;
            }

            view = this._lastView;
            return true;
        }

        /// <summary>
        /// Codes matching none of the receive codes skip view dispatch entirely. Sync events that
        /// fail conversion or view lookup are dropped apart from the log. OnPeerEvent runs
        /// afterwards in all these cases, after any view callback.
        /// </summary>
        public void OnEvent(EventData eventData)
        {
            Byte code = eventData.Code;

            ISyncView<TPeer> view;

            if (code == SyncPhotonPeerBase<TPeer>._receiveCreateEntityCode)
            {
                SyncCreateEntityContract contract;
                if (this.ConvertAndGetView<SyncCreateEntityContract>(eventData, out contract, out view))
                {
                    // The casts on the contract fields throw InvalidCastException if the value has
                    // another runtime type, which ends OnEvent before OnPeerEvent. A null value
                    // passes through as null.
                    view.PeerCreateEntity(_syncPeerInstance, 
                                          contract.EntityID, 
                                          contract.EntityType, 
                                          (Dictionary<Byte, Object>)contract.Properties);
                }
            }
            else if (code == SyncPhotonPeerBase<TPeer>._receiveCreateEntitiesCode)
            {
                SyncCreateEntitiesContract contract;
                if (this.ConvertAndGetView<SyncCreateEntitiesContract>(eventData, out contract, out view))
                {
                    view.PeerCreateEntities(_syncPeerInstance,
                                            contract.EntityIDArray,
                                            contract.EntityTypeArray,
                                            (Dictionary<Byte, Object>[])contract.PropertiesArray);
                }
            }
            else if (code == SyncPhotonPeerBase<TPeer>._receiveUpdateEntityCode)
            {
                SyncUpdateEntityContract contract;
                if (this.ConvertAndGetView<SyncUpdateEntityContract>(eventData, out contract, out view))
                {
                    view.PeerUpdateEntity(_syncPeerInstance,
                                          contract.EntityID,
                                          (Dictionary<Byte, Object>)contract.Properties);
                }
            }
            else if (code == SyncPhotonPeerBase<TPeer>._receiveUpdateEntitiesCode)
            {
                SyncUpdateEntitiesContract contract;
                if (this.ConvertAndGetView<SyncUpdateEntitiesContract>(eventData, out contract, out view))
                {
                    view.PeerUpdateEntities(_syncPeerInstance,
                                            contract.EntityIDArray,
                                            (Dictionary<Byte, Object>[])contract.PropertiesArray);
                }
            }
            else if (code == SyncPhotonPeerBase<TPeer>._receiveEntityRPCCode)
            {
                SyncEntityRPCContract contract;
                if (this.ConvertAndGetView<SyncEntityRPCContract>(eventData, out contract, out view))
                {
                    view.PeerEntityRPC(_syncPeerInstance,
                                          contract.EntityID,
                                          contract.FunctionID,
                                          (Object[])contract.FunctionParameters);
                }
            }
            else if (code == SyncPhotonPeerBase<TPeer>._receiveRemoveEntityCode)
            {
                SyncRemoveEntityContract contract;
                if (this.ConvertAndGetView<SyncRemoveEntityContract>(eventData, out contract, out view))
                {
                    view.PeerRemoveEntity(_syncPeerInstance,
                                          contract.EntityID);
                }
            }
            else if (code == SyncPhotonPeerBase<TPeer>._receiveRemoveEntitiesCode)
            {
                SyncRemoveEntitiesContract contract;
                if (this.ConvertAndGetView<SyncRemoveEntitiesContract>(eventData, out contract, out view))
                {
                    view.PeerRemoveEntities(_syncPeerInstance,
                                            contract.EntityIDArray);
                }
            }

            // Runs for sync events already handled above as well, so overrides that inspect event
            // codes must allow for the sync ones.
            this.OnPeerEvent(eventData);
        }

        /// <summary>
        /// Messages are discarded; unlike the other listener callbacks, this one has no virtual
        /// hook.
        /// </summary>
        public void OnMessage(Object messages)
        { }

        /// <summary>
        /// This and the following listener callbacks only forward to their protected virtual hooks,
        /// which are empty by default.
        /// </summary>
        public void OnOperationResponse(OperationResponse operationResponse)
        {
            this.OnPeerOperationResponse(operationResponse);
        }

        public void OnStatusChanged(StatusCode statusCode)
        {
            this.OnPeerStatusChanged(statusCode);
        }

        public void DebugReturn(DebugLevel level, String message)
        {
            this.OnPeerDebugReturn(level, message);
        }

        #endregion

        #region 用途扩展点

        /// <summary>
        /// 非同步化处理事件。
        /// </summary>
        protected virtual void OnPeerEvent(EventData eventData) { }

        /// <summary>
        /// 非同步化处理服务器操作响应。
        /// </summary>
        protected virtual void OnPeerOperationResponse(OperationResponse operationResponse) { }

        /// <summary>
        /// 非同步化处理网络连接状态。
        /// </summary>
        protected virtual void OnPeerStatusChanged(StatusCode statusCode) { }

        protected virtual void OnPeerDebugReturn(DebugLevel level, String message) { }

        #endregion

        #region 视图相关

        /// <summary>
        /// A null view throws. Registering a ViewType that is already present is silently ignored,
        /// so the first view stays and a replacement needs DetachView first.
        /// </summary>
        public void AttachView(Int32 viewType, ISyncView<TPeer> view)
        {
            if (view == null)
            { throw new Exception("View cannot be null!"); }

            if (this.ViewTable.ContainsKey(viewType))
            { return; }

            this.ViewTable.Add(viewType, view);
        }

        /// <summary>
        /// Removing an unknown ViewType has no effect on the table. The cache is cleared
        /// regardless, even if it held a different view type, which costs only one extra lookup on
        /// the next event.
        /// </summary>
        public void DetachView(Int32 viewType)
        {
            this.ViewTable.Remove(viewType);
            this._lastView = null;
        }
        #endregion

        #region 实现ISyncPeer

        /// <summary>
        /// Packs the arguments into a contract carrying the current send code, then converts it to
        /// an OperationRequest. OpCustom queues the request, and the request goes out when Photon
        /// sends queued commands during Service.
        /// </summary>
        public void SendSyncCreateEntity(Int32 viewType, TPeer[] peers, Int32 entityID, Byte type, Dictionary<Byte, Object> props)
        {
            SyncCreateEntityContract contract = new SyncCreateEntityContract(SyncPhotonPeerBase<TPeer>._sendCreateEntityCode);
            contract.ViewType = viewType;
            contract.EntityID = entityID;
            contract.EntityType = type;
            contract.Properties = props;

            this.Peer.OpCustom(contract.ConverToRequest(), this.SyncSendReliable, this.SyncChannelID, this.SyncEncrypt);
        }

        /// <summary>
        /// Same pattern as the single-entity send, with the arrays placed on the contract as given.
        /// </summary>
        public void SendSyncCreateEntities(Int32 viewType, TPeer[] peers, Int32[] entityIDArray, Byte[] typeArray, Dictionary<Byte, Object>[] propsArray)
        {
            SyncCreateEntitiesContract contract = new SyncCreateEntitiesContract(SyncPhotonPeerBase<TPeer>._sendCreateEntitiesCode);
            contract.ViewType = viewType;
            contract.EntityIDArray = entityIDArray;
            contract.EntityTypeArray = typeArray;
            contract.PropertiesArray = propsArray;

            this.Peer.OpCustom(contract.ConverToRequest(), this.SyncSendReliable, this.SyncChannelID, this.SyncEncrypt);
        }

        public void SendSyncUpdateEntity(Int32 viewType, TPeer[] peers, Int32 entityID, Dictionary<Byte, Object> props)
        {
            SyncUpdateEntityContract contract = new SyncUpdateEntityContract(SyncPhotonPeerBase<TPeer>._sendUpdateEntityCode);
            contract.ViewType = viewType;
            contract.EntityID = entityID;
            contract.Properties = props;

            this.Peer.OpCustom(contract.ConverToRequest(), this.SyncSendReliable, this.SyncChannelID, this.SyncEncrypt);
        }

        public void SendSyncUpdateEntities(Int32 viewType, TPeer[] peers, Int32[] entityIDArray, Dictionary<Byte, Object>[] propsArray)
        {
            SyncUpdateEntitiesContract contract = new SyncUpdateEntitiesContract(SyncPhotonPeerBase<TPeer>._sendUpdateEntitiesCode);
            contract.ViewType = viewType;
            contract.EntityIDArray = entityIDArray;
            contract.PropertiesArray = propsArray;

            this.Peer.OpCustom(contract.ConverToRequest(), this.SyncSendReliable, this.SyncChannelID, this.SyncEncrypt);
        }

        public void SendSyncEntityRPC(Int32 viewType, TPeer[] peers, Int32 entityID, Byte funcID, Object[] param)
        {
            SyncEntityRPCContract contract = new SyncEntityRPCContract(SyncPhotonPeerBase<TPeer>._sendEntityRPCCode);
            contract.ViewType = viewType;
            contract.EntityID = entityID;
            contract.FunctionID = funcID;
            contract.FunctionParameters = param;

            this.Peer.OpCustom(contract.ConverToRequest(), this.SyncSendReliable, this.SyncChannelID, this.SyncEncrypt);
        }

        public void SendSyncRemoveEntity(Int32 viewType, TPeer[] peers, Int32 entityID)
        {
            SyncRemoveEntityContract contract = new SyncRemoveEntityContract(SyncPhotonPeerBase<TPeer>._sendRemoveEntityCode);
            contract.ViewType = viewType;
            contract.EntityID = entityID;

            this.Peer.OpCustom(contract.ConverToRequest(), this.SyncSendReliable, this.SyncChannelID, this.SyncEncrypt);
        }

        public void SendSyncRemoveEntities(Int32 viewType, TPeer[] peers, Int32[] entityIDArray)
        {
            SyncRemoveEntitiesContract contract = new SyncRemoveEntitiesContract(SyncPhotonPeerBase<TPeer>._sendRemoveEntitiesCode);
            contract.ViewType = viewType;
            contract.EntityIDArray = entityIDArray;

            this.Peer.OpCustom(contract.ConverToRequest(), this.SyncSendReliable, this.SyncChannelID, this.SyncEncrypt);
        }

        #endregion

        #region 服务器相关

        /// <summary>
        /// Returns the result of PhotonPeer.Connect, which only reports whether the attempt could
        /// start. The outcome arrives later through OnStatusChanged and OnPeerStatusChanged, once
        /// Update has run.
        /// </summary>
        public Boolean Connect(String serverAddress, String applicationName)
        {
            return this.Peer.Connect(serverAddress, applicationName);
        }

        public void Disconnect()
        {
            this.Peer.Disconnect();
        }

        /// <summary>
        /// True only in the Connected state; connecting or disconnecting states read as false.
        /// </summary>
        public Boolean IsConnected
        {
            get { return this.Peer.PeerState == PeerStateValue.Connected; }
        }

        /// <summary>
        /// Must be called regularly. Service sends queued operations and delivers incoming events,
        /// responses and status changes, so OnEvent and the hooks run on the calling thread inside
        /// this call.
        /// </summary>
        public void Update()
        {
            this.Peer.Service();
        }

        #endregion

    }
}
