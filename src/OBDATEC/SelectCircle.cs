/*
 * Shows a selection ring at the object the player clicks, recolors the ring's renderers and keeps
 * the ring on that object's position until the object goes inactive or its HP reaches zero. Lazy
 * setup in Start hides the ring and registers OnClickObject and OnRemoveClickObject with the
 * shared click mediator, and OnDestroy removes them. A click first clears the old selection, then
 * takes the PVP or regular display path by scene type. Those paths record the target, may
 * subscribe OnDataChange and point SyncController at the target's A_Target child. Update,
 * OnDataChange and OnRemoveClickObject all share _target and _targetInfo, and OnRemoveClickObject
 * resets both together.
 */
using System;
using UnityEngine;
using Zenlebex.Framework;

namespace OBDATEC
{
    //用於2.5dRPG
    public class SelectCircle : MonoBehaviour
    {
        /// <summary>
        /// Indexed by position: input clicks use entry 0 and both phantom entry points use entry 3,
        /// so the array needs at least four colors before those are called.
        /// </summary>
        public Color[] DisplayColor;
        /// <summary>
        /// Renderers that make up the ring. setVisiable toggles their enabled flag, and the show
        /// methods write both shader colors into each one's material.
        /// </summary>
        public Renderer[] ModelRender;
        // 繪製位置的Reference
        private global::ObjectOrientationSyncController _syncController;
        private Transform _selfTransform; 
        /// <summary>
        /// Set only when a selection is shown. Update follows it, and OnRemoveClickObject clears it
        /// together with _targetInfo.
        /// </summary>
        private Transform _target;
        private PlayerInfoComponent _targetInfo;
        private Animator _animator;

        // Hp的Data參數名稱
        private string _hpcurParam = "HP_CUR";
        private string _hpmaxParam = "HP_MAX";

        // Model Shader的Color參數名稱
        private string _shaderColor = "_Color";
        private string _shaderColor2 = "_ColorPass2";

        // Animator的Trigger參數名稱
        private string _paramName = "Target";

        /// <summary>
        /// Guards the one-time setup, so every entry point can call Start again without registering
        /// the click handlers twice.
        /// </summary>
        private bool _isStart = false;
        /// <summary>
        /// Starts true so that the first setVisiable(false) in Start really disables the renderers,
        /// because setVisiable does nothing when the requested state already matches.
        /// </summary>
        private bool _isVisible = true;

        /// <summary>
        /// Adds the sync component to this GameObject on first access and reuses the cached one
        /// afterward.
        /// </summary>
        public global::ObjectOrientationSyncController SyncController
        {
            get
            {
                if (_syncController == null)
                {
                    _syncController = gameObject.AddComponent<global::ObjectOrientationSyncController>();
                }

                return _syncController;
            }
        }

        /// <summary>
        /// Selects obj from code rather than from a tap, using DisplayColor[3]. It does nothing
        /// while the own player's azimuth is missing or locked on, and a null obj only clears the
        /// current selection.
        /// </summary>
        public void phantomOnClickObject(GameObject obj)
        {
            // Runs the lazy setup because this can be called before Unity invokes Start.
            Start();

            if( global::UIMissionAzimuth.Instance.OwnPlayerAzimuth != null && 
                !global::UIMissionAzimuth.Instance.OwnPlayerAzimuth.IsLockOn)
            {
                OnRemoveClickObject();

                if (obj != null)
                {
                    showSelectCircle(obj, DisplayColor[3]);
                }
            }           
        }
        
        /// <summary>
        /// Uses the same lock-on gate as phantomOnClickObject, but always takes the PVP display
        /// path whatever the scene type.
        /// </summary>
        public void phantomOnClickObjectForPVP(GameObject obj)
        {
            Start();

            if( global::UIMissionAzimuth.Instance.OwnPlayerAzimuth != null && 
                !global::UIMissionAzimuth.Instance.OwnPlayerAzimuth.IsLockOn)
            {
                OnRemoveClickObject();

                if (obj != null)
                {
                    showSelectCircleForPVP(obj, DisplayColor[3]);
                }
            }
        }

        private void Start()
        {
            if (!_isStart)
            {
                _isStart = true;
                _animator = GetComponentInChildren<Animator>();
                _selfTransform = this.transform;
                setVisiable(false);
                // OnInit calls Start again, which returns at once because _isStart is already set,
                // and then registers the click handlers.
                OnInit();
            }
        }

