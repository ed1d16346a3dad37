using System.Collections;
using UnityEngine;

namespace OBDATEC
{
    /// <summary>
    /// Shows the floating numbers and buff tags over an actor: each one is a pooled label
    /// (UIFloatingTweenVersion) that follows its target, started after the given delay.
    /// </summary>
    public static class FloatingTextManager
    {
        public enum TextType
        {
            Digit,
            CriticalTag,
            CritDigit,
            DebuffTag,
            BuffTag,
        }

        public enum Recover
        {
            HP,
            SP,
        }

        /// <summary>
        /// What one label shows and where.
        /// </summary>
        public class FTData
        {
            public GameObject FTTarget;
            public string FTText;
            public Color FTColor;
            public TextType FTType;
            public string FTIcon;
            public bool IsOther;
        }

        /// <summary>
        /// An HP or SP change. A critical hit shows its number as CritDigit under a CriticalTag.
        /// Damage to the own player is red, other damage white, HP gain green and SP blue.
        /// </summary>
        public static void DisplayFloatingText(int diff, Recover recover, GameObject target, float delayTime, TextType type, bool isCrit, bool isOther, bool isMainPlayer)
        {
            Color color;
            if (recover == Recover.SP)
                color = Color.blue;
            else if (diff > 0)
                color = Color.green;
            else
                color = isMainPlayer ? Color.red : Color.white;

            if (isCrit && type == TextType.Digit)
            {
                type = TextType.CritDigit;
                Show(new FTData { FTTarget = target, FTText = string.Empty, FTColor = color, FTType = TextType.CriticalTag, IsOther = isOther }, delayTime);
            }
            Show(new FTData { FTTarget = target, FTText = Mathf.Abs(diff).ToString(), FTColor = color, FTType = type, IsOther = isOther }, delayTime);
        }

        /// <summary>
        /// A buff's name with its icon over the target.
        /// </summary>
        public static void DisplayBuffFloatingText(string text, string icon, GameObject target, float delayTime, TextType type)
        {
            Show(new FTData { FTTarget = target, FTText = text, FTColor = Color.white, FTType = type, FTIcon = icon }, delayTime);
        }

        private static void Show(FTData data, float delayTime)
        {
            GameObject label = UIFloatingTweenVersion.GetThisObject();
            if (label == null)
                return;
            UIFloatingTweenVersion tween = label.GetComponent<UIFloatingTweenVersion>();
            if (tween == null)
                return;
            if (delayTime > 0f)
                tween.StartCoroutine(PlayLater(tween, data, delayTime));
            else
                tween.PlayAction(data);
        }

        private static IEnumerator PlayLater(UIFloatingTweenVersion tween, FTData data, float delayTime)
        {
            yield return new WaitForSeconds(delayTime);
            tween.PlayAction(data);
        }
    }
}
