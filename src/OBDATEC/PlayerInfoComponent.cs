/*
 * Binds a networked character info object (ICharacterBase) to a Unity GameObject and turns its
 * events into movement, animation, effects and UI. Init subscribes to the info's events;
 * OnSetupEvent then registers per-property handlers and, through InitSkillHandler, a table that
 * routes each skill RPC state to StartCasting, StartLaunching, MakeHitEffect and the others. HP
 * and SP changes caused by an attacker wait in the _changeData queue. They are shown only when
 * that attacker's animation fires HitTag, which calls HitByTag on every target it registered.
 * Update drives movement, rotation, the hit-shader fade, buff timers, follower copies, bounce
 * projectiles and delayed mob removal. Init or InitFollow must run before Start, and RemoveEvent
 * or ReleaseInfo undo the subscriptions.
 */
using Common;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Framework.SyncEntityFramework;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;
using Object = UnityEngine.Object;
using SkillCommon = Common.SkillCommon;

namespace OBDATEC
{
    [AddComponentMenu("Zenlebex/Character/Network/PlayerInfo")]
    public class PlayerInfoComponent : MonoBehaviour
    {
        #region enum

        /// <summary>
        /// Skill1 to Skill9 take the values 0 to 8, while the special slots have fixed values from
        /// 100 to 400. OnSkillStateChangeHandler compares incoming skill IDs with Dodge and
        /// ItemUse, and StartLaunching compares a skill's GroupID with Savior.
        /// </summary>
        public enum SlotID
        {
            Skill1,
            Skill2,
            Skill3,
            Skill4,
            Skill5,
            Skill6,
            Skill7,
            Skill8,
            Skill9,
            Attack = 100,
            Savior = 200,
            Dodge = 300,
            ItemUse = 400,
        }

        /// <summary>
        /// Each member reuses the number of the matching ENUM_AVATAR_WEAPON_TYPE value, so casting
        /// between the two enums keeps the value.
        /// </summary>
        public enum WeaponType
        {
            /// <summary> 裝備[短型]輕兵器 </summary>
            LightS = (int)ENUM_AVATAR_WEAPON_TYPE.LIGHT_S,
            /// <summary> 裝備[中型]輕兵器 </summary>
            LightM = (int)ENUM_AVATAR_WEAPON_TYPE.LIGHT_M,
            /// <summary> 裝備[長型]輕兵器 </summary>
            LightL = (int)ENUM_AVATAR_WEAPON_TYPE.LIGHT_L,
            /// <summary> 裝備[短型]重兵器 </summary>
            DarkS = (int)ENUM_AVATAR_WEAPON_TYPE.DARK_S,
            /// <summary> 裝備[長型]重兵器 </summary>
            DarkL = (int)ENUM_AVATAR_WEAPON_TYPE.DARK_L,
        }

        #endregion

        /// <summary>
        /// Set from the skill's HitDelay in MakeHitEffect for damaging skills; it stays at -1 until
        /// the first such hit arrives.
        /// </summary>
        public float DelayHit = -1f;
        /// <summary>
        /// Counterpart of DelayHit for healing skills, also written by MakeHitEffect.
        /// </summary>
        public float DelayHealHit = -1f;
        /// <summary>
        /// Skill whose hit reaction is waiting to play. MakeHitEffect sets it when the damage data
        /// has no HP recovery, and OnHit consumes it and sets it back to null, so each
        /// MakeHitEffect yields at most one reaction.
        /// </summary>
        public SkillMainData DelaySkill;
        /// <summary>
        /// Healing skill whose hit effect is waiting. MakeHitEffect sets it when the damage data
        /// recovers HP, and OnHitByHeal plays it.
        /// </summary>
        public SkillMainData DelayHealSkill;

        /// <summary>
        /// Follow thresholds used in Update for follower copies. Closer than Dist1 the copy counts
        /// as arrived; farther than Dist2 it is sent to move again. The gap between 1.0 and 1.2
        /// means a copy standing just past the arrival point does not switch state every frame.
        /// </summary>
        public float Dist1 = 1.0f;
        public float Dist2 = 1.2f;
        public float Push = 0.03f;
        public float AdjustNoise = 0.2f;
        /// <summary>
        /// Seconds _checkDestroyedFlag waits after a mob's DestroyedFlag is first seen before it
        /// calls the mob's OnRemovedEvent.
        /// </summary>
        public float DestroyedFlagWaitMaxTime = 1f;
        /// <summary> 當要播放buff效果，暫時慢速播放motion的時間 </summary>
        public float SpeedSlowScale = 0.1f;
        /// <summary> HitShaderID </summary>
        public int HitShaderID = 60800005;
        /// <summary>
        /// When true, Update keeps a cylinder marker at the info's server position; setting it
        /// false destroys the marker on the next frame.
        /// </summary>
        public bool ShowRealPos;

        /// <summary>
        /// None means no avatar rebuild is running. CheckActorIDThenSetInitAvatarArray sets it to
        /// Loading and ignores further equipment changes until the rebuild callback sets it back to
        /// None.
        /// </summary>
        private DownloadState _downloadState = DownloadState.None;
        #region Filed

        #region Const Field

        /// <summary>
        /// Keys into the Constant table. Init reads Value09 to Value13 of each row into the static
        /// take-out and take-off effect dictionaries.
        /// </summary>
        private const string _weaponTakeOutEffectFemale = "WeaponTakeOutEffectFemale";
        private const string _weaponTakeOutEffectMale = "WeaponTakeOutEffectMale";
        private const string _weaponTakeOffEffectFemale = "WeaponTakeOffEffectFemale";
        private const string _weaponTakeOffEffectMale = "WeaponTakeOffEffectMale";

        /// <summary>
        /// Suffix for the PlayerPrefs key (object name + "_SetHP"). It holds an HP value that
        /// arrived before a MecanimeController existed, and Update applies that value later.
        /// </summary>
        private const string _setHP = "_SetHP";

        /// <summary>
        /// Pool name and prefab path for the HP bar that Start spawns for non-follower characters.
        /// </summary>
        private const string _bloodSilderPool = "CommonUI";
        private const string _bloodSilderPath = "ResourcesAB/CommonUI/UIPlayerTargetHPBar";

        /// <summary>
        /// Start and end rotations for UpdateRotation's slerp; OnFaceToChange writes both.
        /// </summary>
        protected Quaternion _tarRot = Quaternion.identity;
        protected Quaternion _startRot = Quaternion.identity;

        #endregion

        /// <summary>
        /// Handles to the casting and channeling effects now playing. A new one stops the previous
        /// one first, so at most one of each plays per character.
        /// </summary>
        protected EffectController cast;
        protected EffectController channel;
        protected EffectController _cameraEffect;
        /// <summary>
        /// Countdown controllers created by CreateEffectRange for skill range projectors.
        /// destroyAllRangeEffect tears them all down on StopCasting or mob destruction.
        /// </summary>
        protected List<CountDownDestroy> _rangeEffectCountDownList = new List<CountDownDestroy>();
        /// <summary>
        /// Range projector created automatically by DoSF400. It is returned to the "Effect" pool on
        /// launch, stop, death, removal and mob destruction.
        /// </summary>
        protected GameObject _rangeEffectAuto;

        protected GameObject _gameobject;
        protected ICharacterBase _info;
        // move
        protected NavController _navi;
        /// <summary>
        /// Maps a SkillRPCType byte to its handler. InitSkillHandler builds it with six entries.
        /// OnSkillStateChangeHandler indexes it directly, so any other cast state throws
        /// KeyNotFoundException.
        /// </summary>
        protected Dictionary<byte, Action<int, int>> _castSkillHandlerDic;
        /// <summary>
        /// _defaultHitTime plus _hitDelayTime (0.25 + 0.25 = 0.5 s) is written to _hitDuration
        /// whenever HP drops in OnCombat.
        /// </summary>
        private float _defaultHitTime = 0.25f;
        // animation
        private float _hitDelayTime = 0.25f;
        protected Transform _transform;
        protected MecanimeController _mecanime;
        protected CapsuleCollider _collider;
        protected SkillMainData _skill;
        /// <summary>
        /// Actor IDs damaged by this character's current skill. RegistTarget fills it without
        /// duplicates, StartCasting and StartLaunching clear it, and HitTag walks it to trigger
        /// reactions.
        /// </summary>
        protected List<int> _tmpSkillTargetIDList = new List<int>();
        /// <summary>
        /// Pending HP/SP changes waiting for their attacker's hit tag. Entries are reused through
        /// _changeDataRecycle instead of being allocated for every hit.
        /// </summary>
        protected Queue<TempChangeData> _changeData = new Queue<TempChangeData>();
        protected Queue<TempChangeData> _changeDataRecycle = new Queue<TempChangeData>();
        protected bool _duringSkill;
        protected float _curRotTime;
        protected float _hitDuration;
        protected bool _isSelected;
        protected bool _skillAngle;
        /// <summary>
        /// Set to Dead by Update when an HP value replayed from PlayerPrefs is 0 or below.
        /// </summary>
        protected Protocol.EntityBase.DeadFlagIndex _deadflag = Protocol.EntityBase.DeadFlagIndex.Live;
        // Navigater
        protected NJGMapItem _mapItem;
        protected int _targetID;
        // UI
        protected UIBaseBar _baseBarInstance;
        protected UITargetPlayerBar _targetBarInstance;
        protected MobShaderController _mobShader;
        protected Animator _animator;
        private bool _isCreate;
        private int[] _checkArray;
        private SimpleShakeCameraController _shaker;
        /// <summary>
        /// DontFollow for normal characters (set by Init). FollowNow and Followed mark follower
        /// copies created through InitFollow, which Update moves around the followed info.
        /// </summary>
        private FollowStep _followStep;
        private float _avatarAngle;
        private bool _needUpdateWeapon;
        /// <summary>
        /// Counts down from _safetyTime after HitTag slows the animator to 0.1. If HitEndTag has
        /// not reset the speed by then, Update sets it back to 1, so the animation cannot stay
        /// slowed.
        /// </summary>
        private float _speedSafetyTimer;
        /// <summary>
        /// Set to 1 by OnHit and reduced by 5 per second in UpdateHitShader, so the hit shader
        /// stays on for about 0.2 s.
        /// </summary>
        private float _hitEffectTimer;
        /// <summary>
        /// Seconds after spawn, outside the login scene, before Update applies any HP stored in
        /// PlayerPrefs to the MecanimeController.
        /// </summary>
        private float _beginTime = 2f;
        /// <summary>
        /// Remaining lifetime of a follower copy, set by InitFollow; the copy is destroyed when it
        /// drops below 0.
        /// </summary>
        private float _avatarTime = -1f;

        /// <summary>
        /// Shared by all instances and built once, on the first Init with a PlayerInfo. It maps
        /// gender to animator weapon layer to effect name. StartWeaponEffect looks up the take-out
        /// or take-off entry here.
        /// </summary>
        private static Dictionary<int, Dictionary<int, string>> _genderToCareerTakeWeaponOutEffectNameDict;
        private static Dictionary<int, Dictionary<int, string>> _genderToCareerTakeWeaponOffEffectNameDict;
        /// <summary>
        /// Vector3.zero means no target point. StartLaunching then aims the flying effect at the
        /// target object instead. A point set during StartCasting carries over to StartLaunching,
        /// which resets it to zero at the end.
        /// </summary>
        private Vector3 _flyEffectTargetPos;

        #endregion

        /// <summary>
        /// Duration of the facing slerp. While it stays 0, the condition in UpdateRotation never
        /// holds and OnFaceToChange's direct rotation assignment is final.
        /// </summary>
        protected static float _correctTime = 0;

        private static Action<Vector3> _playerForceUpdatePositionHandler;
        private static Action<Vector3, SkillRangeInfo, Vector3, byte> _playerShowSkillRangeHandler;
        private static Action<Vector3> _mobForceUpdatePositionHandler;
        private static Action<Vector3, SkillRangeInfo, Vector3, byte> _mobShowSkillRangeHandler;
        /// <summary>
        /// Length of the hit-stop in seconds, copied into _speedSafetyTimer by HitTag.
        /// </summary>
        private static float _safetyTime = 0.5f;

        /// <summary>
        /// Indexed by OnSkillAvatar, which destroys the entry at the given position.
        /// </summary>
        private GameObject[] _avatars;

        /// <summary>
        /// Becomes true the first frame a mob's DestroyedFlag is seen. _destroyedFlagTime then
        /// holds the wall-clock deadline for its removal.
        /// </summary>
        private bool _prepareDestroyInfo = false;
        private DateTime _destroyedFlagTime = DateTime.Now;
        /// <summary>
        /// Decreases every frame and is clamped at 0. OnCombat passes it as the delay for SP
        /// floating numbers.
        /// </summary>
        private float _bloodTextDelayTime = 0f;
        /// <summary>
        /// Active bounce projectile sequences. Update creates one when the player info has bounce
        /// characters and none is running, and drops each one when it finishes.
        /// </summary>
        private List<Bounce> _bounce = new List<Bounce>();
        private GameObject realPos;

        /// <summary>
        /// Bone names under the character. Update uses entry [0] to reach Root/A_Weapon when a
        /// follower's weapon must be removed.
        /// </summary>
        private static string[] _weaponEffectRoot = new string[]
		{
			"Root",				//[0]
			"B_Hip",			//[1]
			"B_Waist",			//[2]
			"B_Chest",			//[3]
			"B_Shoulder_R",		//[4]
			"B_Arm01_R",		//[5]
			"B_Arm02_R",		//[6]
			"B_Hand_R",			//[7]
			"A_Hold_R",			//[8]
		};
        /// <summary>
        /// Exposes the bound info. It is null before Init and after ReleaseInfo.
        /// </summary>
        public ICharacterBase Info { get { return _info; } }
        public List<CountDownDestroy> RangeEffectCountDownList { get { return _rangeEffectCountDownList; } }
        public NavController Navi { get { return _navi; } }
        public EffectController CameraEffect { get { return _cameraEffect; } set { _cameraEffect = value; } }
        public UIBaseBar BloodBar { get { return _baseBarInstance; } }

        #region MonoBehavior
        /// <summary>
        /// Empty virtual hooks for subclasses. Setup happens in Init and Start instead.
        /// </summary>
        protected virtual void Awake()
        {

        }

        protected virtual void OnDestroy()
        {

        }
        #endregion

