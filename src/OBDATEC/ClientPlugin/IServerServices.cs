/*
 * Wraps a server peer behind paired Add and Remove registrations for connected, disconnected,
 * debug, status-change and peer-event callbacks. Connect reports its outcome through a callback
 * taking a bool, and Disconnect through a parameterless callback. IsConnected, Init, Update and
 * OnApplicationQuit form the remaining lifecycle surface, while Peer and View expose the
 * underlying ServerPeer and MapView.
 */
using ExitGames.Client.Photon;
using Zenlebex.Framework.SyncEntityFramework;
using System;
using OBDATEC.Common;

namespace OBDATEC.ClientPlugin
{
    public interface IServerServices
    {
        #region ServerPeerのファンク処理Wrapper

        void AddConnectedEvent(Action action);
        void AddDisconnectedEvent(Action action);
        void AddDebugReturnEvent(Action<DebugLevel, string> action);
        void AddStatusChangedEvent(Action<StatusCode> action);
        void AddPeerReturnEvent(Action<EventData> action);

        void RemoveConnectedEvent(Action action);
        void RemoveDisconnectedEvent(Action action);
        void RemoveDebugReturnEvent(Action<DebugLevel, string> action);
        void RemoveStatusChangedEvent(Action<StatusCode> action);
        void RemovePeerReturnEvent(Action<EventData> action);
        bool IsConnected();
        void Connect(string address, string applicationName, Action<bool> connectResultHandler);
        void Disconnect(Action disconnectCallback);
        void Init();
        void Update();
        void OnApplicationQuit();

        ServerPeer Peer { get; }
        MapView View { get; }

        #endregion
    }
}
