using UnityEngine;

namespace OBDATEC
{
    /// <summary>
    /// A filled bar (the boss's HP): shown with its fill rate, hidden, or refilled.
    /// </summary>
    public class UIFilledSpriteController : MonoBehaviour
    {
        public UISprite FilledSprite;

        public void TurnOn(float rate)
        {
            gameObject.SetActive(true);
            SetFilledAmount(rate);
        }

        public void TurnOff()
        {
            gameObject.SetActive(false);
        }

        public void SetFilledAmount(float rate)
        {
            FilledSprite.fillAmount = Mathf.Clamp01(rate);
        }
    }
}
