/*
 * Declares a mob's synced identity: its mob ID, its level and the position of the actor it aims
 * at, each held in a protected field tagged with its prop byte ID. Derived classes implement the
 * public accessors, and the constructor forwards the ID, type and serialized props to the base.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Framework.SyncEntityFramework;

namespace OBDATEC.Protocol.EntityBase
{
    /// <summary>
    /// The synced mob (MobInfoProp); its position and combat live on its ActorInfo.
    /// </summary>
    public abstract class MobInfoBase<TPeer, TView> : SyncEntityBase<MobInfoBase<TPeer, TView>, TPeer, TView>
        where TPeer : class, ISyncPeer<TPeer>
        where TView : SyncViewBase<TPeer>
    {
        [EntityProp(ID = (byte)MobInfoProp.MobID)]
        protected int _syncMobID;
        [EntityProp(ID = (byte)MobInfoProp.MobLV)]
        protected int _syncMobLV;
        /// <summary>
        /// A Vector3 position, not the ID of the aimed-at entity.
        /// </summary>
        [EntityProp(ID = (byte)MobInfoProp.AimActorPosition)]
        protected Vector3 _syncAimActorPosition;

        protected MobInfoBase(int entityID, byte entityType, Dictionary<byte, object> serializedProps)
            : base(entityID, entityType, serializedProps)
        {
        }

        public abstract int MobID { get; set; }
        public abstract int MobLV { get; set; }
        public abstract Vector3 AimActorPosition { get; set; }
    }
}
