/*
 * Shows and hides UI effects by type, with an optional timer that switches an effect off again.
 * Inspector groups pair a GameObject with a type and are indexed into a dictionary in Start.
 * Effect visibility events hide active effects and gate new ones. Instance is set in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Zenlebex.Framework;

namespace OBDATEC
{
    public class UISpecialEffect : MonoBehaviour
    {
        private static UISpecialEffect _instance;

        /// <summary>
        /// Maps text names to effect types; each key is spelled like its enum member.
        /// </summary>
        public static Dictionary<string, UISpecialEffectType> StringToUISpecialEffectTypeDict = new Dictionary<string, UISpecialEffectType>()
        {
            {"Splat",UISpecialEffectType.Splat},
        };
        [Serializable]
        public class UISpecialEffectGroup
        {
            public GameObject UIObject;
            public UISpecialEffectType UIObjectType;
        }

        [SerializeField]
        private UISpecialEffectGroup[] _specialEffects;

        private bool _isVisible;

        private Dictionary<UISpecialEffectType, UISpecialEffectGroup> _specialEffectsDic = new Dictionary<UISpecialEffectType, UISpecialEffectGroup>();

        /// <summary>
        /// Holds the last timer started by OpenSpecialEffect; CloseSpecialEffect stops only this
        /// one.
        /// </summary>
        private IEnumerator _currentCounDown;

        #region Property
        public static UISpecialEffect Instance
        {
            get
            {
                return _instance;
            }
        }
        #endregion

        #region Public Functions
        public void OpenSpecialEffect(UISpecialEffectType type, float lastSecond = -1f)
        {
            if (_specialEffectsDic.ContainsKey(type))
            {
                // An effect opened while hidden stays off. _isVisible is false until the first
                // Effect visibility event.
                _specialEffectsDic[type].UIObject.SetActive(1 == 1 && _isVisible);
                // A lastSecond of zero or less, including the default -1, keeps the effect on
                // until CloseSpecialEffect.
                if (lastSecond > 0)
                {
                    _currentCounDown = FpsChecker.WaitTimeThenExecute(this, lastSecond, delegate ()
                    {
                        _specialEffectsDic[type].UIObject.SetActive(false);
                        _currentCounDown = null;
                    });
                    StartCoroutine(_currentCounDown);
                }
            }
        }

        public void CloseSpecialEffect(UISpecialEffectType type)
        {
            if (_specialEffectsDic.ContainsKey(type))
            {
                _specialEffectsDic[type].UIObject.SetActive(false);
                // Stops the stored timer, whatever type it was started for.
                if (_currentCounDown != null)
                {
                    StopCoroutine(_currentCounDown);
                }
            }
        }
        #endregion

        #region MonoBehaviours
        private void Awake()
        {
            _instance = this;
        }

        private void Start()
        {
            UserInputManager.Instance.UIEvent.AddUIVisiableEvent(OnUIVisible);
            for (int i = 0; i < _specialEffects.Length; i++)
            {
                // Dictionary.Add throws on a duplicate type, so each type may appear only once.
                // Calls made before Start find no entries and do nothing.
                _specialEffectsDic.Add(_specialEffects[i].UIObjectType, _specialEffects[i]);
            }
        }

        private void OnDestroy()
        {
            UserInputManager.Instance.UIEvent.RemoveUIVisiableEvent(OnUIVisible);
        }
        #endregion

        #region Private Private Functions
        private void OnUIVisible(int type, bool isVisible, string callerName)
        {
            if (type == ((int)UIVisiableType.Effect))
            {
                _isVisible = isVisible;
                for (int i = 0; i < _specialEffects.Length; i++)
                {
                    // Hiding turns every effect off. Showing again keeps each one as it is,
                    // because activeSelf && true leaves the state unchanged, so hidden effects
                    // stay off.
                    _specialEffects[i].UIObject.SetActive(_specialEffects[i].UIObject.activeSelf && isVisible);
                }
            }
        }

        public enum UISpecialEffectType
        {
            Splat,
        }
        #endregion
    }
}
