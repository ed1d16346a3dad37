/*
 * One requirement row with a name label and a value label. Both colors are reset to SatisfiedColor
 * on each call, and the color tweeners run only when the requirement is unmet. The tween animates
 * the color of unmet rows, while met rows stay plain. SatisfiedColor is static, so it is shared by
 * every row.
 */
using UnityEngine;

namespace OBDATEC
{
    public class SkillNeed : MonoBehaviour
    {
        #region config
        public UILabel Label1;
        public UILabel Label2;
        public TweenColor ColorTweener1;
        public TweenColor ColorTweener2;

        public static Color SatisfiedColor = Color.white;
        #endregion

        public void Display(string needName, string needValue, bool isSatisfied)
        {
            Label1.text = needName;
            Label2.text = needValue;

            Label1.color = SatisfiedColor;
            Label2.color = SatisfiedColor;

            ColorTweener1.enabled = !isSatisfied;
            ColorTweener2.enabled = !isSatisfied;
        }
    }
}
