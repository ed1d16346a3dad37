/*
 * Declares the sending and receiving sides of entity synchronisation. An ISyncPeer holds
 * ISyncViews attached by integer view type. It sends create, update, remote-call and remove
 * messages for a view to an array of target peers. An ISyncView reports the same events together
 * with the peer they came from. Batch forms take one array per field in place of single values,
 * and the delegates describe per-property compare and convert hooks.
 */
using System.Collections.Generic;

namespace Zenlebex.Framework.SyncEntityFramework
{
	public enum EntityFilterMode : byte
	{
		NoFilter = 0,
		UseWhiteList = 1,
		UseBlackList = 2,
	}

    public interface ISyncPeer<TPeer> where TPeer : class
    {
        /// <summary>
        /// The view type is passed separately from the view's own ViewType property, and the
        /// interface does not require the two to match.
        /// </summary>
        void AttachView(int viewType, ISyncView<TPeer> view);
        void DetachView(int viewType);

        void SendSyncCreateEntity(int viewType, TPeer[] peers, int entityID, byte type, Dictionary<byte, object> props);
        void SendSyncCreateEntities(int viewType, TPeer[] peers, int[] entityIDArray, byte[] typeArray, Dictionary<byte, object>[] propsArray);
        void SendSyncUpdateEntity(int viewType, TPeer[] peers, int entityID, Dictionary<byte, object> props);
        void SendSyncUpdateEntities(int viewType, TPeer[] peers, int[] entityIDArray, Dictionary<byte, object>[] propsArray);
        void SendSyncEntityRPC(int viewType, TPeer[] peers, int entityID, byte funcID, object[] param);
        void SendSyncRemoveEntity(int viewType, TPeer[] peers, int entityID);
        void SendSyncRemoveEntities(int viewType, TPeer[] peers, int[] entityIDArray);
    }

    public interface ISyncView<TPeer> where TPeer : class
    {
        int ViewType { get; }

        void PeerCreateEntity(TPeer peer, int entityID, byte type, Dictionary<byte, object> props);
        void PeerCreateEntities(TPeer peer, int[] entityIDArray, byte[] typeArray, Dictionary<byte, object>[] propsArray);
        void PeerUpdateEntity(TPeer peer, int entityID, Dictionary<byte, object> props);
        void PeerUpdateEntities(TPeer peer, int[] entityIDArray, Dictionary<byte, object>[] propsArray);
        void PeerEntityRPC(TPeer peer, int entityID, byte funcID, object[] param);
        void PeerRemoveEntity(TPeer peer, int entityID);
        void PeerRemoveEntities(TPeer peer, int[] entityIDArray);
    }

    /// <summary>
    /// Takes two property values and a delta object and returns a bool; the meaning of the delta is
    /// left to the implementation.
    /// </summary>
    public delegate bool SyncPropComparer(object value1, object value2, object delta);
    public delegate object SyncPropSerializer(object source);
    public delegate object SyncPropDeserializer(object source);
}