        /// <summary>
        /// Binds this component to a character info and subscribes all instance handlers. The same
        /// buff floating-text event gets two handlers, so every buff both shows its text and runs
        /// the stun-voice check in OnAddBuff. RemoveEvent and ReleaseInfo remove exactly this set.
        /// </summary>
        public virtual void Init(ICharacterBase info)
        {
            _info = info;
            _info.Setup();
            _info.AddRemovedEvent(OnRemovedEvent);
            _info.AddSetupEvent(OnSetupEvent);
            _info.AddReceiveGMMessageEvent(OnReceiveGMMessage);
            _info.AddDataChangeEvent(OnDataChange);
            _info.AddBuffFloatingTextEvent(OnBuffSetFloatingText);
            _info.AddBuffFloatingTextEvent(OnAddBuff);
            _info.AddSkillAvatar(OnSkillAvatar);
            _info.AddRemoveBuff(OnRemoveBuff);

            // Only player infos get position-correction and range-display callbacks here, along
            // with the lazily built static weapon effect tables.
            if (_info is global::OBDATEC.ClientPlugin.PlayerInfo)
            {
                OBDATEC.ClientPlugin.PlayerInfo info2 = _info as global::OBDATEC.ClientPlugin.PlayerInfo;
                info2.SetForceUpdatePosition(OnForceUpdatePosition);
                info2.ShowSkillRange(OnShowSkillRange);

                // Dictionary.Add throws on a duplicate key. The null check ensures the tables are
                // built only by the first player Init, and later instances reuse them.
                if (_genderToCareerTakeWeaponOutEffectNameDict == null)
                {
                    _genderToCareerTakeWeaponOutEffectNameDict = new Dictionary<int, Dictionary<int, string>>();

                    _genderToCareerTakeWeaponOutEffectNameDict.Add((int)PlayerGender.Male, new Dictionary<int, string>());
                    _genderToCareerTakeWeaponOutEffectNameDict.Add((int)PlayerGender.Female, new Dictionary<int, string>());

                    // Value09 to Value13 of the male row map to DARK_S, DARK_M, DARK_L, LIGHT_M
                    // and LIGHT_L. StartWeaponEffect logs an error and plays nothing for any other
                    // animator layer.
                    _genderToCareerTakeWeaponOutEffectNameDict[(int)PlayerGender.Male].Add((int)ENUM_AVATAR_WEAPON_TYPE_FOR_ANI_LAYER.DARK_S, BaseData<string, Constant>.Data[_weaponTakeOutEffectMale].Value09);
                    _genderToCareerTakeWeaponOutEffectNameDict[(int)PlayerGender.Male].Add((int)ENUM_AVATAR_WEAPON_TYPE_FOR_ANI_LAYER.DARK_M, BaseData<string, Constant>.Data[_weaponTakeOutEffectMale].Value10);
                    _genderToCareerTakeWeaponOutEffectNameDict[(int)PlayerGender.Male].Add((int)ENUM_AVATAR_WEAPON_TYPE_FOR_ANI_LAYER.DARK_L, BaseData<string, Constant>.Data[_weaponTakeOutEffectMale].Value11);
                    _genderToCareerTakeWeaponOutEffectNameDict[(int)PlayerGender.Male].Add((int)ENUM_AVATAR_WEAPON_TYPE_FOR_ANI_LAYER.LIGHT_M, BaseData<string, Constant>.Data[_weaponTakeOutEffectMale].Value12);
                    _genderToCareerTakeWeaponOutEffectNameDict[(int)PlayerGender.Male].Add((int)ENUM_AVATAR_WEAPON_TYPE_FOR_ANI_LAYER.LIGHT_L, BaseData<string, Constant>.Data[_weaponTakeOutEffectMale].Value13);

                    _genderToCareerTakeWeaponOutEffectNameDict[(int)PlayerGender.Female].Add((int)ENUM_AVATAR_WEAPON_TYPE_FOR_ANI_LAYER.DARK_S, BaseData<string, Constant>.Data[_weaponTakeOutEffectFemale].Value09);
                    _genderToCareerTakeWeaponOutEffectNameDict[(int)PlayerGender.Female].Add((int)ENUM_AVATAR_WEAPON_TYPE_FOR_ANI_LAYER.DARK_M, BaseData<string, Constant>.Data[_weaponTakeOutEffectFemale].Value10);
                    _genderToCareerTakeWeaponOutEffectNameDict[(int)PlayerGender.Female].Add((int)ENUM_AVATAR_WEAPON_TYPE_FOR_ANI_LAYER.DARK_L, BaseData<string, Constant>.Data[_weaponTakeOutEffectFemale].Value11);
                    _genderToCareerTakeWeaponOutEffectNameDict[(int)PlayerGender.Female].Add((int)ENUM_AVATAR_WEAPON_TYPE_FOR_ANI_LAYER.LIGHT_M, BaseData<string, Constant>.Data[_weaponTakeOutEffectFemale].Value12);
                    _genderToCareerTakeWeaponOutEffectNameDict[(int)PlayerGender.Female].Add((int)ENUM_AVATAR_WEAPON_TYPE_FOR_ANI_LAYER.LIGHT_L, BaseData<string, Constant>.Data[_weaponTakeOutEffectFemale].Value13);
                }

                if (_genderToCareerTakeWeaponOffEffectNameDict == null)
                {
                    _genderToCareerTakeWeaponOffEffectNameDict = new Dictionary<int, Dictionary<int, string>>();

                    _genderToCareerTakeWeaponOffEffectNameDict.Add((int)PlayerGender.Male, new Dictionary<int, string>());
                    _genderToCareerTakeWeaponOffEffectNameDict.Add((int)PlayerGender.Female, new Dictionary<int, string>());

                    _genderToCareerTakeWeaponOffEffectNameDict[(int)PlayerGender.Male].Add((int)ENUM_AVATAR_WEAPON_TYPE_FOR_ANI_LAYER.DARK_S, BaseData<string, Constant>.Data[_weaponTakeOffEffectMale].Value09);
                    _genderToCareerTakeWeaponOffEffectNameDict[(int)PlayerGender.Male].Add((int)ENUM_AVATAR_WEAPON_TYPE_FOR_ANI_LAYER.DARK_M, BaseData<string, Constant>.Data[_weaponTakeOffEffectMale].Value10);
                    _genderToCareerTakeWeaponOffEffectNameDict[(int)PlayerGender.Male].Add((int)ENUM_AVATAR_WEAPON_TYPE_FOR_ANI_LAYER.DARK_L, BaseData<string, Constant>.Data[_weaponTakeOffEffectMale].Value11);
                    _genderToCareerTakeWeaponOffEffectNameDict[(int)PlayerGender.Male].Add((int)ENUM_AVATAR_WEAPON_TYPE_FOR_ANI_LAYER.LIGHT_M, BaseData<string, Constant>.Data[_weaponTakeOffEffectMale].Value12);
                    _genderToCareerTakeWeaponOffEffectNameDict[(int)PlayerGender.Male].Add((int)ENUM_AVATAR_WEAPON_TYPE_FOR_ANI_LAYER.LIGHT_L, BaseData<string, Constant>.Data[_weaponTakeOffEffectMale].Value13);

                    _genderToCareerTakeWeaponOffEffectNameDict[(int)PlayerGender.Female].Add((int)ENUM_AVATAR_WEAPON_TYPE_FOR_ANI_LAYER.DARK_S, BaseData<string, Constant>.Data[_weaponTakeOffEffectFemale].Value09);
                    _genderToCareerTakeWeaponOffEffectNameDict[(int)PlayerGender.Female].Add((int)ENUM_AVATAR_WEAPON_TYPE_FOR_ANI_LAYER.DARK_M, BaseData<string, Constant>.Data[_weaponTakeOffEffectFemale].Value10);
                    _genderToCareerTakeWeaponOffEffectNameDict[(int)PlayerGender.Female].Add((int)ENUM_AVATAR_WEAPON_TYPE_FOR_ANI_LAYER.DARK_L, BaseData<string, Constant>.Data[_weaponTakeOffEffectFemale].Value11);
                    _genderToCareerTakeWeaponOffEffectNameDict[(int)PlayerGender.Female].Add((int)ENUM_AVATAR_WEAPON_TYPE_FOR_ANI_LAYER.LIGHT_M, BaseData<string, Constant>.Data[_weaponTakeOffEffectFemale].Value12);
                    _genderToCareerTakeWeaponOffEffectNameDict[(int)PlayerGender.Female].Add((int)ENUM_AVATAR_WEAPON_TYPE_FOR_ANI_LAYER.LIGHT_L, BaseData<string, Constant>.Data[_weaponTakeOffEffectFemale].Value13);
                }
            }

            // Mobs get the same position and range callbacks but no weapon effect tables, since
            // StartWeaponEffect returns early for mobs.
            if (_info is MobInfo)
            {
                MobInfo info2 = _info as MobInfo;
                info2.SetForceUpdatePosition(OnForceUpdatePosition);
                info2.ShowSkillRange(OnShowSkillRange);
            }

            // Init always produces a normal character. Only InitFollow switches to follow mode.
            _followStep = FollowStep.DontFollow;
        }

        /// <summary>
        /// Makes this component a temporary follower of another info, without subscribing to any
        /// event. Update moves it to a point 1.5 units from the info's position in direction angle
        /// (radians on the XZ plane) and destroys it after time seconds. Start skips the HP bar for
        /// followers.
        /// </summary>
        public virtual void InitFollow(ICharacterBase info, float angle, float time)
        {
            _info = info;
            _followStep = FollowStep.FollowNow;
            _avatarTime = time;
            _avatarAngle = angle;
        }

        /// <summary>
        /// Unsubscribes the handlers added by Init and releases the info, but keeps the _info
        /// reference. The position and range callbacks get no-op lambdas rather than null. The
        /// property change handlers are removed as well, and the casting and auto range effects are
        /// cleaned up.
        /// </summary>
        public virtual void RemoveEvent()
        {
            if (_info != null)
            {
                _info.RemoveRemovedEvent(OnRemovedEvent);
                _info.RemoveSetupEvent(OnSetupEvent);
                _info.RemoveReceiveGMMessageEvent(OnReceiveGMMessage);
                _info.RemoveDataChangeEvent(OnDataChange);
                _info.RemoveBuffFloatingTextEvent(OnBuffSetFloatingText);
                _info.RemoveBuffFloatingTextEvent(OnAddBuff);
                _info.RemoveSkillAvatar(OnSkillAvatar);
                _info.RemoveRemoveBuff(OnRemoveBuff);

                if (_info is global::OBDATEC.ClientPlugin.PlayerInfo)
                {
                    global::OBDATEC.ClientPlugin.PlayerInfo info2 = _info as global::OBDATEC.ClientPlugin.PlayerInfo;
                    info2.SetForceUpdatePosition(a => {});
                    info2.ShowSkillRange((a, b, c, d) => {});
                    ((SyncEntityBase)info2).RemovePropertyChangeHandler();
                }
                _info.Release(false);

                if (cast != null)
                {
                    EffectManager.StopEffect(cast);
                }

                if (_rangeEffectAuto != null)
                {
                    // Only an active object is returned to the pool; the reference is dropped in
                    // both cases.
                    if (_rangeEffectAuto.activeSelf)
                    {
                        PoolHelper.Despawn("Effect", _rangeEffectAuto, null);
                    }
                    _rangeEffectAuto = null;
                }
            }
        }

        /// <summary>
        /// Same unsubscription as RemoveEvent without the effect cleanup. It also clears _info, so
        /// methods that check _info, such as RunSwitchTakeOutWeaponMotion, do nothing afterwards.
        /// </summary>
        public virtual void ReleaseInfo()
        {
            if (_info != null)
            {
                _info.RemoveRemovedEvent(OnRemovedEvent);
                _info.RemoveSetupEvent(OnSetupEvent);
                _info.RemoveReceiveGMMessageEvent(OnReceiveGMMessage);
                _info.RemoveDataChangeEvent(OnDataChange);
                _info.RemoveBuffFloatingTextEvent(OnBuffSetFloatingText);
                _info.RemoveBuffFloatingTextEvent(OnAddBuff);
                _info.RemoveSkillAvatar(OnSkillAvatar);
                _info.RemoveRemoveBuff(OnRemoveBuff);
                if (_info is global::OBDATEC.ClientPlugin.PlayerInfo)
                {
                    global::OBDATEC.ClientPlugin.PlayerInfo info2 = _info as global::OBDATEC.ClientPlugin.PlayerInfo;
                    info2.SetForceUpdatePosition(a => {});
                    info2.ShowSkillRange((a, b, c, d) => {});
                }
                _info.Release(false);
            }
            _info = null;
        }

        /// <summary>
        /// Selection flag checked by RemoveComponent, which clears the input selection only when
        /// this character was the selected one.
        /// </summary>
        public virtual void OnClick()
        {
            _isSelected = true;
        }

        public virtual void OnRemoveClick()
        {
            _isSelected = false;
        }

        /// <summary>
        /// Plays the pending DelaySkill hit reaction, normally called from the attacker's HitTag or
        /// from OnCombat. A HitEffect or HitCameraEffect of "0" means no effect. The camera effect
        /// plays only on the local player and replaces any camera effect already running.
        /// </summary>
        public virtual void OnHit()
        {
            if (DelaySkill == null)
            {
                return;
            }

            if (DelaySkill.HitEffect != "0")
            {
                EffectManager.StartEffect(gameObject, DelaySkill.HitEffect, 1f, false);
                if (Camera.main != null && DelaySkill.HitCameraEffect != "0" && this is MainPlayerInfoComponent)
                {
                    if (_cameraEffect!=null)
                    {
                        EffectManager.StopEffect(_cameraEffect);
                    }
                    _cameraEffect = EffectManager.StartEffect(Camera.main.gameObject, DelaySkill.HitCameraEffect, 1f, false);
                }
            }

            // Body reactions play only for impact camps other than None, Team and Enemy. For those
            // three only the visual hit effect above is played.
            if (DelaySkill.ImpactCamps != SkillImpactCamp.None &&
                DelaySkill.ImpactCamps != SkillImpactCamp.Team &&
                DelaySkill.ImpactCamps != SkillImpactCamp.Enemy)
            {
                // Body reactions need a MecanimeController. A knock-back (OnBack) plays only when
                // one of the skill's special functions is SetNextHitOnKnockDown with SP05 equal to
                // "1" and no current buff has ImmunityBack equal to "1"; otherwise the normal hit
                // animation plays.
                if (_mecanime != null)
                {
                    bool bSF105 = false;
                    foreach (var sfData in DelaySkill.SpecialFunctions)
                    {
                        foreach (var data in sfData.Value)
                        {
                            if (data.MethodID == (int)SPMethodID.SetNextHitOnKnockDown && data.Params[(int)SkillSpecialParameter.SP05_IsOnlyActive] == "1")
                            {
                                bSF105 = true;
                                break;
                            }
                        }
                        if (bSF105)
                        {
                            break;
                        }
                    }

                    // Any single buff with ImmunityBack set is enough to turn a knock-back into a
                    // normal hit.
                    bool bBuff66 = false;
                    foreach (var buff in Info.BuffContainer)
                    {
                        if (BuffMainData.Data[buff.Key].BuffData[(int)BuffMainDataParam.ImmunityBack] == "1")
                        {
                            bBuff66 = true;
                            break;
                        }
                    }

                    if (bSF105 && !bBuff66)
                    {
                        _mecanime.OnBack();
                    }
                    else
                    {
                        _mecanime.OnHit();
                    }

                    // 受擊材質
                    getMobShader();
                    // Starts the hit-shader timer; UpdateHitShader restores the shader once the
                    // timer has fallen from 1 to 0.
                    _hitEffectTimer = 1f;
                    _mobShader.InitShaderFromData(HitShaderID);
                }
            }
            // Cleared so a later HitTag without a new MakeHitEffect does not replay the same
            // reaction.
            DelaySkill = null;
        }
        /// <summary>
        /// Rebuilds this player's model in four asynchronous steps: download the base role parts,
        /// download the avatar items, combine them, then replace the old role object. roleAssetsRef
        /// is the same array as _modelParts, so parts already loaded stay and only empty slots are
        /// filled. callback runs once after the new object is set up.
        /// </summary>
        public void DownloadBaseRoleAssetThenCreateModel(OBDATEC.ClientPlugin.PlayerInfo info, Action callback)
        {
            if (_modelParts == null)
            {
                _modelParts = new GameObject[(int)Enum_BasePart.Max];
            }

            CurrentDownloadState = DownloadState.Loading;

            GameObject[] roleAssetsRef = _modelParts;

            BaseRoleParams param = new BaseRoleParams((int)info.PlayerGender, info.PlayerHairStyle, info.PlayerFaceStyle);
            StartCoroutine(
                AvatarManager.Instance.DownloadBaseRoleAvatar(4, param, (assets) =>
                {
                    for (int i = 0; i < assets.Length; i++)
                    {
                        // Empty results are skipped and slots that already hold a part are kept,
                        // so a part loaded earlier wins over a new download.
                        if (assets[i] == null) continue; if (roleAssetsRef[i] != null) continue;
                        roleAssetsRef[i] = assets[i];
                    }
                    // Snapshot of the avatar position data before combining; it is compared after
                    // combining to detect equipment changes made in the meantime.
                    string avatarPosStringRef = AvatarManager.Instance.GetAvatarPosDataString(info);

                    AvatarSetLoginProperty avatarSetTool = gameObject.AddComponent<AvatarSetLoginProperty>();
                    avatarSetTool.DownloadAvatarResources(roleAssetsRef, avatarPosStringRef, info.PlayerGender, (linkedItemList) =>
                    {
                        // all finished
                        Action<GameObject> onAllFinished = (combineReal) =>
                        {
                            DestroyCurrentRole(info);
                            InitPlayerSetting(combineReal, roleAssetsRef, info);

                            CurrentDownloadState = DownloadState.None;

                            if (callback != null)
                            {
                                callback.Invoke();
                                callback = null;
                            }
                        };
                        // 立刻先拿描圖來合併, 但合併完以後會再根據合併後的descendent list來重新合併
                        BaseCombineSetting combineSetting = new BaseCombineSetting();
                        combineSetting.MaskName = "Default";
                        StartCoroutine(AvatarManager.Instance.CreateAvatar(roleAssetsRef, info, null, combineSetting, (combineItem) =>
                        {
                            // combined successfully
                            string curAvatarPosString = AvatarManager.Instance.GetAvatarPosDataString(info);
                            // If the equipment data changed while combining, the model is combined
                            // once more with the same assets so it matches the latest data. The
                            // second result is used without another comparison.
                            if (curAvatarPosString == avatarPosStringRef)
                            {
                                onAllFinished(combineItem);
                            }
                            else
                            {
                                StartCoroutine(AvatarManager.Instance.CreateAvatar(roleAssetsRef, info, null, combineSetting, (recombineItem) =>
                                {
                                    // re-combine with latest descendents finished
                                    onAllFinished(recombineItem);
                                }));
                            }
                        }));
                    });
                }
                )
            );
        }

