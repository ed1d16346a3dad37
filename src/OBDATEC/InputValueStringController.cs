/*
 * A text-entry dialog. TurnOn shows the prompt from InputValueStringInfo and binds submit. Each
 * submit moves the typed text into the result label and clears the field. GetInputValue reads the
 * result label, so a caller sees only submitted text, not what is still being typed.
 */
using UnityEngine;

namespace OBDATEC
{
    /// <summary>
    /// 输入道具的名称
    /// </summary>
    public class InputValueStringInfo : InputInfo
    {
        public string Content;
    }

    /// <summary>
    /// 输入道具名称的控制UI
    /// </summary>
    public class InputValueStringController : InputAbstractController
    {
        public UIInput InputController;
        public UILabel InputResult;
        public UILabel InputCenterText;

        public override void TurnOn(InputInfo valueInfo)
        {
            if(!(valueInfo is InputValueStringInfo))
            {
                Zenlebex.Framework.Logging.CommonLogger.Error("[InputValueStringController.TurnOn] valueInfo is not InputValueStringInfo");
                    return;
            }
            var info = valueInfo as InputValueStringInfo;
            InputCenterText.text = info.Content;

            // Clearing first keeps exactly one submit handler, however many times TurnOn runs.
            InputController.onSubmit.Clear();
            InputController.onSubmit.Add(new EventDelegate(OnInputSubmit));
        }

        public override void TurnOff()
        {
        }

        public override string GetInputValue()
        {
            return InputResult.text;
        }

        private void OnInputSubmit()
        {
            InputResult.text = InputController.value;
            InputController.value = string.Empty;
        }
    }
}
