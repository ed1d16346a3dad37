/*
 * Drives a mob's client-side presence: Start builds or reuses its navigation, collider, animation,
 * minimap marker and HP bar from the MobMainData row for the mob's MobID, and OnDespawned tears
 * these down so a pooled object can be spawned again. Many steps read bit flags in that row's
 * ObjCtrl and change behaviour by them. Each frame UpdatePosition eases the animation speed down
 * once the mob reaches its destination. It can also turn the mob toward an aim point kept in
 * _aimActorPosition, where Vector3.zero means no aim. Damage with an attacker is queued as
 * TempChangeData, taken from a recycle queue when one is free.
 */
namespace OBDATEC
{
    using Zenlebex.Framework;
    using Zenlebex.Framework.Logging;
    using System;
    using UnityEngine;
    using OBDATEC.ClientPlugin;
    using OBDATEC.Common;

    [AddComponentMenu("Zenlebex/Character/Network/MobInfo")]
    public class MobInfoComponent : PlayerInfoComponent
    {
        public const int InValidFaction = -1;
        private Transform _navigationDummyTransform;
        private GameObject _blood;
        private bool _isCalInSide;
        public static bool UseLerp = true;
        private float _toStopSecond;
        /// <summary>
        /// Seconds of slow-down before the walk animation stops, as Value02 / Value04 of the
        /// MobWaittingTime constant; for example 6 / 4 gives 1.5. This runs when the component is
        /// created, so the Constant table must already hold that key.
        /// </summary>
        private float _stopSecond = ((float) BaseData<string, Constant>.Data["MobWaittingTime"].Value02) / ((float) BaseData<string, Constant>.Data["MobWaittingTime"].Value04);
        private float _maxSpeed = 3f;
        private int _mobID;
        private float _angularSpeed;
        private Vector3 _aimActorPosition;
        private ShadowProjector _shadowProjector;
        private SkinnedMeshRenderer _meshRenderer;
        /// <summary>
        /// Rate at which the animation speed falls per second, set by SpeedSetUp; it stays 0 until
        /// SpeedSetUp runs.
        /// </summary>
        private float _acceleration;

        /// <summary>
        /// Re-applies the table scale to the Root child and grows (rpcType 0) or shrinks (rpcType
        /// 1) the collider by a tenth of the table height and of the radius. Any other rpcType only
        /// rescales and recenters.
        /// </summary>
        public void ChangeScaleAndCollider(byte rpcType)
        {
            if (_collider == null)
            {
                return;
            }
            MobInfo info = base.Info as MobInfo;
            if (!BaseData<int, MobMainData>.Data.ContainsKey(info.MobID))
            {
                return;
            }
            MobMainData data = BaseData<int, MobMainData>.Data[info.MobID];
            // A table Scale equal to half of Const.PERCENTBASE gives 1.5; an ActorInfo.Scale of 3
            // then gives the Root a local scale of 2.
            float tableScale = 1f + (((float) data.Scale) / ((float) Const.PERCENTBASE));
            float rootScale = info.ActorInfo.Scale / tableScale;
            // Expects a child named "Root" under this transform.
            base.transform.Find("Root").localScale = new Vector3(rootScale, rootScale, rootScale);
            float height = data.Height;
            float radius = info.ActorInfo.Size / info.ActorInfo.Scale;
            if (rpcType == 0)
            {
                _collider.height += height * 0.1f;
                _collider.radius += radius * 0.1f;
            }
            else if (rpcType == 1)
            {
                _collider.height -= height * 0.1f;
                _collider.radius -= radius * 0.1f;
            }
            // Recenter so the capsule's base stays on the ground after the height changes.
            _collider.center = new Vector3(0f, _collider.height / 2f, 0f);
        }

        protected virtual void FixedUpdate()
        {
        }

        /// <summary>
        /// Returns -1, the same value as InValidFaction, when the info is not a MobInfo or its
        /// MobID has no table row.
        /// </summary>
        public int GetFaction()
        {
            MobInfo info = base._info as MobInfo;
            if ((info != null) && BaseData<int, MobMainData>.Data.ContainsKey(info.MobID))
            {
                return BaseData<int, MobMainData>.Data[info.MobID].Faction;
            }
            return -1;
        }

