using UnityEngine;

/// <summary>
/// The smith's work animation (prefab ResourcesAB/AnimationUI/WorkAnimation) shown while an equip is
/// enhanced, recast, raised, enchanted or made. Init takes the outcome to show (the callers' result,
/// 0 when there is none) and the call to make once the animation has played for Duration seconds.
/// </summary>
public class WorkScript : MonoBehaviour
{
    public float Duration = 1.5f;

    private int _type;
    private System.Action _onFinished;
    private float _remaining;

    public void Init(int type, System.Action onFinished)
    {
        _type = type;
        _onFinished = onFinished;
        _remaining = Duration;
    }

    void Update()
    {
        if (_onFinished == null)
        {
            return;
        }
        _remaining -= Time.deltaTime;
        if (_remaining <= 0f)
        {
            System.Action onFinished = _onFinished;
            _onFinished = null;
            onFinished();
        }
    }
}
