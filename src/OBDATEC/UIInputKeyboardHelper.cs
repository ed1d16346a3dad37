using System;

namespace OBDATEC
{
    /// <summary>
    /// A text field that tells its owner when the on-screen keyboard takes or leaves it: NGUI sends
    /// OnSelect to the field's object, and OnSelectCallback gets the new state.
    /// </summary>
    public class UIInputKeyboardHelper : UIInput
    {
        public Action<bool> OnSelectCallback = _ => { };

        private void OnSelect(bool selected)
        {
            isSelected = selected;
            OnSelectCallback(selected);
        }
    }
}
