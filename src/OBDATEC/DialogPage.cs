/*
 * Runs one tutorial step in which the player must click a particular mob. TurnOn resolves the
 * title, blocking panel, glow sprite and bubble label and hides them, then _onDisplayStandPainting
 * starts a drama group and places the player at the mob. The drama reaches the step window through
 * _stepInfo, and confirming that window runs _onDialogTask. That method shows the HUD panels,
 * subscribes OnClickObject, attaches an interaction controller and marks the mob. _onTaskFlag
 * gates both clicks and _onFinish, so the page finishes at most once per task start, while the
 * controller's state events drive the glow and bubble through OnInterObjStateChange.
 */
using Zenlebex.Framework;
using UnityEngine;
using OBDATEC.ClientPlugin;

namespace OBDATEC
{
    /// <summary>
    /// Tutorial step where the player walks up to the mob with FaceToMobID and clicks it. The mob
    /// is marked and gets an interaction controller once the step window is confirmed.
    /// </summary>
    public class DialogPage : BaseEventPage
    {
        /// <summary>
        /// Compared against MobInfo.MobID in every lookup here, not against the entity ID that
        /// click events carry.
        /// </summary>
        public int FaceToMobID = 50099976;
        /// <summary>
        /// Drama group started by _onDisplayStandPainting.
        /// </summary>
        public int DramaID = 91200050;
        /// <summary>
        /// Localization keys: the title text, the step window text and the bubble text.
        /// </summary>
        public string EventTitleID = "90000513-1";
        public string WindowTextID = "90000513-2";
        public string BubbleTextID = "90000513-3";

        /// <summary>
        /// Can be set in the Inspector; when left null, TurnOn looks for a Label under
        /// DialogueBubble_02.
        /// </summary>
        public UILabel DialogueBubble02;

        private PanelBlocking _panelBlocking;
        private UISprite glowSprite;
        private bool _uiactiveFlag = false;
        /// <summary>
        /// Set true only at the end of _onDialogTask and cleared only in _onFinish.
        /// </summary>
        private bool _onTaskFlag = false;

        /// <summary>
        /// Stays null when no mob matches or the matching mob has no UITargetBarController;
        /// _onFinish destroys it if it exists.
        /// </summary>
        private UIInterActiveOrderController _interActiveOrderController;

        public override void TurnOn()
        {
            base.TurnOn();
            
            
            if (EventTitle != null)
            {
                // GetComponentInParent<Transform> returns the label's own Transform, so this
                // enables the label's direct parent.
                EventTitle.gameObject.GetComponentInParent<Transform>().parent.gameObject.SetActive(true);
                EventTitle.text = Localization.Get(EventTitleID);
            }

            _panelBlocking = gameObject.GetComponent<PanelBlocking>();
            if (_panelBlocking != null)
            {
                _panelBlocking.SetPanelActive(false);
            }
            
            // The page needs a child named glow_Sprite. OnInterObjStateChange also uses glowSprite
            // and DialogueBubble02 without checking them.
            glowSprite = gameObject.transform.FindChild("glow_Sprite").GetComponent<UISprite>();
            if (glowSprite != null)
            {
                glowSprite.gameObject.SetActive(false);
            }

            if (DialogueBubble02 == null)
            {
                var parent = gameObject.transform.FindChild("DialogueBubble_02");
                if (parent != null)
                {
                    parent = parent.FindChild("Label");
                    if (parent != null)
                    {
                        DialogueBubble02 = parent.GetComponent<UILabel>();
                    }
                }
            }

            if (DialogueBubble02 != null)
            {
                DialogueBubble02.text = Localization.Get(BubbleTextID);
            }
            
           // The bubble is hidden through its parent object; OnInterObjStateChange shows it again
           // while the player is in interaction range.
           if (DialogueBubble02 != null)
            {
                DialogueBubble02.gameObject.transform.parent.gameObject.SetActive(false);
            }

            _uiactiveFlag = true;
            // Clicks on mobs are ignored until _onDialogTask sets this flag.
            _onTaskFlag = false;
            UserInputManager.Instance.UIEvent.UIVisiable((int) UIPanelType.PlayerInfo, false, "DialogPage.TurnOn");

            // Runs last because it uses _panelBlocking, glowSprite and DialogueBubble02, which are
            // resolved above.
            _onDisplayStandPainting();

        }

