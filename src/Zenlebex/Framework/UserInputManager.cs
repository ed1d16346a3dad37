/*
 * A singleton hub that gives out lazily created mediators for camera, joystick, touch, UI events,
 * object clicks, user state and selection color. Each property builds its Base implementation on
 * the first read and returns that same object after, so every caller shares one event source.
 * Unity's enable, disable and level-load messages are passed on to the touch mediator, and a level
 * load also resets the joystick flag.
 */
using UnityEngine;
using OBDATEC;


namespace Zenlebex.Framework
{
    public class UserInputManager : Singleton<UserInputManager>
    {
        /// <summary>
        /// The UIVisiable channels under the names the tutorial uses: the tutorial hides and shows
        /// the whole interface (UIType.AllView, as UIRootUtility shows it before the tutorial).
        /// </summary>
        public static class UIEnum
        {
            public const int UI_Tutorial = (int)UIType.AllView;
        }

        ICameraMediator _camera;
        IJoystickMediator _joystick;
        ITouchScriptMediator _touchScript;
        IUIEventMeditaor _uiEvent;
        IClickObjectMeditaor _clickObject;
        IUserStateMeditaor _userState;
        ISelectedColorMeditaor _selectedColor;

        public ICameraMediator CameraMediator
        {
            get
            {
                if (_camera == null)
                {
                    _camera = new BaseCameraMediator();
                }
                return _camera;
            }
        }

        public IJoystickMediator JoystickMediator
        {
            get
            {
                if (_joystick == null)
                {
                    _joystick = new BaseJoystickMediator();
                }
                return _joystick;
            }
        }

        public ITouchScriptMediator TouchScriptMediator
        {
            get
            {
                if (_touchScript == null)
                {
                    _touchScript = new BaseTouchScriptMeditaor();
                    // Only the touch mediator needs Init, and it runs once, before the mediator is
                    // first returned.
                    _touchScript.Init();
                }
                return _touchScript;
            }
        }

        public IUIEventMeditaor UIEvent
        {
            get
            {
                if (_uiEvent == null)
                {
                    _uiEvent = new BaseUIEventMeditaor();
                }
                return _uiEvent;
            }
        }

        public IClickObjectMeditaor ClickObject
        {
            get
            {
                if (_clickObject == null)
                {
                    _clickObject = new BaseClickObjectMeditaor();
                }
                return _clickObject;
            }
        }

        public IUserStateMeditaor UserState
        {
            get
            {
                if (_userState == null)
                {
                    _userState = new BaseUserStateMeditaor();
                }
                return _userState;
            }
        }

        public ISelectedColorMeditaor SelectedColor
        {
            get
            {
                if(_selectedColor == null)
                {
                    _selectedColor = new BaseSelectedColorMeditaor();
                }
                return _selectedColor;
            }
        }

        public void Awake()
        {
            // Registers this component with the Singleton base when Unity wakes it.
            base.RegisterInstance();
        }

        public void OnEnable()
        {
            // Reading the property here creates and initializes the touch mediator if it doesn't
            // exist yet.
            TouchScriptMediator.OnEnable();
        }

        public void OnDisable()
        {
            TouchScriptMediator.OnDisable();
        }

        public void OnLevelWasLoaded(int index)
        {
            TouchScriptMediator.OnLevelWasLoaded(index);
            // Reading JoystickMediator here also creates it if needed before the reset.
            JoystickMediator.ResetFlag();
        }
    }
}
