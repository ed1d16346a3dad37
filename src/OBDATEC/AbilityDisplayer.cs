/*
 * Puts a name and one or more values into optional UI labels and hides them again. The string
 * overloads show and fill NameLabel and ValueLabel, skipping whichever is unassigned. The params
 * overload fills the ValueLabels array through UIUtility instead. The int and name-only overloads
 * forward to the string overload.
 */
using UnityEngine;

namespace OBDATEC
{
    public class AbilityDisplayer : MonoBehaviour {

        public UILabel NameLabel;
        public UILabel ValueLabel;
        public UILabel[] ValueLabels;

        public void Show(string name, string value)
        {
            if (NameLabel != null) 
            {
                NameLabel.gameObject.SetActive(true);
                NameLabel.text = name;
            }

            if (ValueLabel != null)
            {
                ValueLabel.gameObject.SetActive(true);
                ValueLabel.text = value;
            }
        }

        /// <summary>
        /// Show(n, 5) binds to the int overload and Show(n, "x") to the string one, so this
        /// overload runs only for other value types or several values. It needs at least
        /// ValueLabels.Length values, ignores any extras and leaves ValueLabel alone.
        /// </summary>
        public void Show(string name, params object[] values){

            if (NameLabel != null) {
                NameLabel.gameObject.SetActive(true);
                NameLabel.text = name;
            }

            for (int i = 0; i < ValueLabels.Length; i++){
                UIUtility.SetLabelText (ValueLabels[i], values [i].ToString (), this);
            }
        }

        public void Show(string name, int value)
        {
            Show(name, value.ToString());
        }

        /// <summary>
        /// CheckOKBtnController's level-up animation calls this with only formatted text, so the
        /// value label is shown but emptied.
        /// </summary>
        public void Show(string name)
        {
            Show(name, string.Empty);
        }

        public void HideName()
        {
            if (NameLabel != null)
            {
                NameLabel.gameObject.SetActive(false);
            }
        }

        public void HideValue()
        {
            if (ValueLabel != null)
            {
                ValueLabel.gameObject.SetActive(false);
            }
        }

        public void HideAll()
        {
            HideName();
            HideValue();
        }
    }
}
