/*
 * Copies the scene-loading progress (0 to 1) to a slider and to a whole-number percent label every
 * frame. Both reset to zero when enabled.
 */
using UnityEngine;


namespace OBDATEC
{
    public class LoadingProgressUI : MonoBehaviour
    {
        [SerializeField]
        private UISlider _progressBar;
        [SerializeField]
        private UILabel _loadingTitle;
        [SerializeField]
        private UILabel _progressPercentage;
        [SerializeField]
        private UISpriteAnimation _loadingAnime;        
        
        void Awake()        {
            
        }
        void Update()
        {
            float progress = Zenlebex.Framework.SceneManager.Progress;
            _progressBar.value = progress;

            // Flooring keeps the label from reaching 100% early: 0.999 shows 99%, and only exactly
            // 1 shows 100%.
            int get = Mathf.FloorToInt(progress * 100);
            _progressPercentage.text = get.ToString() + '%';
        }

        void OnEnable()
        {
            _progressBar.value = 0;
            _progressPercentage.text = "0%";
        }
    }
}
