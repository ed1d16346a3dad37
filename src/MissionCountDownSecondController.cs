/*
 * Shows a mission countdown second. One of nine dedicated digit labels covers 1 to 9, and a
 * generic label carries the number as text for any other nonzero value; at 0 the whole object is
 * hidden. The value passed to ShowCountDownSecond is cached. On the first frame the Animator
 * reports a state length above zero, Update uses it to jump the countdown animation forward to
 * match the remaining seconds. Start must validate all ten label references before it fetches the
 * Animator.
 */
using UnityEngine;

public class MissionCountDownSecondController : MonoBehaviour
{
    /// <summary>
    /// Fallback label for values outside 0 to 9, negatives included; its text is set to the number
    /// itself.
    /// </summary>
    public UILabel CountDownLable;
    public UILabel CountDownNum9;
    public UILabel CountDownNum8;
    public UILabel CountDownNum7;
    public UILabel CountDownNum6;
    public UILabel CountDownNum5;
    public UILabel CountDownNum4;
    public UILabel CountDownNum3;
    public UILabel CountDownNum2;
    public UILabel CountDownNum1;
    
    /// <summary>
    /// Fetched in Start only after every label reference passes validation.
    /// </summary>
    Animator _animator;
    /// <summary>
    /// Stays false until Update has synced the animation once, so the sync never repeats.
    /// </summary>
    bool _isAnimatorPlayTimeSet;
    /// <summary>
    /// Last value given to ShowCountDownSecond, read by Update to work out where the animation
    /// should start.
    /// </summary>
    int _cacheSecs;
    
    
    /// <summary>
    /// Hides every label first so a previous value never stays visible, then caches secs for the
    /// animator sync in Update. Calling it with 0 deactivates this GameObject, which also stops
    /// Update from running.
    /// </summary>
    public void ShowCountDownSecond(int secs) {
        invisibleAll();
        _cacheSecs = secs;
        switch(secs) {
        case 9:
            CountDownNum9.gameObject.SetActive(true);
            break;
        case 8:
            CountDownNum8.gameObject.SetActive(true);
            break;
        case 7:
            CountDownNum7.gameObject.SetActive(true);
            break;
        case 6:
            CountDownNum6.gameObject.SetActive(true);
            break;
        case 5:
            CountDownNum5.gameObject.SetActive(true);
            break;
        case 4:
            CountDownNum4.gameObject.SetActive(true);
            break;
        case 3:
            CountDownNum3.gameObject.SetActive(true);
            break;
        case 2:
            CountDownNum2.gameObject.SetActive(true);
            break;
        case 1:
            CountDownNum1.gameObject.SetActive(true);
            break;
        case 0:
            // At 0 the whole countdown object is turned off instead of showing a label; the labels
            // are already hidden by invisibleAll.
            gameObject.SetActive(false);
            break;
        default:
            CountDownLable.gameObject.SetActive(true);
            CountDownLable.text = secs.ToString();
            break;
        }
    }
    
    // Use this for initialization
    void Start () {
        // If any label reference is missing, the component destroys itself and returns before the
        // Animator is looked up.
        if (checkPublicAvailability()) {
            return;
        }
        
        _animator = gameObject.GetComponent<Animator>();
    }
    
    // Update is called once per frame
    void Update () {
        // The Animator's current state on layer 0 may report a length of zero at first, so this
        // keeps checking each frame until the length is positive.
        if (!_isAnimatorPlayTimeSet) {
            float currentLength = _animator.GetCurrentAnimatorStateInfo(0).length;
            if (currentLength > 0.0f) {
                // The normalized start time is the fraction of the clip already elapsed, so the
                // time left equals the cached seconds. For a 10 s clip and 3 cached seconds it
                // starts at (10 - 3) / 10 = 0.7, leaving 3 s. Layer -1 plays the first state found
                // with that name.
                _animator.Play("AnimationUI_CountDown_Second", -1, (currentLength - _cacheSecs) / currentLength);
                // Applies the cached value again after the state change so the visible label
                // matches the repositioned animation.
                ShowCountDownSecond(_cacheSecs);
                _isAnimatorPlayTimeSet = true;
            }
        }
    }
    
    /// <summary>
    /// Checks the ten inspector references in a fixed order and stops at the first null. It logs
    /// the missing field with the object name, queues this component for destruction and returns
    /// true. It returns false only when all ten are assigned.
    /// </summary>
    bool checkPublicAvailability() {
        if (null == CountDownLable) {
            Debug.LogError("[MissionCountDownSecondController.checkPublicAvailability] CountDownLable is null. gameObject.name: " + gameObject.name, gameObject);
            Destroy(this);
            
            return true;
        }
        if (null == CountDownNum9) {
            Debug.LogError("[MissionCountDownSecondController.checkPublicAvailability] CountDownNum9 is null. gameObject.name: " + gameObject.name, gameObject);
            Destroy(this);
            
            return true;
        }
        if (null == CountDownNum8) {
            Debug.LogError("[MissionCountDownSecondController.checkPublicAvailability] CountDownNum8 is null. gameObject.name: " + gameObject.name, gameObject);
            Destroy(this);
            
            return true;
        }
        if (null == CountDownNum7) {
            Debug.LogError("[MissionCountDownSecondController.checkPublicAvailability] CountDownNum7 is null. gameObject.name: " + gameObject.name, gameObject);
            Destroy(this);
            
            return true;
        }
        if (null == CountDownNum6) {
            Debug.LogError("[MissionCountDownSecondController.checkPublicAvailability] CountDownNum6 is null. gameObject.name: " + gameObject.name, gameObject);
            Destroy(this);
            
            return true;
        }
        if (null == CountDownNum5) {
            Debug.LogError("[MissionCountDownSecondController.checkPublicAvailability] CountDownNum5 is null. gameObject.name: " + gameObject.name, gameObject);
            Destroy(this);
            
            return true;
        }
        if (null == CountDownNum4) {
            Debug.LogError("[MissionCountDownSecondController.checkPublicAvailability] CountDownNum4 is null. gameObject.name: " + gameObject.name, gameObject);
            Destroy(this);
            
            return true;
        }
        if (null == CountDownNum3) {
            Debug.LogError("[MissionCountDownSecondController.checkPublicAvailability] CountDownNum3 is null. gameObject.name: " + gameObject.name, gameObject);
            Destroy(this);
            
            return true;
        }
        if (null == CountDownNum2) {
            Debug.LogError("[MissionCountDownSecondController.checkPublicAvailability] CountDownNum2 is null. gameObject.name: " + gameObject.name, gameObject);
            Destroy(this);
            
            return true;
        }
        if (null == CountDownNum1) {
            Debug.LogError("[MissionCountDownSecondController.checkPublicAvailability] CountDownNum1 is null. gameObject.name: " + gameObject.name, gameObject);
            Destroy(this);
            
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Turns off the generic label and all nine digit labels; ShowCountDownSecond calls this first
    /// so only the label it picks is visible.
    /// </summary>
    void invisibleAll() {
        CountDownLable.gameObject.SetActive(false);
        CountDownNum9.gameObject.SetActive(false);
        CountDownNum8.gameObject.SetActive(false);
        CountDownNum7.gameObject.SetActive(false);
        CountDownNum6.gameObject.SetActive(false);
        CountDownNum5.gameObject.SetActive(false);
        CountDownNum4.gameObject.SetActive(false);
        CountDownNum3.gameObject.SetActive(false);
        CountDownNum2.gameObject.SetActive(false);
        CountDownNum1.gameObject.SetActive(false);
    }
}
