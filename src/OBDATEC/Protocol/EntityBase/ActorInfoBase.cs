/*
 * Declares an actor's synced state and the server's calls on it. Each protected field is tagged
 * with the byte ID of one prop, and each RPC_FromServer method with the byte ID of one server
 * call. Derived classes supply the public accessors over the fields and the handlers for the
 * calls. The constructor forwards the entity's ID, type and its serialized props, keyed by those
 * byte IDs, to the base, so the IDs here have to match the ones the server sends.
 */
using System;
using UnityEngine;
using Zenlebex.Framework.SyncEntityFramework;

namespace OBDATEC.Protocol.EntityBase
{
    /// <summary>
    /// The synced part of an actor (position, movement, targeting, buffs) with its props under
    /// ActorInfoProp and the server's calls under ActorInfoRPC.
    /// </summary>
    public abstract class ActorInfoBase<TPeer, TView> : SyncEntityBase<ActorInfoBase<TPeer, TView>, TPeer, TView>
        where TPeer : class, ISyncPeer<TPeer>
        where TView : SyncViewBase<TPeer>
    {
        [EntityProp(ID = (byte)ActorInfoProp.SrcEntityID)]
        protected int _syncSrcEntityID;
        [EntityProp(ID = (byte)ActorInfoProp.TargetPosition)]
        protected Vector3 _syncTargetPosition;
        [EntityProp(ID = (byte)ActorInfoProp.MoveType)]
        protected byte _syncMoveType;
        [EntityProp(ID = (byte)ActorInfoProp.MoveSpeed)]
        protected float _syncMoveSpeed;
        [EntityProp(ID = (byte)ActorInfoProp.FaceTo)]
        protected Vector3 _syncFaceTo;
        [EntityProp(ID = (byte)ActorInfoProp.AliveType)]
        protected byte _syncAliveType;
        [EntityProp(ID = (byte)ActorInfoProp.Position)]
        protected Vector3 _syncPosition;
        /// <summary>
        /// A point in time until which the actor can be targeted; RPC_FromServer_CanBetargetDuring
        /// carries a time span of its own as a double instead.
        /// </summary>
        [EntityProp(ID = (byte)ActorInfoProp.CanBetargetUntil)]
        protected DateTime _syncCanBetargetUntil;
        /// <summary>
        /// Tagged with the BuffEffectList prop ID, while the accessor over it is named
        /// BuffEffectListForReconnect.
        /// </summary>
        [EntityProp(ID = (byte)ActorInfoProp.BuffEffectList)]
        protected string _syncBuffEffectListForReconnect;

        protected ActorInfoBase(int entityID, byte entityType, System.Collections.Generic.Dictionary<byte, object> serializedProps)
            : base(entityID, entityType, serializedProps)
        {
        }

        public abstract int SrcEntityID { get; set; }
        public abstract Vector3 TargetPosition { get; set; }
        public abstract byte MoveType { get; set; }
        public abstract float MoveSpeed { get; set; }
        public abstract Vector3 FaceTo { get; set; }
        public abstract Vector3 Position { get; set; }
        public abstract DateTime CanBetargetUntil { get; set; }
        public abstract string BuffEffectListForReconnect { get; set; }

        /// <summary>
        /// Combat attributes arrive as one string, which the handler has to parse.
        /// </summary>
        [EntityRPC(ID = (byte)ActorInfoRPC.UpdateCombatInfo)]
        public abstract void RPC_FromServer_UpdateCombatInfo(string combatAttr);
        [EntityRPC(ID = (byte)ActorInfoRPC.Skill)]
        public abstract void RPC_FromServer_Skill(int targetID, int skillID, byte rpcType);
        [EntityRPC(ID = (byte)ActorInfoRPC.Buff)]
        public abstract void RPC_FromServer_Buff(byte buffType, int buffID, double remainTime);
        [EntityRPC(ID = (byte)ActorInfoRPC.SkillSpfTeleportEffect)]
        public abstract void RPC_FromServer_SkillSpfTeleportEffect(Vector3 toPosition, string effectName);
        /// <summary>
        /// A position the server imposes, as a call of its own, separate from the synced Position
        /// prop.
        /// </summary>
        [EntityRPC(ID = (byte)ActorInfoRPC.ForceUpdatePosition)]
        public abstract void RPC_FromServer_ForceUpdatePosition(Vector3 position);
        [EntityRPC(ID = (byte)ActorInfoRPC.Emotion)]
        public abstract void RPC_FromServer_Emotion(string talkstring);
        /// <summary>
        /// Skill, SkillRange and ChangeScaleAndSize each end with a byte rpcType, whose meaning is
        /// left to the handler.
        /// </summary>
        [EntityRPC(ID = (byte)ActorInfoRPC.SkillRange)]
        public abstract void RPC_FromServer_SkillRange(Vector3 faceTo, string skillRangeInfoString, Vector3 center, byte rpcType);
        [EntityRPC(ID = (byte)ActorInfoRPC.WeaponState)]
        public abstract void RPC_FromServer_ChangeWeaponState(int weaponState);
        [EntityRPC(ID = (byte)ActorInfoRPC.ScreenShake)]
        public abstract void RPC_FromServer_ScreenShake(int screenShakeID, float screenShakeDelay);
        /// <summary>
        /// ResetCD and ShowDodge take no arguments, so only their RPC IDs tell them apart.
        /// </summary>
        [EntityRPC(ID = (byte)ActorInfoRPC.ResetCD)]
        public abstract void RPC_FromServer_ResetCD();
        [EntityRPC(ID = (byte)ActorInfoRPC.ShowDodge)]
        public abstract void RPC_FromServer_ShowDodge();
        [EntityRPC(ID = (byte)ActorInfoRPC.LookAtTarget)]
        public abstract void RPC_FromServer_LookAtTarget(float timeToLookAtTarget);
        [EntityRPC(ID = (byte)ActorInfoRPC.CanBetargetDuring)]
        public abstract void RPC_FromServer_CanBetargetDuring(double during);
        [EntityRPC(ID = (byte)ActorInfoRPC.ChangeScaleAndSize)]
        public abstract void RPC_FromServer_ChangeScaleAndSize(float scale, float size, byte rpcType);
    }
}
