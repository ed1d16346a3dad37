/*
 * Declares the synced map entity: a field tagged as the MapGroupId property, an empty method
 * registered as the client's call to the server, and three abstract methods registered under
 * server call IDs, which each subclass implements.
 */
using System.Collections.Generic;
using Zenlebex.Framework.SyncEntityFramework;

namespace OBDATEC.Protocol.EntityBase
{
    /// <summary>
    /// The synced map (MapInfoProp) and the server's calls on it (MapInfoRPC).
    /// </summary>
    public abstract class MapInfoBase<TPeer, TView> : SyncEntityBase<MapInfoBase<TPeer, TView>, TPeer, TView>
        where TPeer : class, ISyncPeer<TPeer>
        where TView : SyncViewBase<TPeer>
    {
        /// <summary>
        /// The EntityProp attribute ties this field to the MapInfoProp.MapGroupId ID; subclasses
        /// expose it through the abstract MapGroupId property.
        /// </summary>
        [EntityProp(ID = (byte)MapInfoProp.MapGroupId)]
        protected int _syncMapGroupId;

        protected MapInfoBase(int entityID, byte entityType, Dictionary<byte, object> serializedProps)
            : base(entityID, entityType, serializedProps)
        {
        }

        public abstract int MapGroupId { get; set; }

        /// <summary>
        /// The client's report on the map's quest (MapView.RPCCode.Setup, its SetupMask and JSON).
        /// </summary>
        [EntityRPC(ID = (byte)MapInfoRPC.QuestChecked)]
        protected void RPC_ToServer_QuestChecked(byte setupMask, string jsonData)
        {
        }

        /// <summary>
        /// Subclasses handle these server calls; each is registered under its own MapInfoRPC ID.
        /// </summary>
        [EntityRPC(ID = (byte)MapInfoRPC.TeleportTo)]
        public abstract void RPC_FromServer_TeleportTo(int mapGroupId, int mapId, int mapIndex);
        [EntityRPC(ID = (byte)MapInfoRPC.QuestEvent)]
        public abstract void RPC_FromServer_QuestEvent(byte eventType, string jsonData);
        [EntityRPC(ID = (byte)MapInfoRPC.TearDownMsg)]
        public abstract void RPC_FromServer_TearDownMessage(long delayTearDownTime);
    }
}
