/*
 * Sets up a Photon client peer whose sync operation and event codes are fixed once per type. It
 * also lets callers attach handlers for debug messages, status changes and events, and it sends
 * custom operations. The base class calls the three overridden On* methods, and each forwards its
 * data to the matching delegate. MapService adds and removes those delegates through the
 * Add/Remove pairs and sends through this peer's Peer.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Zenlebex.Framework.PhotonClientUtility;
using Zenlebex.Framework.Logging;
using Zenlebex.Framework.ProtocolContract;
using OBDATEC.Protocol;

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// Routes Photon peer callbacks to one handler per kind. The handler may be left unset.
    /// </summary>
    public class ServerPeer : SyncPhotonPeerBase<ServerPeer>
    {
        /// <summary>
        /// Only the transport varies between instances; the other base arguments are the same for
        /// every peer.
        /// </summary>
        public ServerPeer(ConnectionProtocol protocol)
            : base(protocol, true, 0, true)
        {
        }

        // Should be called at least once before creating an instance of SyncPhotonPeer
        static ServerPeer()
        {
            // The sync operation and event codes (0 to 6); both sides must use the same mapping.
            SetSendCode((byte)OpCode.SyncCreateEntity, (byte)OpCode.SyncCreateEntities, (byte)OpCode.SyncUpdateEntity,
                        (byte)OpCode.SyncUpdateEntities, (byte)OpCode.SyncEntityRPC, (byte)OpCode.SyncRemoveEntity,
                        (byte)OpCode.SyncRemoveEntities);

            // The event codes follow the same order as the operation codes above: create, create
            // many, update, update many, RPC, remove, remove many.
            SetReceiveCode((byte)EventCode.SyncCreateEntity, (byte)EventCode.SyncCreateEntities, (byte)EventCode.SyncUpdateEntity,
                           (byte)EventCode.SyncUpdateEntities, (byte)EventCode.SyncEntityRPC, (byte)EventCode.SyncRemoveEntity,
                           (byte)EventCode.SyncRemoveEntities);
        }

        // All callbacks shouldn't be null.
        public void AddPeerDebugReturnEvent(System.Action<DebugLevel, string> action)
        {
            // Delegates combine with +=, so adding the same action twice makes it run twice per
            // callback, and each Remove takes off one copy.
            _peerDebugReturnEvent += action;
        }

        public void AddPeerStatusChangedEvent(System.Action<StatusCode> action)
        {
            // PeerStatusChangedEvent is a public field, so code can also assign it directly and
            // replace every handler added here.
            PeerStatusChangedEvent += action;
        }

        public void AddPeerReturnEvent(System.Action<EventData> action)
        {
            PeerReturnEvent += action;
        }

        public void RemovePeerDebugReturnEvent(System.Action<DebugLevel, string> action)
        {
            // Removing an action that was never added leaves the handlers unchanged.
            _peerDebugReturnEvent -= action;
        }

        public void RemovePeerStatusChangedEvent(System.Action<StatusCode> action)
        {
            PeerStatusChangedEvent -= action;
        }

        public void RemovePeerReturnEvent(System.Action<EventData> action)
        {
            PeerReturnEvent -= action;
        }

        public bool SendPeerOperationRequest(byte customOpCode, Dictionary<byte, object> customOpParameters,
                                             bool sendReliable)
        {
            // Returns OpCustom's own result, and any exception it throws reaches the caller.
            return Peer.OpCustom(customOpCode, customOpParameters, sendReliable);
        }

        public bool SendPeerOperationRequest(byte customOpCode, Dictionary<byte, object> customOpParameters,
                                             bool sendReliable, byte channelId)
        {
            return Peer.OpCustom(customOpCode, customOpParameters, sendReliable, channelId);
        }

        public bool SendPeerOperationRequest(OperationRequest operationRequest, bool sendReliable, byte channelId, bool encrypt)
        {
            return Peer.OpCustom(operationRequest, sendReliable, channelId, encrypt);
        }

        public bool SendPeerOperationRequest(byte customOpCode, Dictionary<byte, object> customOpParameters,
                                             bool sendReliable, byte channelId, bool encrypt)
        {
            // Unlike the other overloads, this one swallows any exception from OpCustom and
            // reports it as false.
            try
            {
                return Peer.OpCustom(customOpCode, customOpParameters, sendReliable, channelId, encrypt);
            }
            catch
            {
                return false;
            }
        }

        protected override void OnPeerDebugReturn(DebugLevel level, string message)
        {
            // The message is logged even when no debug handler is set.
            CommonLogger.Debug("[ServerPeer.OnPeerDebugReturn] " + message);
            if (_peerDebugReturnEvent != null)
            {
                _peerDebugReturnEvent(level, message);
            }
        }

        protected override void OnPeerStatusChanged(StatusCode statusCode)
        {
            // With no handler set, the status change is dropped.
            if (PeerStatusChangedEvent != null)
            {
                // MapService.Init adds its status handler here. Its encryption setup and
                // disconnect callbacks depend on this forward.
                PeerStatusChangedEvent(statusCode);
            }
        }

        protected override void OnPeerEvent(EventData eventData)
        {
            if (PeerReturnEvent != null)
            {
                // Handlers added through MapService.AddPeerReturnEvent receive every server event
                // from here. With none set, the event is dropped.
                PeerReturnEvent(eventData);
            }
        }

        /// <summary>
        /// Unlike the two public fields, this handler can only change through
        /// AddPeerDebugReturnEvent and RemovePeerDebugReturnEvent.
        /// </summary>
        private System.Action<DebugLevel, string> _peerDebugReturnEvent;

        public System.Action<StatusCode> PeerStatusChangedEvent;

        public System.Action<EventData> PeerReturnEvent;
    }
}
