/*
 * Plays the sound named AudioName once, StartAudioTime seconds (1.5 by default) after the object
 * is enabled; disabling it cancels a pending countdown and resets the timer, so the next enable
 * starts the full delay again.
 */
using UnityEngine;

public class EffectDelayAudio : MonoBehaviour {
    public string AudioName;
    public float StartAudioTime = 1.5f;

    private bool _isStart;
    private float _timeCounter = 0;

    void OnEnable()
    {
        _isStart = true;
    }

    void OnDisable()
    {
        _isStart = false;
        _timeCounter = 0;

    }

    void Update()
    {
        if (_isStart)
        {
            _timeCounter += Time.deltaTime;
            if (_timeCounter >= StartAudioTime)
            {
                _isStart = false;
                _timeCounter = 0;
                AudioPrefabController.Instance.PlayAudio(AudioName, AudioPrefabController.AudioType.Sound, false);
            }
        }
    }
}