        private void Update()
        {
            if (_target != null)
            {
                if (!_target.gameObject.activeInHierarchy)//如果點到的物件不存在
                {
                    // Clearing here drops the data subscription and hides the ring, so the ring is
                    // not left at the last position of a deactivated object.
                    OnRemoveClickObject();
                }
                else
                {
                    // Copies only the target's world position each frame; the ring does not follow
                    // its rotation or scale.
                    _selfTransform.position = _target.position;
                }
            }
        }

        private void OnDestroy()
        {
            // The handlers are removed only when the manager instance still exists.
            if (Singleton<UserInputManager>.IsExistInstance)
            {
                Singleton<UserInputManager>.Instance.ClickObject.RemoveClickObjectEvent(OnClickObject);
                Singleton<UserInputManager>.Instance.ClickObject.RemoveRemoveClickObjectEvent(OnRemoveClickObject);
            }
        }

        private void OnInit()
        {
            Start();
            Singleton<UserInputManager>.Instance.ClickObject.AddClickObjectEvent(OnClickObject);            
            Singleton<UserInputManager>.Instance.ClickObject.AddRemoveClickObjectEvent(OnRemoveClickObject);
        }

        private void OnClickObject(GameObject obj)
        {
            Start();
            // Clears the previous target first, so its OnDataChange subscription is removed before
            // a new one is added.
            OnRemoveClickObject();
            // A null obj still reaches the show methods, which then reset
            // SyncController.PositionRef to null.
            if (Singleton<SceneManager>.Instance.CurrentSceneType == SceneType.PVP)
            {
                showSelectCircleForPVP(obj, DisplayColor[0]);
            }
            else
            {
                showSelectCircle(obj, DisplayColor[0]);
            }
        }
         
        /// <summary>
        /// Returns true only when a mob of faction 0 or 2 was colored. Player targets, unknown mob
        /// IDs and other factions return false. A non-mob target only fires the animator trigger
        /// and sets no _target, so Update does not follow it.
        /// </summary>
        private bool showSelectCircle(GameObject obj, Color color)
        {
            bool result = false;
            if (obj != null)
            {
                _targetInfo = obj.GetComponent<PlayerInfoComponent>();
                if (_targetInfo != null && _targetInfo.Info != null)
                {
                    setVisiable(true);
                    MobInfoComponent targetMob = _targetInfo as MobInfoComponent;
                    if (targetMob != null)
                    {
                        // This first pass colors every renderer before the faction is known; the
                        // pass below repeats the colors or hides the ring.
                        for (int i = 0; i < ModelRender.Length; i++)
                        {
                            ModelRender[i].material.SetColor(_shaderColor, color);
                            ModelRender[i].material.SetColor(_shaderColor2, color);
                        }

                        _target = obj.transform;
                        OBDATEC.ClientPlugin.MobInfo info = _targetInfo.Info as OBDATEC.ClientPlugin.MobInfo;
                        // The target is recorded and subscribed before the faction check, so a mob
                        // whose faction hides the ring still stays selected until
                        // OnRemoveClickObject.
                        _targetInfo.Info.AddDataChangeEvent(OnDataChange);

                        // 檢查Mob的陣營
                        if (Common.BaseData<int, Common.MobMainData>.Data.ContainsKey(info.MobID))
                        {
                            Common.MobMainData mobData = Common.BaseData<int, Common.MobMainData>.Data[info.MobID];
                            for (int i = 0; i < ModelRender.Length; i++)
                            {
                                if (ModelRender[i] != null)
                                {
                                    // Factions 0 and 2 keep the ring colored; any other faction
                                    // hides every renderer through setVisiable(false).
                                    if (mobData.Faction == 0 || mobData.Faction == 2)
                                    {
                                        ModelRender[i].material.SetColor(_shaderColor, color);
                                        ModelRender[i].material.SetColor(_shaderColor2, color);

                                        result = true;
                                    }
                                    else
                                    {
                                        setVisiable(false);
                                    }
                                }
                            }
                            // Scales the ring evenly by the mob's actor size: a Size of 1.5 gives
                            // a localScale of (1.5, 1.5, 1.5). This runs for every faction once
                            // the ID is found.
                            _selfTransform.localScale = new Vector3(info.ActorInfo.Size, info.ActorInfo.Size, info.ActorInfo.Size);
                        }
                        else
                        {
                            Debug.LogError("[SelectCircle.showSelectCircle] invalid MobID in MobMainData, info.MobID: " + info.MobID);
                        }
                    }
                    else
                    {
                        _animator.SetTrigger(_paramName);
                    }
                }

                // getChild falls back to obj itself, so for a non-null obj PositionRef is always
                // set, either to the A_Target child or to the root.
                GameObject p = getChild(obj, "A_Target");
                if (p != null)
                {
                    SyncController.PositionRef = p;
                }
            }
            else
            {
                SyncController.PositionRef = null;
            }
            return result;
        }
        
