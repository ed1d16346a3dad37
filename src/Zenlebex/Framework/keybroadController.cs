/*
 * Maps desktop keys onto the same mediators and UI actions that the touch controls use. The
 * Horizontal and Vertical axes feed the shared joystick offset, number keys fire skill slots, and
 * keypad keys turn and zoom the camera. Other keys trigger attack, items, reconnect, UI hiding and
 * time-scale changes. Start must run before Update, because it fetches the UI event and joystick
 * mediators that Update writes. Every check runs once per frame; the 9 key handler can return
 * early, skipping the handlers after it for that frame.
 */
using Zenlebex.Framework;
using UnityEngine;
using OBDATEC;

namespace Zenlebex.Framework
{
    [AddComponentMenu("Zenlebex/Input/Keybroad Controller")]
    public class KeybroadController : MonoBehaviour
    {
        private IJoystickMediator _moveEvent;
        private IUIEventMeditaor _uiEvent;
        /// <summary>
        /// True while the keyboard is moving the player, so that a zero offset is written once on
        /// release rather than on every idle frame.
        /// </summary>
        private bool _isMove;
        /// <summary>
        /// Set once the bar collections have been searched, which happens only on the first 0 key
        /// press.
        /// </summary>
        private bool _isGetIns = false;
        /// <summary>
        /// Ramp from 0 to 1 that scales movement while an axis is held.
        /// </summary>
        private float _keeptime;
        private UIBaseBar[] _baseBarCollection;
        private UITargetBarController[] _barControllerCollection;
        private bool _uiVisiable = true;
        /// <summary>
        /// True during the slow-motion recovery started by the slash key.
        /// </summary>
        private bool bombSlowFlag = false;
        /// <summary>
        /// Time scale saved at that key press and restored by the ramp.
        /// </summary>
        private float bombSlowScale = 1.0f;
        void Start()
        {
            _isGetIns = false;
            _uiEvent = Singleton<UserInputManager>.Instance.UIEvent;
            _moveEvent = Singleton<UserInputManager>.Instance.JoystickMediator;
            _isMove = false;
        }
        void Update()
        {
            Vector2 _axis = new Vector2();
            _axis.y = Input.GetAxis("Vertical");
            _axis.x = Input.GetAxis("Horizontal");
            if (_axis.sqrMagnitude > 0)
            {
                // Ramps at three units per second, so movement reaches full strength after a third
                // of a second; at 60 fps each frame adds about 0.05.
                _keeptime += Time.deltaTime*3;
                if (_keeptime > 1)
                {
                    _keeptime = 1;
                }
                // Normalizing keeps diagonals at the same strength: (1, 1) becomes about (0.71,
                // 0.71) before the ramp factor is applied.
                _moveEvent.Offset = _axis.normalized* _keeptime;
                _isMove = true;
            }
            else
            {
                _keeptime = 0;
                if (_isMove)
                {
                    _isMove = false;
                    // _axis is zero here; writing it only on the frame movement stops leaves the
                    // shared offset to the touch joystick, which writes the same mediator.
                    _moveEvent.Offset = _axis;
                }
            }

			// Each frame raises the time scale by BombSlowGap until it reaches the saved scale and
			// publishes the current value to AvatarHelper. Starting from 0 with a gap of 0.05 and
			// a saved scale of 1, the ramp takes 20 frames.
			if (bombSlowFlag) {
				Time.timeScale += AvatarHelper.Instance.BombSlowGap;
				if (Time.timeScale >= bombSlowScale) {
					Time.timeScale = bombSlowScale;
					bombSlowFlag = false;
				}
				AvatarHelper.Instance.BombSlowTimeScale = Time.timeScale;
			}

            // Delete asks the login controller to reconnect, then sends a disconnect GM command
            // through the main player's info.
            if (Input.GetKeyDown(KeyCode.Delete))
            {
                LoginController.Instance.OnGMCommandReconnect();
                //发disconnect GM 命令
                OBDATEC.ClientPlugin.PlayerInfo playerInfo = MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo;
                playerInfo.SendRPCSendGMCommand("disconnect");
            }
            // Z works only when the hide button's cooldown mask is empty.
            if (Input.GetKeyDown(KeyCode.Z) && checkHideCDMask())
            {
                _uiEvent.ClickHideButton();
            }
            // X stops keyboard-driven movement, clears the clicked object and moves the camera
            // back behind.
            if (Input.GetKeyDown(KeyCode.X))
            {
                Singleton<UserInputManager>.Instance.JoystickMediator.Offset = Vector2.zero;
                Singleton<UserInputManager>.Instance.ClickObject.RemoveClickObject();
                Singleton<UserInputManager>.Instance.CameraMediator.BackBehind();
            }
			// Not taken while a recovery is running, so the saved scale is never a partial value
			// from the ramp.
			if (Input.GetKeyDown(KeyCode.Slash) && !bombSlowFlag) {
				Debug.Log("BombSlow!");
				bombSlowFlag = true;
				bombSlowScale = Time.timeScale;
				Time.timeScale = 0.0f;
			}

			if (Input.GetKeyDown(KeyCode.KeypadDivide)) {
				// Each press multiplies by 0.9, and the multiply key divides it back: 1 becomes
				// 0.9, then 0.81, and dividing by 0.9 returns 0.9.
				Time.timeScale *= 0.9f;
				Debug.Log("Time.timeScale: " + Time.timeScale);
			}

			if (Input.GetKeyDown(KeyCode.KeypadMultiply)) {
				Time.timeScale /= 0.9f;
				Debug.Log("Time.timeScale: " + Time.timeScale);
			}

            // The keypad keys use GetKey, so the camera axis and zoom are set on every frame a key
            // is held; when several are held, the last one checked wins.
            if (Input.GetKey(KeyCode.Keypad8))
            {
                Singleton<UserInputManager>.Instance.CameraMediator.Axis = new Vector2(0, 1) * AvatarHelper.Instance.UpDownRotateSpeed;
            }

            if (Input.GetKey(KeyCode.Keypad2))
            {
                Singleton<UserInputManager>.Instance.CameraMediator.Axis = new Vector2(0, -1) * AvatarHelper.Instance.UpDownRotateSpeed;
            }

            if (Input.GetKey(KeyCode.Keypad4))
            {
                Singleton<UserInputManager>.Instance.CameraMediator.Axis = new Vector2(1, 0) * AvatarHelper.Instance.LeftRightRotateSpeed;
            }

            if (Input.GetKey(KeyCode.Keypad6))
            {
                Singleton<UserInputManager>.Instance.CameraMediator.Axis = new Vector2(-1, 0) * AvatarHelper.Instance.LeftRightRotateSpeed;
            }

            if (Input.GetKey(KeyCode.KeypadPlus))
            {
                Singleton<UserInputManager>.Instance.CameraMediator.Zoom = 1 * AvatarHelper.Instance.ZoomSpeed;
            }

            if (Input.GetKey(KeyCode.KeypadMinus))
            {
                Singleton<UserInputManager>.Instance.CameraMediator.Zoom = -1 * AvatarHelper.Instance.ZoomSpeed;
            }

            // The bracket keys click the first and second item buttons, only when the item UI
            // exists and the button carries a UseItemButton.
            if (Input.GetKeyDown(KeyCode.LeftBracket) && UIRootUISkillController.Instance.ItemUI != null && UIRootUISkillController.Instance.ItemUI.TransformUI.BtnItem0.GetComponent<UseItemButton>())
            {
                UIRootUISkillController.Instance.ItemUI.TransformUI.BtnItem0.GetComponent<UseItemButton>().ClickAction();
            }
            if (Input.GetKeyDown(KeyCode.RightBracket) && UIRootUISkillController.Instance.ItemUI != null && UIRootUISkillController.Instance.ItemUI.TransformUI.BtnItem1.GetComponent<UseItemButton>())
            {
                UIRootUISkillController.Instance.ItemUI.TransformUI.BtnItem1.GetComponent<UseItemButton>().ClickAction();
            }
            // R tries both actions, each only when its controller instance exists.
            if (Input.GetKeyDown(KeyCode.R))
            {
                if (SaviorButtonController.Instance != null)
                {
                    SaviorButtonController.Instance.OnSaviorButtonClick();
                }
                if (UIRootUISkillController.Instance != null)
                {
                    UIRootUISkillController.Instance.ActionUI.ClickSGButton();
                }
            }
            if (Input.GetKeyDown(KeyCode.Space))
            {
                // Space switches the weapon state and holds the attack button; the key-up check
                // below releases it.
                if (UIRootUISkillController.Instance != null && UIRootUISkillController.Instance.WeaponState != null)
                {
                    UIRootUISkillController.Instance.WeaponState.OnChangeStateClicked();
                }
                _pressATKButton(true);
            }
            if (Input.GetKeyUp(KeyCode.Space))
            {
                _pressATKButton(false);
            }
            // Keys 1 to 8 map directly to the skill slot of the same number.
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                _uiEvent.ClickSkillSlot(1);
            }
            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                _uiEvent.ClickSkillSlot(2);
            }
            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                _uiEvent.ClickSkillSlot(3);
            }
            if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                _uiEvent.ClickSkillSlot(4);
            }
            if (Input.GetKeyDown(KeyCode.Alpha5))
            {
                _uiEvent.ClickSkillSlot(5);
            }
            if (Input.GetKeyDown(KeyCode.Alpha6))
            {
                _uiEvent.ClickSkillSlot(6);
            }
            if (Input.GetKeyDown(KeyCode.Alpha7))
            {
                _uiEvent.ClickSkillSlot(7);
            }
            if (Input.GetKeyDown(KeyCode.Alpha8))
            {
                _uiEvent.ClickSkillSlot(8);
            }
            if (Input.GetKeyDown(KeyCode.Alpha9))
            {
                // Key 9 toggles the first two children of the main player object; each return here
                // leaves Update for this frame, so the 0 and F11 handlers are not checked.
                if (MainPlayerInfoComponent.Current == null) return;
                if (MainPlayerInfoComponent.Current.gameObject == null) return;
                if (MainPlayerInfoComponent.Current.gameObject.transform == null) return;
                if (MainPlayerInfoComponent.Current.gameObject.transform.GetChild(0) == null) return;
                if (MainPlayerInfoComponent.Current.gameObject.transform.GetChild(0).gameObject == null) return;
                MainPlayerInfoComponent.Current.gameObject.transform.GetChild(0).gameObject.SetActive(!MainPlayerInfoComponent.Current.gameObject.transform.GetChild(0).gameObject.activeSelf);
                if (MainPlayerInfoComponent.Current.gameObject.transform.GetChild(1) == null) return;
                if (MainPlayerInfoComponent.Current.gameObject.transform.GetChild(1).gameObject == null) return;
                MainPlayerInfoComponent.Current.gameObject.transform.GetChild(1).gameObject.SetActive(!MainPlayerInfoComponent.Current.gameObject.transform.GetChild(1).gameObject.activeSelf);
            }
            if (Input.GetKeyDown(KeyCode.Alpha0))
            {
                _uiVisiable = !_uiVisiable;
                // Sent through the UI event mediator with the all-view type, the type that the
                // joystick and palette controllers react to.
                Singleton<UserInputManager>.Instance.UIEvent.UIVisiable((int)UIType.AllView, _uiVisiable, "KeybroadController.Update");
                if (!_isGetIns)
                {
                    _isGetIns = true;
                    // Searched only on the first press and reused afterwards; bars created later
                    // are not in these arrays.
                    _barControllerCollection = FindObjectsOfType<UITargetBarController>();
                    _baseBarCollection = FindObjectsOfType<UIBaseBar>();
                }
                for (int index = 0; index < _barControllerCollection.Length; ++index)
                {
                    if (_barControllerCollection[index] == null)
                    {
                        continue;
                    }
                    _barControllerCollection[index].gameObject.SetActive(_uiVisiable);
                    // The bar instance is changed only when it is active in the hierarchy at that
                    // moment.
                    if (_barControllerCollection[index].BarInstance.gameObject.activeInHierarchy)
                    {
                        _barControllerCollection[index].BarInstance.gameObject.SetActive(_uiVisiable);
                    }
                }
                for (int index = 0; index < _baseBarCollection.Length; ++index)
                {
                    // A bar destroyed since it was found (its owner left) compares equal to null and is skipped.
                    if (_baseBarCollection[index] == null)
                    {
                        continue;
                    }
                    _baseBarCollection[index].gameObject.SetActive(_uiVisiable);
                }
            }
            if (Input.GetKeyDown(KeyCode.F11))
            {
                OBDATEC.UITargetHPBar[] hpBarCollection = FindObjectsOfType<UITargetHPBar>();
                for (int i = 0; i < hpBarCollection.Length; ++i)
                {
                    // Only real mobs are affected; other HP bars keep their labels as they are.
                    if (!hpBarCollection[i].IsRealMob) continue;
                    // The label is shown when the flag was false, and then the flag flips, so the
                    // label ends up matching the new flag value.
                    hpBarCollection[i].NameLabel.gameObject.SetActive(hpBarCollection[i].IsOpenNameLabel?false:true);
                    hpBarCollection[i].IsOpenNameLabel = hpBarCollection[i].IsOpenNameLabel ? false : true;
                }
               
            }
        }
        private void _pressATKButton(bool ispress)
        {
            if (MainPlayerInfoComponent.Current != null)
            {
                // Forwards the press state with the button id that this class uses for the attack
                // key; nothing is sent when there is no current main player.
                MainPlayerInfoComponent.Current.KeybroadPressCDButton(10000000, ispress);
            }
        }
        private UISprite _hideCDMask=null;
        /// <summary>
        /// Finds the cooldown sprite under UI Root/ActionUI/BtnHide/CDMask on first use and caches
        /// it; while any step is missing, it returns false and searches again on the next call.
        /// </summary>
        private bool checkHideCDMask()
        {
            if (_hideCDMask == null)
            {
                GameObject UIRoot = GameObject.Find("UI Root");
                if (UIRoot == null) return false;
                Transform node = UIRoot.transform.Find("ActionUI");
                if (node == null) return false;
                node = node.Find("BtnHide");
                if (node == null) return false;
                node = node.Find("CDMask");
                if (node == null) return false;
                _hideCDMask=node.gameObject.GetComponent<UISprite>();
                if (_hideCDMask == null) return false;
            }
            // A fill amount of zero means the cooldown has finished.
            if (_hideCDMask.fillAmount != 0) return false;
            return true;
        }
    }
}