        /// <summary>
        /// Hides the visuals; the click subscription stays until _onFinish or OnDestroy removes it.
        /// </summary>
        public override void TurnOff()
        {
            base.TurnOff();

            if (_panelBlocking != null)
            {
                _panelBlocking.SetPanelActive(false);
            }

            if (DialogueBubble02 != null)
            {
                DialogueBubble02.gameObject.transform.parent.gameObject.SetActive(false);
            }
            
            if (_uiactiveFlag)
            {
                _uiactiveFlag = false;
            }
            
            if (glowSprite != null)
            {
                glowSprite.gameObject.SetActive(false);
            }
        }

        protected override void _refreshInfo()
        {
            base._refreshInfo();
        }

        /// <summary>
        /// Covers the case where the page is destroyed before a matching click reaches _onFinish.
        /// </summary>
        private void OnDestroy()
        {
            Singleton<EventRegister>.Instance.DialogInterActiveCheck -= OnClickObject;
        }

        /// <summary>
        /// Passed to UIStepInfo as the confirm callback in _stepInfo, so it runs only after the
        /// drama and the step window.
        /// </summary>
        private void _onDialogTask()
        {
            Singleton<EventRegister>.Instance.TriggerTitle(true);
            UserInputManager.Instance.UIEvent.UIVisiable((int) UIPanelType.PlayerInfo, false, "DialogPage._onDialogTask");
            UserInputManager.Instance.UIEvent.UIVisiable((int) UIPanelType.Furiosa, true, "DialogPage._onDialogTask");
            UserInputManager.Instance.UIEvent.UIVisiable((int) UIPanelType.Chat, true, "DialogPage._onDialogTask");
            
            // The chat panel is shown but its input is disabled; _onFinish enables it again.
            UserInputManager.Instance.UIEvent.UIEnable((int) UIPanelType.Chat, false);
            
            // The click handler is removed in _onFinish and in OnDestroy.
            Singleton<EventRegister>.Instance.DialogInterActiveCheck += OnClickObject;
            // The controller and the exclamation mark are applied only to the first spawned object
            // whose mob has FaceToMobID.
            _setupMobInterActive();
            _setMobExclamation(true);
            
            
            // Set last, so OnClickObject ignores clicks until the subscription, controller and
            // mark above are in place.
            _onTaskFlag = true;
        }

        private void _onDisplayStandPainting()
        {
            if (_panelBlocking != null)
            {
                _panelBlocking.SetPanelActive(false);
            }

            if (DialogueBubble02 != null)
            {
                DialogueBubble02.gameObject.transform.parent.gameObject.SetActive(false);
            }

            if (glowSprite != null)
            {
                glowSprite.gameObject.SetActive(false);
            }

            Singleton<EventRegister>.Instance.TriggerTitle(false);
            UserInputManager.Instance.UIEvent.UIVisiable((int) UIPanelType.PlayerInfo, false, "DialogPage._onDisplayStandPainting");

            // Set before SetGroup so the drama group uses the short turn-off delay.
            DramaManager.DelayTurnOffTime = 0.01f;
            // _stepInfo is the callback that leads to the step window and then to _onDialogTask.
            DramaManager.Instance.SetGroup(DramaID, _stepInfo, true);

            // If no spawned mob has FaceToMobID, this is Vector3.zero, and the player is reset and
            // turned with that value.
            var dialogPos = getMobPosition(FaceToMobID);
            Singleton<EventRegister>.Instance.ResetPlayerPosition(dialogPos);
            Singleton<EventRegister>.Instance.FaceToPosOffset(dialogPos);
            
            
        }