        /// <summary>
        /// Plays the pending heal skill's hit effect; it is called from FloatingBloodTextEffext for
        /// HP changes.
        /// </summary>
        public void OnHitByHeal()
        {
            if (DelayHealSkill != null && DelayHealSkill.HitEffect != "0")
            {
                EffectManager.StartEffect(gameObject, DelayHealSkill.HitEffect, 1f, false);
                DelayHealSkill = null;
            }
        }

        /// <summary>
        /// Duplicates are ignored, so HitTag reaches each damaged target once per tag even if
        /// several changes came from the same skill.
        /// </summary>
        public void RegistTarget(int id)
        {
            if (!_tmpSkillTargetIDList.Contains(id))
            {
                _tmpSkillTargetIDList.Add(id);
            }
        }

        /// <summary>
        /// Runs every frame from Update. Example: at 60 fps each frame subtracts 5/60 ≈ 0.083 from
        /// the timer, so the hit shader is restored after about 12 frames.
        /// </summary>
        public void UpdateHitShader()
        {
            getMobShader();
            if (_hitEffectTimer > 0f)
            {
                _hitEffectTimer -= 5f*Time.deltaTime;
                if (_hitEffectTimer <= 0f)
                {
                    _mobShader.RestoreShaderFromData(HitShaderID);
                }
            }
        }
        /// <summary>
        /// Requires _mecanime; it is called only after Start has created it.
        /// </summary>
        public virtual void OnInterAct()
        {
            _mecanime.InterAct();
        }

        /// <summary>
        /// Debug helper that shows a floating number with no delay, treating a non-negative diff as
        /// a rise and always styling it for the local player.
        /// </summary>
        public void TestFloatingText(int diff, FloatingTextManager.Recover recover, FloatingTextManager.TextType type, bool isCrit, bool isOther)
        {
            FloatingBloodTextEffext(diff, recover, diff >= 0, 0, type, isCrit, isOther, true);
        }

        public void TestBuffFloatingText(string text, string icon, FloatingTextManager.TextType type)
        {
            FloatingTextManager.DisplayBuffFloatingText(text, icon, gameObject, 0f, type);
        }

        /// <summary>
        /// count indexes _avatars directly; an index outside the array throws.
        /// </summary>
        public virtual void OnSkillAvatar(int count)
        {
            Object.Destroy(_avatars[count]);
        }

        /// <summary>
        /// Replays the oldest queued change from attackerID, called by that attacker's HitTag. The
        /// loop runs exactly Count times, so every entry is looked at once. Entries older than 3 s
        /// are recycled, entries from other attackers go back to the end of the queue, and the
        /// first match is shown through OnCombat before the loop stops.
        /// </summary>
        public virtual void HitByTag(int attackerID)
        {
            if (_changeData.Count > 0)
            {
                // Example: queue [A 1 s, B 4 s, A 0.5 s] and attacker A: the first A is shown and
                // the loop stops, leaving B and the second A. With attacker C instead, both A
                // entries move back to the queue and B (4 s old) is recycled.
                for (int i = _changeData.Count; i != 0; --i)
                {
                    TempChangeData data = _changeData.Dequeue();
                    float time = Time.time - data.BornTime;
                    if (time > 3f)
                    {
                        _changeDataRecycle.Enqueue(data);
                        continue;
                    }
                    if (data.AttackerID != attackerID)
                    {
                        _changeData.Enqueue(data);
                        continue;
                    }
                    OnCombat(data.Type, data.AttackerID, data.PrevData, data.AfterData, data.IsCrit, data.NeedShowDigit, false, 0, 0);
                    _changeDataRecycle.Enqueue(data);
                    break;
                }
            }
        }

