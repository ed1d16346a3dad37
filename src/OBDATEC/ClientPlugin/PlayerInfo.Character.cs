using System;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// The player as an ICharacterBase, as MobInfo is one: position, movement, buffs and the skill
    /// and effect events come from its ActorInfo (the entity the server sends with the player's
    /// EntityID as SrcEntityID, given by SetActorInfo); combat values from its CombatData.
    /// </summary>
    public partial class PlayerInfo : ICharacterBase
    {
        static readonly string[] AttrTypeList = new[] { "BASIC", "BUFF" };
        CombatData _combatInfo;
        ActorInfo _actorInfo;
        Action _setupEvent;
        Action _removedEvent;
        Action<string> _gmMessageEvent;
        Action<int> _skillAvatarEvent;
        Action<int> _removeBuffEvent;
        BuffFactory.BuffTextDelegate _buffTextEvent;

        /// <summary>
        /// The party the player is in; null while in none.
        /// </summary>
        public global::Protocol.TeamData TeamData;

        /// <summary>
        /// Called when TeamData changes (the team page sets it).
        /// </summary>
        public Action UpdateTeamCallback = () => { };

        /// <summary>
        /// Whether the player is on a battle map (a quest or PVP), not in the town.
        /// </summary>
        public bool IsBattle
        {
            get { return Zenlebex.Framework.Singleton<Zenlebex.Framework.SceneManager>.Instance.IsBattleMap(); }
        }

        /// <summary>
        /// Where a bouncing skill still has to fly to, first target first.
        /// </summary>
        public List<Vector3> Characters = new List<Vector3>();
        public bool IsParabola;
        public int BounceWay;

        public float PlayerHairColorR { get { return _syncPlayerHairColorR; } }
        public float PlayerHairColorG { get { return _syncPlayerHairColorG; } }
        public float PlayerHairColorB { get { return _syncPlayerHairColorB; } }

        /// <summary>
        /// The weapon the player goes back to when an awakened weapon is taken off.
        /// </summary>
        public int AwakeWeapon { get { return _syncPlayerWeapon; } }

        CombatData Combat
        {
            get
            {
                if (_combatInfo == null)
                    _combatInfo = new CombatData(AttrTypeList, new string[0], this);
                return _combatInfo;
            }
        }

        public ActorInfo ActorInfo { get { return _actorInfo; } }
        public int ActorInfoID { get { return _actorInfo == null ? int.MinValue : _actorInfo.EntityID; } }
        public Vector3 Position { get { return _actorInfo == null ? Vector3.zero : _actorInfo.Position; } }
        public Vector3 FaceTo { get { return _actorInfo == null ? Vector3.zero : _actorInfo.FaceTo; } }
        public Vector3 TargetPosition { get { return _actorInfo == null ? Vector3.zero : _actorInfo.TargetPosition; } }
        public Dictionary<int, BuffInfo> BuffContainer { get { return _actorInfo == null ? null : _actorInfo.BuffContainer; } }
        public CombatData CombatInfo { get { return Combat; } }
        public float MoveSpeed { get { return _actorInfo == null ? float.MinValue : _actorInfo.MoveSpeed; } }
        public byte MoveType { get { return _actorInfo == null ? (byte)0 : _actorInfo.MoveType; } }

        public void AddSkillStateChangeEvent(Action<int, int, byte> action) { _actorInfo.AddSkillStateChangeEvent(action); }
        public void RemoveSkillStateChangeEvent(Action<int, int, byte> action) { _actorInfo.RemoveSkillStateChangeEvent(action); }
        public void AddEmotionEvent(Action<string> action) { _actorInfo.AddEmotionEvent(action); }
        public void RemoveEmotionEvent(Action<string> action) { _actorInfo.RemoveEmotionEvent(action); }
        public void AddWeaponStateEvent(Action<int> action) { _actorInfo.AddWeaponStateEvent(action); }
        public void RemoveWeaponStateEvent(Action<int> action) { _actorInfo.RemoveWeaponStateEvent(action); }
        public void AddUseFXEvent(Action<string> action) { _actorInfo.AddUseFXEvent(action); }
        public void RemoveUseFXEvent(Action<string> action) { _actorInfo.RemoveUseFXEvent(action); }
        public void AddDataChangeEvent(CombatData.CombatDelegate combat) { Combat.AddCombatEvent(combat); }
        public void RemoveDataChangeEvent(CombatData.CombatDelegate combat) { Combat.RemoveCombatEvent(combat); }
        public void AddReceiveGMMessageEvent(Action<string> action) { _gmMessageEvent += action; }
        public void RemoveReceiveGMMessageEvent(Action<string> action) { _gmMessageEvent -= action; }
        public void AddSetupEvent(Action action) { _setupEvent += action; }
        public void RemoveSetupEvent(Action action) { _setupEvent -= action; }
        public void AddRemovedEvent(Action action) { _removedEvent += action; }
        public void RemoveRemovedEvent(Action action) { _removedEvent -= action; }
        public void AddRemovedEvent(Dictionary<int, ICharacterBase> table, ICharacterBase info) { _removedEvent += () => table.Remove(info.EntityID); }
        public void AddBuffFloatingTextEvent(BuffFactory.BuffTextDelegate action) { _buffTextEvent += action; }
        public void RemoveBuffFloatingTextEvent(BuffFactory.BuffTextDelegate action) { _buffTextEvent -= action; }
        public void AddSkillAvatar(Action<int> action) { _skillAvatarEvent += action; }
        public void RemoveSkillAvatar(Action<int> action) { _skillAvatarEvent -= action; }
        public void AddRemoveBuff(Action<int> action) { _removeBuffEvent += action; }
        public void RemoveRemoveBuff(Action<int> action) { _removeBuffEvent -= action; }

        public void OnBuffRemove(int buffID)
        {
            if (_removeBuffEvent != null)
                _removeBuffEvent(buffID);
        }

        /// <summary>
        /// Takes the player's actor (the ActorInfo entry), links it back to this player and fires
        /// the setup event.
        /// </summary>
        public void SetActorInfo(Dictionary<int, ActorInfo> actorInfoTable)
        {
            _actorInfo = actorInfoTable[(int)OBDATEC.Protocol.EntityType.ActorInfo];
            _actorInfo.SrcEntity = this;
            Setup();
        }

        public void Setup()
        {
            if (_setupEvent != null)
                _setupEvent();
        }

        public void Release(bool isClearActorInfo)
        {
            RemovePropertyChangeHandler();
            if (_actorInfo != null)
            {
                _actorInfo.ReleaseHandlers();
                _actorInfo.RemovePropertyChangeHandler();
            }
            if (isClearActorInfo)
                _actorInfo = null;
        }

        public void OnRemovedEvent()
        {
            if (_removedEvent != null)
                _removedEvent();
        }

        /// <summary>
        /// The server removed the player (it left the map, or the map was left): the view no longer
        /// has it as its own, and its listeners, the spawned component among them, are told.
        /// </summary>
        protected override void OnDestroyed()
        {
            if (SyncView != null && SyncView.MainPlayer == this)
            {
                SyncView.MainPlayer = null;
            }
            OnRemovedEvent();
        }

        public void AddActorInfoPropertyChangeHandler(byte property, Action<byte, object> handler) { _actorInfo.AddPropertyChangeHandler(property, handler); }
        public void UpdateCombatInfo(CombatAttr combatInfo) { Combat.UpdateCombatInfo(combatInfo); }

        public void ChangeAction(int actionID)
        {
            if (_actorInfo != null)
                _actorInfo.ChangeAction(EntityID, actionID);
        }

        public void UseFX(string fxid)
        {
            if (_actorInfo != null)
                _actorInfo.UseFX(fxid);
        }

        public void SetBuffFloatingText(BuffMainData data)
        {
            if (_buffTextEvent != null)
                _buffTextEvent(data);
        }

        public void SetForceUpdatePosition(Action<Vector3> action) { _actorInfo.SetForceUpdatePosition(action); }
        public void ShowSkillRange(Action<Vector3, SkillRangeInfo, Vector3, byte> action) { _actorInfo.ShowSkillRange(action); }

        /// <summary>
        /// Asks the server to take the weapon out or put it away (WeaponState).
        /// </summary>
        public void SendRPCChangeWeaponState(int weaponState)
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.ChangeWeaponState, weaponState);
        }

        void ICharacterBase.AddPropertyChangeHandler(byte property, Action<byte, object> handler) { AddPropertyChangeHandler(property, handler); }
        int ICharacterBase.EntityID { get { return EntityID; } }
    }
}
