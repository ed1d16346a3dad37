using System;

namespace OBDATEC.Common.Calendar
{
    /// <summary>
    /// One calendar activity as read from its row.
    /// </summary>
    internal class RawActivityData
    {
        public int Id;
        public int SubId;
        public DateTime InitiateTime;
        public DateTime TerminateTime;
        public DateTime FirstExecutionStartTime;
        public int Duration;
    }

    /// <summary>
    /// A scheduled activity: its row values and the next run, which each repeat kind works out
    /// in Reload and RescheduleNextExecution.
    /// </summary>
    internal abstract class ActivityData
    {
        private RawActivityData _data;

        protected ActivityData(RawActivityData data)
        {
            _data = data;
        }

        public int Id { get { return _data.Id; } }
        public int SubId { get { return _data.SubId; } }
        public DateTime InitiateTime { get { return _data.InitiateTime; } }
        public DateTime TerminateTime { get { return _data.TerminateTime; } }
        public DateTime FirstExecutionStartTime { get { return _data.FirstExecutionStartTime; } }
        /// <summary>
        /// Minutes a run lasts.
        /// </summary>
        public int Duration { get { return _data.Duration; } }

        public DateTime DateTimeNow { get { return DateTime.Now; } }

        public DateTime NextExecutionStartTime { get; set; }
        public DateTime NextExecutionEndTime { get; set; }
        public bool Dead { get; set; }

        public abstract void RescheduleNextExecution();

        public abstract void Reload();
    }
}
