/*
 * Plays the sound named by SoundName as a Sound-type clip through AudioPrefabController when
 * OnClick is called.
 */
using System;
using UnityEngine;

[Serializable]
public class SoundEffect : MonoBehaviour
{

    public string SoundName = string.Empty;

	public void OnClick()
    {
        AudioPrefabController.Instance.PlayAudio(SoundName, AudioPrefabController.AudioType.Sound);
    }

}
