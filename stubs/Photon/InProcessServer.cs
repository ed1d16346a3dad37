// Stand-in for the Photon library's server side: an in-process server that PhotonPeer.Connect
// reaches by address, and the connection of one client to it. Used by the game-server stand-in
// and the tests.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public abstract class InProcessServer
    {
        private static Dictionary<string, InProcessServer> _servers = new Dictionary<string, InProcessServer>();

        /// <summary>
        /// Makes this server reachable at address (e.g. "127.0.0.1:5055").
        /// </summary>
        public static void Listen(string address, InProcessServer server)
        {
            lock (_servers)
            {
                _servers[address] = server;
            }
        }

        public static void Close(string address)
        {
            lock (_servers)
            {
                _servers.Remove(address);
            }
        }

        internal static InProcessServer Find(string address)
        {
            lock (_servers)
            {
                InProcessServer server;
                return address != null && _servers.TryGetValue(address, out server) ? server : null;
            }
        }

        public virtual void OnConnected(ServerConnection connection)
        {
        }

        public abstract void OnOperationRequest(ServerConnection connection, OperationRequest request);

        public virtual void OnDisconnected(ServerConnection connection)
        {
        }
    }

    public class ServerConnection
    {
        private PhotonPeer _client;

        internal ServerConnection(PhotonPeer client, InProcessServer server, string applicationName)
        {
            _client = client;
            Server = server;
            ApplicationName = applicationName;
            IsConnected = true;
        }

        public InProcessServer Server { get; private set; }

        public string ApplicationName { get; private set; }

        public bool IsConnected { get; private set; }

        public void SendEvent(EventData eventData)
        {
            if (!IsConnected)
            {
                return;
            }
            EventData copy = new EventData();
            copy.Code = eventData.Code;
            copy.Parameters = Wire.CopyParameters(eventData.Parameters);
            _client.Receive(this, copy);
        }

        public void SendOperationResponse(OperationResponse response)
        {
            if (!IsConnected)
            {
                return;
            }
            OperationResponse copy = new OperationResponse();
            copy.OperationCode = response.OperationCode;
            copy.ReturnCode = response.ReturnCode;
            copy.DebugMessage = response.DebugMessage;
            copy.Parameters = Wire.CopyParameters(response.Parameters);
            _client.Receive(this, copy);
        }

        /// <summary>
        /// Closes the connection from the server side; the client gets Disconnect.
        /// </summary>
        public void Disconnect()
        {
            if (!IsConnected)
            {
                return;
            }
            IsConnected = false;
            Server.OnDisconnected(this);
            _client.ClosedByServer(this);
        }

        internal void Close()
        {
            if (!IsConnected)
            {
                return;
            }
            IsConnected = false;
            Server.OnDisconnected(this);
        }
    }
}
