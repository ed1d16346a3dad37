/*
 * Central hub for battle UI input. Button and skill-slot clicks, cooldown-button presses and
 * casts, UI visibility and enablement switches, chat requests and action toggles each have a
 * trigger method. Each trigger forwards to the handlers added through the matching Add method.
 * IsActive gates only the visibility and enablement channels; all the other triggers always
 * publish. Visibility changes are also recorded per UI type so they can be read later, and
 * ChatEvent also drives the battle chat pages directly.
 */
using System;
using System.Collections.Generic;
using OBDATEC;

namespace Zenlebex.Framework
{
    public class BaseUIEventMeditaor : IUIEventMeditaor
    {
        /// <summary>
        /// The UIVisiable channels under the names the battle pages use (Zenlebex.Framework.UIType).
        /// </summary>
        public static class UIType
        {
            /// <summary>
            /// Compile-time int copy of the framework enum value, so callers can pass it to
            /// UIVisiable and UIEnable, which take int.
            /// </summary>
            public const int Battle = (int)Zenlebex.Framework.UIType.Battle;
        }

        /// <summary>
        /// When false, UIVisiable and UIEnable do nothing: no flag is recorded and no handler runs.
        /// Every other trigger ignores it.
        /// </summary>
        public bool IsActive { get; set; } = true;

        private Action<int> _clickSkillSlotEvent;
        private Action _clickAttackButtonEvent;
        private Action _clickJumpButtonEvent;
        private Action _clickHideButtonEvent;
        private Action _clickRight1Button;
        private Action _clickLeft1Button;
        private Action _clickSGButtonEvent;
        /// <summary>
        /// Carries skill ID, group ID and cooldown time, in the order ClickCDButton receives them.
        /// </summary>
        private Action<int, int, float> _clickCDButtonEvent;
        /// <summary>
        /// Carries the skill ID and then the press, drag-out and cooldown flags from PressCDButton.
        /// </summary>
        private Action<int, bool, bool, bool> _pressCDButtonEvent;
        private Action _clickCDButtonCasting;
        private Action<int, bool, string> _uiVisableEvent;
        private Action<int, bool> _uiEnableEvent;
        private Action<string> _chatEvent;
        private Action<int, bool> _actionEvent;
        private Action _sglaunchEvent;
        private Action _cdButtonCancel;

        /// <summary>
        /// Last visibility requested for each UI type while active; a type that was never requested
        /// has no entry.
        /// </summary>
        private Dictionary<int, bool> _uivisiableFlags = new Dictionary<int, bool>();
        /// <summary>
        /// Returns the live dictionary rather than a copy, so callers see later updates and can
        /// change entries.
        /// </summary>
        public Dictionary<int, bool> UIVisiableFlags
        {
            get
            {
                return _uivisiableFlags;
            }
        }
        #region IUIEventMeditaor implementation
        /// <summary>
        /// Each Add/Remove pair edits a multicast delegate: a handler added twice runs twice, and
        /// each removal takes off one occurrence.
        /// </summary>
        public void AddClickSkillSlotEvent(Action<int> action)
        {
            _clickSkillSlotEvent += action;
        }
        public void AddClickAttackButtonEvent(Action action)
        {
            _clickAttackButtonEvent += action;
        }
        public void AddClickJumpButtonEvent(Action action)
        {
            _clickJumpButtonEvent += action;
        }
        public void AddClickHideButtonEvent(Action action)
        {
            _clickHideButtonEvent += action;
        }
        public void AddClickCDButtonEvent(Action<int, int, float> action)
        {
            _clickCDButtonEvent += action;
        }
        public void AddPressCDButtonEvent(Action<int, bool, bool, bool> action)
        {
            _pressCDButtonEvent += action;
        }
        public void AddUIVisiableEvent(Action<int, bool, string> action)
        {
            _uiVisableEvent += action;
        }
        public void AddUIEnableEvent(Action<int, bool> action)
        {
            _uiEnableEvent += action;
        }
        public void AddClickRight1Button(Action action)
        {
            _clickRight1Button += action;
        }
        public void AddClickLeft1Button(Action action)
        {
            _clickLeft1Button += action;
        }
        public void AddClickSGButtonEvent(Action action)
        {
            _clickSGButtonEvent += action;
        }
        public void AddChatEvent(Action<string> action)
        {
            _chatEvent += action;
        }
        public void AddActionEvent(Action<int, bool> action)
        {
            _actionEvent += action;
        }
        public void AddSGLaunchEvent(Action action)
        {
            _sglaunchEvent += action;
        }
        public void RemoveClickSkillSlotEvent(Action<int> action)
        {
            _clickSkillSlotEvent -= action;
        }
        public void RemoveClickAttackButtonEvent(Action action)
        {
            _clickAttackButtonEvent -= action;
        }
        public void RemoveClickJumpButtonEvent(Action action)
        {
            _clickJumpButtonEvent -= action;
        }
        public void RemoveClickHideButtonEvent(Action action)
        {
            _clickHideButtonEvent -= action;
        }
        public void RemoveClickCDButtonEvent(Action<int, int, float> action)
        {
            _clickCDButtonEvent -= action;
        }
        public void RemovePressCDButtonEvent(Action<int, bool, bool, bool> action)
        {
            _pressCDButtonEvent -= action;
        }
        public void RemoveUIVisiableEvent(Action<int, bool, string> action)
        {
            _uiVisableEvent -= action;
        }
        public void RemoveUIEnableEvent(Action<int, bool> action)
        {
            _uiEnableEvent -= action;
        }
        public void RemoveClickRight1Button(Action action)
        {
            _clickRight1Button -= action;
        }
        public void RemoveClickLeft1Button(Action action)
        {
            _clickLeft1Button -= action;
        }
        public void RemoveClickSGButtonEvent(Action action)
        {
            _clickSGButtonEvent -= action;
        }
        public void RemoveChatEvent(Action<string> action)
        {
            _chatEvent -= action;
        }
        public void RemoveActionEvent(Action<int, bool> action)
        {
            _actionEvent -= action;
        }
        public void RemoveSGLaunchEvent(Action action)
        {
            _sglaunchEvent -= action;
        }
        /// <summary>
        /// Each trigger checks for null first, so firing with no subscriber does nothing.
        /// </summary>
        public void ClickAttackButton()
        {
            if (_clickAttackButtonEvent != null)
            {
                _clickAttackButtonEvent();
            }
        }
        public void ClickSkillSlot(int slot)
        {
            if (_clickSkillSlotEvent != null)
            {
                _clickSkillSlotEvent(slot);
            }
        }
        public void ClickJumpButton()
        {
            if (_clickJumpButtonEvent != null)
            {
                _clickJumpButtonEvent();
            }
        }
        public void ClickHideButton()
        {
            if (_clickHideButtonEvent != null)
            {
                _clickHideButtonEvent();
            }
        }
        public void AddCDButtonCasting(Action action)
        {
            _clickCDButtonCasting += action;
        }
        public void RemoveCDButtonCasting(Action action)
        {
            _clickCDButtonCasting -= action;
        }
        /// <summary>
        /// Sends a cooldown-button cast notice with no arguments. It is a separate channel from
        /// ClickCDButton, which carries IDs and a time.
        /// </summary>
        public void ClickCDButtonCasting()
        {
            if (_clickCDButtonCasting != null)
            {
                _clickCDButtonCasting();
            }
        }
        /// <summary>
        /// Values are not checked; cdtime is forwarded exactly as given.
        /// </summary>
        public void ClickCDButton(int skillID, int groupID, float cdtime)
        {
            if (_clickCDButtonEvent != null)
            {
                _clickCDButtonEvent(skillID, groupID, cdtime);
            }
        }
        public void PressCDButton(int skillID, bool press, bool isDragOut, bool isCD)
        {
            if (_pressCDButtonEvent != null)
            {
                _pressCDButtonEvent(skillID, press, isDragOut, isCD);
            }
        }

