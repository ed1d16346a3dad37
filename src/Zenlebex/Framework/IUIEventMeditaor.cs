/*
 * Declares the UI event hub that UserInputManager hands out. Each event has an Add and Remove pair
 * for its subscribers, and there is a call (ClickSkillSlot, ClickCDButton, PressCDButton,
 * UIVisiable, UIEnable, ChatEvent and others) whose parameters line up with the subscribed
 * delegate's type.
 */
using System;
using System.Collections.Generic;

namespace Zenlebex.Framework
{
    /// <summary>
    /// On-screen button presses and UI visibility/enable changes, as UserInputManager hands them
    /// out.
    /// </summary>
    public interface IUIEventMeditaor
    {
        bool IsActive { get; set; }
        /// <summary>
        /// Visibility keyed by the int UI type that UIVisiable takes, for example
        /// (int)UIVisibleUtility.TYPE.TopUI, which equals UIType.AllView.
        /// </summary>
        Dictionary<int, bool> UIVisiableFlags { get; }
        void AddClickSkillSlotEvent(Action<int> action);
        void AddClickHideButtonEvent(Action action);
        /// <summary>
        /// The three arguments line up with ClickCDButton: skill ID, group ID and cooldown time.
        /// </summary>
        void AddClickCDButtonEvent(Action<int, int, float> action);
        void AddUIVisiableEvent(Action<int, bool, string> action);
        void AddUIEnableEvent(Action<int, bool> action);
        void AddClickSGButtonEvent(Action action);
        void AddChatEvent(Action<string> action);
        /// <summary>
        /// The int is a UserInput.ActionType value such as UseSkillButton (1) or Savior (2), and
        /// the bool enables or disables that action.
        /// </summary>
        void AddActionEvent(Action<int, bool> action);
        void AddSGLaunchEvent(Action action);
        void AddCDButtonCasting(Action action);
        void AddCDButtonCancel(Action action);
        void AddPressCDButtonEvent(Action<int, bool, bool, bool> action);
        void RemoveClickSkillSlotEvent(Action<int> action);
        void RemoveClickHideButtonEvent(Action action);
        void RemoveClickCDButtonEvent(Action<int, int, float> action);
        void RemoveUIVisiableEvent(Action<int, bool, string> action);
        void RemoveUIEnableEvent(Action<int, bool> action);
        void RemoveClickSGButtonEvent(Action action);
        void RemoveChatEvent(Action<string> action);
        void RemoveActionEvent(Action<int, bool> action);
        void RemoveSGLaunchEvent(Action action);
        void RemoveCDButtonCasting(Action action);
        void RemoveCDButtonCancel(Action action);
        void RemovePressCDButtonEvent(Action<int, bool, bool, bool> action);
        void ClickSkillSlot(int slot);
        void ClickJumpButton();
        void ClickHideButton();
        void ClickRight1Button();
        void ClickLeft1Button();
        void ClickSGButton();
        void ClickCDButton(int skillID, int groupID, float cdtime);
        /// <summary>
        /// Same argument order as the PressCDButtonEvent delegate: skill ID, pressed, dragged out,
        /// cooling down.
        /// </summary>
        void PressCDButton(int skillID, bool press, bool isDragOut, bool isCD);
        void UIVisiable(int uiType, bool isVisable, string callerName);
        void UIEnable(int uiType, bool isEnable);
        void ChatEvent(string tarName);
    }
}