        /// <summary>
        /// Handler for property 2, registered in OnSetupEvent. When the ObjCtrl 0x800 bit is set,
        /// the navigation's angular speed is saved and zeroed as aiming starts and restored when
        /// the aim is cleared.
        /// </summary>
        private void OnAimActorPositionChanged(byte property, object value)
        {
            MobInfo info = _info as MobInfo;
            if (_navi == null)
            {
                return;
            }
            if ((info != null) && (info.AimActorPosition != Vector3.zero))
            {
                // Read before the field is overwritten, so the angular speed is saved only on the
                // change from no aim to aim and a later aim update does not save the 0.
                bool wasAiming = _aimActorPosition != Vector3.zero;
                _aimActorPosition = info.AimActorPosition;
                if (!wasAiming && ((BaseData<int, MobMainData>.Data[info.MobID].ObjCtrl & 0x800) != 0))
                {
                    _angularSpeed = _navi.AngularSpeed;
                    _navi.AngularSpeed = 0f;
                }
            }
            else
            {
                _aimActorPosition = Vector3.zero;
                if ((BaseData<int, MobMainData>.Data[info.MobID].ObjCtrl & 0x800) != 0)
                {
                    _navi.AngularSpeed = _angularSpeed;
                }
            }
        }

        /// <summary>
        /// Sets the position directly and leaves navigation untouched.
        /// </summary>
        private void OnPositionForceUpdate(byte propID, object value)
        {
            base._transform.position = (Vector3) value;
        }

        /// <summary>
        /// Removes the components Start adds. Start adds a component only while its field is null,
        /// so clearing the fields lets the next OnSpawned build new ones; the HP bar is handed back
        /// by clearing its owner.
        /// </summary>
        public void OnDespawned()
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
            if (_blood != null)
            {
                base._baseBarInstance.SetOwner(null, null);
                _blood = null;
            }
            if (_navi != null)
            {
                UnityEngine.Object.DestroyImmediate(_navi);
                _navi = null;
            }
            if (_collider != null)
            {
                UnityEngine.Object.DestroyImmediate(_collider);
                _collider = null;
            }
            if (_mecanime != null)
            {
                _mecanime.SetSpeed(0f);
                UnityEngine.Object.DestroyImmediate(_mecanime);
                _mecanime = null;
            }
            // Runs the removal check in OnDestroy, so a mob already flagged as destroyed also gets
            // its removed event here.
            this.OnDestroy();
        }

        /// <summary>
        /// Start must run first because it sets _transform, which the dummy lookup uses; a missing
        /// navigation dummy child is created.
        /// </summary>
        public void OnSpawned()
        {
            this.Start();
            this._navigationDummyTransform = base._transform.FindChild(CharacterParament.NavigationDummyName);
            if (this._navigationDummyTransform == null)
            {
                this._navigationDummyTransform = CharacterParament.CreateDummy(base._transform);
            }
        }

        protected override void OnBuffSetFloatingText(BuffMainData data)
        {
            base.OnBuffSetFloatingText(data);
        }

        /// <summary>
        /// A hit from an attacker (attackerID above 0) that keeps its hit tag is queued for later
        /// playback, and this mob is registered as a target on the attacker's PlayerInfoComponent
        /// when the attacker is spawned. Any other change goes to OnCombat at once; both paths push
        /// the new value to the animator.
        /// </summary>
        protected override void OnDataChange(string type, int attackerID, int prevData, int afterData, bool isCrit, bool needShowDigit, bool ignoreHitTag, int healHP, int healSP)
        {
            if ((attackerID > 0) && !ignoreHitTag)
            {
                TempChangeData data;
                if (base._changeDataRecycle.Count > 0)
                {
                    data = base._changeDataRecycle.Dequeue();
                    data.SetAll(type, attackerID, prevData, afterData, isCrit, needShowDigit, true);
                }
                else
                {
                    data = new TempChangeData(type, attackerID, prevData, afterData, isCrit, needShowDigit, true);
                }
                base._changeData.Enqueue(data);
                if ((Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects.ContainsKey(attackerID) && (Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects[attackerID] != null)) && Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects[attackerID].GetComponent<PlayerInfoComponent>())
                {
                    Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects[attackerID].GetComponent<PlayerInfoComponent>().RegistTarget(this.Info.ActorInfoID);
                }
                base.SetHpToMecanime(type, afterData);
            }
            else
            {
                base.SetHpToMecanime(type, afterData);
                base.OnCombat(type, attackerID, prevData, afterData, isCrit, needShowDigit, ignoreHitTag, healHP, healSP);
            }
        }

