/*
 * Shows a step window with one dialogue label and one button, loading its prefab only when first
 * needed. Callers go through Instance, which returns a shared placeholder until the prefab exists.
 * Show on the placeholder stores the texts and callback in static fields and starts a single async
 * load. The load callback makes the loaded component the instance, replays Show on it and destroys
 * the placeholder. OnClicked hides the window and runs the stored callback once, after which the
 * callback is replaced by a no-op.
 */
using UnityEngine;
using System;
using Zenlebex.Framework;

namespace OBDATEC
{
    public class UIStepInfo : MonoBehaviour
    {
        private static UIStepInfo _dummyGameObj;
        /// <summary>
        /// Arguments of the latest Show made before loading finished; each later call overwrites
        /// them, so only the last one is replayed.
        /// </summary>
        private static string _dummyDialogueText;
        private static string _dummyBtnText;
        private static Action _dummyOnBtnClickedCallback;
        /// <summary>
        /// Read only on the placeholder, it keeps a second load from starting while one is pending.
        /// </summary>
        private bool _loadingFlag;

        /// <summary>
        /// Starts as a no-op so OnClicked can invoke it without a null check.
        /// </summary>
        private Action _onBtnClickedEvent = () =>
        {
            return;
        };

        public UILabel DialogueLabel;
        public UILabel BtnLabel;

        private static UIStepInfo _instance = null;
        /// <summary>
        /// Until the prefab has loaded, every read returns one shared placeholder GameObject with this
        /// component, created on first need. Calling Show on a placeholder starts the load.
        /// </summary>
        public static UIStepInfo Instance
        {
            get
            {
                if (_instance == null)
                {
                    if (_dummyGameObj == null)
                    {
                        GameObject dummyGameObj = new GameObject("UIStepInfo_dummyGameObj");
                        _dummyGameObj = dummyGameObj.AddComponent<UIStepInfo>();
                    }
                    return _dummyGameObj;
                }

                return _instance;
            }
        }

        public void Show(string dialogueText, string btnText, Action onBtnClickedCallback)
        {
            // On the placeholder, the arguments are stored for replay; on the loaded instance,
            // Show fills the labels and opens the window.
            if (_instance == null)
            {
                // Kept before the load starts: a prefab already loaded calls back at once.
                _dummyDialogueText = dialogueText;
                _dummyBtnText = btnText;
                _dummyOnBtnClickedCallback = onBtnClickedCallback;

                if (_loadingFlag == false)
                {
                    _loadingFlag = true;
                    // The prefab is instantiated under UI Root, and _gameObjectCallback receives
                    // the result.
                    StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(gameObject, _gameObjectCallback, "ResourcesAB/CommonUINew/UIStepInfo", "UI Root", true));
                }
            }
            else
            {
                _instance.Init(dialogueText, btnText, onBtnClickedCallback);
                _instance.Display(true);
            }
        }

        /// <summary>
        /// Hides first, then runs the callback and resets it, so a second click without a new Show
        /// runs nothing.
        /// </summary>
        public void OnClicked()
        {
            Display(false);
            _onBtnClickedEvent();
            _onBtnClickedEvent = () =>
            {
                return;
            };
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init(string dialogueText, string btnText, Action onBtnClickedCallback)
        {
            // A null callback keeps the stored callback rather than clearing it.
            if (onBtnClickedCallback != null)
            {
                _onBtnClickedEvent = onBtnClickedCallback;
            }

            // Looks up labels that were not found yet, for example when Init runs before Unity
            // calls Start.
            if (DialogueLabel == null || BtnLabel == null)
            {
                Start();
            }

            DialogueLabel.text = dialogueText;
            BtnLabel.text = btnText;
        }

        /// <summary>
        /// BusinessMenu is notified of the open or close before the object's active state changes.
        /// </summary>
        private void Display(bool show)
        {
            if (show == true)
            {
                BusinessMenu.SetOpen();
            }
            else
            {
                BusinessMenu.CloseNotTurnOnBattle();
            }

            gameObject.SetActive(show);
        }

        private void _gameObjectCallback(GameObject downloadedGameObject, System.Collections.Generic.List<object> paraObj)
        {
            if (downloadedGameObject != null)
            {
                _instance = downloadedGameObject.GetComponent<UIStepInfo>();
                _instance.Show(_dummyDialogueText, _dummyBtnText, _dummyOnBtnClickedCallback);
                if (_dummyGameObj != null)
                {
                    // After this, Instance returns the loaded component instead of a placeholder.
                    Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(_dummyGameObj.gameObject, false);
                }
            }
            // A failed load lets the next Show on the placeholder try again.
            _loadingFlag = false;
        }

        /// <summary>
        /// Finds labels not assigned in the prefab: the Info child for the dialogue, and
        /// DecisionButton/Label for the button.
        /// </summary>
        private void Start()
        {
            if (DialogueLabel == null)
            {
                Transform info = transform.FindChild("Info");
                if (info != null)
                {
                    DialogueLabel = info.GetComponent<UILabel>();
                }
            }

            if (BtnLabel == null)
            {
                Transform btnLabel = transform.FindChild("DecisionButton");
                if (btnLabel != null)
                {
                    btnLabel = btnLabel.FindChild("Label");
                    if (btnLabel != null)
                    {
                        BtnLabel = btnLabel.GetComponent<UILabel>();
                    }
                }
            }
        }

        /// <summary>
        /// The pool spawn hook repeats the label lookup.
        /// </summary>
        void OnSpawned()
        {
            Start();
        }

        void OnDespawned()
        {
            OnDisable();
        }

        /// <summary>
        /// Every disable, including one coming through OnDespawned, runs Display(false) so
        /// BusinessMenu learns that the window closed.
        /// </summary>
        void OnDisable()
        {
            Display(false);
        }
    }
}
