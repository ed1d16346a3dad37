/*
 * Button that tells short presses from long ones by timing the hold in Update. Releasing before
 * the long action fires runs action 0. Holding for half a second runs action 1, and the later
 * release then does nothing. Depending on the execute type, the action runs from the button's own
 * onClick list or goes to the main UI mediator with the stored index, item id and item position.
 */
using UnityEngine;

namespace OBDATEC
{
    public class UIPressButton : UIButton
    {

        public enum ActionType
        {
            Short,
            Long
        }
        /// <summary>
        /// Static, so drag movement on any press button counts against the next mediator action of
        /// any of them.
        /// </summary>
        private static Vector2 _curDragAmount;
        private int _curButtonIndex;
        private int _curItemID;
        private int _curItemPos;
        private bool _isPressed = false;
        private bool _islongAction;
        private float _timeCounter;
        private PressExecuteType _curExecuteType;

        public void SetButtonIndex(int btnIndex)
        {
            _curButtonIndex = btnIndex;
        }

        public void SetButtonIndexAndExecuteType(int buttonIndex,int itemID,int itemPos,PressExecuteType curType)
        {
            _curItemID = itemID;
            _curItemPos = itemPos;
            _curExecuteType = curType;
            _curButtonIndex = buttonIndex;
        }
        public void SetAction(EventDelegate.Callback shortPressAction, EventDelegate.Callback longPressAction)
        {
            onClick.Clear();
            onClick.Add(new EventDelegate(shortPressAction));
            // Index 0 holds the short action and index 1 the long one, matching the indexes passed
            // to ExecuteAction.
            onClick.Add(new EventDelegate(longPressAction));
        }

        /// <summary>
        /// 0代表短按，1代表长按
        /// </summary>
        public void ExecuteAction(int actionType, int buttonIndex)
        {
            // Any horizontal drag cancels this one action and resets the shared total.
            if (Mathf.Abs(_curDragAmount.x) > 0.0f)
            {
                _curDragAmount = Vector2.zero;
                return;
            }
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnPressButtonClicked(buttonIndex, _curItemID, _curItemPos, actionType);

        }

        public void OutPress()
        {
            OnPress(false);
        }

        protected override void OnPress(bool isPressed)
        {
            _isPressed = isPressed;
            // For example, a release after 0.3 s comes before any long action has fired, so the
            // short action runs.
            if (_isPressed == false && _islongAction == false && _timeCounter < 1)
            {
                _timeCounter = 0;
                if (_curExecuteType == PressExecuteType.UseSelfAction)
                {
                    ExecuteAction(0);
                }
                else
                {
                    ExecuteAction(0,_curButtonIndex);
                }
            }
            _islongAction = false;

        }

        protected override void OnClick()
        {
        }

        private void OnDrag(Vector2 delta)
        {
            _curDragAmount += delta;
        }

        private void Update()
        {
            if (_isPressed)
            {
                _timeCounter += Time.deltaTime;
                // Clearing _isPressed stops the counting, and _islongAction makes the coming
                // release skip the short action.
                if (_timeCounter >= .5f)
                {
                    _timeCounter = 0;
                    _isPressed = false;
                    _islongAction = true;
                    if (_curExecuteType == PressExecuteType.UseSelfAction)
                    {
                        ExecuteAction(1);
                    }
                    else
                    {
                        ExecuteAction(1, _curButtonIndex);
                    }

                }
            }
        }

        private void ExecuteAction(int index)
        {
            // A missing entry, such as an unset long action, is skipped.
            if (onClick.Count <= index)
            {
                return;
            }
            onClick[index].Execute();
        }
    }
}