        protected override void DoSF400(int targetID)
        {
            base.DoSF400(targetID);
            this._isCalInSide = true;
        }

        /// <summary>
        /// A mob the server removed whose map goes before its wait for removal is over (the map
        /// left) is removed now.
        /// </summary>
        protected override void OnDestroy()
        {
            MobInfo mobInfo = this._info as MobInfo;
            if (mobInfo != null && mobInfo.DestroyedFlag && Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.MobComponents.ContainsKey(mobInfo.ActorInfoID))
            {
                mobInfo.OnRemovedEvent();
            }
        }

        /// <summary>
        /// Lets SpawnerManager destroy the mob before this component is removed.
        /// </summary>
        protected override void OnRemovedEvent()
        {
            MobInfo mobInfo = this._info as MobInfo;
            Zenlebex.Framework.Singleton<OBDATEC.ClientPlugin.SpawnerManager>.Instance.DestroyMob(mobInfo);
            this.RemoveComponent();
        }

        /// <summary>
        /// Start is called again here because the info may arrive after Unity's own Start; its null
        /// checks keep components from being added twice.
        /// </summary>
        protected override void OnSetupEvent()
        {
            base.OnSetupEvent();
            if (this._info is MobInfo)
            {
                this._info.AddPropertyChangeHandler(2, new Action<byte, object>(this.OnAimActorPositionChanged));
            }
            this.Start();
        }

