/*
 * Plays a pooled countdown where each sprite gets a scale tween, then an alpha tween. Reset
 * staggers the tween delays so the sprites play one after another. StartCountDown spawns or reuses
 * the instance, resets it, records the target map and shows the first sprite. The tweens' finish
 * callbacks call Next to advance the sprite and Finished to switch the scene and close the
 * BusinessMenu opened at the start.
 */
using UnityEngine;

namespace OBDATEC
{
public class UICountDown : MonoBehaviour
{
    private static UICountDown _instance;
    private UISprite[] _sprite;
    private TweenAlpha[] _alphas;
    private TweenScale[] _scales;
    private int _current;
    private int _nextMapID;
    private bool _isStart;

    private float _scaleDuration = 0.5f;
    private float _alphaDuration = 0.25f;

    /// <summary>
    /// 進入下一關前的倒數計時動畫
    /// </summary>
    public static void StartCountDown(int nextMapID)
    {
        BusinessMenu.SetOpen();
        if(_instance == null)
        {
            var cd = PoolHelper.Spawn("CommonUI", "ResourcesAB/CommonUI/CountDown");
            if(cd != null)
            {
                _instance = cd.GetComponent<UICountDown>();
            }
            else
            {
                return;
            }
        }
        _instance.Reset();
        _instance._nextMapID = nextMapID;
        _instance._isStart = true;
        // Only the first sprite is enabled here; later ones appear through Next.
        _instance._sprite[_instance._current].enabled = true;
    }

    // 給 TweenScale OnFinished 用的
    public void Next()
    {
        // Next does nothing unless a countdown is running, so tween callbacks outside a countdown
        // have no effect.
        if(_isStart)
        {
            _sprite[_current].enabled = false;
            _current += 1;
            _sprite[_current].enabled = true;
        }
    }

    // 給 TweenAlpha OnFinished 用的
    public void Finished()
    {
        _isStart = false;
        // A map ID of 0 ends the countdown without a scene switch.
        if (_nextMapID != 0)
        {
            SceneSwitcher.Instance.SwitchBySceneMainID(_nextMapID);
        }
        BusinessMenu.Close();
    }

    #region 重設
    private void OnSpawned()
    {
        if(_instance == null)
        {
            _instance = this;
        }
        // The three arrays are used in parallel by index, so each sprite needs a matching scale
        // and alpha tween.
        _sprite = _instance.GetComponentsInChildren<UISprite>();
        _alphas = _instance.GetComponentsInChildren<TweenAlpha>();
        _scales = _instance.GetComponentsInChildren<TweenScale>();
        Reset();
    }

    /// <summary>
    /// The delays chain the tweens. With durations 0.5 and 0.25 and three sprites, the scale delays
    /// are 0, 0.75 and 1.5, and the alpha delays are 0.5, 1.25 and 2.0.
    /// </summary>
    private void Reset()
    {
        var delay = 0.0f;
        for (int i = 0; i < _sprite.Length; ++i)
        {
            _sprite[i].enabled = false;
            _scales[i].delay = delay;
            _scales[i].duration = _scaleDuration;
            _scales[i].ResetToBeginning();
            _scales[i].enabled = true;
            delay += _scaleDuration;
            _alphas[i].delay = delay;
            _alphas[i].duration = _alphaDuration;
            _alphas[i].ResetToBeginning();
            _alphas[i].enabled = true;
            delay += _alphaDuration;
        }

        _current = 0;
    }

    #endregion
}
}
