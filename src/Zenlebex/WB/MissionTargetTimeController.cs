using UnityEngine;

namespace Zenlebex.WB
{
    /// <summary>
    /// The mission target "time left": the seconds in CountLabels, least significant digit
    /// first. SetTime shows it once; ChangeTime takes each tick of the mission's countdown.
    /// </summary>
    public class MissionTargetTimeController : BaseMissionTargetController
    {
        public UILabel[] CountLabels;

        public void SetTime(int second)
        {
            this.StartUpCheck();
            this.SetupVisiable();
            this.ChangeTime(second);
            this.NumTweenPlay(true);
        }

        public void ChangeTime(int second)
        {
            this.setLableNum(Mathf.Max(second, 0), this.CountLabels);
        }
    }
}
