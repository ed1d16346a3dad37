/*
 * Binds a scene object to a field entity. Init subscribes to the entity's setup and removed
 * events. On setup the object is placed on the NavMesh, skill-state handling is wired and the
 * entity's effect is started. On removal a looping effect is stopped and SpawnerManager is asked
 * to destroy the field. ReleaseInfo undoes the subscriptions and releases the entity, and
 * OnDespawned calls it and then removes this component.
 */
using Zenlebex.Framework;
using UnityEngine;
using OBDATEC.ClientPlugin;
using System;
using System.Collections.Generic;
using Zenlebex.Framework.Logging;


namespace OBDATEC
{
    public class FieldInfoComponent : MonoBehaviour
    {
        ICharacterBase _info;

        /// <summary>
        /// 技能状态变化事件处理方法Dictionary
        /// Key Dictionary的key是CastState,即技能状态
        /// Value value是处理该技能状态的方法
        /// </summary>
        Dictionary<byte, Action<int, int>> _castSkillHandlerDic;

        // 篝火特效控制类
        EffectController _effect;

        public virtual void Init(ICharacterBase info)
        {
            _info = info;

            _info.AddRemovedEvent(OnRemovedEvent);
            _info.AddSetupEvent(OnSetupEvent);
        }

        /// <summary>
        /// Unsubscribes before Release(false), so the entity's events no longer reach this
        /// component; with no entity bound it only clears the field.
        /// </summary>
        public virtual void ReleaseInfo()
        {
            if (_info != null)
            {
                _info.RemoveRemovedEvent(OnRemovedEvent);
                _info.RemoveSetupEvent(OnSetupEvent);
                _info.Release(false);
            }

            _info = null;
        }

        protected virtual void OnSpawned()
        {
        }

        protected virtual void OnDespawned()
        {
            ReleaseInfo();

            Destroy(this);
        }

        private void OnRemovedEvent()
        {
            FieldInfo fieldInfo = _info as FieldInfo;
            
            // 篝火停止篝火特效
            if (_effect != null && _effect.Loop)
            {
                // Only a looping effect is stopped here; a non-looping one is left to finish.
                EffectManager.StopEffect(_effect);
            }
            
            //销毁怪物
            Zenlebex.Framework.Singleton<SpawnerManager>.Instance.DestroyField(fieldInfo);
        }

        private void OnSetupEvent()
        {
            FieldInfo fieldInfo = _info as FieldInfo;

            NavMeshHit hit = new NavMeshHit();
            // Samples the nearest NavMesh point within 5 units over all areas (mask −1); only its
            // height is used, and the entity's x and z are kept.
            NavMesh.SamplePosition(fieldInfo.Position, out hit, 5, -1);

            if (hit.hit)
            {
                Vector3 pos = fieldInfo.Position;
                pos.y = hit.position.y;
                transform.position = pos;
            }
            else
            {
                Debug.LogError("[FieldInfoComponent.OnSetupEvent]: Not hit NavMesh. SceneID = " +
                                       Singleton<SceneManager>.Instance.CurrentSceneName);
            }

            //添加技能监听
            InitSkillHandler();

            // An EffectString of "0" starts no effect.
            if (fieldInfo.EffectString != "0")
            {
                // 篝火替换特效
                _effect = EffectManager.StartEffect(this.gameObject, fieldInfo.EffectString, 1f, false);
            }
        }

        #region 处理技能状态变化事件

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for a state not registered in
        /// InitSkillHandler, so only those six states reach a handler.
        /// </summary>
        private void OnSkillStateChangeHandler(int targetID, int skillID, byte castState)
        {
            if (_castSkillHandlerDic[castState] != null)
            {
                _castSkillHandlerDic[castState](targetID, skillID);
            }
        }

        /// <summary>
        /// Runs on every setup event; the table is cleared before it is refilled because
        /// Dictionary.Add throws on a duplicate key.
        /// </summary>
        private void InitSkillHandler()
        {
            _info.AddSkillStateChangeEvent(OnSkillStateChangeHandler);

            if (_castSkillHandlerDic == null)
            {
                _castSkillHandlerDic = new Dictionary<byte, Action<int, int>>();
            }
            else
            {
                _castSkillHandlerDic.Clear();
            }

            // The start, launch and hit states route to PlayerEffect with the skill ID.
            _castSkillHandlerDic.Add((byte) OBDATEC.Protocol.EntityBase.SkillRPCType.StartCasting, StartCasting);
            _castSkillHandlerDic.Add((byte) OBDATEC.Protocol.EntityBase.SkillRPCType.StartChanneling, StartChanneling);
            _castSkillHandlerDic.Add((byte) OBDATEC.Protocol.EntityBase.SkillRPCType.StartLaunching, StartLaunching);
            _castSkillHandlerDic.Add((byte) OBDATEC.Protocol.EntityBase.SkillRPCType.StopCasting, StopCasting);
            _castSkillHandlerDic.Add((byte) OBDATEC.Protocol.EntityBase.SkillRPCType.StopChanneling, StopChanneling);
            _castSkillHandlerDic.Add((byte) OBDATEC.Protocol.EntityBase.SkillRPCType.MakeHitEffect, MakeHitEffect);
        }

        /// <summary>
        /// 引导技能引导状态处理方法
        /// </summary>
        private void StartCasting(int targetID, int skillID)
        {
            // 开始技能特效
            PlayerEffect(skillID);
        }

        /// <summary>
        /// 吟唱技能开始吟唱状态处理方法
        /// </summary>
        private void StartChanneling(int targetID, int skillID)
        {
            // 开始技能特效
            PlayerEffect(skillID);
        }

        /// <summary>
        /// 非引导技能开始吟唱状态处理方法
        /// </summary>
        private void StartLaunching(int targetID, int skillID)
        {
            // 播放技能特效
            PlayerEffect(skillID);
        }

        /// <summary>
        /// 技能停止吟唱状态处理方法
        /// </summary>
        private void StopCasting(int targetID, int skillID)
        {
        }

        /// <summary>
        /// 技能停止吟唱状态处理方法
        /// </summary>
        private void StopChanneling(int targetID, int skillID)
        {
        }

        /// <summary>
        /// 技能播放效果
        /// </summary>
        private void MakeHitEffect(int targetID, int skillID)
        {
            // 播放技能特效
            PlayerEffect(skillID);
        }

        #endregion

        /// <summary>
        /// 播放技能特效，用于处理技能通知
        /// </summary>
        private void PlayerEffect(int skillID)
        {
        }
    }
}
