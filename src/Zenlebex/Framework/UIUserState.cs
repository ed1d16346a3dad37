/*
 * HUD for the player's HP, MP and SG sliders, value labels, level label and a near-death warning.
 * It listens to UserState change events and to the UIEvent visibility channel while enabled. Until
 * type 0 is first shown, HP updates only store their values. The first show sets _isInit and
 * replays the stored HP. While hidden, HP updates still move the sliders and label but skip the
 * warning effects. The flashing overlay restarts only when HP falls to 30% or below, the slider
 * tints run at 60% or below, and reaching zero HP clears the boss bar and the warning.
 */
using UnityEngine;
using System.Collections.Generic;
using OBDATEC;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;

namespace Zenlebex.Framework
{
    public sealed class UIUserState : MonoBehaviour
    {
        /// <summary>
        /// These are fractions of max HP that _curPersents is compared against with
        /// less-than-or-equal.
        /// </summary>
        const float _nearDeathCondition      = 0.3f;
        const float _nearDeathShakeCondition = 0.6f;

        public TweenAlpha NearDeathTweener;
        public TweenAlpha NearDeathSilderFrameTweener;
        public TweenColor NearDeathSilderTweener;

        public GameObject NearDeathRootFrameUI;
        public UIWidget   NearDeathRootFrameWidget;
        public UIWidget   NearDeathTweenerWidget;

        public UISlider NearDeathSilder;
        public UILabel HPValue;
        public UILabel MPValue;
        public UILabel SGValue;
        public UILabel LVValue;

        [SerializeField]
        private UISprite _lowHpBar = null;

        private UIWidget[] _widgets;
        private List<UISlider> _stateSlider = new List<UISlider>();
        private int _lastHP;
        private int _maxHP;
        private bool _isVisible;
        private bool _isInit;


        private enum UserState
        {
            HP             = 0,
            MP             = 1,
            SG             = 2,
            Count          = 3,
            
        }

        [System.Serializable]
        public class SvaiorUISet
        {
            public UISprite SvaiorBar;
            public GameObject SvaiorEffect;
        }

        
        

        /// <summary>
        /// The HP fraction from the latest update, shared by the slider, NearDeathSilder and the
        /// threshold checks.
        /// </summary>
        float _curPersents;
        void OnEnable()
        {
            Singleton<UserInputManager>.Instance.UserState.AddHpChangeEvent(OnHPValueChange);
            Singleton<UserInputManager>.Instance.UserState.AddMpChangeEvent(OnMPValueChange);
            Singleton<UserInputManager>.Instance.UserState.AddSGChangeEvent(OnSGValueChange);
            Singleton<UserInputManager>.Instance.UserState.AddExpChangeEvent(OnExpValueChange);
            Singleton<UserInputManager>.Instance.UIEvent.AddUIVisiableEvent(OnUIVisiable);
        }

        void Awake()
        {
            for (int i = 0; i < (int)UserState.Count; i++)
            {
                // Parsing "0", "1" and "2" gives HP, MP and SG, so the children looked for are
                // "HPBar", "MPBar" and "SGBar". The handlers use index 0, 1 and 2, which match
                // these names only when all three children exist.
                UserState type = (UserState)(System.Enum.Parse(typeof(UserState), i.ToString()));

                if (transform.FindChild(type.ToString() + "Bar"))
                {
                    _stateSlider.Add(transform.FindChild(type.ToString() + "Bar").GetComponent<UISlider>());
                }

            }

            _isVisible = false;
            _isInit = false;
            _widgets = GetComponentsInChildren<UIWidget>();
        }



        void OnDisable()
        {
            if (Singleton<UserInputManager>.IsExistInstance)
            {
                Singleton<UserInputManager>.Instance.UserState.RemoveHpChangeEvent(OnHPValueChange);
                Singleton<UserInputManager>.Instance.UserState.RemoveMpChangeEvent(OnMPValueChange);
                Singleton<UserInputManager>.Instance.UserState.RemoveSGChangeEvent(OnSGValueChange);
                Singleton<UserInputManager>.Instance.UserState.RemoveExpChangeEvent(OnExpValueChange);
                Singleton<UserInputManager>.Instance.UIEvent.RemoveUIVisiableEvent(OnUIVisiable);
            }

            // Also turns off the near-death frame and overlay objects, so they don't stay on after
            // re-enabling.
            SetNearDeathActive(false);
        }