        public void UIVisiable(int uiType, bool isVisable, string callerName)
        {
            if (IsActive)
            {
                // The flag is recorded before handlers run, so a handler that reads
                // UIVisiableFlags already sees the new value for uiType.
                if (!_uivisiableFlags.ContainsKey(uiType))
                {
                    _uivisiableFlags.Add(uiType, isVisable);
                }
                _uivisiableFlags[uiType] = isVisable;
                if (_uiVisableEvent != null)
                {
                    // callerName is only passed on; nothing here reads it.
                    _uiVisableEvent(uiType, isVisable, callerName);
                }
            }
        }
        /// <summary>
        /// Unlike UIVisiable, enablement is forwarded but not recorded.
        /// </summary>
        public void UIEnable(int uiType, bool isEnable)
        {
            if (IsActive)
            {
                if (_uiEnableEvent != null)
                {
                    _uiEnableEvent(uiType, isEnable);
                }
            }
        }
        public void ClickRight1Button()
        {
            if (_clickRight1Button != null)
            {
                _clickRight1Button();
            }
        }
        public void ClickLeft1Button()
        {
            if (_clickLeft1Button != null)
            {
                _clickLeft1Button();
            }
        }
        public void ClickSGButton()
        {
            if (_clickSGButtonEvent != null)
            {
                _clickSGButtonEvent();
            }
        }
        public void ChatEvent(string tarName)
        {
            if (_chatEvent != null)
            {
                // Handlers run first. Then, only if the community menu exists, the community page
                // is closed, the battle chat channel is opened and tarName becomes the whisper
                // target. This UI switch happens whether or not a handler is registered.
                _chatEvent(tarName);
            }
            if (CommunityMenu.Instance != null)
            {
                // Expects the page controller, chat UI and chat list singletons to exist whenever
                // the community menu does.
                CommunityPageController.Instance.OnClickCloseUI();
                BattleChatUI.Instance.OnOpenChannelButton(true);
                BattleChatList.Instance.SetUpWhisperTarget(tarName);
            }
        }
        /// <summary>
        /// actionType and enable are forwarded as given, and IsActive does not gate this channel.
        /// </summary>
        public void ActionEvent(int actionType, bool enable)
        {
            if (_actionEvent != null)
            {
                _actionEvent(actionType, enable);
            }
        }
        public void SGLaunch()
        {
            if (_sglaunchEvent != null)
            {
                _sglaunchEvent();
            }
        }
        public void AddCDButtonCancel(Action action)
        {
            _cdButtonCancel += action;
        }
        public void RemoveCDButtonCancel(Action action)
        {
            _cdButtonCancel -= action;
        }
        /// <summary>
        /// Like ClickCDButtonCasting, sent without arguments and regardless of IsActive.
        /// </summary>
        public void CDButtonCancel()
        {
            if (_cdButtonCancel != null)
            {
                _cdButtonCancel();
            }
        }
        #endregion
    }
}
