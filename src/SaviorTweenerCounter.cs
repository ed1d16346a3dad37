/*
 * A timer component that adds up frame time while enabled. Once the total reaches the disappear
 * time, it calls the stored callback once and disables itself.
 */
using System;
using UnityEngine;

public class SaviorTweenerCounter : MonoBehaviour
{
    private float _counter;
    private float _disappearTime;
    private Action _callback;

    public void SetDisappearTime(float time)
    {
        _disappearTime = time;
    }

    public void SetCallback(Action callback)
    {
        _callback = callback;
    }

    public void ResetCounter()
    {
        _counter = 0;
    }

    public void Play()
    {
        enabled = true;
    }

    /// <summary>
    /// With no callback set, an elapsed counter leaves the component enabled but does nothing each
    /// frame.
    /// </summary>
    private void Update()
    {
        if (_counter < _disappearTime)
        {
            _counter += Time.deltaTime;
            return;
        }
        if (_callback != null)
        {
            _callback();
            _callback = null;
            enabled = false;
        }
    }
}