        /// <summary>
        /// Builds the mob from its table row: Scale becomes 1 + Scale / PERCENTBASE, the transform
        /// is scaled by it and the collider radius is Size / Scale, so the world radius works out
        /// to Size. Calls to Start can repeat, so each component is added only while it is missing.
        /// </summary>
        protected override void Start()
        {
            if (base.Equals(null) || (base.gameObject == null))
            {
                return;
            }
            base.ShowRealPos = bool.Parse(ConfigManager.IsDebugVersion);
            base._transform = base.gameObject.transform;
            // Without info, the object is snapped to navmesh height within 5 units over all areas
            // (mask -1); x and z are kept.
            if (this._info == null)
            {
                Vector3 position = base._transform.position;
                NavMeshHit hit = new NavMeshHit();
                NavMesh.SamplePosition(position, out hit, 5f, -1);
                if (hit.hit)
                {
                    position.y = hit.position.y;
                }
                base._transform.position = position;
            }
            if (base._navi == null)
            {
                base._navi = base.gameObject.AddComponent<BaseNavController>();
            }
            MobInfo info = base._info as MobInfo;
            if (this._collider == null)
            {
                base._collider = base.gameObject.AddComponent<CapsuleCollider>();
            }
            if ((this._collider != null) && (info != null))
            {
                if (BaseData<int, MobMainData>.Data.ContainsKey(info.MobID))
                {
                    MobMainData data = BaseData<int, MobMainData>.Data[info.MobID];
                    info.ActorInfo.Scale = 1f + (((float) data.Scale) / ((float) Const.PERCENTBASE));
                    info.ActorInfo.Size = data.Size;
                    this._collider.height = data.Height;
                    this._collider.radius = info.ActorInfo.Size / info.ActorInfo.Scale;
                    // Guards against an infinite radius from dividing by a Scale of 0.
                    if (float.IsInfinity(this._collider.radius))
                    {
                        this._collider.radius = 0f;
                    }
                    this._collider.center = new Vector3(0f, data.Height / 2f, 0f);
                }
            }
            else
            {
                Debug.LogError("[MobInfoComponent.Start] Not expected Null. objname: " + base.gameObject.name + ", _collider null? " + (this._collider == null) + ", mobInfo null? " + (info == null), base.gameObject);
            }
            if (base._mecanime == null)
            {
                base._mecanime = base.gameObject.AddComponent<MecanimeController>();
                base._mecanime.CurrentStyle = MecanimeController.MoveStyle.None;
            }
            if (info != null)
            {
                if (BaseData<int, MobMainData>.Data.ContainsKey(info.MobID))
                {
                    MobMainData data2 = BaseData<int, MobMainData>.Data[info.MobID];
                    base._transform.localScale = new Vector3(info.ActorInfo.Scale, info.ActorInfo.Scale, info.ActorInfo.Scale);
                    ShadowCreator shadowCreator = base.GetComponentInChildren<ShadowCreator>();
                    if (shadowCreator != null)
                    {
                        shadowCreator.transform.localScale = new Vector3(1.3f, 1f, 1.3f);
                    }
                    else
                    {
                        Debug.LogError("[MobInfoComponent.Start] Not expected Null. objname: " + base.gameObject.name + ", Shadow null? " + (shadowCreator == null), base.gameObject);
                    }
                }
            }
            else
            {
                Debug.LogError("[MobInfoComponent.Start] Not expected Null. objname: " + base.gameObject.name + ", mobInfo null? " + (info == null), base.gameObject);
            }
            if (base._info != null)
            {
                base._transform.position = base._info.Position;
                base._navi.Speed = base._info.MoveSpeed;
                base._navi.MaxSpeed = base._info.MoveSpeed;
                base._transform.position = base._info.Position;
            }
            else
            {
                Debug.LogError("[MobInfoComponent.Start] Not expected Null. objname: " + base.gameObject.name + ", _info null? " + (base._info == null), base.gameObject);
            }
            // A minimap marker is added unless the ObjCtrl 0x2000 bit is set. Faction 1 gets type
            // 0 for MobType 4 and type 4 otherwise; other factions map MobType 0 and 1 to 5, 2 to
            // 6, 3 to 0x1c and anything else to 0.
            if ((base._mapItem == null) && (info != null) && BaseData<int, MobMainData>.Data.ContainsKey(info.MobID) && ((BaseData<int, MobMainData>.Data[((MobInfo) base.Info).MobID].ObjCtrl & 0x2000) == 0))
            {
                base._mapItem = base.gameObject.AddComponent<NJGMapItem>();
                if (BaseData<int, MobMainData>.Data[((MobInfo) base.Info).MobID].Faction == 1)
                {
                    if (BaseData<int, MobMainData>.Data[((MobInfo) base.Info).MobID].MobType == 4)
                    {
                        base._mapItem.type = 0;
                    }
                    else
                    {
                        base._mapItem.type = 4;
                    }
                }
                else
                {
                    switch (BaseData<int, MobMainData>.Data[((MobInfo) base.Info).MobID].MobType)
                    {
                        case 0:
                            base._mapItem.type = 5;
                            break;

                        case 1:
                            base._mapItem.type = 5;
                            break;

                        case 2:
                            base._mapItem.type = 6;
                            break;

                        case 3:
                            base._mapItem.type = 0x1c;
                            break;

                        case 4:
                            base._mapItem.type = 0;
                            break;

                        default:
                            base._mapItem.type = 0;
                            break;
                    }
                }
            }
            this.SetCurrentBloodBar();
            // A boss also shows its head bar (UIBossBar); the last boss's fall hides it.
            if ((info != null) && BaseData<int, MobMainData>.Data.ContainsKey(info.MobID) && (BaseData<int, MobMainData>.Data[info.MobID].MobType == (int)MobType.Boss))
            {
                UIBossBar.Instance.SetBossBar(this, true);
            }
            this.SetObjCtrl();
            if (!base.gameObject.GetComponent<NpcInteractionController>())
            {
                base.gameObject.AddComponent<NpcInteractionController>();
            }
            // Must come after _stopSecond is known and before the first UpdatePosition, because
            // the slow-down reads _acceleration.
            this.SpeedSetUp();
            if (this.IsNPC)
            {
                QuestVoiceManager.Instance.RegisterVoiceCtrl(base.GetComponent<VoiceController>(), RelationType.NPC);
            }
        }

