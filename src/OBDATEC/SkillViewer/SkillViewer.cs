/*
 * Previews a skill between two actors. ViewerSystem takes the first child under CasterPivot and
 * TargetPivot as caster and target, then runs a coroutine that plays the casting, launching,
 * flying and hit stages described by CurData. SkillData is filled from the SkillMainData and
 * SkillDamageData tables by skill ID, or copied from another SkillData with Set. ViewerBullet
 * carries the flying effect from a named point on the caster to one on the target at a fixed
 * speed. When EventEnabled is set, the hit stage is not played at the end of the coroutine;
 * animation events reaching EventTest call ViewerSystem.PlayHit and HitFinish instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenlebex.Framework;
using OBDATEC;
using OBDATEC.Common;

namespace OBDATEC.SkillViewer
{
    /// <summary>
    /// Receives animation events by method name and forwards them to viewerSystem, which must be
    /// assigned; renaming HitTag or HitEndTag breaks any event that names them.
    /// </summary>
    public class EventTest : MonoBehaviour
    {
        public ViewerSystem viewerSystem;

        void HitTag()
        {
            // Has an effect only when CurData has both EventEnabled and HitEnabled set.
            viewerSystem.PlayHit();
        }

        void HitEndTag()
        {
            // Restores the caster's animation speed that PlayHit lowered.
            viewerSystem.HitFinish();
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }


    /// <summary>
    /// Description: 子弹效果
    /// </summary>
    public class ViewerBullet : MonoBehaviour
    {
        /// <summary>
        /// From and To are the end points; they are read again every frame, so the bullet follows
        /// them if they move.
        /// </summary>
        public GameObject From;
        public GameObject To;
        /// <summary>
        /// Units per second; only its ratio to the start distance matters, because it is turned
        /// into a fixed flight time in Play.
        /// </summary>
        public float Velocity;
        public TrackType Track;

        private bool _isPlay;
        private float _curTime;
        private float _totalTime;

        public float TotalTime
        {
            get { return _totalTime; }
        }

        /// <summary>
        /// Flight time is the start distance divided by Velocity, e.g. points 10 units apart at
        /// Velocity 5 give TotalTime 2 seconds. On invalid data the flag keeps its earlier value,
        /// so the return value is whatever _isPlay already was. ViewerSystem only creates bullets
        /// when FlyingVelocity is above 0.
        /// </summary>
        public bool Play()
        {
            if (From != null && To != null && Velocity >= 0)
            {
                _totalTime = Vector3.Distance(From.transform.position, To.transform.position) / Velocity;
                _curTime = 0;
                _isPlay = true;
            }
            else
            {
                Debug.Log("[ViewerBullet] Invalid data!");
            }
            return _isPlay;
        }

        void Update()
        {
            if (_isPlay)
            {
                // Elapsed time drives the position, so a frame-rate drop does not slow the flight.
                _curTime += Time.deltaTime;

                // Fraction of the flight done, e.g. 0.5 s into a 2 s flight gives 0.25.
                float per = _curTime / _totalTime;

                float dis = Vector3.Distance(From.transform.position, To.transform.position) * per;
                // Unit direction scaled by the travelled distance; with 10 units and per 0.25 the
                // bullet sits 2.5 units from From.
                Vector3 dir = (To.transform.position - From.transform.position).normalized * dis;
                transform.position = From.transform.position + dir;

                // The stop is checked after moving, so the last frame still places the bullet, at
                // or just past To.
                if (per >= 1.0f)
                {
                    _isPlay = false;
                }
            }
        }
    }

    /// <summary>
    /// Serializable so Unity can store it in ViewerSystem.CurData and show it in the inspector.
    /// </summary>
    [System.Serializable]
    public class SkillData
    {
        public int ID;
        public int GroupID;
        public string Name;

        public int PlayTimes;
        public float TimeInterval;
        public float ShockSlow;

        public float CastingTime;
        public string CastingEffectMale;
        public string CastingEffectFemale;

        public string LaunchingEffectMale;
        public string LaunchingEffectFemale;

        public float FlyingVelocity;
        public float CastedStayTime;
        public string FlyingEffect;

        public string HitEffect;

        /// <summary>
        /// Stage switches read by ViewerSystem.SkillProcess and PlayHit; EventEnabled moves the hit
        /// stage from the end of the coroutine to animation events.
        /// </summary>
        public bool CastingEnabled = true;
        public bool LaunchingEnabled = true;
        public bool FlyingEnabled = true;
        public bool HitEnabled = true;
        public bool EventEnabled = false;

        /// <summary>
        /// Not skill data and not copied by Set.
        /// </summary>
        public Vector2 ScrollPos = Vector2.zero;
        public Vector2 ScrollPos2 = Vector2.zero;

        public GenderEnum Gender = GenderEnum.Male;

        /// <summary>
        /// Private and not marked for serialization, so Unity does not save it; reached through
        /// LoopEnabled.
        /// </summary>
        private bool _loopEnabled = true;


        /// <summary>
        /// Needed for the field initializer in ViewerSystem and for Unity serialization.
        /// </summary>
        public SkillData()
        {
        }

        /// <summary>
        /// Expects ID to exist in the SkillMainData table. CastingTime and FlyingVelocity are
        /// filled only when ID is also in SkillDamageData; otherwise both stay 0, and SkillProcess
        /// then skips the casting wait and the bullet.
        /// </summary>
        public SkillData(int id)
        {
            ID = id;
            Name = BaseData<int, SkillMainData>.Data[ID].Name;
            GroupID = BaseData<int, SkillMainData>.Data[ID].GroupID;
            CastingEffectMale = BaseData<int, SkillMainData>.Data[ID].CastingEffectMale;
            CastingEffectFemale = BaseData<int, SkillMainData>.Data[ID].CastingEffectFemale;
            LaunchingEffectMale = BaseData<int, SkillMainData>.Data[ID].LaunchEffectMale;
            LaunchingEffectFemale = BaseData<int, SkillMainData>.Data[ID].LaunchEffectFemale;
            FlyingEffect = BaseData<int, SkillMainData>.Data[ID].FlyingEffect;
            HitEffect = BaseData<int, SkillMainData>.Data[ID].HitEffect;

            if (BaseData<int, SkillDamageData>.Data.ContainsKey(ID))
            {
                CastingTime = global::Common.SkillCommon.FindParam(BaseData<int, SkillDamageData>.Data[ID].CastingTime, null);
                // Read from SkillMainData, but only when the damage table has this ID.
                FlyingVelocity = BaseData<int, SkillMainData>.Data[ID].FlyingVelocity;
            }
        }

        public bool LoopEnabled
        {
            get { return _loopEnabled; }
            set { _loopEnabled = value; }
        }

        /// <summary>
        /// Copies the skill fields and stage switches; GroupID, PlayTimes, TimeInterval,
        /// CastedStayTime, the scroll positions and LoopEnabled are left unchanged.
        /// </summary>
        public void Set(SkillData data)
        {
            ID = data.ID;
            Name = data.Name;
            CastingEffectMale = data.CastingEffectMale;
            CastingEffectFemale = data.CastingEffectFemale;
            LaunchingEffectMale = data.LaunchingEffectMale;
            LaunchingEffectFemale = data.LaunchingEffectFemale;
            FlyingEffect = data.FlyingEffect;
            HitEffect = data.HitEffect;
            Gender = data.Gender;
            CastingTime = data.CastingTime;
            FlyingVelocity = data.FlyingVelocity;
            CastingEnabled = data.CastingEnabled;
            LaunchingEnabled = data.LaunchingEnabled;
            FlyingEnabled = data.FlyingEnabled;
            HitEnabled = data.HitEnabled;
            EventEnabled = data.EventEnabled;
            ShockSlow = data.ShockSlow;
        }
    }


    [System.Serializable]
    public class ViewerSystem : MonoBehaviour
    {
        public SkillData CurData = new SkillData();

        public Transform CasterPivot;
        public Transform TargetPivot;

        private GameObject _caster;
        private GameObject _target;

        private Animator _casterAnimator;
        private Animator _targetAnimator;

        /// <summary>
        /// Animator parameter names that must match the actors' controllers; Skills is an integer
        /// set to the skill ID and the others are triggers.
        /// </summary>
        private string _skillNumberParament = "Skills";
        private string _castingParament = "IsCasting";
        private string _launchingParament = "IsLaunching";
        private string _hitParament = "Hit";

        /// <summary>
        /// True while SkillProcess runs, so Play ignores new requests until the current preview
        /// ends.
        /// </summary>
        private bool _isPlaying = false;

        /// <summary>
        /// Plays the hit effect and Hit trigger on the target, and sets the caster animator speed
        /// to ShockSlow until HitFinish sets it back to 1.
        /// </summary>
        public void PlayHit()
        {
            if (CurData.EventEnabled && CurData.HitEnabled)
            {
                if (_target != null)
                {
                    EffectManager.StartEffect(_target, CurData.HitEffect);
                    _targetAnimator.SetTrigger(_hitParament);
                    _casterAnimator.speed = CurData.ShockSlow;
                }
            }
        }

        public void HitFinish()
        {
            if (CurData.EventEnabled)
            {
                _casterAnimator.speed = 1.0f;
            }
        }

        /// <summary>
        /// Caches both actors and their Animators for SkillProcess and PlayHit. A missing Animator
        /// only logs and the coroutine still starts. The caster fields are stored before the target
        /// checks, so an early return on the target side still leaves the new caster cached.
        /// </summary>
        public void Play()
        {
            if (_isPlaying)
            {
                return;
            }
            if (CasterPivot == null)
            {
                Debug.Log("[ViewerSystem] Please put actor in Caster!");
                return;
            }

            // Only child 0 is used, so any other children under the pivot are ignored.
            Transform casterChild = CasterPivot.childCount > 0 ? CasterPivot.GetChild(0) : null;

            if (casterChild == null)
            {
                Debug.Log("[ViewerSystem] Please put actor in Caster!");
                return;
            }
            _caster = casterChild.gameObject;
            _casterAnimator = casterChild.GetComponent<Animator>();

            if (_casterAnimator == null)
            {
                Debug.Log("[ViewerSystem] Caster has no Animator!");
            }

            if (TargetPivot == null)
            {
                Debug.Log("[ViewerSystem] Please put actor in Target!");
                return;
            }

            Transform targetChild = TargetPivot.childCount > 0 ? TargetPivot.GetChild(0) : null;

            if (targetChild == null)
            {
                Debug.Log("[ViewerSystem] Please put actor in Target!");
                return;
            }

            _target = targetChild.gameObject;
            _targetAnimator = targetChild.GetComponent<Animator>();

            if (_targetAnimator == null)
            {
                Debug.Log("[ViewerSystem] Target has no Animator!");
            }

            StartCoroutine(SkillProcess());
        }

        // Use this for initialization
        void Start()
        {
            // Sets the static connect flag on SceneManager, starts pool loading, and loads
            // attribute tables in Resource mode.
            SceneManager.Instance.StartConnect = true;
            StartCoroutine(InitializePool());
            DataUtility.LoadAllAttributes(global::Common.ResourceModeType.Resource);
        }

        /// <summary>
        /// The steps must run in this order: load the group list, load assets into the store,
        /// create the pools, then move the stored assets into the pools. BaseSceneController splits
        /// the same sequence across Preload and OnInit.
        /// </summary>
        private IEnumerator InitializePool()
        {
            yield return StartCoroutine(Singleton<PreloadHelper>.Instance.LoadPreloadGroups(
            new string[]{"ResourcesAB/TextAsset/PreloadGroup/Effect"}));
            yield return StartCoroutine(Singleton<PreloadHelper>.Instance.PreloadToStore());
            PoolHelper.InitPools();
            yield return StartCoroutine(Singleton<PreloadHelper>.Instance.PreloadToPool());
        }

        /// <summary>
        /// Stages run in order: casting only if CastingTime is above 0, launching, flying only with
        /// FlyingEnabled and a positive FlyingVelocity, then the hit unless animation events handle
        /// it.
        /// </summary>
        private IEnumerator SkillProcess()
        {
            _isPlaying = true;
            if (CurData.CastingTime > 0)
            {
                _casterAnimator.SetTrigger(_castingParament);
                _casterAnimator.SetInteger(_skillNumberParament, CurData.ID);

                if (CurData.CastingEnabled)
                {
                    EffectController castingEffect;
                    if (CurData.Gender == GenderEnum.Female)
                    {
                        castingEffect = EffectManager.StartEffect(_caster, CurData.CastingEffectFemale);
                    }
                    else
                    {
                        castingEffect = EffectManager.StartEffect(_caster, CurData.CastingEffectMale);
                    }

                    // The wait sits inside CastingEnabled, so with the casting effect off the
                    // casting trigger fires but launching starts in the same frame.
                    yield return new WaitForSeconds(CurData.CastingTime);

                    EffectManager.StopEffect(castingEffect);
                }

            }

            if (CurData.LaunchingEnabled)
            {
                if (CurData.Gender == GenderEnum.Female)
                {
                    EffectManager.StartEffect(_caster, CurData.LaunchingEffectFemale);
                }
                else
                {
                    EffectManager.StartEffect(_caster, CurData.LaunchingEffectMale);
                }
            }
            // The launch animation fires even when LaunchingEnabled is false; that switch only
            // controls the effect.
            _casterAnimator.SetTrigger(_launchingParament);
            _casterAnimator.SetInteger(_skillNumberParament, CurData.ID);

            if (CurData.FlyingEnabled && CurData.FlyingVelocity > 0)
            {
                GameObject bulletObj = new GameObject("Bullet");
                // The start pose is only for the first frame; the bullet's first Update moves it
                // to the From point.
                bulletObj.transform.position = CasterPivot.position;
                bulletObj.transform.rotation = CasterPivot.rotation;

                ViewerBullet bulletComp = bulletObj.AddComponent<ViewerBullet>();
                bulletComp.Velocity = CurData.FlyingVelocity;
                // GetChild falls back to the pivot itself when no descendant has that name, so the
                // bullet still gets end points.
                bulletComp.From = GetChild(CasterPivot.gameObject, "A_Fire_L");
                bulletComp.To = GetChild(TargetPivot.gameObject, "A_Target");

                EffectController flyingEffect = EffectManager.StartEffect(bulletObj, CurData.FlyingEffect);

                bool playSuccess = bulletComp.Play();

                // If Play fails there is no wait: the flying effect stops and the object is
                // destroyed in the same frame.
                if (playSuccess)
                {
                    yield return new WaitForSeconds(bulletComp.TotalTime);
                }

                EffectManager.StopEffect(flyingEffect);

                Destroy(bulletObj);
            }

            // With EventEnabled the hit comes from PlayHit, so it is skipped here.
            if (!CurData.EventEnabled && CurData.HitEnabled)
            {
                if (_target != null)
                {
                    EffectManager.StartEffect(_target, CurData.HitEffect);
                    _targetAnimator.SetTrigger(_hitParament);
                }
            }

            _isPlaying = false;
        }

        /// <summary>
        /// Returns the first Transform in GetComponentsInChildren order whose name matches,
        /// checking obj itself first. By default that list holds only active objects. If nothing
        /// matches, it returns obj itself.
        /// </summary>
        GameObject GetChild(GameObject obj, string name)
        {
            Transform[] trans = obj.GetComponentsInChildren<Transform>();

            for (int i = 0; i < trans.Length; ++i)
            {
                if (trans[i].gameObject.name == name)
                {
                    return trans[i].gameObject;
                }
            }
            return obj;
        }
    }
}
