/*
 * Plays or stops one named sound through the shared AudioPrefabController at the lifecycle points
 * picked in the inspector. Each Unity callback reads its own AudioEvent field and sends Play or
 * Stop to the two private helpers, while None does nothing. Both helpers return early when
 * SoundName is empty or AudioType is Voice, so a component set up that way never reaches the
 * controller.
 */
using UnityEngine;
using OBDATEC;

public class BehaviourAudioPlayer : MonoBehaviour
{
    public enum AudioEvent
    {
        None,
        Stop,
        Play,
    }

    /// <summary>
    /// Passed unchanged as the third argument of PlayAudio; stopAudio does not use it.
    /// </summary>
    public bool IsStopAllAudio;

    public AudioEvent AwakeEvent;
    public AudioEvent StartEvent;
    public AudioEvent OnEnableEvent;
    public AudioEvent OnDisableEvent;
    public AudioEvent OnDestroyEvent;
    public AudioEvent OnLevelWasLoadedEvent;

    public string SoundName = string.Empty;
    public AudioPrefabController.AudioType AudioType = AudioPrefabController.AudioType.Sound;

    void Awake()
    {
        switch (AwakeEvent)
        {
            case AudioEvent.Play :
                playAudio();
                break;
            case AudioEvent.Stop :
                stopAudio();
                break;
            default:
                break;
        }
    }

    void Start()
    {
        switch (StartEvent)
        {
            case AudioEvent.Play:
                playAudio();
                break;
            case AudioEvent.Stop:
                stopAudio();
                break;
            default:
                break;
        }
    }

    void OnEnable()
    {
        switch (OnEnableEvent)
        {
            case AudioEvent.Play:
                playAudio();
                break;
            case AudioEvent.Stop:
                stopAudio();
                break;
            default:
                break;
        }
    }
	
	void Update () {
	
	}

    void OnDisable()
    {
        switch (OnDisableEvent)
        {
            case AudioEvent.Play:
                playAudio();
                break;
            case AudioEvent.Stop:
                stopAudio();
                break;
            default:
                break;
        }
    }

    void OnDestroy()
    {
        switch (OnDestroyEvent)
        {
            case AudioEvent.Play:
                playAudio();
                break;
            case AudioEvent.Stop:
                stopAudio();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The loaded level index is ignored; only OnLevelWasLoadedEvent decides what happens.
    /// </summary>
    void OnLevelWasLoaded(int index)
    {
        switch (OnLevelWasLoadedEvent)
        {
            case AudioEvent.Play:
                playAudio();
                break;
            case AudioEvent.Stop:
                stopAudio();
                break;
            default:
                break;
        }
    }

    private void playAudio()
    {
        // This Voice guard means a Voice-typed component stays silent here, whatever its events
        // say.
        if (string.IsNullOrEmpty(SoundName) || AudioType == AudioPrefabController.AudioType.Voice)
            return;

        AudioPrefabController.Instance.PlayAudio(SoundName, AudioType, IsStopAllAudio);
    }

    private void stopAudio()
    {
        if (string.IsNullOrEmpty(SoundName) || AudioType == AudioPrefabController.AudioType.Voice)
            return;

        // Stops by name alone; AudioType and IsStopAllAudio are not passed.
        AudioPrefabController.Instance.StopAudio(SoundName);
    }
}
