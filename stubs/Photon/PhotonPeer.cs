// Stand-in for the Photon client library (ExitGames.Client.Photon): the client peer. It talks to a
// server registered in-process (InProcessServer.Listen) under the address given to Connect.
// Outgoing requests reach the server and queued status changes, events and responses reach the
// listener, in order, when Service() is called.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class PhotonPeer
    {
        private IPhotonPeerListener _listener;
        private ServerConnection _connection;
        private bool _encrypted;
        private List<OperationRequest> _outgoing = new List<OperationRequest>();
        private List<Action> _incoming = new List<Action>();

        public PhotonPeer(IPhotonPeerListener listener, ConnectionProtocol protocolType)
        {
            _listener = listener;
            UsedProtocol = protocolType;
        }

        public ConnectionProtocol UsedProtocol { get; private set; }

        public PeerStateValue PeerState { get; private set; }

        public static bool RegisterType(Type customType, byte code, SerializeMethod serializeMethod, DeserializeMethod constructor)
        {
            return Wire.Register(customType, code, serializeMethod, constructor);
        }

        /// <summary>
        /// Starts connecting; the outcome comes as a status change from Service(): Connect, or
        /// ExceptionOnConnect then Disconnect when no server listens at the address.
        /// </summary>
        public bool Connect(string serverAddress, string applicationName)
        {
            if (PeerState != PeerStateValue.Disconnected)
            {
                return false;
            }

            PeerState = PeerStateValue.Connecting;
            _encrypted = false;
            InProcessServer server = InProcessServer.Find(serverAddress);
            if (server == null)
            {
                Enqueue(delegate
                {
                    PeerState = PeerStateValue.Disconnected;
                    _listener.OnStatusChanged(StatusCode.ExceptionOnConnect);
                    _listener.OnStatusChanged(StatusCode.Disconnect);
                });
                return true;
            }

            ServerConnection connection = new ServerConnection(this, server, applicationName);
            _connection = connection;
            Enqueue(delegate
            {
                if (_connection != connection)
                {
                    return;
                }
                PeerState = PeerStateValue.Connected;
                server.OnConnected(connection);
                _listener.OnStatusChanged(StatusCode.Connect);
            });
            return true;
        }

        public void Disconnect()
        {
            if (_connection == null)
            {
                return;
            }
            ServerConnection connection = _connection;
            _connection = null;
            _outgoing.Clear();
            PeerState = PeerStateValue.Disconnected;
            connection.Close();
            Enqueue(delegate { _listener.OnStatusChanged(StatusCode.Disconnect); });
        }

        public bool EstablishEncryption()
        {
            if (PeerState != PeerStateValue.Connected)
            {
                return false;
            }
            Enqueue(delegate
            {
                _encrypted = true;
                _listener.OnStatusChanged(StatusCode.EncryptionEstablished);
            });
            return true;
        }

        public bool OpCustom(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable)
        {
            return OpCustom(customOpCode, customOpParameters, sendReliable, 0, false);
        }

        public bool OpCustom(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable, byte channelId)
        {
            return OpCustom(customOpCode, customOpParameters, sendReliable, channelId, false);
        }

        public bool OpCustom(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable, byte channelId, bool encrypt)
        {
            OperationRequest request = new OperationRequest();
            request.OperationCode = customOpCode;
            request.Parameters = customOpParameters;
            return OpCustom(request, sendReliable, channelId, encrypt);
        }

        /// <summary>
        /// Queues the request for the server; false when not connected, or when encryption is
        /// asked for before it is established.
        /// </summary>
        public bool OpCustom(OperationRequest operationRequest, bool sendReliable, byte channelId, bool encrypt)
        {
            if (PeerState != PeerStateValue.Connected)
            {
                _listener.DebugReturn(DebugLevel.ERROR, "OpCustom " + operationRequest.OperationCode + " while not connected");
                return false;
            }
            if (encrypt && !_encrypted)
            {
                _listener.DebugReturn(DebugLevel.ERROR, "OpCustom " + operationRequest.OperationCode + " encrypted before encryption is established");
                return false;
            }

            OperationRequest copy = new OperationRequest();
            copy.OperationCode = operationRequest.OperationCode;
            copy.Parameters = Wire.CopyParameters(operationRequest.Parameters);
            _outgoing.Add(copy);
            return true;
        }

        /// <summary>
        /// Sends the queued requests to the server, then hands the listener everything that was
        /// queued for it, in order.
        /// </summary>
        public void Service()
        {
            if (_connection != null && PeerState == PeerStateValue.Connected)
            {
                List<OperationRequest> outgoing = new List<OperationRequest>(_outgoing);
                _outgoing.Clear();
                foreach (OperationRequest request in outgoing)
                {
                    _connection.Server.OnOperationRequest(_connection, request);
                }
            }

            // What came in before this call, one at a time: a listener that throws leaves the rest
            // queued for the next call, as the library's dispatch does.
            int count = _incoming.Count;
            for (int i = 0; i < count && _incoming.Count > 0; i++)
            {
                Action action = _incoming[0];
                _incoming.RemoveAt(0);
                action();
            }
        }

        internal void Receive(ServerConnection connection, EventData eventData)
        {
            Enqueue(delegate
            {
                if (_connection == connection)
                {
                    _listener.OnEvent(eventData);
                }
            });
        }

        internal void Receive(ServerConnection connection, OperationResponse response)
        {
            Enqueue(delegate
            {
                if (_connection == connection)
                {
                    _listener.OnOperationResponse(response);
                }
            });
        }

        internal void ClosedByServer(ServerConnection connection)
        {
            Enqueue(delegate
            {
                if (_connection == connection)
                {
                    _connection = null;
                    _outgoing.Clear();
                    PeerState = PeerStateValue.Disconnected;
                    _listener.OnStatusChanged(StatusCode.Disconnect);
                }
            });
        }

        private void Enqueue(Action action)
        {
            _incoming.Add(action);
        }
    }
}
