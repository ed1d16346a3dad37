using System.Collections.Generic;
using LitJson;
using OBDATEC.Common;
using Zenlebex.WB;

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// The learning state the learning pages read (UILearningController, UILearningAssigning).
    /// </summary>
    public partial class PlayerInfo
    {
        /// <summary>
        /// The running or finished course (Course, CourseID, TotalSeconds, Exp and the *Exp gains);
        /// null until one is known.
        /// </summary>
        public JsonData CurrentLearningData { get; set; }

        public bool IsPausing { get; set; }

        /// <summary>
        /// The server's learning answer: the state (UILearningController.LearningStateIndex) first,
        /// its data in the text (JSON): a course started or continued (Start: "Course", "TotalSeconds"
        /// left), paused (Pause: the same) or stopped (Over: "CourseID", "Exp" and the *Exp gains) shows on the learning screen (loaded
        /// for it when closed), a mastery taken up (Assign, "MasteryID") refreshes the assigning view.
        /// </summary>
        private void OnLearning(long[] args, string jsonData)
        {
            if (args == null || args.Length == 0 || string.IsNullOrEmpty(jsonData))
            {
                return;
            }
            CurrentLearningData = JsonMapper.ToObject(jsonData);
            switch ((UILearningController.LearningStateIndex)args[0])
            {
                case UILearningController.LearningStateIndex.Start:
                    UILearningController.Instance.OnOpenLearningUIStart();
                    break;
                case UILearningController.LearningStateIndex.Pause:
                    UILearningController.Instance.OnDisplayPause();
                    break;
                case UILearningController.LearningStateIndex.Over:
                    UILearningController.Instance.OnOpenLearningUIOver();
                    break;
                case UILearningController.LearningStateIndex.Assign:
                    UILearningController.Instance.OnDisplayAssigningUpdate();
                    break;
            }
        }

        /// <summary>
        /// A course is open once the player's level reaches its CourseLV.
        /// </summary>
        public bool CanLearning(CourseData data)
        {
            return data != null && PlayerLevel >= data.CourseLV;
        }

        /// <summary>
        /// 0 when every exp pool holds what the mastery level needs, else ExpNotEnough's code.
        /// </summary>
        public int CheckAsiginningExp(CharacterMastery data)
        {
            if (GetCurPropVal("BattleExp") < data.BattleExp || GetCurPropVal("CommonExp") < data.CommonExp ||
                GetCurPropVal("HeathExp") < data.HeathExp || GetCurPropVal("SaviorExp") < data.SaviorExp)
            {
                return (int)SystemMessageType.ExpNotEnough;
            }
            return 0;
        }
    }
}
