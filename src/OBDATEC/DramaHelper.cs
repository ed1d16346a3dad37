/*
 * Gets tween components ready for reuse and splits color-tagged text into one list entry per
 * visible character. The two tween getters reuse a component already on the object or add one,
 * then reset its settings and clear its finish callbacks so stale handlers don't fire.
 * SetColorCode reads the string one character at a time and appends to the caller's list.
 */
namespace OBDATEC
{
    using System.Collections.Generic;
    using UnityEngine;

    public class DramaHelper : MonoBehaviour
    {
        public static TweenAlpha GetAlphaTweener(GameObject instance, float from, float to, float duration)
        {
            TweenAlpha alpha = instance.GetComponent<TweenAlpha>();
            alpha = (alpha == null) ? instance.AddComponent<TweenAlpha>() : alpha;
            alpha.from = from;
            alpha.to = to;
            alpha.duration = duration;
            alpha.onFinished.Clear();
            // Returned disabled, so it does not run until the caller enables or plays it.
            alpha.enabled = false;
            return alpha;
        }

        public static UIPlayTween GetTweenController(GameObject instance)
        {
            UIPlayTween tween = null;
            tween = instance.GetComponent<UIPlayTween>();
            tween = (tween == null) ? instance.AddComponent<UIPlayTween>() : tween;
            tween.trigger = AnimationOrTween.Trigger.OnActivate;
            tween.ifDisabledOnPlay = AnimationOrTween.EnableCondition.EnableThenPlay;
            tween.disableWhenFinished = AnimationOrTween.DisableCondition.DisableAfterReverse;
            tween.onFinished.Clear();
            return tween;
        }

        public static void SetColorCode(string content, List<string> contentList)
        {
            // Counts ']' seen inside a colour block; the first ends the opening tag and the second
            // ends the "[-]" close, which ends the block.
            int closedBrackets = 0;
            bool inColorBlock = false;
            bool inTag = false;
            string coloredText = string.Empty;
            string openTag = string.Empty;
            string closeTag = "[-]";
            for (int i = 0; i < content.Length; i++)
            {
                char ch = content[i];
                // A '[' met after the opening tag puts the loop back into tag mode, so the
                // characters of the closing tag are skipped.
                if (ch == '[')
                {
                    inColorBlock = true;
                    inTag = true;
                }
                if (!inColorBlock)
                {
                    contentList.Add(ch.ToString());
                }
                else
                {
                    if (inTag && (closedBrackets == 0))
                    {
                        // The ']' is still added here because the count only goes up after this
                        // check.
                        openTag = openTag + ch;
                    }
                    if (!inTag)
                    {
                        coloredText = coloredText + ch;
                    }
                    if (ch == ']')
                    {
                        closedBrackets++;
                        inTag = false;
                    }
                    if (closedBrackets == 2)
                    {
                        for (int j = 0; j < coloredText.Length; j++)
                        {
                            // Example: "a[ff0000]bc[-]" gives "a", "[ff0000]b[-]" and
                            // "[ff0000]c[-]".
                            contentList.Add(openTag + coloredText[j] + closeTag);
                        }
                        inColorBlock = false;
                        coloredText = string.Empty;
                        openTag = string.Empty;
                        closedBrackets = 0;
                    }
                }
            }
        }
    }
}
