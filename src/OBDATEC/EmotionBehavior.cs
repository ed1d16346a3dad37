/*
 * Shows or hides one emotion sprite on a drama character, either at once or by an alpha fade whose
 * length is DramaManager's FadeDuration. TurnOn and TurnOff record the requested state first. When
 * a fade ends, OnFadeInCallback runs once, and only if the latest request was TurnOn.
 */
using UnityEngine;

namespace OBDATEC
{
public class EmotionBehavior : MonoBehaviour {
    public EmotionType Type;
    public UISprite Sprite;
    public UIPlayTween TweenController;
    public TweenAlpha AlphaTweener;

    [ContextMenu ("Execute")]
    public void Initiaize()
    {
        Sprite = GetComponent<UISprite>();
        TweenController = DramaHelper.GetTweenController(gameObject);
        // Reading DramaManager.Instance creates a placeholder manager if none exists, whose
        // FadeDuration is the field default.
        AlphaTweener = DramaHelper.GetAlphaTweener(gameObject, 0.0F, 1.0F, DramaManager.Instance.FadeDuration);
    }

    public void SetDepth(int depth)
    {
        if (Sprite != null)
        {
            Sprite.depth = depth;
        }
    }

    private bool _turnOn;

    /// <summary>
    /// 有些劇情的物件需要在顯示後呼叫其他方法，因此提供一個淡入後的回呼。
    /// </summary>
    public System.Action OnFadeInCallback;

    public void TurnOn(bool useFade, DramaCharacter instance)
    {
        _turnOn = true;
        gameObject.SetActive(true);
        if (!useFade)
        {
            AlphaTweener.value = 1.0F;
        }
        else
        {
            SetTweeners(instance);
            TweenController.Play(true);
        }
    }

    public void TurnOff(bool useFade, DramaCharacter instance)
    {
        _turnOn = false;
        if (useFade)
        {
            SetTweeners(instance);
            TweenController.Play(false);
        }
        else
        {
            // Called with _turnOn already false, so the fade-in callback does not run; the sprite
            // is hidden at once.
            OnFadeFinished();
            gameObject.SetActive(false);
        }
    }

    public void SetColor(float colorOffset)
    {
        Sprite.color = new Color(colorOffset, colorOffset, colorOffset, Sprite.color.a);
    }

    private void SetTweeners(DramaCharacter instance)
    {
        TweenController = DramaHelper.GetTweenController(gameObject);
        TweenController.onFinished.Add(new EventDelegate(OnFadeFinished));
        AlphaTweener = DramaHelper.GetAlphaTweener(gameObject, 0.0F, 1.0F, DramaManager.Instance.FadeDuration);
        // The tweener is stored at index (int)Type, so Type's value must be a valid index into the
        // character's AlphaTweeners.
        instance.AlphaTweeners[(int)Type] = AlphaTweener;
    }

    private void OnFadeFinished()
    {
        if (_turnOn && OnFadeInCallback != null)
        {
            OnFadeInCallback();
            OnFadeInCallback = null;
        }
    }
}
}