        /// <summary>
        /// Animation event called when this attacker's swing connects. weapon is the animator layer
        /// the event belongs to. For players, events from another weapon layer are ignored, so only
        /// the active layer's tags count.
        /// </summary>
        public void HitTag(int weapon)
        {
            if(Info == null)
            {
                return;
            }
            OBDATEC.ClientPlugin.PlayerInfo info = _info as OBDATEC.ClientPlugin.PlayerInfo;
            //check weapon
            if (info != null)
            {
                if (global::AvatarHelper.Instance.GetAinmatorLayer(info.PlayerWeapon) != weapon)
                {
                    return;
                }
            }
            // Hit stop: the attacker's animator runs at 0.1 speed until HitEndTag or the safety
            // timer restores it. Each registered target then plays its reaction (OnHit) and shows
            // the queued numbers from this attacker (HitByTag).
            if (_tmpSkillTargetIDList.Count > 0)
            {
                Animator animator = gameObject.GetComponent<Animator>();
                if (animator != null)
                {
                    animator.speed = 0.1f;
                    _speedSafetyTimer = _safetyTime;
                }

                for (int i = 0; i < _tmpSkillTargetIDList.Count; ++i)
                {
                    if (Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects.ContainsKey(_tmpSkillTargetIDList[i]))
                    {
                        GameObject targetObject = Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects[_tmpSkillTargetIDList[i]];
                        if (targetObject != null)
                        {
                            PlayerInfoComponent com = targetObject.GetComponent<PlayerInfoComponent>();
                            if (com != null)
                            {
                                com.OnHit();
                                com.HitByTag(Info.ActorInfoID);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Animation event that ends the hit stop started by HitTag, with the same weapon-layer
        /// check. The safety timer is cleared so Update does not reset the speed again.
        /// </summary>
        public void HitEndTag(int weapon)
        {
            OBDATEC.ClientPlugin.PlayerInfo info = _info as OBDATEC.ClientPlugin.PlayerInfo;
            //check weapon
            if (info != null)
            {
                if (global::AvatarHelper.Instance.GetAinmatorLayer(info.PlayerWeapon) != weapon)
                {
                    return;
                }
            }

            Animator animator = gameObject.GetComponent<Animator>();
            if (animator != null)
            {
                animator.speed = 1f;
                _speedSafetyTimer = 0f;
            }
        }

        /// <summary>
        /// Plays the take-out or take-off effect for this player's gender and current weapon layer,
        /// looked up in one of the static tables. Mobs get no weapon effect. A missing gender or
        /// layer logs an error and plays nothing.
        /// </summary>
        public void StartWeaponEffect(Dictionary<int, Dictionary<int, string>> genderCareerToEffectNameDict)
        {
            if (_info is MobInfo)
            {
                return;
            }
            OBDATEC.ClientPlugin.PlayerInfo info = _info as OBDATEC.ClientPlugin.PlayerInfo;
            if (!genderCareerToEffectNameDict.ContainsKey((int)info.PlayerGender))
            {
                CommonLogger.Error("[PlayerInfoComponent.OnWeaponEffectStart] genderCareerToEffectNameDict not contain key [" + info.PlayerGender + "]");
                return;
            }

            int layerIndex = AvatarHelper.Instance.GetAinmatorLayer(info.PlayerWeapon);
            Dictionary<int, string> effectNameDict = genderCareerToEffectNameDict[(int)info.PlayerGender];

            if (!effectNameDict.ContainsKey(layerIndex))
            {
                CommonLogger.Error("[PlayerInfoComponent.OnWeaponEffectStart] effectNameDict not contain key [" + layerIndex + "]");
                return;
            }

            EffectManager.StartEffect(gameObject, effectNameDict[layerIndex], 1f, false);
        }

        /// <summary>
        /// In the login scene the weapon state is applied at once, creating the animator, nav and
        /// Mecanime references if needed. In other scenes the take-out motion is deferred until
        /// IntroCameraController's last intro ends, through RunSwitchTakeOutWeaponMotion.
        /// </summary>
        public void CheckWeaponState()
        {
            if (SceneManager.Instance.CurrentSceneType == SceneType.Login)
            {
                if (_animator == null)
                {
                    _animator = GetComponent<Animator>();
                }

                if (_navi == null)
                {
                    _navi = gameObject.AddComponent<BaseNavController>();
                }

                int state = (Info as OBDATEC.ClientPlugin.PlayerInfo).CurrnetWeaponState;
                if (state == (int)WeaponState.TakeOut)
                {
                    _animator.SetBool("WeponOutReady", true);
                }

                if (_mecanime == null)
                {
                    _mecanime = gameObject.AddComponent<MecanimeController>();
                }

                //Switch Weapon
                _mecanime.OnSwitchWeapon(state == (int)WeaponState.None
                    ? (int)ENUM_AVATAR_WEAPON_TYPE_FOR_ANI_LAYER.NONE
                    : global::AvatarHelper.Instance.GetAinmatorLayer((Info as OBDATEC.ClientPlugin.PlayerInfo).PlayerWeapon));
            }
            else
            {
                Debug.Log("[PlayerInfoComponent.CheckWeaponState] name is [" + (Info as OBDATEC.ClientPlugin.PlayerInfo).PlayerName + "]");
                // The handler removes itself when it runs, so each call here gives at most one
                // deferred take-out.
                IntroCameraController.Instance.IntroLastEndDelegate += RunSwitchTakeOutWeaponMotion;
            }
        }

        /// <summary>
        /// Reads the current skill's SkillVelocity parameter for the current combo step; returns 0
        /// when the skill lacks that function or there is no MecanimeController. float.Parse throws
        /// on a non-numeric parameter.
        /// </summary>
        public float DoSF125()
        {
            SpecialFunctionData sfRef = FindSpecialFunction(SPFuncConditionType.BeforeLaunching, (int)SPMethodID.SkillVelocity);
            if (sfRef != null && _mecanime != null)
            {
                return float.Parse(sfRef.Params[_mecanime.Combo]);
            }
            return 0;
        }

        #region private method

        /// <summary>
        /// Creates any missing nav, collider, Mecanime and map item components, then places the
        /// character from _info. The local player is map type 1. Every other instance takes its
        /// type from OnUpdateTeam and is refreshed through the local player's UpdateTeamCallback.
        /// </summary>
        protected virtual void Start()
        {
            _transform = gameObject.transform;
            _gameobject = gameObject;

            if (_navi == null)
            {
                _navi = gameObject.AddComponent<BaseNavController>();
            }

            if (_collider == null)
            {
                _collider = gameObject.AddComponent<CapsuleCollider>();
            }

            if (_mecanime == null)
            {
                _mecanime = gameObject.AddComponent<MecanimeController>();
                _mecanime.CurrentStyle = MecanimeController.MoveStyle.None;
            }

            if (_animator == null)
            {
                _animator = gameObject.GetComponent<Animator>();
            }

            if (_mapItem == null)
            {
                _mapItem = gameObject.AddComponent<NJGMapItem>();
                //_mapItem 設定
                if (this is MainPlayerInfoComponent)
                {
                    _mapItem.type = 1;
                }
                else if (this is PlayerInfoComponent)
                {
                    // The assignment replaces any previous callback, so only the component that
                    // ran Start most recently gets team updates.
                    OnUpdateTeam();
                    ((MainPlayerInfoComponent.Current.Info) as OBDATEC.ClientPlugin.PlayerInfo).UpdateTeamCallback = OnUpdateTeam;
                }
            }

            ShadowCreator shadow = GetComponentInChildren<ShadowCreator>();
            if (shadow != null)
            {
                // Characters on the LoadingResource layer keep their shadow on that layer. All
                // others put the shadow on the global projector layer.
                int loadResLayer = LayerMask.NameToLayer("LoadingResource");
                // 角色自身層 用於Login中的DOF的特殊需求
                if (gameObject.layer == loadResLayer)
                {
                    UIlayerSettingHelper.SettingLayer(shadow.gameObject, loadResLayer, true);
                }
                else
                {
                    UIlayerSettingHelper.SettingLayer(shadow.gameObject, GlobalProjectorManager.GlobalProjectorLayer, true);
                }

                // Widens the shadow on X and Z by 1.3 while keeping its height.
                shadow.transform.localScale = new Vector3(1.3f, 1f, 1.3f);
            }
            else
            {
                Debug.LogError("[PlayerInfoComponent.Start] Not expected Null. objname: " + gameObject.name +
                    ", shadow null? " + (shadow == null), gameObject);
            }

            if (_info != null)
            {
                // Position, facing and nav speed come straight from the info, so the character
                // appears where the server has it.
                _transform.position = _info.Position;
                OnFaceToChange(0, _info.FaceTo);
                _navi.Speed = _info.MoveSpeed;
                _navi.MaxSpeed = _info.MoveSpeed;

                // 武器掛載
                OBDATEC.ClientPlugin.PlayerInfo playerInfo = _info as OBDATEC.ClientPlugin.PlayerInfo;
                int weapon = playerInfo.PlayerWeapon;
                int actionStyle = global::AvatarHelper.Instance.GetAinmatorLayer(weapon);

                // HP bars are spawned only for normal characters. Follower copies created by
                // InitFollow get none.
                if (_followStep == FollowStep.DontFollow)
                {
                    GameObject barObject = PoolHelper.Spawn(_bloodSilderPool, _bloodSilderPath, UIRootUISkillController.Instance.gameObject);
                    barObject.transform.position = Vector3.zero;
                    _baseBarInstance = barObject.GetComponent<UIBaseBar>();
                    _targetBarInstance = _baseBarInstance as UITargetPlayerBar;
                    _targetBarInstance.SetOwner(transform, this);

                    _targetBarInstance.TurnOn(GetComponentInChildren<Renderer>());
                }

                // With height 1.5 and center y 1, the capsule spans from y 0.25 to 1.75 above the
                // character's origin.
                _collider.height = 1.5f;
                _collider.radius = 0.5f;
                _collider.center = new Vector3(0, 1, 0);

                if (SceneManager.Instance.CurrentSceneType == SceneType.Battle)
                {
                    QuestVoiceManager.Instance.RegisterVoiceCtrl(GetComponent<VoiceController>(), RelationType.Player);
                }

                // 武器掛載
                if (SceneManager.Instance.CurrentSceneType != SceneType.Login)
                {
                    OnSwitchWeapon(actionStyle);
                }
                _navi.StoppingDistance = 0.01f;
            }
            else
            {
                Debug.LogError("[PlayerInfoComponent.Start] Not expected Null. _info null? " + (_info == null));
            }
        }

        /// <summary>
        /// Runs in this order: movement, rotation, hit shader, buffs, hit-stop safety, follower
        /// logic, weapon clearing, text delay, position marker, bounces, delayed HP replay and
        /// destruction check.
        /// </summary>
        protected virtual void Update()
        {
            // Unity's overloaded equality makes this true for a destroyed component.
            if (this == null)
            {
                return;
            }
            float deltaTime = Time.deltaTime;
            UpdatePosition();
            UpdateRotation();
            UpdateHitShader();
            UpdateBuff(deltaTime);

            // Only the frame in which the timer crosses below 0 restores the animator speed;
            // afterwards the timer stays negative and nothing runs.
            if (_speedSafetyTimer > 0f)
            {
                _speedSafetyTimer -= deltaTime;
                if (_speedSafetyTimer < 0f)
                {
                    Animator animator = gameObject.GetComponent<Animator>();
                    if (animator != null)
                    {
                        animator.speed = 1f;
                    }
                }
            }

            // Follower movement. The goal point is info position + (cos a, 0, sin a) × 1.5.
            // Example: angle 0 puts it 1.5 units along +X; angle π/2 puts it 1.5 units along +Z.
            if (_followStep == FollowStep.FollowNow)
            {
                _avatarTime -= Time.deltaTime;
                if (_avatarTime < 0)
                {
                    // Destroy is deferred to the end of the frame, so the rest of this Update
                    // still runs.
                    Destroy(gameObject);
                }
                if (Vector3.Distance(gameObject.transform.position, _info.Position) < Dist1)
                {
                    OnTargetChanged(0, _info.Position + 
                        (Vector3.right * Mathf.Cos(_avatarAngle) + Vector3.forward * Mathf.Sin(_avatarAngle)) * 1.5f);
                    _followStep = FollowStep.Followed;
                }
                else if (Vector3.Distance(gameObject.transform.position, _info.Position) > Dist2)
                {
                    OnTargetChanged(0, _info.Position + 
                        (Vector3.right * Mathf.Cos(_avatarAngle) + Vector3.forward * Mathf.Sin(_avatarAngle))*1.5f);
                }
            }

            // Once the followed info moves more than Dist2 away, the copy starts moving again and
            // its weapon model is cleared below.
            if (_followStep == FollowStep.Followed)
            {
                _avatarTime -= Time.deltaTime;
                if (_avatarTime < 0)
                {
                    Destroy(gameObject);
                }
                if (Vector3.Distance(gameObject.transform.position, _info.Position) > Dist2)
                {
                    OnTargetChanged(0, _info.Position + 
                        (Vector3.right * Mathf.Cos(_avatarAngle) + Vector3.forward * Mathf.Sin(_avatarAngle)) * 1.5f);
                    _followStep = FollowStep.FollowNow;
                    _needUpdateWeapon = true;
                }
            }

            if (_needUpdateWeapon)
            {
                _needUpdateWeapon = false;
                // Detaches and destroys the first child of Root/A_Weapon immediately, so the
                // follower shows no weapon while it moves.
                Transform weapon = transform.FindChild(_weaponEffectRoot[0]).FindChild("A_Weapon");
                if (weapon.childCount > 0)
                {
                    Transform weaponObject = weapon.GetChild(0);
                    weaponObject.parent = null;
                    DestroyImmediate(weaponObject.gameObject);
                }
            }

            _bloodTextDelayTime -= Time.deltaTime;
            if (_bloodTextDelayTime < 0) _bloodTextDelayTime = 0;


            // Marker for the server position: created when ShowRealPos turns on and destroyed when
            // it turns off. While shown, it follows the info's X and Z at 0.5 above this object's
            // height.
            if (realPos != null)
            {
                if (ShowRealPos)
                {
                    if (Info != null)
                    {
                        realPos.transform.position = new Vector3(Info.Position.x, transform.position.y + 0.5f, Info.Position.z);
                    }
                }
                else
                {
                    GameObject.Destroy(realPos);
                }
            }
            else if (ShowRealPos)
            {
                InitialRealPos();
            }

            // Only player infos carry bounce characters. A new Bounce starts only when none is
            // running, using the current skill's flying effect and speed.
            var tempInfo = _info as OBDATEC.ClientPlugin.PlayerInfo;
            if (tempInfo != null)
            {
                if (_bounce.Count == 0 && tempInfo.Characters.Count > 0)
                {
                    Bounce b = new Bounce();
                    b.SetEffectName(_skill.FlyingEffect);
                    b.SetEffectSpeed(_skill.FlyingVelocity);
                    b.SetParabola(tempInfo.IsParabola);
                    b.SetCharacters(tempInfo.Characters);
                    b.SetBeginPos(transform.position);
                    _bounce.Add(b);
                }
                // Iterates backwards so RemoveAt does not skip the next element.
                for (int i = _bounce.Count - 1; i >= 0; i--)
                {
                    _bounce[i].DoUpDate();
                    if (_bounce[i].IsFinish())
                    {
                        _bounce.RemoveAt(i);
                    }
                }
            }

            // Runs once, _beginTime seconds after spawn outside the login scene. HP stored by
            // SetHpToMecanime before a MecanimeController existed is applied now. 99999999 is the
            // "nothing stored" default, and it is written back after use so the same value is not
            // applied twice.
            if (SceneManager.Instance.CurrentSceneType != SceneType.Login && _beginTime > 0.0f)
            {
                _beginTime -= Time.deltaTime;
                if (_beginTime <= 0.0f)
                {
                    int iHP = (int)PlayerPrefs.GetInt(name + _setHP, 99999999);
                    if (iHP != 99999999 && _mecanime != null)
                    {
                        _mecanime.SetHP(iHP);
                        // An HP of 0 or below also marks this component as dead.
                        if (0 >= iHP)
                        {
                            _deadflag = Protocol.EntityBase.DeadFlagIndex.Dead;
                        }
                        PlayerPrefs.SetInt(name + _setHP, 99999999);
                    }
                }
            }
            _checkDestroyedFlag();
        }

        protected virtual void OnRemoveBuff(int buffID)
        {

        }

        /// <summary>
        /// Handles the info's removal: the spawner destroys the player, the nav, Mecanime and
        /// collider components are removed, and the casting and auto range effects are cleaned up.
        /// </summary>
        protected virtual void OnRemovedEvent()
        {
	        OBDATEC.ClientPlugin.PlayerInfo playerInfo = this._info as OBDATEC.ClientPlugin.PlayerInfo;
	        Zenlebex.Framework.Singleton<OBDATEC.ClientPlugin.SpawnerManager>.Instance.DestroyPlayer(playerInfo);

	        RemoveComponent();

	        if (cast != null)
	        {
		        EffectManager.StopEffect(cast);
	        }
	        if (_rangeEffectAuto != null)
	        {
		        if (_rangeEffectAuto.activeSelf)
		        {
			        PoolHelper.Despawn("Effect", _rangeEffectAuto, null);
		        }
		        _rangeEffectAuto = null;
	        }
        }

        /// <summary>
        /// Runs when the info finishes setup. Player-only properties (level, guild, weapon, death,
        /// equipment slots, weapon state) get handlers first, then actor properties shared with
        /// mobs. InitSkillHandler builds the skill dispatch table here, and the FX event is hooked
        /// last.
        /// </summary>
        protected virtual void OnSetupEvent()
        {
            if (_info is OBDATEC.ClientPlugin.PlayerInfo)
            {
                _info.AddPropertyChangeHandler((byte)Protocol.EntityBase.PlayerInfoProp.PlayerLevel, OnLevelChanged);
                _info.AddPropertyChangeHandler((byte)Protocol.EntityBase.PlayerInfoProp.GuildName, OnGuildNameChanged);
                _info.AddPropertyChangeHandler((byte)Protocol.EntityBase.PlayerInfoProp.PlayerWeapon, OnWeaponChanged);
                _info.AddPropertyChangeHandler((byte)Protocol.EntityBase.PlayerInfoProp.DeadFlag, OnDeadFlagChanged);
                _info.AddPropertyChangeHandler((byte)Protocol.EntityBase.PlayerInfoProp.PlayerAvatarHeadWear, OnAvatarHeadWearChanged);
                _info.AddPropertyChangeHandler((byte)Protocol.EntityBase.PlayerInfoProp.PlayerAvatarBodyUpper, OnAvatarBodyUpperChanged);
                _info.AddPropertyChangeHandler((byte)Protocol.EntityBase.PlayerInfoProp.PlayerAvatarBodyLower, OnAvatarBodyLowerChanged);
                _info.AddPropertyChangeHandler((byte)Protocol.EntityBase.PlayerInfoProp.PlayerAvatarWaist, OnAvatarWaistChanged);
                _info.AddPropertyChangeHandler((byte)Protocol.EntityBase.PlayerInfoProp.PlayerAvatarBack, OnAvatarBackChanged);
                _info.AddPropertyChangeHandler((byte)Protocol.EntityBase.PlayerInfoProp.PlayerWeaponState, OnWeaponStateChanged);
            }

            _info.AddActorInfoPropertyChangeHandler((byte)Protocol.EntityBase.ActorInfoProp.TargetPosition, OnTargetChanged);
            _info.AddActorInfoPropertyChangeHandler((byte)Protocol.EntityBase.ActorInfoProp.MoveSpeed, OnMoveSpeedChanged);
            _info.AddActorInfoPropertyChangeHandler((byte)Protocol.EntityBase.ActorInfoProp.FaceTo, OnFaceToChange);
            _info.AddActorInfoPropertyChangeHandler((byte)Protocol.EntityBase.ActorInfoProp.MoveType, OnMoveTypeChanged);
            _info.AddActorInfoPropertyChangeHandler((byte)Protocol.EntityBase.ActorInfoProp.CanBetargetUntil, OnCanBetargetUntilChange);
            _info.AddActorInfoPropertyChangeHandler((byte)Protocol.EntityBase.ActorInfoProp.BuffEffectList, OnBuffEffectListChange);

            InitSkillHandler();
            _info.AddUseFXEvent(OnUseFX);
        }

        /// <summary>
        /// Ignored until Start has cached the transform and a nav controller exists; otherwise the
        /// nav controller is sent straight to newPos.
        /// </summary>
        protected virtual void OnForceUpdatePosition(Vector3 newPos)
        {
            if (_transform == null)
            {
                return;
            }
            if (_navi == null)
            {
                return;
            }
            _navi.ForceDestination(newPos);
        }

        /// <summary>
        /// Forwards the server's range display request; the created projector is not kept here.
        /// </summary>
        protected virtual void OnShowSkillRange(Vector3 facrTo, SkillRangeInfo info, Vector3 center, byte skillRangeType)
        {
            CreateEffectRange(facrTo, info, center, skillRangeType);
        }

        /// <summary>
        /// Snaps the character to a server position only when it is more than 1 unit away
        /// horizontally, since the incoming height is replaced by the current one. Example: at
        /// (0,0,0), a new (0.8,5,0.5) gives 0.64+0.25 = 0.89 and is ignored, while (1,0,1) gives 2
        /// and teleports.
        /// </summary>
        protected virtual void OnPositionChanged(Vector3 value)
        {
            if (_transform != null)
            {
                value.y = _transform.position.y;
                if ((_transform.position - value).sqrMagnitude > 1.0f)
                {
                    NavMeshHit hit;
                    // Within 1 unit the height is taken from the nav mesh; without a nav mesh hit
                    // the current height is kept.
                    NavMesh.SamplePosition(value, out hit, 1.0f, NavMesh.AllAreas);
                    if (hit.hit)
                    {
                        value.y = hit.position.y;
                    }
                    _transform.position = value;

                    if (_navi != null)
                    {
                        // The nav destination is reset to the new spot so the character does not
                        // walk back to its old goal.
                        _navi.SetDestination(_transform.position);
                    }
                }
            }
        }

        protected virtual void OnPositionChanged(byte property, object value)
        {
            OnPositionChanged((Vector3)value);
        }

        /// <summary>
        /// Sends the nav controller to the new server target. For other players (not the local
        /// player and not mobs), AngularSpeed is set to 0.
        /// </summary>
        protected virtual void OnTargetChanged(byte property , object value)
        {
            if (_navi != null)
            {
                _navi.SetDestination((Vector3)value);
                if (Info.ActorInfoID != MainPlayerInfoComponent.Current.Info.ActorInfoID && !(Info is MobInfo))
                {
                    _navi.AngularSpeed = 0f;
                }
            }
        }

        /// <summary>
        /// When Start has not yet run (_gameobject is null), the cache is filled by looking up an
        /// object named "MainPlayerInfo". The nav controller is still taken from this component's
        /// own object. value must be a boxed float; any other type makes the cast throw.
        /// </summary>
        protected virtual void OnMoveSpeedChanged(byte property ,object value)
        {
            if (_gameobject == null)
            {
                _gameobject = GameObject.Find("MainPlayerInfo");
                _navi = gameObject.GetComponent<BaseNavController>();
                if (_navi == null)
                {
                    _navi = gameObject.AddComponent<BaseNavController>();
                }

                _navi.MaxSpeed = (float)value;
                _navi.Speed = (float)value;
            }
            else
            {
                if (_navi != null)
                {
                    _navi.MaxSpeed = (float)value;
                    _navi.Speed = (float)value;
                }
            }
        }

        protected virtual void OnMoveTypeChanged(byte property, object value)
        {
            
        }

        /// <summary>
        /// Looks at the local player's locked-on target, not at this character. If that target is a
        /// mob that still cannot be targeted (now is before CanBetargetUntil), the current click
        /// selection is cleared.
        /// </summary>
        protected virtual void OnCanBetargetUntilChange(byte property, object value)
        {
            if (UIMissionAzimuth.Instance.OwnPlayerAzimuth != null &&
                    UIMissionAzimuth.Instance.OwnPlayerAzimuth.IsLockOn)
            {
                var target = UIMissionAzimuth.Instance.OwnPlayerAzimuth.Target;
                MobInfoComponent com = target.gameObject.GetComponent<MobInfoComponent>();
                if (com != null)
                {
                    MobInfo mobInfo = (MobInfo)com.Info;
                    if (DateTime.Now < mobInfo.ActorInfo.CanBetargetUntil)
                    {
                        UserInputManager.Instance.ClickObject.RemoveClickObject();
                    }
                }
            }
        }

        protected virtual void OnBuffEffectListChange(byte property, object value)
        {
            
        }

        /// <summary>
        /// Each equipment slot change triggers a full avatar rebuild through
        /// CheckActorIDThenSetInitAvatarArray; the handlers differ only in the slot they pass.
        /// </summary>
        protected virtual void OnAvatarHeadWearChanged(byte property, object value)
        {
	        CheckActorIDThenSetInitAvatarArray((int)AvatarPosType.Hair, (int)value);
        }

        protected virtual void OnAvatarBodyUpperChanged(byte property, object value)
        {
            CheckActorIDThenSetInitAvatarArray((int)AvatarPosType.BodyUpper, (int)value);
        }

        protected virtual void OnAvatarBodyLowerChanged(byte property, object value)
        {
            CheckActorIDThenSetInitAvatarArray((int)AvatarPosType.BodyLower, (int)value);
        }

        protected virtual void OnAvatarWaistChanged(byte property, object value)
        {
            CheckActorIDThenSetInitAvatarArray((int)AvatarPosType.Waist, (int)value);
        }

        protected virtual void OnAvatarBackChanged(byte property, object value)
        {
            CheckActorIDThenSetInitAvatarArray((int)AvatarPosType.Back, (int)value);
        }

        /// <summary>
        /// Calls ExpChange(1, 1) on every level change, whatever the new level is.
        /// </summary>
        protected virtual void OnLevelChanged(byte property, object value)
        {
            UserInputManager.Instance.UserState.ExpChange(1, 1);
        }

        /// <summary>
        /// Ensures the nav, animator and Mecanime references exist, then adds a new AvatarWeapon
        /// component to build the weapon model. The Mecanime controller is passed only when the
        /// weapon is not put away (state None passes null).
        /// </summary>
        protected virtual void OnWeaponChanged(byte property, object value)
        {
            if (_navi == null)
            {
                _navi = gameObject.AddComponent<BaseNavController>();
            }

            if (_animator == null)
            {
                _animator = gameObject.GetComponent<Animator>();
            }

            if (_mecanime == null)
            {
                _mecanime = gameObject.AddComponent<MecanimeController>();
                _mecanime.CurrentStyle = MecanimeController.MoveStyle.None;
            }

            gameObject.AddComponent<global::AvatarWeapon>().CreateWeapon(gameObject, (int)value, false, false,
                (Info as OBDATEC.ClientPlugin.PlayerInfo).CurrnetWeaponState == (int)WeaponState.None ? null : _mecanime);
        }

        /// <summary>
        /// For the local player the change only updates AvatarHelper's intro and init flags. Other
        /// players re-apply their weapon state through CheckWeaponState.
        /// </summary>
        protected virtual void OnWeaponStateChanged(byte property, object value)
        {
            if (Info.ActorInfoID == MainPlayerInfoComponent.Current.Info.ActorInfoID)
            {
                AvatarHelper.Instance.SetIntroCheckWeaponState(-1);
                AvatarHelper.Instance.SetWeaponStatePropertyInitState(true);
            }
            else
            {
                CheckWeaponState();
            }
        }

        protected virtual void OnGuildNameChanged(byte property, object value)
        {
            if (_targetBarInstance != null)
            {
                _targetBarInstance.SetGuildName(value.ToString());
            }
        }

        /// <summary>
        /// Revival (Live) notifies the HP bar. Any other dead flag stops the casting effect and
        /// returns the auto range projector to the pool.
        /// </summary>
        protected virtual void OnDeadFlagChanged(byte property , object value)
        {
            if ((int)value == (int)Protocol.EntityBase.DeadFlagIndex.Live)
            {
                if (_targetBarInstance != null)
                {
                    _targetBarInstance.OnUseRevival();
                }
            }
            else
            {
                if (cast != null)
                {
                    EffectManager.StopEffect(cast);
                }
                if (_rangeEffectAuto != null)
                {
                    if (_rangeEffectAuto.activeSelf)
                    {
                        PoolHelper.Despawn("Effect", _rangeEffectAuto, null);
                    }
                    _rangeEffectAuto = null;
                }
            }
        }

        /// <summary>
        /// Applies the facing at once by looking along value. The start and target rotations are
        /// also stored for UpdateRotation, which restarts at time 0.
        /// </summary>
        protected virtual void OnFaceToChange(byte property , object value)
        {
            if (_transform == null)
            {
                return;
            }

            Vector3 tmp = (Vector3)value;
            tmp.y = 0f;

            _tarRot = Quaternion.LookRotation((Vector3)value);
            _startRot = _transform.rotation;
            _transform.rotation = _tarRot;
            _curRotTime = 0;
        }

        /// <summary>
        /// Empty virtual hooks for subclasses. OnSkillLaunching is called from StartLaunching;
        /// OnSkillCasting and OnSkillCanceling are called from StartCasting and StartChanneling.
        /// </summary>
        protected virtual void OnSkillLaunching(int skillID)
        {
            
        }

        protected virtual void OnSkillCasting()
        {
            
        }

        protected virtual void OnSkillCanceling()
        {
            
        }

        /// <summary>
        /// Both require a MecanimeController; they are reached only through
        /// OnSkillStateChangeHandler after setup.
        /// </summary>
        protected virtual void OnItemUsed()
        {
            _mecanime.ItemUse();
        }

        protected virtual void OnDodge()
        {
            _mecanime.Dodge();
        }

        protected virtual void OnSwitchWeapon(int actionStyle)
        {
            if (_mecanime != null)
            {
                _mecanime.OnSwitchWeapon(actionStyle);
            }
        }

        /// <summary>
        /// Dodge and ItemUse skill IDs first play their own animation, but every state, these
        /// included, is still routed through _castSkillHandlerDic by castState.
        /// </summary>
        protected virtual void OnSkillStateChangeHandler(int targetID , int skillID , byte castState)
        {
            if (skillID == (int)SlotID.Dodge)
            {
                OnDodge();
            }
            else if (skillID == (int)SlotID.ItemUse)
            {
                OnItemUsed();
            }
            _castSkillHandlerDic[castState](targetID, skillID);
        }

        /// <summary>
        /// id must be an integer string; int.Parse throws otherwise.
        /// </summary>
        protected virtual void OnEmotionHandler(string id)
        {
            _mecanime.Emotion(int.Parse(id));
        }

        /// <summary>
        /// A weapon state of None starts the take-off coroutine; any other state starts the
        /// take-out motion.
        /// </summary>
        protected virtual void OnWeaponStateHandler(int weaponState)
        {
            if (_animator == null)
            {
                _animator = GetComponent<Animator>();
            }

            if (weaponState == (int)WeaponState.None)
            {
                StartCoroutine(RunSwitchTakeOffWeaponMotion());
            }
            else
            {
                RunSwitchTakeOutWeaponMotion();
            }
        }

        protected virtual void OnReceiveGMMessage(string message)
        {
            
        }

        
        /// <summary>
        /// Entry point for stat changes. Changes from an attacker (attackerID &gt; 0) that wait for
        /// a hit tag are queued and this character registers as the attacker's target. The
        /// attacker's HitTag later shows them through HitByTag. Other changes are shown at once. HP
        /// goes to the Mecanime controller immediately in both cases, so the animation state does
        /// not wait for the numbers.
        /// </summary>
        protected virtual void OnDataChange(string type ,int attackerID ,int prevData ,int afterData ,bool isCrit ,bool needShowDigit ,bool ignoreHitTag ,int healHP ,int healSP)
        {
            if (attackerID > 0 && !ignoreHitTag)
            {
                TempChangeData data;
                // Reuses a recycled entry when one exists, so frequent hits allocate no new
                // objects.
                if (_changeDataRecycle.Count > 0)
                {
                    data = _changeDataRecycle.Dequeue();
                    data.SetAll(type, attackerID, prevData, afterData, isCrit, needShowDigit, true);
                }
                else
                {
                    data = new TempChangeData(type, attackerID, prevData, afterData, isCrit, needShowDigit, true);
                }
                _changeData.Enqueue(data);

                // Example: attacker 42 deals damage; the change is queued here, and this
                // character's ID is added to 42's target list. When 42's animation fires HitTag,
                // this.HitByTag(42) shows it. If no tag comes within 3 s, a later HitByTag
                // recycles it without showing it.
                if (Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects.ContainsKey(attackerID))
                {
                    GameObject attacker = Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects[attackerID];
                    if (attacker != null)
                    {
                        PlayerInfoComponent com = attacker.GetComponent<PlayerInfoComponent>();
                        if (com)
                            com.RegistTarget(Info.ActorInfoID);
                    }
                }

                SetHpToMecanime(type, afterData);
                return;
            }
            else
            {
                SetHpToMecanime(type, afterData);
            }

            OnCombat(type, attackerID, prevData, afterData, isCrit, needShowDigit, ignoreHitTag, healHP, healSP);
        }

        /// <summary>
        /// Only HP_CUR changes are passed on. Before a MecanimeController exists, the value is
        /// stored in PlayerPrefs, and Update applies it once _beginTime has passed.
        /// </summary>
        protected void SetHpToMecanime(string type, int afterData)
        {
            if (type.CompareTo("HP_CUR") == 0)
            {
                if (_mecanime != null)
                {
                    _mecanime.SetHP(afterData);
                }
                else
                {
                    PlayerPrefs.SetInt(name + _setHP, afterData);
                }
            }
        }

        /// <summary>
        /// Shows an HP or SP change. isMainPlayer means the local player caused the change; it
        /// selects camera shake and the text style. Only mobs die here, when HP reaches 0 or below.
        /// The mob is then removed right after its number is shown.
        /// </summary>
        protected void OnCombat(string type ,int attackerID ,int prevData ,int afterData ,bool isCrit ,bool needShowDigit ,bool ignoreHitTag ,int healHP = 0 ,int healSP = 0)
        {
            bool death = false;
            if (type.CompareTo("HP_CUR") == 0)
            {
                int hpCur = afterData - prevData;
                bool hpCurRise = hpCur >= 0;
                bool isOther = false;
                bool isMainPlayer = false;
                if (MainPlayerInfoComponent.IsCurrentNull())
                {
                    CommonLogger.Error("[PlayerInfoComponent.OnCombat] MainPlayerInfoComponent is null");
                }
                else if (attackerID == MainPlayerInfoComponent.Current.Info.ActorInfoID)
                {
                    isMainPlayer = true;
                }
                //判斷死亡
                if (afterData <= 0 && Info is MobInfo)
                {
                    death = true;
                }


                if (Info == null)
                    return;
                // 最大血量是否小於前一次血量
                if (!hpCurRise)
                {
                    Dictionary<string, int> attr = Info.CombatInfo.FinalAttrData;
                    if (afterData == attr["HP_MAX"])
                    {
                        return;
                    }
                    // 0.25 + 0.25 = 0.5 s.
                    _hitDuration = _defaultHitTime + _hitDelayTime;
                    if (isMainPlayer)
                    {
                        // The camera shake component lives on the local player's object and is
                        // added on first use; a critical hit is passed through to the shake.
                        _shaker = MainPlayerInfoComponent.Current.gameObject.GetComponent<SimpleShakeCameraController>();
                        if (_shaker == null)
                        {
                            _shaker = MainPlayerInfoComponent.Current.gameObject.AddComponent<SimpleShakeCameraController>();
                        }
                        _shaker.Shake(isCrit);
                    }
                }

                //Floating Text
                if (!(Info is OBDATEC.ClientPlugin.PlayerInfo))
                {
                    if (!isMainPlayer)
                    {
                        isOther = true;
                    }
                }

                if (needShowDigit)
                {
                    // Changes that skipped the hit-tag path never went through HitTag, so the hit
                    // reaction for an HP loss is played here.
                    if (ignoreHitTag && !hpCurRise)
                    {
                        OnHit();
                    }

                    // healHP is added to the shown number. Example: hpCur -300 with healHP 50
                    // shows -250.
                    if (healHP == 0)
                        FloatingBloodTextEffext(hpCur, FloatingTextManager.Recover.HP, hpCurRise, 0f, FloatingTextManager.TextType.Digit,
                        isCrit, isOther, isMainPlayer);
                    else
                        FloatingBloodTextEffext(hpCur + healHP, FloatingTextManager.Recover.HP, hpCurRise, 0f, FloatingTextManager.TextType.Digit,
                        isCrit, isOther, isMainPlayer);
                }
                if (death)
                {
                    _baseBarInstance.SetVisiable(false);
                    (Info as MobInfo).OnRemovedEvent();
                }
            }
            else if (type.CompareTo("SP_CUR") == 0)
            {
                int spCur = afterData - prevData;
                bool spCurRise = spCur >= 0;
                bool isMainPlayer = false;
                if (!MainPlayerInfoComponent.IsCurrentNull() && attackerID == MainPlayerInfoComponent.Current.Info.ActorInfoID)
                {
                    isMainPlayer = true;
                }
                if(!spCurRise)
                {
                    return;
                }

                if (!needShowDigit)
                    return;

                if (healSP == 0)
                    FloatingBloodTextEffext(spCur, FloatingTextManager.Recover.SP, spCurRise, _bloodTextDelayTime, FloatingTextManager.TextType.Digit, isCrit, false, isMainPlayer);
                else
                    FloatingBloodTextEffext(spCur + healSP, FloatingTextManager.Recover.SP, spCurRise, _bloodTextDelayTime, FloatingTextManager.TextType.Digit, isCrit, false, isMainPlayer);
            }
        }

        /// <summary>
        /// An empty fxid plays nothing.
        /// </summary>
        protected virtual void OnUseFX(String fxid)
        {
            {
                if (fxid != String.Empty)
                {
                    EffectManager.StartEffect(gameObject, fxid, 1f, false);
                }
        
            }
        }

        /// <summary>
        /// In the buff data, "0" means no localization text or no icon. Type "1" shows as a buff
        /// tag, "2" as a debuff tag, and any other value keeps the default buff tag. Nothing is
        /// shown when both text and icon are absent.
        /// </summary>
        protected virtual void OnBuffSetFloatingText(BuffMainData data)
        {
            string text;
            FloatingTextManager.TextType type = FloatingTextManager.TextType.BuffTag;
            if (data.BuffData[(int)BuffMainDataParam.LocalizationID].CompareTo("0") != 0)
            {
                text = Localization.Get(data.BuffData[(int)BuffMainDataParam.LocalizationID]);
            }
            else
            {
                text = null;
            }
            String icon;
            if (data.BuffData[(int)BuffMainDataParam.IconID].CompareTo("0") != 0)
            {
                icon = data.BuffData[(int)BuffMainDataParam.IconID];
            }
            else
            {
                icon = null;
            }

            if (data.BuffData[(int)BuffMainDataParam.Type] == "1")
            {
                type = FloatingTextManager.TextType.BuffTag;
            }
            else if (data.BuffData[(int)BuffMainDataParam.Type] == "2")
            {
                type = FloatingTextManager.TextType.DebuffTag;
            }
            if (text != null || icon != null)
            {
                FloatingBuffTextEffext(text, icon, 0f, type);
            }
        }

        /// <summary>
        /// Buffs of type "2" (the debuff type above) also play the stun voice when a
        /// VoiceController exists.
        /// </summary>
        protected virtual void OnAddBuff(BuffMainData data)
        {
            if (data.BuffData[(int) BuffMainDataParam.Type] == "2")
            {
                VoiceController voice = GetComponent<VoiceController>();
                if (voice)
                {
                    voice.Play(VoiceController.Voice.Stun);
                }
            }
        }

        /// <summary>
        /// Sets the map marker type from the local player's team. 2 means no team or not a member;
        /// 3 means this player's name is in the team's member list (exact string match). Without a
        /// local player, or for non-player infos inside a team, nothing changes.
        /// </summary>
        protected virtual void OnUpdateTeam()
        {
            if (MainPlayerInfoComponent.IsCurrentNull())
            {
                return;
            }
            global::Protocol.TeamData teamData = (MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo).TeamData;
            if (teamData == null)
            {
                _mapItem.type = 2;
            }
            else
            {
                OBDATEC.ClientPlugin.PlayerInfo info = _info as OBDATEC.ClientPlugin.PlayerInfo;
                if (info == null)
                {
                    return;
                }
                String name = info.PlayerName;
                bool bInTeam = false;
                foreach(String member in teamData.MemberList)
                {
                    if (member.CompareTo(name) == 0 )
                    {
                        bInTeam = true;
                        break;
                    }
                }
                if (bInTeam)
                {
                    _mapItem.type = 3;
                }
                else
                {
                    _mapItem.type = 2;
                }
            }
        }

        /// <summary>
        /// Spawns a ground projector that previews a skill's area. The prefab is chosen by shape
        /// and sized from the spread parameters, then placed, rotated and given a CountDownDestroy
        /// controller. Player casters use the "_mf" prefab variants. Returns null for point,
        /// unknown shapes and unsupported sector angles.
        /// </summary>
        protected virtual GameObject CreateEffectRange(Vector3 faceTo, SkillRangeInfo skillRangeInfo, Vector3 skillPos, byte skillRangeType)
        {
            //Set Face To
            if (faceTo != Vector3.zero && Info.FaceTo != faceTo)
            {
                OnFaceToChange(0, faceTo);
            }
            GameObject effectObj = null;
            Projector projector;
            Vector3 vPosition;
            SkillMainData skill = BaseData<int, SkillMainData>.Data[skillRangeInfo.SkillID];
            //Spawn Effect
            string tag = string.Empty;
            if (_info is global::OBDATEC.ClientPlugin.PlayerInfo)
            {
                tag = "_mf";
            }
            switch (skill.SpreadShape)
            {
                case SkillSpreadShape.Point:
                    {
                        Debug.LogError("[PlayerInfo.CreateEffectRange] SpreadShape is Point and can not show the range effect, SkillID: " + skillRangeInfo.SkillID, gameObject);
                        break;
                    }
                case SkillSpreadShape.Sector:
                    {
                        // Only sector angles of 45, 60, 90, 120 and 180 have prefabs; any other
                        // angle logs an error and returns null without spawning.
                        switch ((int)skill.SpreadParam2)
                        {
                            case 45:
                                effectObj = PoolHelper.Spawn("Effect", "ResourcesAB/Effect/Ef_Icon_Range45D" + tag);
                                break;
                            case 60:
                                effectObj = PoolHelper.Spawn("Effect", "ResourcesAB/Effect/Ef_Icon_Range60D" + tag);
                                break;
                            case 90:
                                effectObj = PoolHelper.Spawn("Effect", "ResourcesAB/Effect/Ef_Icon_Range90D" + tag);
                                break;
                            case 120:
                                effectObj = PoolHelper.Spawn("Effect", "ResourcesAB/Effect/Ef_Icon_Range120D" + tag);
                                break;
                            case 180:
                                effectObj = PoolHelper.Spawn("Effect", "ResourcesAB/Effect/Ef_Icon_Range180D" + tag);
                                break;
                            default:
                                {
                                    Debug.LogError("Without this angle");
                                    return null;
                                }
                        }
                        // Example with FindParam(SpreadParam1) = 10: the projector moves 5 forward
                        // and gets size 5.5 (10 × 1.1 / 2). At 90° it is also shifted to x = -5.
                        // At 120° and 180° it stays centered (z 0) with size 11, since these
                        // sectors reach behind the caster's side.
                        projector = effectObj.GetComponentInChildren<Projector>();
                        vPosition = projector.transform.localPosition;
                        vPosition.z = SkillCommon.FindParam(skill.SpreadParam1) / 2;
                        if (skill.SpreadParam2 == 90)
                        {
                            vPosition.x = -vPosition.z;
                        }
                        if (skill.SpreadParam2 == 120 || skill.SpreadParam2 == 180)
                        {
                            vPosition.z = 0;
                        }
                        projector.transform.localPosition = vPosition;
                        projector.orthographicSize =  SkillCommon.FindParam(skill.SpreadParam1) * 1.1f / 2;
                        if (skill.SpreadParam2 == 90)
                        {
                            vPosition.x = -vPosition.z;
                        }
                        if (skill.SpreadParam2 == 120 || skill.SpreadParam2 == 180)
                        {
                            projector.orthographicSize = SkillCommon.FindParam(skill.SpreadParam1) * 1.1f;
                        }
                        break;
                    }
                // Example with length L = FindParam(SpreadParam1) = 8 and SpreadParam2 = 2: the
                // projector moves 4 forward, its size is 4 × 1.1 = 4.4 and its aspect ratio is 2 /
                // 8 = 0.25. The width is SpreadParam2 taken as is.
                case SkillSpreadShape.Rectangle:
                    {
                        effectObj = PoolHelper.Spawn("Effect", "ResourcesAB/Effect/Ef_Icon_RangeBox" + tag);
                        projector = effectObj.GetComponentInChildren<Projector>();
                        vPosition = projector.transform.localPosition;
                        vPosition.z = SkillCommon.FindParam(skill.SpreadParam1) / 2;
                        projector.transform.localPosition = vPosition;
                        projector.orthographicSize = SkillCommon.FindParam(skill.SpreadParam1) / 2 * 1.1f;
                        projector.aspectRatio = (float)skill.SpreadParam2 / (float)SkillCommon.FindParam(skill.SpreadParam1);
                        break;
                    }
                case SkillSpreadShape.Circle:
                    {
                        // A self-centered circle with a range of 40 or more uses the second circle
                        // prefab; its size is SpreadParam2 × 1.1.
                        if (skill.SpreadPoint == SkillSpreadPoint.Self && (SkillCommon.FindParam(skill.SpreadParam1) >= 40))
                        {
                            effectObj = PoolHelper.Spawn("Effect", "ResourcesAB/Effect/Ef_Icon_RangeCircle2" + tag);
                        }
                        else
                        {
                            effectObj = PoolHelper.Spawn("Effect", "ResourcesAB/Effect/Ef_Icon_RangeCircle" + tag);
                        }
                        projector = effectObj.GetComponentInChildren<Projector>();
                        vPosition = projector.transform.localPosition;
                        vPosition.z = 0;
                        projector.transform.localPosition = vPosition;
                        projector.orthographicSize = skill.SpreadParam2 * 1.1f;
                        break;
                    }
                default:
                    {
                        Debug.LogError("[PlayerInfo.CreateEffectRange]RengeEffect default, SpreadShape: " + (int)skill.SpreadShape + ", skillID: " + skillRangeInfo.SkillID, gameObject);
                        break;
                    }
            }

            //Put Effect To Position
            if (effectObj)
            {
                // The effect is spawned inactive and handed to CountDownDestroy below.
                effectObj.SetActive(false);
                // Self-spread effects are parented to the caster so they move with it.
                if (skill.SpreadPoint == SkillSpreadPoint.Self)
                {
                    effectObj.transform.position = gameObject.transform.position + Vector3.up * 0.1f;
                    effectObj.transform.parent = gameObject.transform;
                }
                else if (skill.SpreadPoint == SkillSpreadPoint.Target)
                {
                    // Targets beyond MaximumRange are pulled in along the caster-to-target line,
                    // to the spread distance of this skill from the caster.
                    if (Vector3.Distance(gameObject.transform.position, skillPos) > SkillCommon.FindParam(skill.MaximumRange))
                    {
                        // Example: caster at the origin, MaximumRange 10, spread 6, target at
                        // (20,0,0): the effect is placed at (6,0.1,0) and is not parented.
                        Vector3 vv = skillPos;
                        Vector3 skillDirection = (skillPos - gameObject.transform.position).normalized;
                        skillDirection = skillDirection * SkillCommon.FindParam(skill.SpreadParam1) +
                                           gameObject.transform.position;
                        effectObj.transform.position = skillDirection + Vector3.up * 0.1f;
                    }
                    else
                    {
                        // An in-range rectangle is pulled back toward the caster by half its
                        // length, so its center sits between caster and target. Example: target
                        // (5,0,0) and length 4 give (3,0.1,0). It is then parented to the caster.
                        if (skill.SpreadShape == SkillSpreadShape.Rectangle)
                        {
                            Vector3 vv = skillPos;
                            Vector3 skillDirection = (skillPos - gameObject.transform.position).normalized;
                            vv -= skillDirection * SkillCommon.FindParam(skill.SpreadParam1) / 2;
                            effectObj.transform.position = vv + Vector3.up * 0.1f;
                            effectObj.transform.parent = gameObject.transform;
                        }
                        else
                        {
                            effectObj.transform.position = skillPos + Vector3.up * 0.1f;
                        }
                    }
                }
                //Set Rotation
                if (skillRangeType == 0)
                {
                    effectObj.transform.localRotation = Quaternion.identity;
                }
                else
                {
                    float yRot = (90f - gameObject.transform.eulerAngles.y) * Mathf.Deg2Rad;
                    float x = skillPos.x - gameObject.transform.position.x;
                    float z = skillPos.z - gameObject.transform.position.z;
                    float RotX = Mathf.Sin(yRot) * x - Mathf.Cos(yRot) * z;
                    float RotZ = Mathf.Sin(yRot) * z + Mathf.Cos(yRot) * x;
                    // Example with caster yaw 0: a target straight ahead (0,0,1) gives atan2(1,0)
                    // = 90° and a yaw of 0; a target to the right (1,0,0) gives atan2(0,1) = 0°
                    // and a yaw of 90°. Results under 1° in size snap to 0.
                    float outAngle = -(Mathf.Atan2(RotZ, RotX) * Mathf.Rad2Deg - 90) + gameObject.transform.eulerAngles.y;
                    if (Mathf.Abs(outAngle) < 1)
                    {
                        outAngle = 0;
                    }
                    effectObj.transform.rotation = Quaternion.Euler(new Vector3(0f, outAngle, 0f));
                    // When the local player's position equals this info's position, the effect
                    // simply uses the caster's yaw.
                    if (MainPlayerInfoComponent.Current.Info.Position == _info.Position)
                    {
                        effectObj.transform.rotation = Quaternion.Euler(new Vector3(0f, gameObject.transform.eulerAngles.y, 0f));
                    }
                }

                //SkillRange45D的特別處理
                _skillAngle = false;
                // 90° sectors get an extra 45° yaw to match the x offset set during sizing, and
                // _skillAngle records this.
                if (skill.SpreadShape == SkillSpreadShape.Sector && skill.SpreadParam2 == 90)
                {
                    _skillAngle = true;
                    effectObj.transform.localEulerAngles += Vector3.up * 45f;
                }

                //Script
                GameObject scriptObj = new GameObject("scriptController");
                CountDownDestroy scripts = scriptObj.GetComponent<CountDownDestroy>();
                if (scripts != null)
                {
                    if (_rangeEffectCountDownList.Contains(scripts))
                    {
                        _rangeEffectCountDownList.Remove(scripts);
                    }
                    UnityEngine.Object.Destroy(scripts);
                }

                // Each range effect gets its own controller on a new "scriptController" object.
                // The controller receives the skill, the effect, the casting time and the delay,
                // and is tracked so destroyAllRangeEffect can remove it early.
                scripts = scriptObj.AddComponent<CountDownDestroy>();
                scripts.SetSkill(skill, skillPos);
                scripts.SetEffect(effectObj);
                scripts.SetTime(SkillCommon.FindParam(BaseData<int, SkillDamageData>.Data[skillRangeInfo.SkillID].CastingTime), skillRangeInfo.DelayTime);
                scripts.InfoComponent = this;
                _rangeEffectCountDownList.Add(scripts);

            }
            return effectObj;
        }

        /// <summary>
        /// Tears down the parts created in Start. The nav goal is set to the current position
        /// before the nav controller is destroyed, Mecanime movement is disabled first, and the
        /// click selection is cleared if this character was selected.
        /// </summary>
        protected virtual void RemoveComponent()
        {
            if (_navi != null)
            {
                if (_transform != null)
                {
                    _navi.SetDestination(_transform.position);
                }
                Destroy(_navi);
                _navi = null;
            }

            if (_mecanime != null)
            {
                _mecanime.IsMoveable = false;
                Destroy(_mecanime);
                _mecanime = null;
            }

            if (_collider != null)
            {
                Destroy(_collider);
                _collider = null;
            }

            if (_isSelected)
            {
                UserInputManager.Instance.ClickObject.RemoveClickObject();
            }
        }

        /// <summary>
        /// Slerps from _startRot to _tarRot over _correctTime seconds.
        /// </summary>
        protected virtual void UpdateRotation()
        {
            if (_curRotTime < _correctTime)
            {
                _transform.rotation = Quaternion.Slerp(_startRot, _tarRot, _curRotTime / _correctTime);
                _curRotTime += Time.deltaTime;
            }
        }

        /// <summary>
        /// Movement speed eases off near the destination: speed = min(distance × MaxSpeed,
        /// MaxSpeed), and the animation gets the same value. Example: MaxSpeed 5 gives speed 2 at
        /// 0.4 units and 5 at 3 units. When the agent is idle, the animation speed is zeroed once.
        /// </summary>
        protected virtual void UpdatePosition()
        {
            if (_navi != null)
            {
                if (_navi.IsSetup && _navi.DesiredSpeed > 0)
                {
                    float var = Mathf.Min(Vector3.Distance(_transform.position, _navi.Destination) * _navi.MaxSpeed, _navi.MaxSpeed);
                    _navi.Speed = var;
                    _mecanime.SetSpeed(var);
                }
                else if (_mecanime.GetSpeed() > 0)
                {
                    _mecanime.SetSpeed(0);
                }
            }
        }

        /// <summary>
        /// Advances every buff timer, then removes the expired ones. Keys are collected first
        /// because removing from a Dictionary while enumerating it throws
        /// InvalidOperationException.
        /// </summary>
        protected virtual void UpdateBuff(float deltaTime)
        {
            if (Info != null && Info.BuffContainer != null)
            {
                Dictionary<int, BuffInfo> buffList = Info.BuffContainer;
                var iterator = buffList.GetEnumerator();
                List<int> removeList = new List<int>();
                while (iterator.MoveNext())
                {
                    var item = iterator.Current;
                    item.Value.Update(deltaTime);
                    if (item.Value.IsRemoveable())
                    {
                        removeList.Add(item.Key);
                    }
                }
                for (int i = 0; i < removeList.Count; i++)
                {
                    buffList.Remove(removeList[i]);
                }
            }
        }


        #endregion

        /// <summary>
        /// A difference of 0 shows nothing. Every HP change also runs OnHitByHeal, even when
        /// floating text is turned off globally.
        /// </summary>
        protected virtual void FloatingBloodTextEffext(int diff, FloatingTextManager.Recover recover, bool isIncrease, float delayTime, FloatingTextManager.TextType type, bool isCrit, bool isOther, bool isMainPlayer)
        {
            if (diff == 0)
                return;
			if(recover == FloatingTextManager.Recover.HP)
				OnHitByHeal();
            if (!AvatarHelper.Instance.IsFloatingTextEffext)
            {
                return;
            }

            FloatingTextManager.DisplayFloatingText(diff, recover, gameObject, delayTime, type, isCrit, isOther, isMainPlayer);
        }

        /// <summary>
        /// An icon of "0" shows nothing, and nothing is shown when floating text is turned off
        /// globally.
        /// </summary>
        protected virtual void FloatingBuffTextEffext(string text, string icon, float delayTime, FloatingTextManager.TextType type)
        {
            if (icon == "0")
                return;
            if (!AvatarHelper.Instance.IsFloatingTextEffext)
            {
                return;
            }
            FloatingTextManager.DisplayBuffFloatingText(text, icon, gameObject, delayTime, type);
        }

        /// <summary>
        /// Hooks the weapon-state (players only), skill-state and emotion events. It also builds
        /// the six-entry dispatch table used by OnSkillStateChangeHandler.
        /// </summary>
        protected virtual void InitSkillHandler()
        {
            if (_info is OBDATEC.ClientPlugin.PlayerInfo)
            {
                _info.AddWeaponStateEvent(OnWeaponStateHandler);
            }
            _info.AddSkillStateChangeEvent(OnSkillStateChangeHandler);
            _info.AddEmotionEvent(OnEmotionHandler);

            _castSkillHandlerDic = new Dictionary<byte, Action<int, int>>();
            _castSkillHandlerDic.Add((byte)Protocol.EntityBase.SkillRPCType.StartCasting, StartCasting);
            _castSkillHandlerDic.Add((byte)Protocol.EntityBase.SkillRPCType.StartChanneling, StartChanneling);
            _castSkillHandlerDic.Add((byte)Protocol.EntityBase.SkillRPCType.StartLaunching, StartLaunching);
            _castSkillHandlerDic.Add((byte)Protocol.EntityBase.SkillRPCType.StopCasting, StopCasting);
            _castSkillHandlerDic.Add((byte)Protocol.EntityBase.SkillRPCType.StopChanneling, StopChanneling);
            _castSkillHandlerDic.Add((byte)Protocol.EntityBase.SkillRPCType.MakeHitEffect, MakeHitEffect);
        }

        /// <summary>
        /// Starts a skill cast. It clears the previous target list, works out where a later flying
        /// effect should aim and runs the SF400 range preview. It then replaces the casting effect
        /// and starts the casting animation, with nav rotation turned off until StartLaunching.
        /// </summary>
        protected virtual void StartCasting(int targetID , int skillID)
        {
            _tmpSkillTargetIDList.Clear();
            _flyEffectTargetPos = Vector3.zero;
            _skill = BaseData<int, SkillMainData>.Data[skillID];

            _duringSkill = true;
            if (_skill.SightingTypes == SkillSightingTargetType.Enemy || 
                _skill.SightingTypes == SkillSightingTargetType.Friend)
            {
                // Rectangle skills aim at a point SpreadParam1 ahead along the caster's yaw, 1
                // unit up. Example: yaw 90° and range 10 give position + (10, 1, 0).
                if (_skill.SpreadShape == SkillSpreadShape.Rectangle)
                {
                    float radianAngle = gameObject.transform.localEulerAngles.y * Mathf.Deg2Rad;
                    _flyEffectTargetPos = gameObject.transform.position + Vector3.forward * SkillCommon.FindParam(_skill.SpreadParam1) * Mathf.Cos(radianAngle) + Vector3.up + Vector3.right * SkillCommon.FindParam(_skill.SpreadParam1) * Mathf.Sin(radianAngle);
                }
                else
                {
                    GameObject lockTarget = null;
                    var objs = Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects;
                    if (objs.ContainsKey(targetID))
                    {
                        lockTarget = objs[targetID];
                        // Target-spread skills aim at the locked target. Beyond MaximumRange the
                        // aim is pulled in to SpreadParam1 along the caster-to-target line, as in
                        // CreateEffectRange.
                        if (_skill.SpreadPoint == SkillSpreadPoint.Target && lockTarget != null)
                        {
                            if(Vector3.Distance(gameObject.transform.position, lockTarget.transform.position)>SkillCommon.FindParam(_skill.MaximumRange))
                            {
                                Vector3 vv = lockTarget.transform.position;
                                Vector3 skillDirection = (lockTarget.transform.position - gameObject.transform.position).normalized;
                                skillDirection = skillDirection * SkillCommon.FindParam(_skill.SpreadParam1) + gameObject.transform.position;
                                Vector3 v = skillDirection + Vector3.up * 0.1f;
                                _flyEffectTargetPos = new Vector3(v.x, v.y, v.z);
                            }
                            else
                            {
                                Vector3 v = lockTarget.transform.position;
                                _flyEffectTargetPos = new Vector3(v.x, v.y, v.z);
                            }
                        }
                    }
                }
            }

            //Special Function 400
            DoSF400(targetID);

            if (cast != null)
            {
                EffectManager.StopEffect(cast);
            }
            if (_mecanime != null)
            {
                if (_info is OBDATEC.ClientPlugin.PlayerInfo)
                {
                    OBDATEC.ClientPlugin.PlayerInfo playerInfo = _info as OBDATEC.ClientPlugin.PlayerInfo;
                    // Each gender prefers its own casting effect and falls back to the other
                    // gender's when its own is "0". Non-player casters try the male effect first.
                    if (playerInfo.PlayerGender == (int)PlayerGender.Male)
                    { 
                        if (_skill.CastingEffectMale != "0")
                            cast = EffectManager.StartEffect(gameObject, _skill.CastingEffectMale, 1f, false);
                        else if (_skill.CastingEffectFemale != "0")
                            cast = EffectManager.StartEffect(gameObject, _skill.CastingEffectFemale, 1f, false);
                    }
                    else if (playerInfo.PlayerGender == (int)PlayerGender.Female)
                    {
                        if (_skill.CastingEffectFemale != "0")
                            cast = EffectManager.StartEffect(gameObject, _skill.CastingEffectFemale, 1f, false);
                        else if (_skill.CastingEffectMale != "0")
                            cast = EffectManager.StartEffect(gameObject, _skill.CastingEffectMale, 1f, false);
                    }
                }
                else
                {
                    if (_skill.CastingEffectMale != "0")
                        cast = EffectManager.StartEffect(gameObject, _skill.CastingEffectMale, 1f, false);
                    else if (_skill.CastingEffectFemale != "0")
                        cast = EffectManager.StartEffect(gameObject, _skill.CastingEffectFemale, 1f, false);
                }

                // The casting animation is chosen by the skill's GroupID, not by its ID.
                _mecanime.Casting(SkillMainData.Data[skillID].GroupID);
                _navi.IsUpdateRotation = false;
                OnSkillCasting();
            }
            // Camera casting effects play only for the local player and replace any camera effect
            // already running.
            if (Camera.main != null && _skill.CastingCameraEffect != "0" && this is MainPlayerInfoComponent)
            {
                if (_cameraEffect != null)
                {
                    EffectManager.StopEffect(_cameraEffect);
                }
                _cameraEffect = EffectManager.StartEffect(Camera.main.gameObject, _skill.CastingCameraEffect, 1f, false);
            }

            _duringSkill = false;
        }

        /// <summary>
        /// Replaces any channel effect with the skill's ChannelEffect (an empty name plays nothing)
        /// and ends by calling the OnSkillCanceling hook.
        /// </summary>
        protected virtual void StartChanneling(int targetID , int skillID)
        {
            _skill = BaseData<int, SkillMainData>.Data[skillID];

            _duringSkill = true;

            if (channel != null)
            {
                EffectManager.StopEffect(channel);
            }

            if (_skill.ChannelEffect != string.Empty)
            {
                channel = EffectManager.StartEffect(gameObject, _skill.ChannelEffect, 1f, false);
            }

            _duringSkill = false;
            OnSkillCanceling();
        }

        /// <summary>
        /// Fires the skill: resolves the target object, finalizes the aim point, clears the casting
        /// effect and the auto range preview, and plays the launch effects and projectiles. It then
        /// starts the launch animation, with nav rotation turned back on.
        /// </summary>
        protected virtual void StartLaunching(int targetID , int skillID)
        {
            _tmpSkillTargetIDList.Clear();
            _skill = BaseData<int, SkillMainData>.Data[skillID];

            _duringSkill = true;
            GameObject targetObject = null;
            var objs = Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects;
            if (objs.ContainsKey(targetID))
            {
                targetObject = objs[targetID];
            }

            // Self-spread skills recompute the aim point, either ahead for rectangles or at the
            // target object. Otherwise any point set during StartCasting is kept.
            if (_skill.SpreadPoint == SkillSpreadPoint.Self)
            {
                if (_skill.SpreadShape == SkillSpreadShape.Rectangle)
                {
                    float radianAngle = gameObject.transform.localEulerAngles.y * Mathf.Deg2Rad;
                    _flyEffectTargetPos = gameObject.transform.position + Vector3.forward * SkillCommon.FindParam(_skill.SpreadParam1) * Mathf.Cos(radianAngle) + Vector3.up + Vector3.right * SkillCommon.FindParam(_skill.SpreadParam1) * Mathf.Sin(radianAngle);
                }
                else if (targetObject != null)
                {
                    _flyEffectTargetPos = targetObject.transform.position;
                }
            }

            if (cast != null)
            {
                EffectManager.StopEffect(cast);
            }
            if (_rangeEffectAuto != null)
            {
                if (_rangeEffectAuto.activeSelf)
                {
                    PoolHelper.Despawn("Effect", _rangeEffectAuto, null);
                }
                _rangeEffectAuto = null;
            }

            // The local player turns to face the target when the skill requires facing the enemy.
            if (this is MainPlayerInfoComponent && _skill.FaceToEnemy)
            {
                GameObject lockTarget = null;
                var objs2 = Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects;
                if (objs2.ContainsKey(targetID))
                {
                    lockTarget = objs2[targetID];
                    _transform.LookAt(lockTarget.transform.position);
                }
            }

            // Special Function, number 120
            DoSF120();
            DoSF109();

            // Special Function, number 113
            // Special Function, number 119
            // Special Function, number 111
            // Normal flying effect
            if (!DoSF113() && !DoSF119() && !DoSF111(targetObject) && _skill.FlyingVelocity > 0)
            {
                // A stored aim point takes priority over the target object.
                if (_flyEffectTargetPos != Vector3.zero)
                {
                    PlayFlyEffect(_flyEffectTargetPos, false, _skill.FlyingVelocity, false);
                }
                else
                {
                    PlayFlyEffect(targetObject, false, _skill.FlyingVelocity, false);
                }
            }

            _mecanime.OnLaunching(SkillMainData.Data[skillID]);
            _navi.IsUpdateRotation = true;
            OnSkillLaunching(skillID);
            if (Camera.main != null && _skill.LaunchCameraEffect != "0" && this is MainPlayerInfoComponent)
            {
                if (_cameraEffect != null)
                {
                    EffectManager.StopEffect(_cameraEffect);
                }
                _cameraEffect = EffectManager.StartEffect(Camera.main.gameObject, _skill.LaunchCameraEffect, 1f, false);
            }

            // Savior-group skills turn on the savior display for this player and mark it in the
            // team UI when that UI exists.
            if (_skill.GroupID == (int)SlotID.Savior)
            {
                SaviorController.Instance.TurnOn(Info as OBDATEC.ClientPlugin.PlayerInfo);
                if (UITeamMemberController.Instance != null)
                {
                    UITeamMemberController.Instance.SetSavior(Info as OBDATEC.ClientPlugin.PlayerInfo, true);
                }
            }

            _duringSkill = false;
            _flyEffectTargetPos = Vector3.zero;
        }

        /// <summary>
        /// Besides stopping the casting effect and animation, removes every range preview,
        /// including the auto one.
        /// </summary>
        protected virtual void StopCasting(int targetID , int skillID)
        {
            if (cast != null)
            {
                EffectManager.StopEffect(cast);
            }
            if (_mecanime != null)
            {
                _mecanime.StopCasting(skillID);
            }

            destroyAllRangeEffect();
        }

        protected virtual void StopChanneling(int targetID , int skillID)
        {
            if (channel != null)
            {
                EffectManager.StopEffect(channel);
            }
            if (_mecanime != null)
            {
                _mecanime.StopCasting(skillID);
            }
        }

        /// <summary>
        /// Damage data with any HP recovery counts as a heal and goes to the heal slot; everything
        /// else goes to the damage slot. OnHitByHeal or OnHit then consumes the slot.
        /// </summary>
        protected virtual void MakeHitEffect(int targetID, int skillID)
        {
            SkillDamageData skillDamage = BaseData<int, SkillDamageData>.Data[skillID];
            if (skillDamage.HPRecover != 0 || skillDamage.HPRecoverPercent != 0)
            {
                DelayHealSkill = BaseData<int, SkillMainData>.Data[skillID];
                DelayHealHit = DelayHealSkill.HitDelay;
            }
            else
            {
                DelaySkill = BaseData<int, SkillMainData>.Data[skillID];
                DelayHit = DelaySkill.HitDelay;
            }
        }

        /// <summary>
        /// Launches one projectile from the A_Fire_L bone, or from the root when that bone is
        /// absent. The effect name comes from SF118 for the current combo, else from the skill.
        /// With a target, it flies to the target's A_Target bone; without one, to a point
        /// SpreadParam1 ahead at launch height.
        /// </summary>
        protected virtual void PlayFlyEffect(GameObject target , bool isParabola , float velocity , bool isRandH)
        {
            string effectName = DoSF118();
            if (effectName == string.Empty)
            {
                effectName = _skill.FlyingEffect;
            }
            if (effectName != string.Empty)
            {
                FlyPathScript script = FlyPathScript.GetNewFlyPathScript("FlyPathScriptObj");
                script.gameObject.transform.position = FindRoot(gameObject, "A_Fire_L").position;
                if (target!=null)
                {
                    GameObject targetObj = FindRoot(target, "A_Target").gameObject;
                    script.SetSpeedToPos(targetObj, velocity, isParabola, isRandH);

                    //Delay
                    script.SetDelayTime(DoSF114());
                    EffectController effect = EffectManager.StartEffect(script.gameObject, effectName);
                    script.EffectControllerConten = effect;
                    script.gameObject.transform.LookAt(targetObj.transform);
                }
                else
                {
                    float radianAngle = gameObject.transform.localEulerAngles.y * Mathf.Deg2Rad;
                    // Example: caster yaw 0, range 8, fire bone 1.2 above the feet: the projectile
                    // flies to position + (0, 1.2, 8).
                    Vector3 hitRectanglePos = gameObject.transform.position + Vector3.up * (script.gameObject.transform.position.y - gameObject.transform.position.y) +
                                              Vector3.forward * SkillCommon.FindParam(_skill.SpreadParam1) *
                                              Mathf.Cos(radianAngle) +
                                              Vector3.right * SkillCommon.FindParam(_skill.SpreadParam1) *
                                              Mathf.Sin(radianAngle);
                    script.SetSpeedToPos(hitRectanglePos, velocity, isParabola, isRandH);

                    //Delay
                    script.SetDelayTime(DoSF114());

                    EffectController effect = EffectManager.StartEffect(script.gameObject, effectName);
                    script.EffectControllerConten = effect;
                    script.gameObject.transform.LookAt(hitRectanglePos);
                }
            }
        }

        /// <summary>
        /// Point-target variant. It always uses the skill's own flying effect and ignores SF118.
        /// </summary>
        protected virtual void PlayFlyEffect(Vector3 target , bool isParabola , float velocity , bool isRandH)
        {
            if (_skill.FlyingEffect != string.Empty)
            {
                FlyPathScript script = FlyPathScript.GetNewFlyPathScript("FlyPathScriptObj");
                script.gameObject.transform.position = gameObject.transform.position;
                script.gameObject.transform.position = FindRoot(gameObject, "A_Fire_L").position;

                script.SetSpeedToPos(target, velocity, isParabola, isRandH);

                //Delay
                script.SetDelayTime(DoSF114());

                EffectController effect = EffectManager.StartEffect(script.gameObject, _skill.FlyingEffect);
                script.EffectControllerConten = effect;
                script.gameObject.transform.LookAt(target);
            }
        }

        /// <summary>
        /// Shows an automatic range preview when the skill has SelfRangeReferCastingTime. The
        /// preview replaces any earlier one and lasts SP00 seconds, centered on the target. When
        /// SP01 is 1 and the shape is a rectangle or sector, the center instead lies along FaceTo
        /// at the target's distance.
        /// </summary>
        protected virtual void DoSF400(int targetID)
        {
            SpecialFunctionData sf400 = FindSpecialFunction(SPFuncConditionType.BeforeLaunching, (int)SPMethodID.SelfRangeReferCastingTime);
            if (sf400 != null)
            {
                if (_rangeEffectAuto != null)
                {
                    if (_rangeEffectAuto.activeSelf)
                    {
                        PoolHelper.Despawn("Effect", _rangeEffectAuto, null);
                    }
                    _rangeEffectAuto = null;
                }

                float time = float.Parse(sf400.Params[(int)SkillSpecialParameter.SP00_ShowTime]);
                GameObject lockTarget = null;
                var objs = Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects;
                if (objs.ContainsKey(targetID))
                {
                    lockTarget = objs[targetID];
                }
                SkillRangeInfo info = new SkillRangeInfo { DelayTime = time, SkillID = _skill.ID };
                Vector3 centerPos = lockTarget.transform.position;
                if (int.Parse(sf400.Params[(int) SkillSpecialParameter.SP01_PointToMouseDirection]) == 1)
                {
                    if (_skill.SpreadShape == SkillSpreadShape.Rectangle || _skill.SpreadShape == SkillSpreadShape.Sector)
                    {
                        // Example: caster at the origin, FaceTo (0,0,2), target at (3,0,4) at
                        // distance 5 gives the center (0,0,5).
                        centerPos = gameObject.transform.position + Info.FaceTo.normalized * Vector3.Distance(gameObject.transform.position, lockTarget.transform.position);
                    }
                }
                _rangeEffectAuto = CreateEffectRange(Vector3.zero, info, centerPos, (byte)Protocol.EntityBase.SkillRangeRPCType.Normal);
            }
        }

        /// <summary>
        /// Returns the first special function with MethodID id under the given condition of the
        /// current skill, or null when there is none or no skill has been cast yet.
        /// </summary>
        protected SpecialFunctionData FindSpecialFunction(SPFuncConditionType type, int id)
        {
            if (_skill == null)
                return null;
            List<SpecialFunctionData> list = _skill.SpecialFunctions[type];
            if (list.Count > 0)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].MethodID == id)
                    {
                        return list[i];
                    }
                }
            }
            return null;
        }

        #region GO

        #endregion
        #region GO RoleLogin

        /// <summary>
        /// One slot per base part, created lazily by DownloadBaseRoleAssetThenCreateModel and
        /// handed on to the rebuilt component through SetRoleAsset.
        /// </summary>
        private GameObject[] _modelParts;

        /// <summary>
        /// Caches the shader controller and adds one, with a warning, when the object has none.
        /// </summary>
        private void getMobShader()
        {
            if (_mobShader == null)
            {
                _mobShader = gameObject.GetComponent<MobShaderController>();
                if (_mobShader == null)
                {
                    _mobShader = gameObject.AddComponent<MobShaderController>();
                    Debug.LogWarning("[PlayerInfoComponent.getMobShader] not found MobShaderController(Component), add new one. gameObject.name: "
                        + gameObject.name, gameObject);
                }
            }
        }

        /// <summary>
        /// Loading blocks new avatar rebuilds; None allows them.
        /// </summary>
        private enum DownloadState
        {
            None = -1,
            Loading,
        }

        DownloadState CurrentDownloadState
        {
            get { return _downloadState; }
            set { _downloadState = value; }
        }



        /// <summary>
        /// Unsubscribes itself from IntroLastEndDelegate, so a deferred take-out runs only once per
        /// CheckWeaponState. A component whose player is gone (ReleaseInfo) takes nothing out.
        /// </summary>
        private void RunSwitchTakeOutWeaponMotion()
        {
            if (gameObject == null || _info == null)
            {
                return;
            }
            IntroCameraController.Instance.IntroLastEndDelegate -= RunSwitchTakeOutWeaponMotion;

            StartCoroutine(SwitchLayer());
        }

        /// <summary>
        /// 只有自己壓入武器時才需要
        /// </summary>
        private void ResetSelfMoveState()
        {
	        if (Info.ActorInfoID == OBDATEC.MainPlayerInfoComponent.Current.Info.ActorInfoID)
	        {
		        MainPlayerInfoComponent.Current.SetMovingState(Protocol.EntityBase.MovingState.Idle);
	        }
        }

        /// <summary>
        /// 收回武器
        /// </summary>
        private IEnumerator RunSwitchTakeOffWeaponMotion()
        {
            _animator.SetBool("WeponOutReady", false);
            _animator.SetTrigger("TakeWeaponBack");

            _mecanime.OnSwitchWeapon((int)ENUM_AVATAR_WEAPON_TYPE_FOR_ANI_LAYER.NONE);

            //effect
            StartWeaponEffect(_genderToCareerTakeWeaponOffEffectNameDict);

            yield return new WaitForSeconds(2.267f);

            //init use move state !!!!!!!!!
            ResetSelfMoveState();
        }

        /// <summary>
        /// 換武器佈局
        /// </summary>
        private IEnumerator SwitchLayer()
        {
            if (SceneManager.Instance.IsBattleMap())
            {
                // 因為劇情播放中，動作暫停。所以等待劇情結束
                while (DramaManager.Instance.State != DramaManager.DramaState.Idle)
                {
                    yield return new WaitForSeconds(0.1f);
                }
            }
            else
            {
                _animator.SetBool("WeponOutReady", true);
            }

            _animator.ResetTrigger("TakeWeaponBack");
            _animator.SetTrigger("TakeWeaponOut");

            //effect
            StartWeaponEffect(_genderToCareerTakeWeaponOutEffectNameDict);

            yield return new WaitForSeconds(1.3f);

            _mecanime.OnSwitchWeapon(global::AvatarHelper.Instance.GetAinmatorLayer((_info as OBDATEC.ClientPlugin.PlayerInfo).PlayerWeapon));

            yield return new WaitForSeconds(2.03f);

            //init use move state !!!!!!!!!
            ResetSelfMoveState();
        }

        /// <summary>
        /// Builds the server-position marker from two cylinders. The child sits 2 units along the
        /// parent's local Y at half width. The parent is rotated 90° about X, squashed to half
        /// height and parented to this object.
        /// </summary>
        private void InitialRealPos()
        {
            realPos = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
            MeshRenderer mesh = realPos.GetComponent<MeshRenderer>();
            if (mesh != null)
            {
                mesh.material = new Material(Shader.Find("WB_Model/Standard"));
                mesh.useLightProbes = true;
            }

            GameObject realPos1 = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
            mesh = realPos1.GetComponent<MeshRenderer>();
            if (mesh != null)
            {
                mesh.material = new Material(Shader.Find("WB_Model/Standard"));
                mesh.useLightProbes = true;
            }

            realPos1.transform.parent = realPos.transform;
            realPos1.transform.localPosition = new Vector3(0, 2f, 0);
            realPos1.transform.localScale = new Vector3(0.5f, 1f, 0.5f);

            realPos.transform.parent = transform;
            Quaternion r = new Quaternion();
            r.eulerAngles = new Vector3(90f, 0, 0);
            realPos.transform.localRotation = r;
            realPos.transform.localScale = new Vector3(1, 0.5f, 1);
            realPos.transform.position = new Vector3(Info.Position.x, transform.position.y + 0.5f, Info.Position.z);
        }

        /// <summary>
        /// 資料Clear，避免資料重複新增重複問題
        /// </summary>
        /// <param name="info"></param>
        private void DestroyCurrentRole(OBDATEC.ClientPlugin.PlayerInfo info)
        {
            var objs = Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects;
            var coms = Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.InfoComponents;
            if (objs.ContainsKey(info.ActorInfoID))
            {
	            GameObject obj = objs[info.ActorInfoID];
	            PlayerInfoComponent com;
	            com = obj.GetComponent<PlayerInfoComponent>();
                com.RemoveEvent();
                obj.SetActive(false);
                Destroy(obj);
                objs.Remove(info.ActorInfoID);
            }
            if (coms.ContainsKey(info.PlayerName))
            {
                coms.Remove(info.PlayerName);
            }
        }

        private void SetRoleAsset(GameObject[] roleAssets)
        {
            _modelParts = roleAssets;
        }

        /// <summary>
        /// Turns a combined model into a working character. A new PlayerInfoComponent is added and
        /// initialized, then registered by player name and actor ID. The shader controller gets the
        /// first child as slot 0 and Root/A_Weapon as slot 1. Buff effects are set up last.
        /// </summary>
        private void InitPlayerSetting(GameObject obj, GameObject[] roleAssets, OBDATEC.ClientPlugin.PlayerInfo info)
        {
            obj.name = "PlayerInfo";
            obj.transform.position = info.Position;
            PlayerInfoComponent comp = null;
            //需根據UserData修改的腳本會存再這邊!!!!!!
            comp = obj.AddComponent<PlayerInfoComponent>();
            comp.Init(info);
            comp.SetRoleAsset(roleAssets);
            info.Setup();
            var objs = Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects;
            var coms = Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.InfoComponents;
            coms.Add(info.PlayerName, comp);
            objs.Add(info.ActorInfoID, obj);
            MobShaderController msCom = obj.GetComponent<MobShaderController>();
            if (msCom == null)
            {
                msCom = obj.AddComponent<MobShaderController>();
            }
            msCom.ModelRender = new GameObject[2];
            Transform tf = obj.transform.GetChild(0);
            if (tf != null)
            {
                msCom.ModelRender[0] = tf.gameObject;
            }
            else
            {
                Debug.LogError("[PlayerInfoComponent.InitPlayerSetting] obj.transform.GetChild(0) is null.");
            }
            tf = obj.transform.FindChild("Root");
            if (tf != null)
            {
                tf = tf.FindChild("A_Weapon");
                if (tf != null)
                {
                    msCom.ModelRender[1] = tf.gameObject;
                }
                else
                {
                    Debug.LogError("[PlayerInfoComponent.InitPlayerSetting] obj.transform.FindChild(\"Root\").FindChild(\"A_Weapon\") is null.");
                }
            }
            else
            {
                Debug.LogError("[PlayerInfoComponent.InitPlayerSetting] obj.transform.FindChild(\"Root\") is null.");
            }

            AvatarManager.Instance.SetupBuffEffect(info);
        }

        /// <summary>
        /// Call avatar替換方式（仿照登入）
        /// </summary>
        /// <param name="value">替換的Item_id</param>
        private void CheckActorIDThenSetInitAvatarArray(int posType, int value)
        {
            if (!InputActorIDEqualsSelfActorID())
            {
	            if (CurrentDownloadState == DownloadState.Loading)
	            {
		            return;
	            }

	            OBDATEC.ClientPlugin.PlayerInfo info = Info as OBDATEC.ClientPlugin.PlayerInfo;

	            CurrentDownloadState = DownloadState.Loading;
	            BaseRoleParams param = new BaseRoleParams((int)info.PlayerGender, info.PlayerHairStyle, info.PlayerFaceStyle);
	            StartCoroutine(AvatarManager.Instance.DownloadBaseRoleAvatar((int)AvatarPosType.Count, param, (initAssets) =>
	            {
		            AvatarSetLoginProperty avatarSetTool = gameObject.AddComponent<AvatarSetLoginProperty>();
		            avatarSetTool.DownloadAvatarResources(initAssets, AvatarManager.Instance.GetAvatarPosDataString(info), info.PlayerGender, (linkDataList) =>
		            {
			            BaseCombineSetting combineSetting = new BaseCombineSetting();
			            combineSetting.MaskName = "Default";
			            StartCoroutine(AvatarManager.Instance.CreateAvatar(initAssets, info, null, combineSetting, (roleInstance) =>
			            {
				            //Destroy 上一個角色
				            DestroyCurrentRole(info);
				            InitPlayerSetting(roleInstance, initAssets, info);
				            CurrentDownloadState = DownloadState.None;
			            }));
		            });
	            }));
            }
        }

        /// <summary>
        /// True when this component belongs to the local player; requires
        /// MainPlayerInfoComponent.Current to be set.
        /// </summary>
        private bool InputActorIDEqualsSelfActorID()
        {
	        if (Info.ActorInfoID == OBDATEC.MainPlayerInfoComponent.Current.Info.ActorInfoID)
	        {
		        return true;
	        }

	        return false;
        }

        #region Special_Function



        /// <summary>
        /// The SetFlyEffect parameter at the current combo index names the projectile effect; an
        /// empty string tells PlayFlyEffect to use the skill's own effect.
        /// </summary>
        private string DoSF118()
        {
            SpecialFunctionData sf118 = FindSpecialFunction(SPFuncConditionType.BeforeLaunching, (int)SPMethodID.SetFlyEffect);
            if (sf118 != null)
            {
                return sf118.Params[_mecanime.Combo];
            }
            return string.Empty;
        }

        /// <summary>
        /// Special Function 111
        /// </summary>
        private bool DoSF111(GameObject obj)
        {
            SpecialFunctionData sf111 = FindSpecialFunction(SPFuncConditionType.BeforeLaunching, (int)SPMethodID.SkillSubcase);
            if (sf111 != null)
            {
                if (_skill.FlyingVelocity > 0)
                {
                    float speed = _skill.FlyingVelocity;
                    int range = int.Parse(sf111.Params[_mecanime.Combo]);
                    for (int i = range; i > 0; --i)
                    {
                        //0 抖動
                        if (int.Parse(sf111.Params[_mecanime.Combo + 4]) == 0)
                        {
                            PlayFlyEffect(obj, true, speed, true);
                        }
                            //1 直線
                        else if (int.Parse(sf111.Params[_mecanime.Combo + 4]) == 1)
                        {
                            PlayFlyEffect(obj, false, speed, false);
                        }
                        speed *= BaseData<string, Constant>.Data["FlySpeed"].Value01 / 10000f;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 播動作之前
        /// </summary>
        private void DoSF120()
        {
        }

        /// <summary>
        /// With the ShowEffect function, the launch effect is Params[combo + 2]. Otherwise players
        /// use their gender's launch effect, falling back to the other gender's when it is "0", and
        /// non-players try the male effect first. When a MecanimeController exists, the effect is
        /// stored as its SkillEffect.
        /// </summary>
        private void DoSF109()
        {
            OBDATEC.ClientPlugin.PlayerInfo info = _info as OBDATEC.ClientPlugin.PlayerInfo;
            SpecialFunctionData sf109 = FindSpecialFunction(SPFuncConditionType.BeforeLaunching, (int)SPMethodID.ShowEffect);
            if (sf109 != null)
            {
                if (_mecanime != null)
                {
                    _mecanime.SkillEffect = EffectManager.StartEffect(gameObject, sf109.Params[_mecanime.Combo + 2]);
                }
                else
                {
                    Debug.LogError("[PlayerInfoComponent.DoSF109] _mecanime in null. gameObject.name: " + gameObject.name, gameObject);
                }
            }
            else if (info != null)
            {
                if (info.PlayerGender == (int)PlayerGender.Male)
                {
                    if (_skill.LaunchEffectMale != "0")
                    {
                        if (_mecanime != null)
                        {
                            _mecanime.SkillEffect = EffectManager.StartEffect(gameObject, _skill.LaunchEffectMale);
                        }
                        else
                        {
                            EffectManager.StartEffect(gameObject, _skill.LaunchEffectMale);
                        }
                    }
                    else if (_skill.LaunchEffectFemale != "0")
                    {
                        if (_mecanime != null)
                        {
                            _mecanime.SkillEffect = EffectManager.StartEffect(gameObject, _skill.LaunchEffectFemale);
                        }
                        else
                        {
                            EffectManager.StartEffect(gameObject, _skill.LaunchEffectFemale);
                        }
                    }
                }
                else if (info.PlayerGender == (int)PlayerGender.Female)
                {
                    if (_skill.LaunchEffectFemale != "0")
                    {
                        if (_mecanime != null)
                        {
                            _mecanime.SkillEffect = EffectManager.StartEffect(gameObject, _skill.LaunchEffectFemale);
                        }
                        else
                        {
                            EffectManager.StartEffect(gameObject, _skill.LaunchEffectFemale);
                        }
                    }
                    else if (_skill.LaunchEffectMale != "0")
                    {
                        if (_mecanime != null)
                        {
                            _mecanime.SkillEffect = EffectManager.StartEffect(gameObject, _skill.LaunchEffectMale);
                        }
                        else
                        {
                            EffectManager.StartEffect(gameObject, _skill.LaunchEffectMale);
                        }
                    }
                }
            }
            else
            {
                if (_skill.LaunchEffectMale != "0")
                {
                    if (_mecanime != null)
                    {
                        _mecanime.SkillEffect = EffectManager.StartEffect(gameObject, _skill.LaunchEffectMale);
                    }
                    else
                    {
                        EffectManager.StartEffect(gameObject, _skill.LaunchEffectMale);
                    }
                }
                else if (_skill.LaunchEffectFemale != "0")
                {
                    if (_mecanime != null)
                    {
                        _mecanime.SkillEffect = EffectManager.StartEffect(gameObject, _skill.LaunchEffectFemale);
                    }
                    else
                    {
                        EffectManager.StartEffect(gameObject, _skill.LaunchEffectFemale);
                    }
                }
            }
        }

        /// <summary>
        /// SP00 picks a shaking straight or shaking parabolic projectile toward
        /// _flyEffectTargetPos. Any other value fires nothing but still returns true, which
        /// suppresses the normal flying effect.
        /// </summary>
        private bool DoSF119()
        {
            SpecialFunctionData sf119 = FindSpecialFunction(SPFuncConditionType.BeforeLaunching, (int)SPMethodID.SfBulletMethod);
            if (sf119 == null)
                return false;
            switch (int.Parse(sf119.Params[(int)SkillSpecialParameter.SP00_Status]))
            {
                case (int)SP119BulletMethod.RectangleShaking:
                    {
                        PlayFlyEffect(_flyEffectTargetPos, false, _skill.FlyingVelocity, true);
                        break;
                    }
                case (int)SP119BulletMethod.ParabolShaking:
                    {
                        PlayFlyEffect(_flyEffectTargetPos, true, _skill.FlyingVelocity, true);
                        break;
                    }
            }
            return true;
        }

        /// <summary>
        /// Bounce handling for players with pending bounce characters. BounceWay 2 fires one
        /// projectile per character (when velocity is positive), and every BounceWay empties the
        /// list. Then it returns true. Without characters, or for non-player infos, it returns
        /// whether SetBulletMethod is present.
        /// </summary>
        private bool DoSF113()
        {
            OBDATEC.ClientPlugin.PlayerInfo info = _info as OBDATEC.ClientPlugin.PlayerInfo;
            SpecialFunctionData sf113 = FindSpecialFunction(SPFuncConditionType.BeforeLaunching, (int)SPMethodID.SetBulletMethod);
            if (info == null)
            {
                if (sf113 != null)
                {
                    return true;
                }
                return false;
            }
            if (info.Characters.Count == 0)
            {
                if (sf113 != null)
                {
                    return true;
                }
                return false;
            }
            switch (info.BounceWay)
            {
                case 2:
                    {
                        if (_skill.FlyingVelocity > 0)
                        {
                            while (info.Characters.Count > 0)
                            {
                                PlayFlyEffect(info.Characters[0], info.IsParabola, _skill.FlyingVelocity, info.IsParabola);
                                info.Characters.RemoveAt(0);
                            }
                        }
                    }
                    break;
                default:
                    {
                        while (info.Characters.Count > 0)
                        {
                            info.Characters.RemoveAt(0);
                        }
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Launch delay for projectiles, taken from the SkillBulletDelay parameter at the current
        /// combo index; 0 without that function.
        /// </summary>
        private float DoSF114()
        {
            SpecialFunctionData sf114 = FindSpecialFunction(SPFuncConditionType.BeforeLaunching, (int)SPMethodID.SkillBulletDelay);
            if (sf114 != null)
            {
                return float.Parse(sf114.Params[_mecanime.Combo]);
            }
            return 0f;
        }

        /// <summary>
        /// Returns the first transform named root in obj's hierarchy, obj itself included, and
        /// falls back to obj's own transform when none matches.
        /// </summary>
        private Transform FindRoot(GameObject obj, string root)
        {
            Transform[] temp = obj.GetComponentsInChildren<Transform>();
            for (int i = 0; i < temp.Length; ++i)
            {
                if (temp[i].name.CompareTo(root) == 0)
                {
                    return temp[i];
                }
            }

            return obj.transform;
        }
        #endregion

        /// <summary>
        /// Delayed removal of a mob whose DestroyedFlag is set. The first frame clears its range
        /// previews and sets a deadline DestroyedFlagWaitMaxTime seconds ahead. Once the deadline
        /// has passed, the mob's OnRemovedEvent runs. The deadline uses wall-clock time, so it is
        /// not affected by Time.timeScale.
        /// </summary>
        private void _checkDestroyedFlag()
        {
            MobInfo info = _info as MobInfo;
            if (info != null && info.DestroyedFlag)
            {
                if (_prepareDestroyInfo)
                {
                    if (_destroyedFlagTime < DateTime.Now)
                    {
                        info.OnRemovedEvent();
                    }
                }
                else
                {
                    _destroyedFlagTime = DateTime.Now.AddSeconds(DestroyedFlagWaitMaxTime);
                    _prepareDestroyInfo = true;
                    destroyAllRangeEffect();
                }
            }
        }

        /// <summary>
        /// Walks backwards so removing entries does not skip any, then returns the auto range
        /// projector to the pool.
        /// </summary>
        private void destroyAllRangeEffect()
        {
            for (int i = _rangeEffectCountDownList.Count - 1; i >= 0; --i)
            {
                if (_rangeEffectCountDownList[i] != null)
                {
                    _rangeEffectCountDownList[i].DestroyImmediately();
                    _rangeEffectCountDownList.Remove(_rangeEffectCountDownList[i]);
                }
            }
            if (_rangeEffectAuto != null)
            {
                if (_rangeEffectAuto.activeSelf)
                {
                    PoolHelper.Despawn("Effect", _rangeEffectAuto, null);
                }
                _rangeEffectAuto = null;
            }
        }

        #endregion
    }
}
