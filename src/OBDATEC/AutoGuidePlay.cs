/*
 * Shows or hides an auto-walk indicator object for the top-right UI. The object is active only
 * when it has been requested and the main UI layer is visible. Each frame, Update requests it when
 * the joystick reports auto-walk and the guide-UI flag is off. Awake stores the newest component
 * as the static Instance and subscribes to visibility events, which OnDestroy removes.
 */
using UnityEngine;
using Zenlebex.Framework;

namespace OBDATEC
{
    /// <summary>
    /// 自动导航动画，右上UI用
    /// </summary>
    public class AutoGuidePlay : MonoBehaviour
    {
        private bool _isShow;
        private bool _isVisible;
        private static AutoGuidePlay _dummyInstance = null;
        [SerializeField] private GameObject _playObject;

        private static AutoGuidePlay _instance = null;

        public static AutoGuidePlay Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// 显示行动动画
        /// </summary>
        /// <param name="show"></param>
        public void ShowPlayObject(bool show)
        {
            // The request is remembered even while hidden, though only the combined condition
            // activates the object.
            _isShow = show;
            UIUtility.ObjectSetActive(_playObject, show && _isVisible, this);
        }

        void Awake()
        {
            if (Singleton<UserInputManager>.Instance)
            {
                Singleton<UserInputManager>.Instance.UIEvent.AddUIVisiableEvent(OnUIVisiable);
            }
            _instance = this;
        }

        // Use this for initialization
        void Start()
        {

        }

        void OnDestroy()
        {
            if (Singleton<UserInputManager>.Instance)
            {
                Singleton<UserInputManager>.Instance.UIEvent.RemoveUIVisiableEvent(OnUIVisiable);
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Because this runs every frame, a value set by ShowPlayObject from elsewhere lasts at
            // most until the next frame.
            ShowPlayObject(Singleton<UserInputManager>.Instance.JoystickMediator.IsAutoWalk && !MainPlayerAutoMove.IsGuideUI);
        }

        void OnUIVisiable(int type, bool isVisible, string callerName)
        {
            if (type == 0)
            {
                _isVisible = isVisible;
                // Only the component stored in _instance re-evaluates its object on visibility
                // changes.
                if (this == _instance)
                {
                    ShowPlayObject(_isVisible && MainPlayerAutoMove.Instance.IsAutoRun);
                }
            }
        }
    }
}
