/*
 * Client-side view of a mob entity that answers ICharacterBase mostly by forwarding to a bound
 * ActorInfo and a CombatData built in the constructor. SetActorInfo binds the actor from a table,
 * sets the actor's back-reference, and raises the setup listeners. Before binding, the position,
 * buff, id and movement properties return fallback values. The actor-forwarding Add/Remove methods
 * and a few others use _actorInfo without a null check, so they must follow SetActorInfo. Several
 * interface events are accepted and ignored, and Release detaches handlers and can also drop the
 * actor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;

namespace OBDATEC.ClientPlugin
{
	public class MobInfo : MobInfoBase<ServerPeer, MapView>, ICharacterBase
    {
        /// <summary>
        /// Set by OnDestroyed; nothing in this class clears it.
        /// </summary>
        public bool DestroyedFlag;

        /// <summary>
        /// Shared attribute type names passed to every mob's CombatData; the attribute list is
        /// empty.
        /// </summary>
        protected static string[] attrTYPELIST = new[]{"BASIC", "BUFF"}; 
        protected static string[] attrLIST = new string[0];
        protected CombatData _combatInfo;
        ActorInfo _actorInfo = null;

        /// <summary>
        /// Multicast listeners combined with += in AddSkillAvatar and -= in RemoveSkillAvatar.
        /// </summary>
        protected Action<int> _skillAvatarEvent;
        Action _setupEvent;
        Action _removedEvent;
        BuffFactory.BuffTextDelegate _buffTextEvent;

        public MobInfo(int entityID, byte entityType, Dictionary<byte, object> serializedProps)
			: base(entityID, entityType, serializedProps)
		{
            _combatInfo = new CombatData(attrTYPELIST, attrLIST, this);
		}
		public ActorInfo ActorInfo { get { return _actorInfo; } }

		#region net event sync
		public override int MobID
		{
			get { return _syncMobID; }
			set { _syncMobID = value; }
		}
		public override int MobLV
		{
			get { return _syncMobLV; }
			set { _syncMobLV = value; }
		}

		public override Vector3 AimActorPosition
		{
			get { return _syncAimActorPosition; }
			set { _syncAimActorPosition = value; }
		}

        public string ModelID
        {
            get
            {
                // Looks up MobMainData by the synced MobID and returns its ModelId as a string.
                return BaseData<int, MobMainData>.Data[MobID].ModelId.ToString();
            }
        }

        public Vector3 Position 
        { 
            get
            {
                // Returns the zero vector while no actor is bound; FaceTo and TargetPosition
                // follow the same rule.
                var result = Vector3.zero;
                if(ActorInfo != null)
                    result = ActorInfo.Position;
                return result;
            }
        }

        public Vector3 FaceTo 
        { 
            get
            {
                var result = Vector3.zero;
                if(ActorInfo != null)
                    result = ActorInfo.FaceTo;
                return result;
            }
        }

        public Vector3 TargetPosition 
        { 
            get
            {
                var result = Vector3.zero;
                if(ActorInfo != null)
                    result = ActorInfo.TargetPosition;
                return result;
            }
        }

        public CombatData CombatInfo { get { return _combatInfo; }}

        public Dictionary<int, BuffInfo> BuffContainer    
        { 
            get 
            {
                // Null while unbound, so callers must check before iterating.
                return ActorInfo == null ? null : ActorInfo.BuffContainer;
            }
        }

        public int ActorInfoID
        { 
            get
            {
                // int.MinValue marks that no actor is bound.
                return ActorInfo == null ? int.MinValue : ActorInfo.EntityID;
            }
        }

        /// <summary>
        /// Always 0 for mobs.
        /// </summary>
        public int DeadFlag { get { return 0; } }
        public byte MoveType { get { return ActorInfo == null ? (byte)0 : ActorInfo.MoveType; } }
        /// <summary>
        /// float.MinValue when unbound; MoveType falls back to 0.
        /// </summary>
        public float MoveSpeed { get { return ActorInfo == null ? float.MinValue : ActorInfo.MoveSpeed; } }

        public void AddSkillStateChangeEvent(Action<int, int, byte> action)
        {
            // No null check, so this throws if called before SetActorInfo; the other
            // actor-forwarding Add/Remove methods behave the same.
            _actorInfo.AddSkillStateChangeEvent(action);
        }

        public void AddUseFXEvent(Action<string> action)
        {
            _actorInfo.AddUseFXEvent(action);
        }

        public void AddDataChangeEvent(CombatData.CombatDelegate action)
        {
            _combatInfo.AddCombatEvent(action);
        }

        public void AddReceiveGMMessageEvent(Action<string> action)
        {
            //empty
        }

        public void AddSetupEvent(Action action)
        {
            _setupEvent += action;
        }

        public void AddRemovedEvent(Action action)
        {
            _removedEvent += action;
        }
        
        public void AddRemovedEvent(Dictionary<int, ICharacterBase> table, ICharacterBase info)
        {
            // When OnRemovedEvent fires, removes info from the given table by its EntityID; the
            // lambda keeps both references alive until then.
            _removedEvent += () => table.Remove(info.EntityID);
        }

        public void AddBuffFloatingTextEvent(BuffFactory.BuffTextDelegate action)
        {
            _buffTextEvent += action;
        }

        public void AddSkillAvatar(Action<int> action)
        {
            _skillAvatarEvent += action;
        }

        public void RemoveSkillStateChangeEvent(Action<int, int, byte> action)
        {
            _actorInfo.RemoveSkillStateChangeEvent(action);
        }

        public void RemoveUseFXEvent(Action<string> action)
        {
            _actorInfo.RemoveUseFXEvent(action);
        }

        public void RemoveDataChangeEvent(CombatData.CombatDelegate action)
        {
            _combatInfo.RemoveCombatEvent(action);
        }

        public void RemoveReceiveGMMessageEvent(Action<string> action)
        {
            //empty
        }

        public void RemoveSetupEvent(Action action)
        {
            _setupEvent -= action;
        }

        public void RemoveRemovedEvent(Action action)
        {
            _removedEvent -= action;
        }

        public void RemoveBuffFloatingTextEvent(BuffFactory.BuffTextDelegate action)
        {
            _buffTextEvent -= action;
        }

        public void AddWeaponStateEvent(Action<int> action)
        {
            //empty
        }

        public void RemoveWeaponStateEvent(Action<int> action)
        {
            //empty
        }

        public void AddEmotionEvent(Action<string> action)
        {
            //empty
        }

        public void RemoveEmotionEvent(Action<string> action)
        {
            //empty
        }

        public void RemoveCombatEvent(CombatData.CombatDelegate action)
        {
            _combatInfo.RemoveCombatEvent(action);
        }

        public void RemoveSkillAvatar(Action<int> action)
        {
            _skillAvatarEvent -= action;
        }

        public void AddRemoveBuff(Action<int> action)
        {
            //empty
        }

        public void RemoveRemoveBuff(Action<int> action)
        {
            //empty
        }

        public void OnBuffRemove(int buffID)
        {
            //empty
        }

        public void SetActorInfo(Dictionary<int, ActorInfo> actorInfoTable)
        {
            // The actor is always taken from key 3, so the table must contain it or the Dictionary
            // indexer throws; SrcEntity links the actor back to this mob.
            _actorInfo = actorInfoTable[3];
            _actorInfo.SrcEntity = this;
            if(_setupEvent != null)
                _setupEvent();
        }

        /// <summary>
        /// Raises the setup listeners again without rebinding the actor.
        /// </summary>
        public void Setup()
        {
            if(_setupEvent != null)
                _setupEvent();
        }

        /// <summary>
        /// Detaches this entity's property handlers and then the actor's; with isClearActorInfo
        /// false, the actor stays bound and still answers Position and the other properties.
        /// </summary>
        public void Release(bool isClearActorInfo)
        {
            RemovePropertyChangeHandler();
            if(_actorInfo != null)
            {
                _actorInfo.ReleaseHandlers();
                _actorInfo.RemovePropertyChangeHandler();
            }

            if(isClearActorInfo)
                _actorInfo = null;
        }

        public void AddActorInfoPropertyChangeHandler(byte property, Action<byte, object> handler)
        {
            _actorInfo.AddPropertyChangeHandler(property, handler);
        }

        public void UpdateCombatInfo(CombatAttr combatInfo)
        {
            _combatInfo.UpdateCombatInfo(combatInfo);
        }

        public void ChangeAction(int actionID)
        {
            // Passes this mob's EntityID along with the action id; it does nothing while unbound.
            if(_actorInfo != null)
                _actorInfo.ChangeAction(EntityID, actionID);
        }

        public void UseFX(string fxid)
        {
            if(_actorInfo != null)
                _actorInfo.UseFX(fxid);
        }

        public void SetBuffFloatingText(BuffMainData data)
        {
            if(_buffTextEvent != null)
                _buffTextEvent(data);
        }

        public void OnRemovedEvent()
        {
            if(_removedEvent != null)
                _removedEvent();
        }

        public void SetForceUpdatePosition(Action<Vector3> action)
        {
            _actorInfo.SetForceUpdatePosition(action);
        }

        public void ShowSkillRange(Action<Vector3, SkillRangeInfo, Vector3, byte> action)
        {
            _actorInfo.ShowSkillRange(action);
        }

        protected override void OnDestroyed()
        {
            // Only records destruction in DestroyedFlag.
            DestroyedFlag = true;
        }
        #endregion

        #region ICharacterBase

        void ICharacterBase.AddPropertyChangeHandler(byte property, Action<byte, object> handler)
        {
            // Explicit interface member forwarding to the inherited AddPropertyChangeHandler for
            // this entity, not for the actor.
            AddPropertyChangeHandler(property, handler);
        }

        int ICharacterBase.EntityID
        {
            get
            {
                return EntityID;
            }
        }

        #endregion
    }
}