        /// <summary>
        /// Shows the localized window text and the text for key "188"; confirming calls
        /// _onDialogTask.
        /// </summary>
        private void _stepInfo()
        {
            UIStepInfo.Instance.Show(Localization.Get(WindowTextID), Localization.Get("188"), _onDialogTask);
        }

        private void _onFinish()
        {
            // The flag is cleared before PageFinish runs, so the finish happens at most once per
            // task start.
            if (_onTaskFlag)
            {
                // Reverses the UIEnable(false) done in _onDialogTask.
                UserInputManager.Instance.UIEvent.UIEnable((int) UIPanelType.Chat, true);
                Singleton<EventRegister>.Instance.DialogInterActiveCheck -= OnClickObject;
                if (_interActiveOrderController != null)
                {
                    // Unity defers Destroy to the end of the frame, so the unsubscribe on the next
                    // line still reaches the live component.
                    Destroy(_interActiveOrderController);
                    _interActiveOrderController.OnTriggerStateChange -= OnInterObjStateChange;
                }
                
                // Cleared before PageFinish, so any click still delivered after this returns early
                // at the flag check.
                _onTaskFlag = false;
                PageFinish();
            }
        }

        /// <summary>
        /// Only a click on a mob with FaceToMobID ends the step. Clicks on other mobs are ignored
        /// silently, while a missing entry or component is logged.
        /// </summary>
        private void OnClickObject(int mobActorEntityID)
        {
            if (_onTaskFlag)
            {
                // The argument is a key into UnitySpawnContainer.GameObjects, and the mob ID is
                // read from the component found there.
                if (Singleton<UnitySpawnContainer>.Instance.GameObjects.ContainsKey(mobActorEntityID))
                {
                    var obj = Singleton<UnitySpawnContainer>.Instance.GameObjects[mobActorEntityID];
                    if (obj != null)
                    {
                        var mobInfoComponent = obj.GetComponent<MobInfoComponent>();
                        if (mobInfoComponent != null)
                        {
                            // Info is cast to MobInfo; a cast from another info type would throw
                            // here.
                            var mobInfo = (MobInfo) mobInfoComponent.Info;
                            if (mobInfo != null)
                            {
                                if (mobInfo.MobID == FaceToMobID)
                                {
                                    // The mark is removed before _onFinish, because _onFinish
                                    // clears neither the mark nor the flag check that guards this
                                    // call.
                                    _setMobExclamation(false);
                                    _onFinish();
                                }
                            }
                            else
                            {
                                Debug.LogError("[DialogPage.OnClickObject] MobInfo null referance ");
                            }
                        }
                        else
                        {
                            Debug.LogError("[DialogPage.OnClickObject] MobInfoComponent null referance ");
                        }
                    }
                    else
                    {
                        Debug.LogError("[DialogPage.OnClickObject] GameObject null referance ");
                    }
                }
                else
                {
                    // The entity ID is logged so a click on an object that is not in the spawn
                    // container can be traced.
                    Debug.LogError("[DialogPage.OnClickObject] UnitySpawnContainer.Instance.GameObjects not ContainsKey. mobActorEntityID: " + mobActorEntityID);
                }
                
            }
        }

        /// <summary>
        /// Shows or hides the tutorial exclamation icon on the matching mob; it is called with true
        /// in _onDialogTask and with false on the finishing click.
        /// </summary>
        private void _setMobExclamation(bool isVisible)
        {
            // The loop stops at the first matching mob. Objects without a MobInfoComponent are
            // skipped without a log.
            var enumerator = Singleton<UnitySpawnContainer>.Instance.GameObjects.Values.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var obj = enumerator.Current;
                var mobInfoComponent = obj.GetComponent<MobInfoComponent>();
                if (mobInfoComponent != null)
                {
                    var mobInfo = (MobInfo) mobInfoComponent.Info;
                    if (mobInfo != null)
                    {
                        if (mobInfo.MobID == FaceToMobID)
                        {
                            // The icon helper is keyed by the mob's EntityID, while the match
                            // above uses MobID.
                            UINPCIconHelper.SetExclamationIconActive(mobInfo.EntityID, MarkType.TutorialMark, isVisible, false);
                            break;
                        }
                    }
                    else
                    {
                        Debug.LogError("[DialogPage._setMobExclamation] MobInfo null referance ");
                    }
                }
            }
        }

