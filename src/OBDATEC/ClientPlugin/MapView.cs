using System.Collections.Generic;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
using Zenlebex.Framework.Logging;
using Zenlebex.Framework.SyncEntityFramework;

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// The client's view of the map the player is in: the server creates, updates, calls and
    /// removes its entities (by EntityType) through ServerPeer's sync events.
    /// </summary>
    public class MapView : SyncViewBase<ServerPeer>
    {
        /// <summary>
        /// Client calls on the map entity (ViewInfo).
        /// </summary>
        public enum RPCCode : byte
        {
            Setup = MapInfoRPC.QuestChecked,
        }

        /// <summary>
        /// What a Setup call reports, its first argument.
        /// </summary>
        public enum SetupMask : byte
        {
            LastQuestComponentStart = 1,
            DramaSkip = 2,
            ArriveFirstTargetSite = 4,
        }

        public MapView()
            : base((int)OBDATEC.Protocol.ViewType.Game)
        {
        }

        /// <summary>
        /// The map entity of the current map.
        /// </summary>
        public SyncEntityBase<ServerPeer> ViewInfo { get; private set; }

        /// <summary>
        /// The player of this client, once the server has named it (PlayerInfoRPC.AssurePlayerEntity).
        /// </summary>
        public PlayerInfo MainPlayer { get; internal set; }

        public void Update()
        {
            UpdateTree();
        }

        /// <summary>
        /// Drops every entity (leaving a map or the server).
        /// </summary>
        public void Clear()
        {
            DestroyAllEntities();
            ViewInfo = null;
            MainPlayer = null;
        }

        protected override void OnPeerAttached(ServerPeer peer)
        {
        }

        protected override void OnPeerDetached(ServerPeer peer)
        {
            Clear();
        }

        /// <summary>
        /// The client creates no entities of its own; the server does.
        /// </summary>
        protected override SyncEntityBase<ServerPeer> OnCreateEntityFromView(int entityID, byte entityType, object state)
        {
            return null;
        }

        protected override SyncEntityBase<ServerPeer> OnCreateEntityFromPeer(ServerPeer peer, int entityID, byte entityType, Dictionary<byte, object> serializedProps)
        {
            switch ((EntityType)entityType)
            {
                case EntityType.MapInfo:
                    return ViewInfo = new MapViewInfo(entityID, entityType, serializedProps);
                case EntityType.PlayerInfo:
                    return new PlayerInfo(entityID, entityType, serializedProps);
                case EntityType.MobInfo:
                    return new MobInfo(entityID, entityType, serializedProps);
                case EntityType.FieldInfo:
                    return new FieldInfo(entityID, entityType, serializedProps);
                case EntityType.ActorInfo:
                    // The actor is its source entity's (SrcEntityID) body; the source is made first.
                    ActorInfo actor = new ActorInfo(entityID, entityType, serializedProps);
                    object src;
                    if (EntityTable.TryGetValue(actor.SrcEntityID, out src) && src is ICharacterBase)
                    {
                        ((ICharacterBase)src).SetActorInfo(new Dictionary<int, ActorInfo> { { (int)EntityType.ActorInfo, actor } });
                        // Another player (another role than the own) is spawned once its body
                        // is there; the own player when the server names it (AssurePlayerEntity),
                        // which comes before the others.
                        PlayerInfo player = src as PlayerInfo;
                        if (player != null && MainPlayer != null && player.PlayerName != MainPlayer.PlayerName)
                        {
                            SpawnerManager.Instance.CreatePlayer(player);
                        }
                    }
                    if (src is MobInfo)
                    {
                        SpawnerManager.Instance.CreateMob((MobInfo)src);
                    }
                    return actor;
                default:
                    CommonLogger.Warn("[MapView.OnCreateEntityFromPeer] no client class for " + (EntityType)entityType + " " + entityID);
                    return null;
            }
        }
    }
}