        /// <summary>
        /// While any distance to the destination remains, the animation runs at _maxSpeed. At the
        /// destination it falls by _acceleration per second; with _stopSecond 1.5 and _maxSpeed 3,
        /// speed is 1.5 after 0.75 s and is set to 0 once 1.5 s have passed.
        /// </summary>
        protected override void UpdatePosition()
        {
            if ((base._navi != null) && base._navi.IsSetup)
            {
                if (Vector3.Distance(base._navi.Destination, base._transform.position) > 0.0)
                {
                    base._mecanime.SetSpeed(this._maxSpeed);
                    this._toStopSecond = 0f;
                }
                else
                {
                    if (base._mecanime.GetSpeed() > 0f)
                    {
                        this._toStopSecond += Time.deltaTime;
                        base._mecanime.SetSpeed(this._maxSpeed - (this._acceleration * this._toStopSecond));
                    }
                    if (this._toStopSecond >= this._stopSecond)
                    {
                        base._mecanime.SetSpeed(0f);
                    }
                }
            }
            MobInfo info = this._info as MobInfo;
            if ((info != null) && (info.BuffContainer != null))
            {
                // A buff whose BuffData entry 13 is "10", "20" or "30" ends the method here, so
                // the mob does not turn to its aim point.
                foreach (BuffInfo buff in info.BuffContainer.Values)
                {
                    string str = BaseData<int, BuffMainData>.Data[buff.BuffID].BuffData[13];
                    if ((str == "10") || (str == "20") || (str == "30"))
                    {
                        return;
                    }
                }
                // With the ObjCtrl 0x400 bit, the mob faces the aim point at its own height, so it
                // turns only around the vertical axis.
                if (((BaseData<int, MobMainData>.Data[info.MobID].ObjCtrl & 0x400) != 0) && (this._aimActorPosition != Vector3.zero))
                {
                    Vector3 worldPosition = new Vector3(this._aimActorPosition.x, base._transform.position.y, this._aimActorPosition.z);
                    base._transform.LookAt(worldPosition);
                }
            }
        }

        public bool IsNPC
        {
            get
            {
                return (this.GetFaction() == 1);
            }
        }

        public int MobID
        {
            get
            {
                return this._mobID;
            }
            set
            {
                this._mobID = value;
            }
        }

        /// <summary>
        /// Spawns the pooled HP bar only once per spawn; OnDespawned clears _blood so the next
        /// spawn creates a fresh bar. A bar of the UITargetHPBar type is bound to this transform
        /// and registered under the info's EntityID.
        /// </summary>
        private void SetCurrentBloodBar()
        {
            if ((this._blood == null) && (base._info != null))
            {
                this._blood = PoolHelper.Spawn("CommonUI", "ResourcesAB/CommonUI/UITargetHPBar", UIRootUISkillController.Instance.gameObject);
                this._blood.transform.position = Vector3.zero;
                base._baseBarInstance = this._blood.GetComponent<UIBaseBar>();
                if (base._baseBarInstance == null)
                {
                    CommonLogger.Error("[MobInfoComponent.ShowTargetBar] UITargetHPBar not contain component [UIBaseBar]");
                }
                else if (base._baseBarInstance is UITargetHPBar)
                {
                    UITargetHPBar bar = base._baseBarInstance as UITargetHPBar;
                    bar.SetOwner(base.transform, this);
                    bar.TurnOn(base.GetComponentInChildren<Renderer>());
                    UINPCIconHelper.UpdateInstanceDict(base._info.EntityID, bar);
                }
            }
        }

        /// <summary>
        /// With the ObjCtrl 0x40 bit, the shadow projector and skinned mesh are hidden; both
        /// lookups are cached, so repeated Start calls reuse them.
        /// </summary>
        private void SetObjCtrl()
        {
            MobInfo info = _info as MobInfo;
            if ((info == null) || !BaseData<int, MobMainData>.Data.ContainsKey(info.MobID))
            {
                return;
            }
            MobMainData data = BaseData<int, MobMainData>.Data[info.MobID];
            if ((data.ObjCtrl & 0x40) != 0)
            {
                _shadowProjector = (_shadowProjector == null) ? base.transform.GetComponentInChildren<ShadowProjector>() : _shadowProjector;
                _meshRenderer = (_meshRenderer == null) ? base.transform.GetComponentInChildren<SkinnedMeshRenderer>() : _meshRenderer;
                if (_shadowProjector)
                {
                    _shadowProjector.enabled = false;
                }
                if (_meshRenderer)
                {
                    _meshRenderer.enabled = false;
                }
            }
        }

        /// <summary>
        /// Resets the top speed and derives the slow-down rate so speed reaches 0 in _stopSecond
        /// seconds; 3 / 1.5 gives 2 per second.
        /// </summary>
        private void SpeedSetUp()
        {
            this._maxSpeed = 3f;
            this._acceleration = this._maxSpeed / this._stopSecond;
        }
    }
}
