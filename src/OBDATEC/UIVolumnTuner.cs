/*
 * Links one NGUI slider to the music, sound-effect or voice volume, chosen by _soundType. Start
 * restores the saved level from PlayerPrefs, with 1 as the default. Any change of value while the
 * object is enabled is passed to AudioPrefabController. When the slider or its thumb is released,
 * a sample sound plays and the value is saved.
 */
using UnityEngine;
using System.Collections.Generic;

namespace OBDATEC
{
    public class UIVolumnTuner : MonoBehaviour
    {
        public enum SoundType
        {
            BGM,
            SE,
            Voice
        }


        /// <summary>
        /// The voice sample cycles through takes 1 to 4.
        /// </summary>
        private const int VoiceCounterBound = 4;
        /// <summary>
        /// Gives each sound type its own PlayerPrefs key for the saved level.
        /// </summary>
        private static Dictionary<SoundType, string> _prefKeyDictionary = new Dictionary<SoundType, string>()
        {
            { SoundType.BGM,   "BGMVolumn" },
            { SoundType.SE,    "SEVolumn" },
            { SoundType.Voice, "VoiceVolumn" },
        };

        [SerializeField]
        private UILabel _title;
        [SerializeField]
        private UILabel _max;
        [SerializeField]
        private UISlider slideBar;
        [SerializeField]
        private SoundType _soundType;
        private int _voiceCounter;


        public void SetVolumn(float volumn)
        {
            switch (this._soundType)
            {
                case SoundType.BGM:
                    AudioPrefabController.Instance.SetMusicVolume(volumn);
                    break;
                case SoundType.SE:
                    AudioPrefabController.Instance.SetSoundVolume(volumn);
                    break;
                case SoundType.Voice:
                    AudioPrefabController.Instance.SetVoiceVolume(volumn);
                    break;
            }
        }

        private void ReflectVolumn()
        {
            this.SetVolumn(this.slideBar.value);
        }

        private void OnPress(GameObject go, bool state)
        {
            // Acts only on release, so a sample plays and the value is saved once per drag and not
            // on every change.
            if (state)
                return;
            this.TestVolumn();
            PlayerPrefs.SetFloat(_prefKeyDictionary[this._soundType], this.slideBar.value);
        }

        private void TestVolumn()
        {
            switch (_soundType)
            {
                case SoundType.SE:
                    PlaySE();
                    break;
                case SoundType.Voice:
                    PlayVoice();
                    break;
                // Music plays no sample.
                default:
                    break;
            }
        }

        private void PlaySE()
        {
            AudioPrefabController.Instance.PlayAudio("S_UI_Savior_1", AudioPrefabController.AudioType.Sound, false);
        }

        private void PlayVoice()
        {   
            VoiceController voiceController = MainPlayerInfoComponent.Current.GetComponent<VoiceController>();
            // The counter is raised before playing and wrapped afterwards. From 0 it plays 1, 2, 3
            // and 4, then wraps to 0, so the next sample is 1 again.
            voiceController.Play(VoiceController.Voice.Skill_0, ++_voiceCounter, 0, false);
            _voiceCounter %= VoiceCounterBound;
        }

        private void Start()
        {
            // Both the bar and its thumb need a UIEventListener, so a release on either one is
            // caught.
            this.slideBar.GetComponent<UIEventListener>().onPress += this.OnPress;
            this.slideBar.thumb.GetComponent<UIEventListener>().onPress += this.OnPress;
            // OnEnable runs before Start, so ReflectVolumn is already subscribed when the saved
            // value is assigned here.
            this.slideBar.value = PlayerPrefs.GetFloat(_prefKeyDictionary[this._soundType], 1f);
        }

        private void OnEnable()
        {
            EventDelegate.Add(this.slideBar.onChange, this.ReflectVolumn);
        }

        private void OnDisable()
        {
            // Unsubscribes while the object is disabled, so changes to the slider then do not
            // reach the audio controller.
            EventDelegate.Remove(this.slideBar.onChange, this.ReflectVolumn);
        }
    }
}
