/*
 * Runs the savior gauge button. Gauge changes from UserState fill the sprite and, once the gauge
 * is full, show the button. A click while full and enabled plays a short click effect and starts a
 * drain in Update that empties the sprite over the SaviorModeLastTime constant. Button and Effect
 * visibility events gate the widgets, collider and glow, and ActionSet can disable clicks.
 * Instance is assigned in Start, so it is null before then.
 */
using UnityEngine;
using Zenlebex.Framework;
using OBDATEC;
using OBDATEC.Common;

public class SaviorButtonController : MonoBehaviour 
{
    /// <summary>
    /// Written to _playCurrentValue when a drain starts.
    /// </summary>
    private const int _playMaxValue = 10000;
    private static SaviorButtonController _instance;
    [SerializeField]
    private GameObject saviorButton;
    [SerializeField]
    private GameObject saviorClickEffect;
    [SerializeField]
    private GameObject saviorOnEffect;
    [SerializeField]
    private UISprite _saviorSprite;
    #region Vars :: Flags
    private bool _isSaviorFull;
    private bool _isVisiable = false;
    #endregion

    #region Vars :: Play Flags And Value For Savior Sprite
    private bool _isPlay;
    private int _playCurrentValue;
    #endregion

    #region Vars :: Counter
    private float _currentPlayTime;
    private float _totalPlayerTime;
    #endregion

    /// <summary>
    /// ActionSet clears this for the Savior action type, and clicks are ignored while it is false.
    /// </summary>
    private bool _isEnableAction = true;

    public static SaviorButtonController Instance { get { return _instance; } }

    public void OnSaviorButtonClick()
    {
        if (_isSaviorFull && _isEnableAction)
        {
            UIUtility.ObjectSetActive(saviorClickEffect, true, null);
            UIUtility.ObjectSetActive(saviorOnEffect, false, null);
            // The click effect is hidden again after half a second.
            StartCoroutine(FpsChecker.WaitTimeThenExecute(this, 0.5f, delegate 
            {
                UIUtility.ObjectSetActive(saviorClickEffect, false, null);
            }));
            // The gauge is spent: the full flag is cleared and the drain begins.
            _isSaviorFull = false;
            _isPlay = true;
            _playCurrentValue = _playMaxValue;
        }
    }
    void Start()
    {
        _instance = this;
        UserInputManager.Instance.UserState.AddSGChangeEvent(OnSaviorValueChange);
        UserInputManager.Instance.UIEvent.AddUIVisiableEvent(OnUIVisiable);
        // Removing before adding keeps ActionSet from being registered twice.
        UserInputManager.Instance.UIEvent.RemoveActionEvent(ActionSet);
        UserInputManager.Instance.UIEvent.AddActionEvent(ActionSet);
        UIUtility.ObjectSetActive(saviorOnEffect, _isSaviorFull && _isVisiable, null);
        // Starts with the collider off and the glow hidden until the gauge is full.
        ShowSaviorButton(false);
        // Drain length in seconds, read from the Value01 field of the SaviorModeLastTime constant.
        _totalPlayerTime = BaseData<string, Constant>.Data["SaviorModeLastTime"].Value01;
    }
    void Update()
    {
        if (_isPlay)
        {
            if (_currentPlayTime < _totalPlayerTime)
            {
                _currentPlayTime += Time.deltaTime;
                // With a 10 second drain, 2.5 seconds in the fill is 1 - 0.25 = 0.75. When the
                // drain stops, the last frame's value is left in place.
                _saviorSprite.fillAmount = 1f - _currentPlayTime / _totalPlayerTime;
            }
            else
            {
                _currentPlayTime = 0;
                _isPlay = false;
            }
        }
    }

    void OnDestroy()
    {
        UserInputManager.Instance.UserState.RemoveSGChangeEvent(OnSaviorValueChange);
        UserInputManager.Instance.UIEvent.RemoveUIVisiableEvent(OnUIVisiable);
        UserInputManager.Instance.UIEvent.RemoveActionEvent(ActionSet);
    }

    public void ActionSet(int actionType, bool enable)
    {
        if (actionType == (int)UserInput.ActionType.Savior)
            _isEnableAction = enable;
    }

    private void OnSaviorValueChange(int cur, int max)
    {
        if (cur >= max)
        {
            _isSaviorFull = true;
            ShowSaviorButton(true);
        }
        else
        {
            _isSaviorFull = false;
        }
        // Outside a drain the sprite follows the gauge, so 30 of 120 fills 0.25. During a drain,
        // gauge updates change only the full flag.
        if (_saviorSprite != null && !_isPlay)
        {
            _saviorSprite.fillAmount = (float)cur / (float)max;
        }
    }

    private void ShowSaviorButton(bool isShow)
    {
        if (saviorButton != null)
        {
            if (isShow && _isVisiable)
            {
                ChatUtility.TurnCollider(this.gameObject, true);
                saviorOnEffect.SetActive(_isSaviorFull && _isVisiable);
                StartCoroutine(FpsChecker.WaitTimeThenExecute(this, 0.3f, delegate ()
                {
                    // _isVisiable is read when the 0.3 second delay ends, so hiding the UI in
                    // between keeps the widgets off.
                    ChatUtility.TurnWidgets(saviorButton, 1 == 1 && _isVisiable);
                }));
            }
            else
            {
                saviorOnEffect.SetActive(false);
                ChatUtility.TurnCollider(this.gameObject, false);
            }
        }
        else
        {
            Debug.LogError("[" + this + ".SetSaviorButtonActive] SaviorButton is null. GameObject : " +  this.gameObject.name);
        }
    }

    private void OnUIVisiable(int type, bool isVisible, string callerName)
    {
        // Button and Effect events set the same flag, so whichever arrived last decides.
        if (type == (int)UIVisiableType.Button || type == (int)UIVisiableType.Effect)
        {
            _isVisiable = isVisible;
            ChatUtility.TurnWidgets(this.gameObject, _isVisiable);
            ChatUtility.TurnCollider(this.gameObject, (_isVisiable && _isSaviorFull));
            if (!isVisible)
            {
                // The click effect is cut short only when hiding; showing does not replay it.
                UIUtility.ObjectSetActive(saviorClickEffect, false, null);
            }
            UIUtility.ObjectSetActive(saviorOnEffect, _isSaviorFull && isVisible, null);
            ChatUtility.TurnWidgets(saviorButton, _isVisiable);
            ShowSaviorButton(_isVisiable);
        }
    }

}
