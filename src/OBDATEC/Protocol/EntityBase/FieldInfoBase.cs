/*
 * Declares a synced field effect whose whole state is one string prop, tagged with its byte ID;
 * derived classes implement EffectString over it, and the constructor passes the entity's ID, type
 * and serialized props to the base.
 */
using System.Collections.Generic;
using Zenlebex.Framework.SyncEntityFramework;

namespace OBDATEC.Protocol.EntityBase
{
    /// <summary>
    /// The synced field effect (FieldInfoProp).
    /// </summary>
    public abstract class FieldInfoBase<TPeer, TView> : SyncEntityBase<FieldInfoBase<TPeer, TView>, TPeer, TView>
        where TPeer : class, ISyncPeer<TPeer>
        where TView : SyncViewBase<TPeer>
    {
        [EntityProp(ID = (byte)FieldInfoProp.EffectString)]
        protected string _syncEffectString;

        protected FieldInfoBase(int entityID, byte entityType, Dictionary<byte, object> serializedProps)
            : base(entityID, entityType, serializedProps)
        {
        }

        public abstract string EffectString { get; set; }
    }
}