        void OnHPValueChange(int cur, int max)        
        {
            // Before the first show, only max and current HP are stored and the low-HP bar is
            // hidden; the replay in OnUIVisiable uses these values.
            if (!_isInit)
            {
                _maxHP = max;
                _lastHP = cur;

                if(_lowHpBar != null)
                {
                    UIUtility.TurnWidget(_lowHpBar.gameObject, false);
                }
                UIUtility.ObjectSetActive(_lowHpBar, false);
                return;
            }

            _maxHP = max;

            // A max of 0 counts as full HP. Otherwise, 45 of 150 gives 0.3, which meets the 30%
            // threshold.
            if (max != 0)
            {
                _curPersents = (cur / (float)max);
            }
            else
            {
                _curPersents = 1;
            }





            if(_lowHpBar != null)
            {
                _lowHpBar.fillAmount = _curPersents;
                UIUtility.TurnWidget(_lowHpBar.gameObject, false);
                UIUtility.ObjectSetActive(_lowHpBar, false);
            }
            

            _stateSlider[0].value = _curPersents;
            HPValue.text = cur.ToString() + "/" + max.ToString();

            NearDeathSilder.value = _curPersents;

            // While hidden, _lastHP still tracks HP so a later drop is measured from the latest
            // value. The slider tint is turned off only above 60%.
            if (!_isVisible)
            {
                _lastHP = cur;
                if (NearDeathSilder.value > _nearDeathShakeCondition)
                {
                    NearDeathSilderTweener.enabled = false;
                }
                return;
            }

            // Only a decrease restarts the overlay. Falling from 50 to 40 of 150 (0.27) restarts
            // it; the replay from OnUIVisiable passes _lastHP as cur, so it never does.
            if (_lastHP > cur)
            {
                //偵測 HP 低於 30%
                if (_curPersents <= _nearDeathCondition)
                {
                    if(_lowHpBar != null)
                    {
                        UIUtility.TurnWidget(_lowHpBar.gameObject, (_curPersents <= _nearDeathCondition) == true ? true : false);
                        UIUtility.ObjectSetActive(_lowHpBar, (_curPersents <= _nearDeathCondition) == true ? true : false);
                    }
                    
                    NearDeathTweener.gameObject.SetActive( (_curPersents <= _nearDeathCondition) == true ? true : false);
                    NearDeathTweenerWidget.enabled = (_curPersents <= _nearDeathCondition) == true ? true : false;
                    NearDeathTweener.ResetToBeginning();
                    NearDeathTweener.enabled = true;
                }
            }

            _lastHP = cur;

            NearDeathSilderTweener.enabled = (_curPersents <= _nearDeathShakeCondition) == true ? true : false;
            NearDeathSilderFrameTweener.enabled = (_curPersents <= _nearDeathShakeCondition) == true ? true : false;
            // Unlike the overlay, the frame and tints follow the current fraction on every visible
            // update, including heals.
            NearDeathRootFrameWidget.enabled = (_curPersents <= _nearDeathCondition) == true ? true : false;
            NearDeathRootFrameUI.SetActive((_curPersents <= _nearDeathCondition) == true ? true : false);

            if (_lowHpBar != null)
            {
                UIUtility.TurnWidget(_lowHpBar.gameObject, (_curPersents <= _nearDeathCondition) == true ? true : false);
                UIUtility.ObjectSetActive(_lowHpBar, (_curPersents <= _nearDeathCondition) == true ? true : false);
            }

            if (cur == 0)
            {
                UIBossBar.Instance.SetBossBar(null, false);
                SetNearDeathActive(false);            
            }
        }

        void OnMPValueChange(int cur, int max)
        {
            MPValue.text  = cur.ToString() + "/" + max.ToString();
            _stateSlider[1].value = cur / (float)max;
        }

        void OnSGValueChange(int cur, int max)
        {
            _stateSlider[2].value = cur / (float)max;
        }

        void OnExpValueChange(int cur ,int max)
        {
            if (MainPlayerInfoComponent.IsCurrentNull())
            {
                CommonLogger.Error("[UIUserState.OnExpValueChange] MainPlayerInfoComponent is null");
                return;
            }

            // Ignores cur and max and shows the current main player's PlayerLevel instead.
            LVValue.text = "Lv." + (MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo).PlayerLevel.ToString();
        }

        void SetNearDeathActive(bool value)
        {
            NearDeathRootFrameUI.SetActive(value);
            NearDeathTweener.gameObject.SetActive(value);
        }

        void OnUIVisiable(int type, bool isVisible, string callerName)
        {
            //0 ==  UserState
            if (type == 0 && _isVisible != isVisible)
            {
                _isVisible = isVisible;

                for (int i = 0; i < _widgets.Length; i++)
                {
                    _widgets[i].enabled = _isVisible;
                }

                if (_isVisible)
                {
                    _isInit = true;
                    // Replays the stored HP so the sliders and warning match the values received
                    // while hidden or before init.
                    OnHPValueChange(_lastHP, _maxHP);
                }
                else
                {
                    NearDeathSilderTweener.enabled = false;
                    NearDeathSilderFrameTweener.enabled = false;
                    if(_lowHpBar != null)
                    {
                        UIUtility.TurnWidget(_lowHpBar.gameObject, false);
                    }
                    NearDeathRootFrameWidget.enabled = false;
                    NearDeathTweenerWidget.enabled = false;
                }
            }

        }
    }
}
