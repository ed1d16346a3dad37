using UnityEngine;

namespace Zenlebex.WB
{
    /// <summary>
    /// The mission target "finish within the time": the seconds left as minutes and seconds,
    /// updated each second by UIMissionInformation's count-down.
    /// </summary>
    public class MissionTargetTimeController : BaseMissionTargetController
    {
        public UILabel TimeLabel;

        public void SetTime(int second)
        {
            this.StartUpCheck();
            this.SetupVisiable();
            this.ChangeTime(second);
            this.NumTweenPlay(true);
        }

        /// <summary>
        /// Shows the seconds left as "m:ss"; a count-down past zero shows 0:00.
        /// </summary>
        public void ChangeTime(int second)
        {
            second = Mathf.Max(second, 0);
            this.TimeLabel.text = (second / 60) + ":" + (second % 60).ToString("00");
        }
    }
}
