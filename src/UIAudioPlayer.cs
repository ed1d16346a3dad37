/*
 * Plays one named UI sound when the selected trigger fires. The OnPress, OnClick and OnHover
 * message handlers each check Trigger, and OnPress and OnHover read their bool to tell press from
 * release and enter from leave. A disabled component or an empty SoundName plays nothing, and the
 * sound is sent as Sound with false as the third argument.
 */
using UnityEngine;

public class UIAudioPlayer : MonoBehaviour
{
    public enum TriggerType
    {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease,
    }

    public TriggerType Trigger;

    public string SoundName = string.Empty;

    void OnPress(bool isPressed)
    {
        if (!enabled)
            return;

        if (isPressed && Trigger == TriggerType.OnPress)
            PlayAudio();
        else if (!isPressed && Trigger == TriggerType.OnRelease)
            PlayAudio();
    }

    void OnClick()
    {
        if (!enabled)
            return;
        if (Trigger == TriggerType.OnClick)
            PlayAudio();
    }

    void OnHover(bool isOver)
    {
        if (!enabled)
            return;

        if (isOver && Trigger == TriggerType.OnMouseOver)
            PlayAudio();
        else if (!isOver && Trigger == TriggerType.OnMouseOut)
            PlayAudio();
    }

    void PlayAudio()
    {
        if (string.IsNullOrEmpty(SoundName))
            return;

        AudioPrefabController.Instance.PlayAudio(SoundName, AudioPrefabController.AudioType.Sound, false);
    }
}
