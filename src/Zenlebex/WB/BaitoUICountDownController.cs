/*
 * Runs a countdown that shows one CountDownNum label at a time. Each PlayCountDown call restarts
 * the sprite's scale and alpha tweens and shows the next label. The call after the last label
 * hides the object and starts the game through BaitoMain. Enabling the object resets the count and
 * shows the first label. Nothing in this class moves past the first label, so each later step
 * needs another PlayCountDown call.
 */
using UnityEngine;

namespace Zenlebex.WB
{
    public class BaitoUICountDownController : MonoBehaviour 
    {
        public BaitoUIMain BaitoMain;

        public UISprite CountDownSprite;

        public UILabel[] CountDownNum;

        private bool _isCountDownFinish = false;
        /// <summary>
        /// True only from the end of the countdown until the object is enabled again.
        /// </summary>
        public bool IsCountDownFinish
        {
            get
            {
                return _isCountDownFinish;
            }
        }

        private int _currentCountNum = 0;

        public void PlayCountDown()
        {
            // With three labels, calls one to three show labels 0, 1 and 2, and the fourth call
            // finishes the countdown.
            if (_currentCountNum < CountDownNum.Length)
            {
                CountDownSprite.GetComponent<TweenScale>().ResetToBeginning();
                CountDownSprite.GetComponent<TweenAlpha>().ResetToBeginning();
                CountDownSprite.GetComponent<TweenAlpha>().enabled = true;

                foreach (UILabel label in CountDownNum)
                {
                    label.gameObject.SetActive(false);
                }

                CountDownNum[_currentCountNum].gameObject.SetActive(true);

                _currentCountNum++;
            }
            else
            {
                CountDownFinish();
            }
        }

        public void ManualOnEnable()
        {
            gameObject.SetActive(true);
        }

        private void CountDownFinish()
        {
            _isCountDownFinish = true;
            // Because the object is deactivated, the next enable runs OnEnable, which restarts the
            // countdown from the first label.
            gameObject.SetActive(false);
            BaitoMain.GameStart();
        }

        void Start()
        {
            
        }

        void Update()
        {
            
        }

        void OnEnable()
        {
            _currentCountNum = 0;
            _isCountDownFinish = false;
            PlayCountDown();
        }
    }
}