        /// <summary>
        /// In PVP, every target with info is colored, shown and followed by Update. Only targets
        /// outside the own player's team get the OnDataChange subscription, the fixed 0.2 scale and
        /// a true result, so a teammate returns false yet stays visible.
        /// </summary>
        private bool showSelectCircleForPVP(GameObject obj, Color color)
        {
            bool result = false;
            if (obj != null)
            {
                _targetInfo = obj.GetComponent<PlayerInfoComponent>();
                if (_targetInfo != null && _targetInfo.Info != null)
                {
                    setVisiable(true);
                    for (int i = 0; i < ModelRender.Length; i++)
                    {
                        ModelRender[i].material.SetColor(_shaderColor, color); 
                        ModelRender[i].material.SetColor(_shaderColor2, color);
                    }

                    _target = obj.transform;
                    OBDATEC.ClientPlugin.PlayerInfo info = _targetInfo.Info as OBDATEC.ClientPlugin.PlayerInfo;

                    // A null TeamData means the own player has no team, so every target counts as
                    // an opponent.
                    if (MainPlayerInfoComponent.Current.PlayerInfo.TeamData == null ||
                        !MainPlayerInfoComponent.Current.PlayerInfo.TeamData.MemberList.Contains(info.PlayerName))
                    {
                        _targetInfo.Info.AddDataChangeEvent(OnDataChange);

                        for (int i = 0; i < ModelRender.Length; i++)
                        {
                            if (ModelRender[i] != null)
                            {

                                ModelRender[i].material.SetColor(_shaderColor, color);
                                ModelRender[i].material.SetColor(_shaderColor2, color);
                               
                                result = true;
                            }
                        }
                        _selfTransform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
                    }
                }

                GameObject p = getChild(obj, "A_Target");
                if (p != null)
                {
                    SyncController.PositionRef = p;
                }
            }
            else
            {
                SyncController.PositionRef = null;
            }
            return result;
        }
        
        /// <summary>
        /// Unsubscribes before dropping the references, because once _targetInfo is null there is
        /// no handle left to remove OnDataChange from.
        /// </summary>
        private void OnRemoveClickObject()
        {
            if (_targetInfo != null && _targetInfo.Info != null)
            {
                _targetInfo.Info.RemoveDataChangeEvent(OnDataChange);
            }
            _targetInfo = null;
            _target = null;

            setVisiable(false);
        }

        /// <summary>
        /// Reacts only to the HP_CUR and HP_MAX keys. When either new value is 0 or below, it asks
        /// the shared click mediator to clear the selection rather than clearing it here.
        /// </summary>
        private void OnDataChange(string type, int attackerID, int prevData, int afterData, bool isCrit, bool needShowDigit, bool ignoreHitTag, int healHP, int healSP)
        {
            if (type.CompareTo(_hpcurParam) == 0 || type.CompareTo(_hpmaxParam) == 0)
            {
                if (afterData <= 0)
                {
                    Singleton<UserInputManager>.Instance.ClickObject.RemoveClickObject();
                }
            }
        }

        /// <summary>
        /// Touches the renderers only when the state changes, and skips null entries in
        /// ModelRender.
        /// </summary>
        private void setVisiable(bool isVisible)
        {
            if (_isVisible != isVisible)
            {
                _isVisible = isVisible;
                for (int i = 0; i < ModelRender.Length; i++)
                {
                    if (ModelRender[i] != null)
                    {
                        ModelRender[i].enabled = _isVisible;
                    }
                }
            }
        }

        /// <summary>
        /// Searches obj and its active descendants in hierarchy order for the first object with the
        /// given name. When nothing matches it returns obj itself, so callers never get null.
        /// </summary>
        private GameObject getChild(GameObject obj, string name)
        {
            Transform[] tes = obj.GetComponentsInChildren<Transform>();
            for (int x = 0; x < tes.Length; x++)
            {
                if (tes[x].gameObject.name == name)
                    return tes[x].gameObject;
            }

            return obj;
        }
    }
}
