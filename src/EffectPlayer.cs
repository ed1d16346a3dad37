using UnityEngine;

/// <summary>
/// A running effect on the screen. Effects play their sounds through AudioPrefabControllerPlayAudio
/// (event name, anchor), which the AudioPrefabController sets when it starts.
/// </summary>
public class EffectPlayer : MonoBehaviour
{
    public static System.Action<string, GameObject> AudioPrefabControllerPlayAudio;
}
