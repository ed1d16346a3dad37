using UnityEngine;

namespace OBDATEC
{
    /// <summary>
    /// A boss's head-bar fill (UIBossBar): its filled sprites show the HP rate, shown with TurnOn
    /// and hidden with TurnOff.
    /// </summary>
    public class UIFilledSpriteController : MonoBehaviour
    {
        public UISprite[] FilledSprites = new UISprite[0];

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
            foreach (UISprite sprite in FilledSprites)
            {
                if (sprite != null)
                    sprite.fillAmount = Mathf.Clamp01(rate);
            }
        }
    }
}
