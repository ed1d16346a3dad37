/*
 * Base for UI elements that a UIGroup switches on and off while a UITweener plays. Turn activates
 * the GameObject, runs OnTurnOn or OnTurnOff, and plays the tween forward or in reverse. When the
 * tween ends, OnAnimationFinished reports to the group through OnObjectReady, and the GameObject
 * stays active only if the element was turned on. Subclasses use the turn hooks and read the group
 * name, player info and backpack through shared helpers.
 */
using Zenlebex.Framework.Logging;
using UnityEngine;
using OBDATEC.ClientPlugin;

namespace OBDATEC
{
    public class UIObject : MonoBehaviour
    {
        public delegate void OnObjectReadyHandler(UIObject uiObj);
        public OnObjectReadyHandler OnObjectReady = _ => { };

        [HideInInspector]
        public UIGroupManager Manager;
        [HideInInspector]
        public UIGroup ContainerGroup;

        protected const string _careerIconNameLight = "mainUI_baitie_01";
        protected const string _careerIconNameDark = "mainUI_hamo_01";
        protected const string _curPrefabPath = "ResourcesAB/CommonUINew/";
        protected const string _backPackName = "BackPack";
        protected UITweener _tweener;
        protected bool _turnOn;

        protected string GroupName
        {
            get
            {
                if (ContainerGroup != null)
                {
                    return ContainerGroup.GroupName;
                }
                CommonLogger.Error("[UIObject.GroupName] Container group is null");
                // Returns null after logging when no group has assigned itself yet. UIGroup.TurnOn
                // sets ContainerGroup.
                return null;
            }
        }

        protected PlayerInfo CurrentPlayer
        {
            get { return MainPlayerInfoComponent.Current.Info as PlayerInfo; }
        }

        protected virtual BackpackContainer BackPack
        {
            get
            {
                return BasePlayerInfoMediator<ContainerMediator>.Instance.GetContainer<BackpackContainer>(_backPackName);
            }
        }

        public void OnSpawned()
        {
            OnStart();
        }

        //动画结束会调。不一定会被调用，动画片段太短&destroy会导致该函数可能不被调用。
		public virtual void OnAnimationFinished()
		{
            if (_tweener)
            {
                // Unhooks itself, so the handler does not stay on the tweener after it has run.
                _tweener.RemoveOnFinished(new EventDelegate(OnAnimationFinished));
            }
            OnObjectReady(this);
            // Deactivating after the report means a turned-off object hides only once its reverse
            // tween has ended.
            gameObject.SetActive(_turnOn ? true : false);
		}

        public void Turn(bool turnOn)
        {
            // A repeat in the same direction logs and returns without reporting ready.
            if (turnOn == _turnOn)
            {
                CommonLogger.Error("[UIObject.Turn] UIObject already turn " + (turnOn ? "on" : "off, gameObject.name: " +   name));
                return;
            }
            _turnOn = turnOn;
            
            // Activated in both directions, so the reverse tween is visible while it plays.
            gameObject.SetActive(true);
           
            if (_tweener == null)
            {
                _tweener = GetComponent<UITweener>();
            }
            if (_tweener == null)
            {
                // Without a tweener the object finishes at once, so its ready report reaches the
                // group during Turn.
                OnAnimationFinished();
                CommonLogger.Error("[UIObject.Turn] Tweener is null. gameObject.name: " + gameObject.name);
                return;
            }
            // Clearing first keeps exactly one finish handler on the tweener across repeated
            // turns.
            _tweener.onFinished.Clear();
            _tweener.AddOnFinished(new EventDelegate(OnAnimationFinished));
            if (_turnOn)
            {
                OnTurnOn();
                _tweener.PlayForward();
            }
            else
            {
                OnTurnOff();
                _tweener.PlayReverse();
            }
        }

        public virtual void OnStart()
        {
            // Runs from both Unity's Start and OnSpawned, so an object that is not turned on
            // starts hidden.
            gameObject.SetActive(_turnOn);
        }
        public virtual void OnTweenerForwardFinished() { }
        public virtual void OnTweenerReverseFinished() { }
        protected virtual void OnTurnOn() { }
        protected virtual void OnTurnOff() { }

        private void Start()
        {
            OnStart();
        }

    }
}
