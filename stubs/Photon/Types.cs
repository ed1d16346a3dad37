// Stand-in for the Photon client library (ExitGames.Client.Photon): the message types, codes and
// listener interface the game's peer code uses.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public enum ConnectionProtocol : byte
    {
        Udp = 0,
        Tcp = 1,
    }

    public enum PeerStateValue : byte
    {
        Disconnected = 0,
        Connecting = 1,
        /// <summary>
        /// The library also has Disconnecting and InitializingApplication; this stub's peer goes
        /// straight from Connecting to Connected, and from Connected to Disconnected.
        /// </summary>
        Connected = 3,
    }

    public enum StatusCode
    {
        ExceptionOnConnect = 1023,
        Connect = 1024,
        Disconnect = 1025,
        EncryptionEstablished = 1048,
    }

    public enum DebugLevel : byte
    {
        OFF = 0,
        ERROR = 1,
        WARNING = 2,
        INFO = 3,
        ALL = 5,
    }

    public interface IPhotonPeerListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnEvent(EventData eventData);
        void OnOperationResponse(OperationResponse operationResponse);
        void OnStatusChanged(StatusCode statusCode);
    }

    public class OperationRequest
    {
        public byte OperationCode;
        public Dictionary<byte, object> Parameters;
    }

    public class OperationResponse
    {
        public byte OperationCode;
        public short ReturnCode;
        public string DebugMessage;
        public Dictionary<byte, object> Parameters;
    }

    public class EventData
    {
        public byte Code;
        public Dictionary<byte, object> Parameters;
    }

    /// <summary>
    /// Photon's own hashtable type, keyed and valued by object.
    /// </summary>
    public class Hashtable : Dictionary<object, object>
    {
    }

    public delegate byte[] SerializeMethod(object customObject);

    public delegate object DeserializeMethod(byte[] serializedCustomObject);
}
