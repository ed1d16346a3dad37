/*
 * Decides whether the main player is close enough to interact with the mob or NPC this object
 * belongs to, and publishes that decision through shared AvatarHelper state, icons and UI events.
 * While a collider named "MainPlayerInfo" stays in this trigger, OnTriggerStay measures its
 * distance to the mob (found through the parent's MobInfoComponent) or to NPCMenuToggle.
 * _interactiveCheck then turns the state on or off by comparing that distance with
 * InteractiveRange. Many controllers share one AvatarHelper slot, so _triggerInteractiveBtn claims
 * the slot when turning on and releases it when turning off.
 */
using System;
using Zenlebex.Framework;
using OBDATEC;
using OBDATEC.ClientPlugin;
using UnityEngine;
using Zenlebex.Framework.SyncEntityFramework;
public class UIInterActiveOrderController : MonoBehaviour
{
    public event Action<GameObject, bool> OnTriggerStateChange;
    const float _npcInteractiveRange = 3;
    const string _sensorName = "MainPlayerInfo";
    /// <summary>
    /// Negative means unset. _setupInteractiveRange then fills it from the mob's actor size or the
    /// 3-unit NPC default; a value set beforehand is kept.
    /// </summary>
    public float InteractiveRange = -1; 
    public MenuToggle NPCMenuToggle;
    int _mobActorEntityID = -1;
    private bool _isuiInterActive = true;
    private bool _issetup; 
    private MobInfoComponent _mobInfoComp; 
    public MobInfoComponent OwnMobInfoComp
    {
        get {
        
            if (_mobInfoComp ==null) {
                _mobInfoComp = transform.parent.GetComponent<MobInfoComponent>();
            }
            return _mobInfoComp;
        }
    }

    private int _mobEntityID; 
    private bool _isTrigger;
    private OBDATEC.ClientPlugin.PlayerInfo  _playerInfo;
    public OBDATEC.ClientPlugin.PlayerInfo MainPlayerInfo
    {
        get
        {
            if (_playerInfo == null)
            {
                _playerInfo
                    = (MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo);
            }
            return _playerInfo;
        }
    }

    public bool IsUIInterActive {
        get {
            return _isuiInterActive;
        }

        // Turning interaction off also forces the state off at once, and OnTriggerStay ignores the
        // player until it is turned back on.
        set {
            _isuiInterActive = value;
            if (!_isuiInterActive)
            {
                _triggerInteractiveBtn(false);
            }
        }
    }

    public bool IsTrigger {
        get {
            return _isTrigger;
        }
    }

	void Start ()
    {
        _setupInteractiveRange();
	}

    private void OnTriggerStay(Collider collider)
    {
        if (!IsUIInterActive)
        {
            return; 
        }

        if (collider.gameObject.name == _sensorName
            && MainPlayerInfo != null)
        {
            // A mob takes priority over an NPC menu toggle when both exist; with neither, no check
            // is made.
            if (OwnMobInfoComp != null)
                _interactiveCheck(Vector3.Distance(collider.transform.position,OwnMobInfoComp.transform.position));
            else if (NPCMenuToggle != null)
                _interactiveCheck(Vector3.Distance(collider.transform.position, NPCMenuToggle.transform.position));
        }
    }

    void OnDestroy()
    {
        _triggerInteractiveBtn(false);

    }

    /// <summary>
    /// Does its work once, although it is called from Start and again before every check. Example:
    /// a mob whose actor size is 2 gets a range of 2 while InteractiveRange is still -1.
    /// </summary>
    void _setupInteractiveRange()
    {
        if (!_issetup)
        {
            _issetup = true;
            if (OwnMobInfoComp != null)
            {
                var mobInfo = OwnMobInfoComp.Info as MobInfo;
                if (mobInfo != null)
                {
                    _mobEntityID = mobInfo.EntityID;
                    _mobActorEntityID = mobInfo.ActorInfoID;
                    if (InteractiveRange<0) {
                        InteractiveRange = mobInfo.ActorInfo.Size;
                    }
                }
            }
            else if (NPCMenuToggle != null) {
                _mobEntityID = -1;
                _mobActorEntityID = -1;
                if (InteractiveRange < 0)
                {
                    InteractiveRange = _npcInteractiveRange;
                }
            }
        }
    }

