/*
 * Keeps client-side entity state for a networked game. ActorInfo receives server RPC calls and
 * turns each one into a delegate call, a call on the local main player's component, or a buff or
 * effect action, while storing synced movement and targeting values in base-class fields.
 * FieldInfo implements ICharacterBase by wrapping one ActorInfo, forwarding skill and effect
 * subscriptions to it and leaving most other event members empty. SetActorInfo must run before the
 * ActorInfo RPCs that go through SrcEntity, because it is what points the actor back at its
 * FieldInfo, and it then raises the setup event. CombatData keeps zero-initialized attribute
 * tables and, on each update, clamps final values at zero and reports each known key to its
 * subscribers.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Zenlebex.Framework.Logging;
using Zenlebex.Framework;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
using OBDATEC.Common;
using System.Reflection;

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// Client copy of one server actor. Its subscription fields come in two kinds: most are
    /// multicast and grow through Add methods and shrink through Remove methods, while
    /// _forceUpdatePositionEvent and _skillRangeEvent hold a single handler that each Set or Show
    /// call replaces.
    /// </summary>
    public class ActorInfo : ActorInfoBase<ServerPeer, MapView>
    {
        /// <summary>
        /// 强制更新位置事件
        /// ActorInfo基类专用，其他子类不允许覆盖
        /// </summary>
        System.Action<Vector3> _forceUpdatePositionEvent = null;

        /// <summary>
        /// 此事件请勿使用，由ChangeAction()统一调用
        /// </summary>
        System.Action<int, int, byte> _skillStateChangeEvent = null; // soruceid actionid, type: 0 cast 1 used 2 finish

        /// <summary>
        /// 服务端RPC消息通知表情事件
        /// </summary>
        System.Action<string> _emotionEvent = null;

        /// <summary>
        /// 特效事件
        /// </summary>
        System.Action<string> _useFXEvent = null;  // fxid

        /// <summary>
        /// 人物使用道具后改变武器状态通知人物
        /// </summary>
        System.Action<int> _weaponStateEvent = null;

        /// <summary>
        /// 删除事件
        /// </summary>
        System.Action _removedEvent = null;

        /// <summary>
        /// Buff容器
        /// </summary>
        Dictionary<int, BuffInfo> _buffConatiner = null;

       
        /// <summary>
        /// 显示技能范围事件
        /// </summary>
        System.Action<Vector3, SkillRangeInfo, Vector3, byte> _skillRangeEvent = null;//faceto skilllrange center type

        /// <summary>
        /// Starts with an empty buff map and CanBeTargetTime set to the current time. A check such
        /// as DateTime.Now &lt; CanBeTargetTime is therefore false until
        /// RPC_FromServer_CanBetargetDuring moves the deadline forward.
        /// </summary>
        public ActorInfo(int entityID, byte entityType, Dictionary<byte, object> serializedProps)
            : base(entityID, entityType, serializedProps)
        {
            _buffConatiner = new Dictionary<int, BuffInfo>();
            CanBeTargetTime = DateTime.Now;
        }

        /// <summary>
        /// Each synced override below reads and writes its _sync-prefixed backing field directly,
        /// with no checks or notifications in this class.
        /// </summary>
        public override int SrcEntityID
        {
            get
            {
                return _syncSrcEntityID;
            }
            set
            {
                _syncSrcEntityID = value;
            }
        }

        public override Vector3 TargetPosition
        {
            get
            {
                return _syncTargetPosition;
            }
            set
            {
                _syncTargetPosition = value;
            }
        }

        public override float MoveSpeed
        {
            get
            {
                return _syncMoveSpeed;
            }
            set
            {
                _syncMoveSpeed = value;
            }
        }

        public override byte MoveType
        {
            get
            {
                return _syncMoveType;
            }
            set
            {
                _syncMoveType = value;
            }
        }

        public override Vector3 FaceTo
        {
            get
            {
                return _syncFaceTo;
            }
            set
            {
                _syncFaceTo = value;
            }
        }

        public override Vector3 Position
        {
            get
            {
                return _syncPosition;
            }
            set
            {
                _syncPosition = value;
            }
        }

        public override System.DateTime CanBetargetUntil
        {
            get
            {
                return _syncCanBetargetUntil;
            }
            set
            {
                _syncCanBetargetUntil = value;
            }
        }

        /// <summary>
        /// Local deadline computed from DateTime.Now by RPC_FromServer_CanBetargetDuring; it is
        /// separate from the synced CanBetargetUntil value above.
        /// </summary>
        public DateTime CanBeTargetTime { get; private set; }

        /// <summary>
        /// 缩放
        /// </summary>
        public float Scale { get; set; }

        /// <summary>
        /// 碰撞框
        /// </summary>
        public float Size { get; set; }

        /// <summary>
        /// Returns the live dictionary, not a copy, so callers that add or remove entries change
        /// this actor's buff set.
        /// </summary>
        public Dictionary<int, BuffInfo> BuffContainer
        {
            get
            {
                return _buffConatiner;
            }
        }

        public override string BuffEffectListForReconnect
        {
            get
            {
                return _syncBuffEffectListForReconnect;
            }
            set
            {
                _syncBuffEffectListForReconnect = value;
            }
        }
        /// <summary>
        /// Owning character, assigned by FieldInfo.SetActorInfo. RPC_FromServer_UpdateCombatInfo
        /// and RPC_FromServer_ChangeScaleAndSize dereference it without a null check, so it must be
        /// set before those messages arrive.
        /// </summary>
        public ICharacterBase SrcEntity { get; set; }
        /// <summary>
        /// The Add and Remove pairs combine delegates with += and -=; removing a handler that was
        /// never added leaves the invocation list unchanged.
        /// </summary>
        public void AddSkillStateChangeEvent(System.Action<int, int, byte> action)
        {
            _skillStateChangeEvent += action;
        }
        public void AddEmotionEvent(System.Action<string> action)
        {
            _emotionEvent += action;
        }
        public void AddWeaponStateEvent(System.Action<int> action)
        {
            _weaponStateEvent += action;
        }
        public void AddUseFXEvent(System.Action<string> action)
        {
            _useFXEvent += action;
        }

        public void RemoveSkillStateChangeEvent(System.Action<int, int, byte> action)
        {
            _skillStateChangeEvent -= action;
        }
        public void RemoveEmotionEvent(System.Action<string> action)
        {
            _emotionEvent -= action;
        }
        public void RemoveWeaponStateEvent(System.Action<int> action)
        {
            _weaponStateEvent -= action;
        }
        public void RemoveUseFXEvent(System.Action<string> action)
        {
            _useFXEvent -= action;
        }

        /// <summary>
        /// PropertyChanged: CombatInfo
        /// </summary>
        /// <param name="combatAttr"></param>
        public override void RPC_FromServer_UpdateCombatInfo(string combatAttr)
        {
            CombatAttr attr = new CombatAttr();
            // Parses the JSON object text into name/value pairs and returns early on a null
            // result, before anything reaches SrcEntity. Each value is unboxed with a direct (int)
            // cast, which in C# succeeds only for a boxed int, and stored in attr under its JSON
            // name. The filled CombatAttr is then handed to SrcEntity in one call.
            Dictionary<string, object> resultDict = JsonMapper.ToObject<Dictionary<string, object>>(combatAttr);
            if (resultDict == null)
                return;
            Dictionary<string, object>.Enumerator it = resultDict.GetEnumerator();
            while (it.MoveNext())
                    attr[it.Current.Key] = (int)it.Current.Value;
            SrcEntity.UpdateCombatInfo(attr);
        }

        /// <summary>
        /// PropertyChanged: Skill
        /// </summary>
        /// <param name="targetID"></param>
        /// <param name="skillID">0显示成无技能动作</param>
        /// <param name="rpcType">技能动作类型 0 cast 1 used 2 finish</param>
        public override void RPC_FromServer_Skill(int targetID, int skillID, byte rpcType)
        {
            // Passes the server's three values to the shared skill-state delegate unchanged;
            // ChangeAction feeds the same delegate locally with the type fixed to StartLaunching.
            if (_skillStateChangeEvent != null)
                _skillStateChangeEvent(targetID, skillID, rpcType); // 修改技能状态
        }

        /// <summary>
        /// PropertyChanged: Emotion
        /// </summary>
        /// <param name="talkstring"></param>
        public override void RPC_FromServer_Emotion(string talkstring)
        {
            if (_emotionEvent != null)
                _emotionEvent(talkstring);
        }

        /// <summary>
        /// PropertyChanged: WeaponState
        /// </summary>
        /// <param name="weaponState">客户端根据IDtable来区分武器状态</param>
        public override void RPC_FromServer_ChangeWeaponState(int weaponState)
        {
            if (_weaponStateEvent != null)
                _weaponStateEvent(weaponState);
        }

        /// <summary>
        /// RPC_ScreenShake
        /// </summary>
        /// <param name="screenShakeID"></param>
        /// <param name="screenShakeDelay"></param>
        public override void RPC_FromServer_ScreenShake(int screenShakeID, float screenShakeDelay)
        {
            // MainPlayerInfoComponent.Current is checked for null, so the message is dropped when
            // no local player component exists; ResetCD, ShowDodge and LookAtTarget below follow
            // the same pattern.
            if (MainPlayerInfoComponent.Current != null)
                MainPlayerInfoComponent.Current.ScreenShake(screenShakeID, screenShakeDelay);
        }

        /// <summary>
        /// RPC_SkillRange
        /// </summary>
        /// <param name="faceTo"></param>
        /// <param name="skillRangeInfoString"></param>
        /// <param name="center"></param>
        /// <param name="rpcType"></param>
        public override void RPC_FromServer_SkillRange(Vector3 faceTo, string skillRangeInfoString, Vector3 center, byte rpcType)
        {
            if (_skillRangeEvent != null)
            {
                // The range text is decoded only when a handler is set, so with no subscriber the
                // string is never parsed.
                var skillRangeInfo = SkillRangeInfo.DecodeForClinet(skillRangeInfoString);
                _skillRangeEvent(faceTo, skillRangeInfo, center, rpcType);
            }
        }

        /// <summary>
        /// RPC_UpdateBuff
        /// </summary>
        /// <param name="buffType"></param>
        /// <param name="buffID"></param>
        /// <param name="remainTime"></param>
        public override void RPC_FromServer_Buff(byte buffType, int buffID, double remainTime)
        {
            // buffType is compared against the BuffRPCType values cast to int, and any other value
            // is ignored. Attach passes the server's remaining time on to BuffFactory; detach
            // passes only the buff ID.
            if (buffType == (int)BuffRPCType.AttachBuff)
                BuffFactory.CreateBuff(buffID, SrcEntity, remainTime);
            else if (buffType == (int)BuffRPCType.DetachBuff)
                BuffFactory.DestroyBuff(buffID, SrcEntity);
        }

        /// <summary>
        /// RPC_SkillSpfTeleportEffect
        /// </summary>
        public override void RPC_FromServer_SkillSpfTeleportEffect(Vector3 toPosition, string effectName)
        {
            // The effect starts on the GameObject registered under this actor's own EntityID; if
            // that ID has no spawned object, the message has no visible result.
            if (Singleton<UnitySpawnContainer>.Instance.GameObjects.ContainsKey(base.EntityID))
                EffectManager.StartEffect(Singleton<UnitySpawnContainer>.Instance.GameObjects[base.EntityID], effectName, 1f, false);
        }

        /// <summary>
        /// RPC_ForceUpdatePosition
        /// </summary>
        /// <param name="position"></param>
        public override void RPC_FromServer_ForceUpdatePosition(Vector3 position)
        {
            // Only the single handler installed by SetForceUpdatePosition receives the new
            // position.
            if (_forceUpdatePositionEvent != null)
                _forceUpdatePositionEvent(position);
        }

        /// <summary>
        /// RPC_ResetCD
        /// </summary>
        public override void RPC_FromServer_ResetCD()
        {
            if (MainPlayerInfoComponent.Current != null)
                MainPlayerInfoComponent.Current.ResetCD();
        }

        /// <summary>
        /// RPC_ShowDodge
        /// </summary>
        public override void RPC_FromServer_ShowDodge()
        {
            if (MainPlayerInfoComponent.Current != null)
                MainPlayerInfoComponent.Current.ShowDodge();
        }

        public override void RPC_FromServer_LookAtTarget(float timeToLookAtTarget)
        {
            if (MainPlayerInfoComponent.Current != null)
                MainPlayerInfoComponent.Current.LookAtTarget(timeToLookAtTarget);
        }

        public override void RPC_FromServer_CanBetargetDuring(double during)
        {
            // The deadline is local time plus the given seconds, e.g. during 1.5 at 12:00:00.000
            // gives 12:00:01.500. A zero or negative value leaves the actor targetable at once.
            CanBeTargetTime = DateTime.Now.AddSeconds(during);
            // After the update it checks the target the own player's azimuth is locked on, which
            // may be a different actor. If that target has a MobInfoComponent whose actor is still
            // inside its untargetable window, the current click selection is removed.
            if(UIMissionAzimuth.Instance.OwnPlayerAzimuth != null &&
               UIMissionAzimuth.Instance.OwnPlayerAzimuth.IsLockOn )
            {
                GameObject go = UIMissionAzimuth.Instance.OwnPlayerAzimuth.Target.gameObject;
                MobInfoComponent mic = go.GetComponent<MobInfoComponent>();
                if(mic != null)
                {
                    MobInfo mi = (MobInfo)mic.Info;
                    if (DateTime.Now < mi.ActorInfo.CanBeTargetTime)
                    {
                        // 清除点击对象
                        Singleton<UserInputManager>.Instance.ClickObject.RemoveClickObject();
                    }
                }
            }
        }

        public override void RPC_FromServer_ChangeScaleAndSize(float scale, float size, byte rpcType)
        {
            Scale = scale;
            Size = size;

            GameObject obj = null;
            // The GameObject is found by SrcEntity.ActorInfoID, so SrcEntity must be set. Scale
            // and Size are stored first, so they change even when no object is spawned or the
            // object is not a mob.
            if (Singleton<UnitySpawnContainer>.Instance.GameObjects.ContainsKey(SrcEntity.ActorInfoID))
                obj = Singleton<UnitySpawnContainer>.Instance.GameObjects[SrcEntity.ActorInfoID];
            if (obj == null)
                return;

            PlayerInfoComponent pic = obj.GetComponent<PlayerInfoComponent>();

            // Only a MobInfoComponent has its scale and collider changed, with rpcType passed
            // through; other components keep their current look.
            if (pic is MobInfoComponent)
            {
                MobInfoComponent mic = pic as MobInfoComponent;
                mic.ChangeScaleAndCollider(rpcType);
            }
        }

        public void ReleaseHandlers()
        {
            // The three delegates are replaced by empty lambdas rather than null, so later raises
            // still run but do nothing. The FX, removed, force-position and skill-range handlers
            // are left in place.
            _skillStateChangeEvent = (soruceid, actionid, type) => { }; // clear
            _emotionEvent = (talkstring) => { };
            _weaponStateEvent = (weaponState) => { };
        }

        /// <summary>
        /// Add | Remove | SetChangeActionEvent
        /// </summary>
        /// <param name="entityID"></param>
        /// <param name="actionID"></param>
        public void ChangeAction(int entityID, int actionID)
        {
            // entityID comes from the caller, and FieldInfo passes its own EntityID. Because the
            // type is fixed, local actions reach the same subscribers as server skill RPCs.
            if (_skillStateChangeEvent != null)
                _skillStateChangeEvent(entityID, actionID, (byte)SkillRPCType.StartLaunching); // SKILLUSED相当于指令附带正常的效果部分
        }

        public void UseFX(string fxid)
        {
            if (_useFXEvent != null)
                _useFXEvent(fxid);
        }

        /// <summary>
        /// Add | Remove | SetRemovedEvnet
        /// </summary>
        /// <param name="action"></param>
        public void AddRemovedEvnet(System.Action action)
        {
            _removedEvent += action;
        }
        public void RemoveRemovedEvnet(System.Action action)
        {
            _removedEvent -= action;
        }

        /// <summary>
        /// Assigns rather than combines: a second call replaces the first handler, and passing null
        /// makes force-position messages do nothing.
        /// </summary>
        public void SetForceUpdatePosition(System.Action<Vector3> action)
        {
            _forceUpdatePositionEvent = action;
        }

        /// <summary>
        /// Same replace-on-set rule as SetForceUpdatePosition; a null handler also skips decoding
        /// the range string.
        /// </summary>
        public void ShowSkillRange(System.Action<Vector3, SkillRangeInfo, Vector3, byte> action)
        {
            _skillRangeEvent = action;
        }

        protected override void OnDestroyed()
        {
            // Runs the subscribers registered through AddRemovedEvnet when the base class calls
            // OnDestroyed.
            if (_removedEvent != null)
            {
                _removedEvent();
            }
        }
    }

    /// <summary>
    /// Per-character combat attribute store. The constructor fixes the set of known names, and
    /// UpdateCombatInfo only changes values for names already in the final table; it never adds
    /// keys.
    /// </summary>
    public class CombatData
    {
        /// <summary>
        /// The arguments match the locals in UpdateCombatInfo: attr is the updated key, preValue is
        /// its stored value before the update, and afterValue is the raw incoming HP_CUR or SP_CUR
        /// value.
        /// </summary>
        public delegate void CombatDelegate(string attr, int attackerID, int preValue ,int afterValue, bool isCrit, bool needShowDigit, bool ignoreHitTag, int healHP, int healSP);

        public CombatData(string[] attrTypeList, string[] additionalAttrList, object srcEntity)
        {
            // Builds the predefined name list from the 15 base names followed by
            // additionalAttrList, which must not be null; with two extra names the list holds 17
            // entries.
            string[] copyPredAttrLIST = new string[CombatData.attrLIST.Length + additionalAttrList.Length];

            Array.Copy(CombatData.attrLIST, 0, copyPredAttrLIST, 0, CombatData.attrLIST.Length);
            Array.Copy(additionalAttrList, 0, copyPredAttrLIST, CombatData.attrLIST.Length, additionalAttrList.Length);

            foreach (string attrType in attrTypeList)
            {
                // For every attrType, each predefined name gets two zero entries, the plain name
                // and the name plus the suffix, so 17 names yield 34 keys per type. Repeated names
                // or types just overwrite with zero.
                _combatAttrData[attrType] = new Dictionary<string, int>();

                foreach (string attr in copyPredAttrLIST)
                {
                    _combatAttrData[attrType][attr] = 0;
                    _combatAttrData[attrType][attr + CombatData.percentATTRPOSTFIX] = 0;
                }

                // Each type also gets an empty int-keyed table, and the constructor puts nothing
                // in it.
                _regCombatAttrData[attrType] = new Dictionary<int, Dictionary<string, int>>();
            }

            // The final table takes the predefined names plus HP_CUR, SP_CUR and SAVIOR_CUR, all
            // set to zero; 17 predefined names give 20 keys, and no suffixed variants are added
            // here.
            string[] copyFinALAttrLIST = new string[copyPredAttrLIST.Length + CombatData.finalATTRLIST.Length];

            Array.Copy(copyPredAttrLIST, 0, copyFinALAttrLIST, 0, copyPredAttrLIST.Length);
            Array.Copy(CombatData.finalATTRLIST, 0, copyFinALAttrLIST, copyPredAttrLIST.Length, CombatData.finalATTRLIST.Length);

            foreach (string attr in copyFinALAttrLIST)
            {
                _combatFinalAttrData[attr] = 0;
            }

            _srcEntity = srcEntity;
        }

        /// <summary>
        /// 添加事件
        /// </summary>
        /// <param name="action"></param>
        public void AddCombatEvent(CombatDelegate action)
        {
            // Multicast: a delegate added twice is called twice for each update.
            _combatEvent += action;
        }
        
        /// <summary>
        /// 移除事件
        /// </summary>
        /// <param name="action"></param>
        public void RemoveCombatEvent(CombatDelegate action)
        {
            _combatEvent -= action;
        }

        /// <summary>
        /// 当前属性容器
        /// </summary>
        public Dictionary<string, int> FinalAttrData
        {
            get
            {
                // Returns the live table, so readers see later updates and writers bypass the
                // clamping in UpdateCombatInfo.
                return _combatFinalAttrData;
            }
        }

        /// <summary>
        /// 更新战斗信息
        /// </summary>
        /// <param name="combatInfo"></param>
        public void UpdateCombatInfo(Dictionary<string, int> combatInfo)
        {
            // The event locals live outside the loop. Values read for an HP_CUR or SP_CUR key
            // therefore carry over into events raised for keys enumerated after it in the same
            // call, while keys enumerated earlier report afterValue 0 and false flags.
            var etor = combatInfo.GetEnumerator();

            string attr = string.Empty;
            int attackerID = 0;
            int preValue = 0;
            int afterValue = 0;
            bool isCrit = false;
            bool needShowDigit = false;
            bool ignoreHitTag = false;
            int healHP = 0;
            int healSP = 0;

            while (etor.MoveNext())
            {
                var tkv = etor.Current;
                // Keys missing from the final table, such as ATTACKER_ID or HEALHP, raise no event
                // of their own and are only read as extra data below.
                if (this._combatFinalAttrData.ContainsKey(tkv.Key))
                {
                    attr = tkv.Key;

                    preValue = this._combatFinalAttrData[attr];
                    // Negative values are stored as zero. With a current value of 100 and an
                    // incoming HP_CUR of -20, the table holds 0, while the event still gets
                    // preValue 100 and afterValue -20.
                    this._combatFinalAttrData[attr] = tkv.Value > 0 ? tkv.Value : 0;

                    // Only current HP and SP updates pick up attacker, crit, digit, hit-tag and
                    // heal data; each flag is true for any value above zero.
                    if (tkv.Key.CompareTo("HP_CUR") == 0 || tkv.Key.CompareTo("SP_CUR") == 0)
                    {
                        afterValue = tkv.Value;
                        if (combatInfo.ContainsKey("ATTACKER_ID"))
                            attackerID = combatInfo["ATTACKER_ID"];
                        if (combatInfo.ContainsKey("ISCRIT"))
                            isCrit = combatInfo["ISCRIT"] > 0 ? true : false;
                        if (combatInfo.ContainsKey("SHOW_DIGIT"))
                            needShowDigit = combatInfo["SHOW_DIGIT"] > 0 ? true : false;
                        if (combatInfo.ContainsKey("IGNORE_HITTAG"))
                            ignoreHitTag = combatInfo["IGNORE_HITTAG"] > 0 ? true : false;
                        if (combatInfo.ContainsKey("HEALHP"))
                            healHP = combatInfo["HEALHP"];
                        if (combatInfo.ContainsKey("HEALSP"))
                            healSP = combatInfo["HEALSP"];
                    }

                    // Raised for every known key present in the input, even when the stored value
                    // did not change.
                    if (_combatEvent != null)
                        _combatEvent(attr, attackerID, preValue, afterValue, isCrit, needShowDigit, ignoreHitTag, healHP, healSP);
                }
            }
        }

        private void _printEffectDictFinal(Dictionary<string, int> effectDictFinal)
        {
            foreach (KeyValuePair<string, int> item in effectDictFinal)
            {
                // Writes one key -> value line per entry to the console.
                Console.Write(item.Key + " -> " + item.Value + "\n");
            }
        }

        /// <summary>
        /// 实体对象
        /// </summary>
        private object _srcEntity;

        /// <summary>
        /// 战斗事件
        /// </summary>
        private CombatDelegate _combatEvent = null;

        /// <summary>
        /// 结算数据存储
        /// </summary>
        private Dictionary<string, Dictionary<string, int>> _combatAttrData = new Dictionary<string, Dictionary<string, int>>();

        /// <summary>
        /// 持续效果需要的结算数据
        /// </summary>
        private Dictionary<string, Dictionary<int, Dictionary<string, int>>> _regCombatAttrData = new Dictionary<string, Dictionary<int, Dictionary<string, int>>>();

        /// <summary>
        /// 战斗数据存储
        /// </summary>
        private Dictionary<string, int> _combatFinalAttrData = new Dictionary<string, int>();

        /// <summary>
        /// Suffix the constructor appends to make a second key per predefined name, e.g. HP_MAX_P.
        /// </summary>
        protected static string percentATTRPOSTFIX = "_P";
        /// <summary>
        /// Base names every CombatData starts with, placed before additionalAttrList.
        /// </summary>
        static string[] attrLIST = new string[] { "HP_MAX", "SP_MAX", 
                                        "ATK_LIGHT", "ATK_DARK", "DEF_LIGHT", "DEF_DARK",
                                        "MOVE_SPEED", "CAST_SPEED", "AVOID_DIST", "CRITICAL", 
                                        "ISCRIT", "ATK_BOSS_BONUS",
                                        "SKILL_NORMAL_CDR", "SKILL_GENERAL_CDR", "SKILL_OTHER_CDR" };
        /// <summary>
        /// Current-value names that exist only in the final table.
        /// </summary>
        static string[] finalATTRLIST = new string[] { "HP_CUR", "SP_CUR", "SAVIOR_CUR" };

        //广播
        static string[] broadcastATTRLIST = new string[] { "HP_MAX", "SP_MAX", "HP_CUR", "SP_CUR"};
        //直接设置值
        static string[] directlySETATTRLIST = new string[] { "HP_CUR", "SP_CUR", "SAVIOR_CUR" };
    }

    /// <summary>
    /// ICharacterBase backed by one ActorInfo. Without an actor, Position, FaceTo and
    /// TargetPosition fall back to Vector3.zero, but BuffContainer, ActorInfoID, MoveType,
    /// MoveSpeed and the skill and FX subscription methods dereference it directly, so SetActorInfo
    /// must come first.
    /// </summary>
    public class FieldInfo : FieldInfoBase<ServerPeer, MapView>, ICharacterBase
    {
        public FieldInfo(int entityID, byte entityType, Dictionary<byte, object> serializedProps) 
            :base(entityID, entityType, serializedProps)
        {
        }
     
        /// <summary>
        /// EffectString
        /// </summary>
        public override string EffectString
        {
            get
            {
                return _syncEffectString;
            }
            set
            {
                _syncEffectString = value;
            }
        }

        public Vector3 Position
        {
            get
            {
                var pos = Vector3.zero;
                if (_actorInfo != null)
                {
                    pos = _actorInfo.Position;
                }
                return pos;
            }
        }

        public Vector3 FaceTo
        {
            get
            {
                var faceTo = Vector3.zero;
                if (_actorInfo != null)
                {
                    faceTo = _actorInfo.FaceTo;
                }
                return faceTo;
            }
        }

        public Vector3 TargetPosition
        {
            get
            {
                var targetPos = Vector3.zero;
                if (_actorInfo != null)
                {
                    targetPos = _actorInfo.TargetPosition;
                }
                return targetPos;
            }
        }

        public CombatData CombatInfo
        {
            get
            {
                // Returns null, and DeadFlag returns 0. AddDataChangeEvent and UpdateCombatInfo do
                // nothing, so no combat data flows through this type.
                return null;
            }
        }

        public Dictionary<int, BuffInfo> BuffContainer
        {
            get
            {
                return _actorInfo.BuffContainer;
            }
        }

        public int ActorInfoID
        {
            get
            {
                return _actorInfo.EntityID;
            }
        }

        public byte MoveType
        {
            get
            {
                return _actorInfo.MoveType;
            }
        }
        public float MoveSpeed
        {
            get
            {
                return _actorInfo.MoveSpeed;
            }
        }

        public string ModelID
        {
            get 
            {
                // The model ID is the synced effect string itself.
                return _syncEffectString;
            }
        }
        public int DeadFlag 
        {
            get
            {
                return 0;
            }
        }

        public ActorInfo ActorInfo
        {
            get
            {
                return _actorInfo;
            }
        }

        #region new event interface implement
        public void AddSkillStateChangeEvent(System.Action<int, int, byte> action)
        {
            _actorInfo.AddSkillStateChangeEvent(action);
        }
        public void AddUseFXEvent(System.Action<string> action)
        {
            _actorInfo.AddUseFXEvent(action);
        }
        /// <summary>
        /// Data-change, GM message, buff-text, skill-avatar, emotion, weapon-state and remove-buff
        /// subscriptions are accepted and discarded by these empty methods.
        /// </summary>
        public void AddDataChangeEvent(CombatData.CombatDelegate combat)
        {
        }
        public void AddReceiveGMMessageEvent(System.Action<string> action)
        {
        }
        /// <summary>
        /// Setup and removed subscriptions live on this FieldInfo, not on its ActorInfo.
        /// </summary>
        public void AddSetupEvent(System.Action action)
        {
            _setupEvent += action;
        }
        public void AddRemovedEvent(System.Action action)
        {
            _removedEvent += action;
        }
        public void AddRemovedEvent(Dictionary<int,ICharacterBase> table, ICharacterBase info)
        {
            // The lambda captures table and info and removes info.EntityID from table when
            // OnDestroyed runs; it is not returned, so RemoveRemovedEvent cannot detach it.
            _removedEvent += ()=>{ table.Remove(info.EntityID); };
        }			
        public void AddBuffFloatingTextEvent(BuffFactory.BuffTextDelegate action)
        {
        }
        public void AddSkillAvatar(System.Action<int> action)
        {
        }

        public void RemoveSkillStateChangeEvent(System.Action<int, int, byte> action)
        {
            _actorInfo.RemoveSkillStateChangeEvent(action);
        }
        public void RemoveUseFXEvent(System.Action<string> action)
        {
            _actorInfo.RemoveUseFXEvent(action);
        }
        public void RemoveDataChangeEvent(CombatData.CombatDelegate combat)
        {
        }
        public void RemoveReceiveGMMessageEvent(System.Action<string> action)
        {
        }
        public void RemoveSetupEvent(System.Action action)
        {
            _setupEvent -= action;
        }
        public void RemoveRemovedEvent(System.Action action)
        {
            _removedEvent -= action;
        }
        public void RemoveBuffFloatingTextEvent(BuffFactory.BuffTextDelegate action)
        {
        }
        public void AddEmotionEvent(System.Action<string> action)
        {
        }
        public void RemoveEmotionEvent(System.Action<string> action)
        {

        }

        public void AddWeaponStateEvent(System.Action<int> action)
        {

        }
        public void RemoveWeaponStateEvent(System.Action<int> action)
        {

        }

        public void RemoveSkillAvatar(System.Action<int> action)
        {
        }
        public void AddRemoveBuff(System.Action<int> action)
        {
        }
        public void RemoveRemoveBuff(System.Action<int> action)
        {
        }
        public void OnBuffRemove(int buffID)
        {

        }
        #endregion

        /// <summary>
        /// 设置ActorInfo
        /// </summary>
        /// <param name="actorInfoTable"></param>
        public void SetActorInfo(Dictionary<int, ActorInfo> actorInfoTable)
        {
            // Takes the entry stored under key 3, and the dictionary indexer throws
            // KeyNotFoundException if it is absent. Linking SrcEntity back to this object is what
            // lets the actor's combat and scale RPCs reach this character.
            _actorInfo = actorInfoTable[3];
            _actorInfo.SrcEntity = this;

          
            // Setup subscribers run after the link is made, so they can already read actor-backed
            // members.
            if(_setupEvent != null)
            {
                _setupEvent();
            }
        }

        public void Setup()
        {
           
            // Raises setup again without touching the actor.
            if (_setupEvent != null)
            {
                _setupEvent();
            }
        }
       
        /// <summary>
        /// 删除ActorInfo
        /// </summary>
        public void Release(bool isClearActorInfo)
        {
            // Property handlers are removed from this entity and from the actor, and the actor's
            // skill, emotion and weapon delegates become empty. Passing true also drops the actor,
            // so ChangeAction and UseFX do nothing and the position getters return zero.
            RemovePropertyChangeHandler();
            if (_actorInfo != null)
            {
                _actorInfo.ReleaseHandlers();
                _actorInfo.RemovePropertyChangeHandler();
            }
            if (isClearActorInfo)
            {
                _actorInfo = null;
            }
        }

        /// <summary>
        /// Registers on the actor's properties, whereas ICharacterBase.AddPropertyChangeHandler
        /// below registers on this FieldInfo's own properties.
        /// </summary>
        public void AddActorInfoPropertyChangeHandler(byte property, System.Action<byte, object> handler)
        {
            _actorInfo.AddPropertyChangeHandler(property, handler);
        }

        /// <summary>
        /// 更新战斗信息
        /// </summary>
        /// <param name="combatInfo">第二个Param为属性的最终值</param>
        public void UpdateCombatInfo(CombatAttr combatInfo)
        {
        }

        /// <summary>
        /// 总控制动作接口
        /// </summary>
        /// <param name="actionID"></param>
        public void ChangeAction(int actionID)
        {
            if (_actorInfo != null)
            {
                // Passes this FieldInfo's EntityID, not the actor's, as the entity ID of the
                // skill-state event.
                _actorInfo.ChangeAction(EntityID, actionID);
            }
        }

        /// <summary>
        /// 总控制特效接口
        /// </summary>
        public void UseFX(string fxid)
        {
            if(_actorInfo != null)
            {
                _actorInfo.UseFX(fxid);
            }
        }

        public void SetBuffFloatingText(BuffMainData data)
        {
        }

        protected override void OnDestroyed()
        {
            // Running the removed subscribers here is what removes this character from any table
            // given to AddRemovedEvent.
            if (_removedEvent != null)
            {
                _removedEvent();
            }
        }

        void ICharacterBase.AddPropertyChangeHandler(byte property, System.Action<byte, object> handler)
        {
            base.AddPropertyChangeHandler(property, handler);
        }

        /// <summary>
        /// Interface callers get this object's own EntityID, which can differ from ActorInfoID, the
        /// wrapped actor's ID.
        /// </summary>
        int ICharacterBase.EntityID
        {
            get { return base.EntityID; }
        }

        #region Private Memeber
        private System.Action _setupEvent = null;
        private System.Action _removedEvent = null;
        private ActorInfo _actorInfo = null;
        #endregion
    }
}
