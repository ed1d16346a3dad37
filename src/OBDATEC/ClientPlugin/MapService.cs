/*
 * Wraps a Photon ServerPeer and a MapView as one server service. The constructor picks TCP or UDP
 * from config and registers serializers for Vector3 and DateTime. Init attaches the view to the
 * peer and subscribes the status handler, and Update services the peer and then the view. Connect
 * stores a handler for the result of the attempt. When the Connect status arrives, the handler
 * asks for encryption, and the connected listeners fire only once EncryptionEstablished arrives.
 * On the Disconnect status, the pending handlers are told of the failure and reset to no-ops
 * before the disconnected listeners run.
 */
using System;
using ExitGames.Client.Photon;
using Common;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Framework.ProtocolContract;
using Zenlebex.Framework.SyncEntityFramework;
using UnityEngine;
using OBDATEC.Protocol;
using System.Net.Sockets;
using OBDATEC;
using OBDATEC.Protocol.EntityBase;

namespace OBDATEC.ClientPlugin
{
    public sealed class MapService : IServerServices
    {
        public MapService()
        {
            // Any value other than exactly "TCP", including null, selects UDP.
            ConnectionProtocol connectionTyepe;
            if (ConfigManager.ConnectionType == "TCP")
                connectionTyepe = ConnectionProtocol.Tcp;
            else
                connectionTyepe = ConnectionProtocol.Udp;

            _peer = new ServerPeer(connectionTyepe);
            _view = new MapView();

            // PhotonPeer.RegisterType is static, so these serializers apply to every peer in the
            // process. The type codes must match what the other end expects.
            PhotonPeer.RegisterType(typeof(Vector3), (byte) CustomTypeCode.Vector3, CustomTypeSerializer.SerializeVector3, CustomTypeSerializer.DeserializeVector3);
            PhotonPeer.RegisterType(typeof(DateTime), (byte) CustomTypeCode.DateTime, CustomTypeSerializer.SerializeDateTime, CustomTypeSerializer.DeserializeDateTime);
        }

        public ServerPeer Peer
        {
            get { return _peer; }
        }

        // All callbacks shouldn't be null.
        public void AddConnectedEvent(System.Action action)
        {
            // These are multicast delegates. Adding the same action twice makes it run twice, and
            // each Remove call takes away one occurrence.
            _connectedCallback += action;
        }

        public void AddDisconnectedEvent(System.Action action)
        {
            _disconnectedCallback += action;
        }

        public void AddDebugReturnEvent(System.Action<DebugLevel, string> action)
        {
            // Forwarded to the peer; this service keeps no copy of the action.
            _peer.AddPeerDebugReturnEvent(action);
        }

        public void AddStatusChangedEvent(System.Action<StatusCode> action)
        {
            _peer.AddPeerStatusChangedEvent(action);
        }

        public void AddPeerReturnEvent(System.Action<EventData> action)
        {
            _peer.AddPeerReturnEvent(action);
        }

        public void RemoveConnectedEvent(System.Action action)
        {
            _connectedCallback -= action;
        }

        public void RemoveDisconnectedEvent(System.Action action)
        {
            _disconnectedCallback -= action;
        }

        public void RemoveDebugReturnEvent(System.Action<DebugLevel, string> action)
        {
            _peer.RemovePeerDebugReturnEvent(action);
        }

        public void RemoveStatusChangedEvent(System.Action<StatusCode> action)
        {
            _peer.RemovePeerStatusChangedEvent(action);
        }

        public void RemovePeerReturnEvent(System.Action<EventData> action)
        {
            _peer.RemovePeerReturnEvent(action);
        }

        public bool IsConnected()
        {
            return _peer.IsConnected;
        }

        // It may fail to connect. Send a fail response.
        public void Connect(string address, string applicationName, System.Action<bool> handler)
        {
            // Ignore handler if it's null.
            if (handler != null)
            {
                // Only the latest handler is kept; it replaces any earlier one.
                _connectionStateChangeCallback = handler;
            }
            else
            {
                _connectionStateChangeCallback = delegate { };
            }
            if (!_peer.Connect(address, applicationName))
            {
                // When the peer refuses to start connecting, the handler is called with false
                // straight away.
                _connectionStateChangeCallback(false);
            }
        }

        // disconnectCallback can be null.
        public void Disconnect(System.Action disconnectCallback)
        {
            _peer.Disconnect();
            // Ignore disconnectCallback if it's null.
            if (disconnectCallback != null)
            {
                // The callback is stored after the disconnect has been requested. It runs in
                // _disconnectProcess when the Disconnect status is handled.
                _disconnectCallback = disconnectCallback;
            }
            else
            {
                _disconnectCallback = delegate { };
            }
        }

        public void OnApplicationQuit()
        {
            if (_peer.IsConnected)
            {
                _peer.Disconnect();
            }
            // Servicing the peer and view twice after disconnecting gives queued work a chance to
            // be processed before the application quits.
            Update();
            Update();
        }

        public void Init()
        {
            _view.AttachPeer(_peer);
            // Default way to process protocol
            AddStatusChangedEvent(OnStatusChangedEventHandler);
        }

        public void Update()
        {
            _peer.Update();
            _view.Update();
        }

        public MapView View
        {
            get { return _view; }
        }

        private void _disconnectProcess()
        {
            // Each pending handler runs once and is then replaced with a no-op, so a later
            // Disconnect status does not report to it again.
            _connectionStateChangeCallback(false);
            _connectionStateChangeCallback = delegate { };
            _disconnectCallback();
            _disconnectCallback = delegate { };
            // The two listener fields start as null rather than empty delegates, so they need this
            // check.
            if (_disconnectedCallback != null)
            {
                _disconnectedCallback();
            }
        }

        private void OnStatusChangedEventHandler(StatusCode statusCode)
        {
            switch (statusCode)
            {
                case StatusCode.Connect:
                    // Connection success is reported only after the EncryptionEstablished status.
                    // If encryption cannot start, nothing more happens here, and the connected
                    // listeners are not called for this connection.
                    bool canEstablishEncryption = _peer.Peer.EstablishEncryption();
                    if (canEstablishEncryption == false)
                    {
                        /* encryption can't be used by default, which means:
                         * PayloadEncryptionSecret was not provided on server side
                         * networkSimulation was enabled (that disables Diffie-Hellman key exchange)
                         * photon1.2 compatibility was enabled (that disables Diffie-Hellman key exchange too)
                         */
                    }
                    break;
                case StatusCode.EncryptionEstablished:
                    if (_connectedCallback != null)
                    {
                        _connectedCallback();
                    }
                    break;
                case StatusCode.Disconnect:
                    _disconnectProcess();
                    break;
            }
        }
        
        // This action is notified when the connection state is about to change.
        private System.Action<bool> _connectionStateChangeCallback = delegate { };
        // This action is notified after the connection state is changed.
        private System.Action _disconnectCallback = delegate { };

        private ServerPeer _peer;
        private MapView _view;

        /// <summary>
        /// These stay null until the first Add and become null again when the last listener is
        /// removed.
        /// </summary>
        private System.Action _connectedCallback;
        private System.Action _disconnectedCallback;
    }
}