    /// <summary>
    /// A range of zero or less leaves the state untouched. The comparison is strict: with range 3,
    /// a distance of 2.5 turns the state on and exactly 3 turns it off.
    /// </summary>
    void _interactiveCheck(float dist)
    {
        _setupInteractiveRange();
        
        if (InteractiveRange>0) {

            if (InteractiveRange > dist)
            {

                _triggerInteractiveBtn(true);

            }
            else
            {

                _triggerInteractiveBtn(false);
            }
        }
    }

    void _triggerInteractiveBtn(bool trigger)
    {

        // Acts when the state changes, or when turning on while the shared trigger is off, which
        // lets a controller reclaim the shared slot after another one has released it.
        if (_isTrigger != trigger ||
            !AvatarHelper.Instance.UIInteractiveTrigger && trigger)
        {
            _isTrigger = trigger;
            if (NPCMenuToggle == null)
            {
                if (AvatarHelper.Instance.OnTutorial != 1)
                {
                    UINPCIconHelper.SetExclamationIconActive(_mobEntityID, MarkType.InteractiveIcon, trigger, true);
                }
            }
            else {
                
                // MenuName must be the name of an NpcType member, since Enum.Parse throws
                // otherwise.
                UINPCIconHelper.SetExclamationIconActive((NpcType)Enum.Parse(typeof(NpcType), NPCMenuToggle.MenuName), MarkType.InteractiveIcon, trigger);
            }

            if (_isTrigger)
            {
                if (NPCMenuToggle == null)
                {
                    AvatarHelper.Instance.UIInteractiveMobActorEntityID = _mobActorEntityID;
                    AvatarHelper.Instance.UIInteractiveMenuToggle = null;
                }
                else {
                    AvatarHelper.Instance.UIInteractiveMobActorEntityID = 0;
                    AvatarHelper.Instance.UIInteractiveMenuToggle = NPCMenuToggle;
                }
                AvatarHelper.Instance.UIInteractiveTrigger = _isTrigger;
                UserInputManager.Instance.UIEvent.UIVisiable((int)UIEventType.UIInteractive, _isTrigger, "UIInterActiveOrderController._triggerInteractiveBtn.2");
            }
            else if (AvatarHelper.Instance.UIInteractiveMobActorEntityID == _mobActorEntityID ||
                     AvatarHelper.Instance.UIInteractiveMenuToggle == NPCMenuToggle
                )
            {
                // This release branch runs when the stored actor id or the stored menu toggle
                // matches this controller. For a mob, NPCMenuToggle is null, so a null stored
                // toggle also counts as a match.
                AvatarHelper.Instance.UIInteractiveMobActorEntityID = 0;
                AvatarHelper.Instance.UIInteractiveMenuToggle = null;
                AvatarHelper.Instance.UIInteractiveTrigger = _isTrigger;
                if (SceneManager.Instance.CurrentSceneType != SceneType.Battle)
                {

                    UserInputManager.Instance.UIEvent.UIVisiable((int)UIEventType.UIOnBtn, !_isTrigger, "UIInterActiveOrderController._triggerInteractiveBtn.3");
                }
                UserInputManager.Instance.UIEvent.UIVisiable((int)UIEventType.UIInteractive, _isTrigger, "UIInterActiveOrderController._triggerInteractiveBtn.4");
            }
        }
        else if (_isTrigger) {
            // The state is unchanged and on. If another controller holds the shared slot, this
            // one's icon is hidden so it does not show alongside the owner's.
            bool isCurrentInteractive = true;
            if (NPCMenuToggle == null)
            {
                isCurrentInteractive = AvatarHelper.Instance.UIInteractiveMobActorEntityID == _mobActorEntityID; 
            }
            else {
                isCurrentInteractive = AvatarHelper.Instance.UIInteractiveMenuToggle == NPCMenuToggle;                 
            }
            if (!isCurrentInteractive) {
                if (NPCMenuToggle == null)
                {

                    UINPCIconHelper.SetExclamationIconActive(_mobEntityID, MarkType.InteractiveIcon, false, true);
                }
                else {
                    UINPCIconHelper.SetExclamationIconActive((NpcType)Enum.Parse(typeof(NpcType), NPCMenuToggle.MenuName), MarkType.InteractiveIcon, false);
                }
            }
        }

        // Raised after every call, including calls that changed nothing.
        if (OnTriggerStateChange != null)
        {
            OnTriggerStateChange(this.gameObject, _isTrigger);
        }
    }
}