        /// <summary>
        /// Walks the spawned objects in the same way as _setMobExclamation, but attaches a
        /// controller instead of an icon.
        /// </summary>
        private void _setupMobInterActive()
        {
            var enumerator = Singleton<UnitySpawnContainer>.Instance.GameObjects.Values.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var obj = enumerator.Current;
                var mobInfoComponent = obj.GetComponent<MobInfoComponent>();
                if (mobInfoComponent != null)
                {
                    var mobInfo = (MobInfo) mobInfoComponent.Info;
                    if (mobInfo != null)
                    {
                        if (mobInfo.MobID == FaceToMobID)
                        {
                            // If the mob has no UITargetBarController, no controller is added, but
                            // the loop still stops at this mob.
                            var TargetBar = obj.GetComponentInChildren<UITargetBarController>();
                            if (TargetBar != null)
                            {
                                // The controller is added to the target bar's GameObject, not to
                                // the mob root object, and its reference is kept for _onFinish.
                                _interActiveOrderController = TargetBar.gameObject.AddComponent<UIInterActiveOrderController>();
                                // Range and handler are set right after AddComponent, before any
                                // state change can be reported.
                                _interActiveOrderController.InteractiveRange = 3f;
                                _interActiveOrderController.OnTriggerStateChange += OnInterObjStateChange;
                            }
                            break;
                        }
                    }
                    else
                    {
                        Debug.LogError("[DialogPage._setupMobInterActive] MobInfo null referance ");
                    }
                }
            }
        }

        /// <summary>
        /// Returns mobInfo.Position from the mob's info object, not the transform of the spawned
        /// GameObject.
        /// </summary>
        private Vector3 getMobPosition(int mobID)
        {
            var position = Vector3.zero;
            // This returns the position of the first matching mob, or Vector3.zero when none
            // matches.
            var enumerator = Singleton<UnitySpawnContainer>.Instance.GameObjects.Values.GetEnumerator();
        
            while (enumerator.MoveNext())
            {
                var obj = enumerator.Current;
                var mobInfoComponent = obj.GetComponent<MobInfoComponent>();
                if (mobInfoComponent != null)
                {
                    var mobInfo = (MobInfo) mobInfoComponent.Info;
                    if (mobInfo != null)
                    {
                        if (mobInfo.MobID == mobID)
                        {
                            // With two spawned mobs sharing mobID, the one that comes first in the
                            // dictionary's value order is used.
                            position = mobInfo.Position;
                            break;
                        }
                    }
                    else
                    {
                        Debug.LogError("[DialogPage.getMobPosition] MobInfo null referance ");
                    }
                }
            }
            return position;
        }
        
        /// <summary>
        /// Glow and bubble change only when the reported state differs from the glow's current
        /// state, so repeated events with the same state do nothing.
        /// </summary>
        private void OnInterObjStateChange(GameObject obj, bool isActive)
        {
            // Example: entering range with the glow hidden shows both the glow and the bubble; a
            // second true event finds activeSelf already true and does nothing.
            if(isActive && !glowSprite.gameObject.activeSelf)
            {
                glowSprite.gameObject.SetActive(true);
                DialogueBubble02.gameObject.transform.parent.gameObject.SetActive(true);
            }
            else if(!isActive && glowSprite.gameObject.activeSelf)
            {
                // Leaving range reverses both, keeping the bubble in step with the glow.
                glowSprite.gameObject.SetActive(false);
                DialogueBubble02.gameObject.transform.parent.gameObject.SetActive(false);
            }
        }
        
    }
}
