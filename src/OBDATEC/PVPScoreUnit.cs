/*
 * Shows one team's score panel: the total label, a "+N" increment label and a row of ball
 * indicators for its players. The unit remembers the last total it displayed, and
 * SetTotalScoreAndAddScoreByCount derives the increment from it. Start resets the total to zero
 * through Init.
 */
using UnityEngine;

namespace OBDATEC
{
    public class PVPScoreUnit : MonoBehaviour
    {
        #region SerializeField
        [SerializeField]
        private UILabel _totalScore;

        [SerializeField]
        private TweenLabelController _addScoreTweenLabelController;

        [SerializeField]
        private PVPLightBallController[] _pvpLightBallController;
        #endregion

        /// <summary>
        /// Last total written by SetTotalScore or SetTotalScoreAndAddScoreByCount, and the base for
        /// computing increments.
        /// </summary>
        private int _currentScore;

        #region Public
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            _currentScore = 0;
            SetTotalScore(0);
            SetAddScore(0);
        }


        /// <summary>
        /// 设置分数
        /// </summary>
        public void SetTotalScore(int score)
        {
            _currentScore = score;
            UIUtility.SetLabelText(_totalScore, score.ToString());
        }

        /// <summary>
        /// 设置分数(会根据目前分数与传入分数之分数差距计算为累加分数, 1秒内来多次会用累计分数显示增加分数)
        /// </summary>
        public void SetTotalScoreAndAddScoreByCount(int score)
        {
            // The increment is the difference from the stored total, e.g. 10 then 15 gives 5 and
            // shows +5; a drop gives a negative value, which SetAddScore ignores.
            int addScore = score - _currentScore;
            _currentScore = score;
            SetAddScore(addScore, true);
            UIUtility.SetLabelText(_totalScore, score.ToString());
        }

        /// <summary>
        /// 设置增加分数与播放方式
        /// </summary>
        public void SetAddScore(int score, bool playTween = false)
        {
            // Only positive increments are shown, so Init's zero and any decrease leave the label
            // as it was.
            if (_addScoreTweenLabelController != null && score > 0)
            {
                _addScoreTweenLabelController.SetLableAndPlay("+" + score, playTween);
            }
        }

        /// <summary>
        /// 设置玩家亮灯
        /// </summary>
        public void SetPlayerLightByIndex(int index, bool isShow)
        {
            // Indices past the end of the row and empty slots are ignored.
            if (_pvpLightBallController != null && _pvpLightBallController.Length > index &&
                _pvpLightBallController[index] != null)
            {
                _pvpLightBallController[index].SetLightPart(isShow);
            }
        }

        /// <summary>
        /// 设置玩家亮灯数量
        /// </summary>
        public void SetPlayerLightByNumber(int number)
        {
            // A number larger than the row leaves every ball unchanged; otherwise the first number
            // balls are lit and the rest unlit, e.g. five balls and 3 light indices 0 to 2 and
            // clear 3 and 4.
            if (_pvpLightBallController != null && _pvpLightBallController.Length >= number)
            {
                for (int i = 0; i < number; i++)
                {
                    _pvpLightBallController[i].SetLightPart(true);
                }
                for (int i = number; i < _pvpLightBallController.Length; i++)
                {
                    _pvpLightBallController[i].SetLightPart(false);
                }
            }
        }

        /// <summary>
        /// 设置玩家数量
        /// </summary>
        public void SetTotalNumber(int number)
        {
            // Same layout as SetPlayerLightByNumber but switches the base image, showing how many
            // slots exist rather than how many are lit.
            if (_pvpLightBallController != null && _pvpLightBallController.Length >= number)
            {
                for (int i = 0; i < number; i++)
                {
                    _pvpLightBallController[i].SetBasePart(true);
                }
                for (int i = number; i < _pvpLightBallController.Length; i++)
                {
                    _pvpLightBallController[i].SetBasePart(false);
                }
            }
        }
        #endregion
  
        #region LifeCycle
        void Start()
        {
            Init();
        }
        #endregion 
    }
}
