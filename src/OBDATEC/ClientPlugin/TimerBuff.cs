using System;
using OBDATEC.Common;

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// Runs a buff's time on the frames its owner's Update passes in: every TickTime seconds it
    /// calls the interval action, and when the time is up it calls the remove action once. A buff
    /// in tutorial mode ticks but does not run out; the server ends it.
    /// </summary>
    public sealed class TimerBuff : BaseBuff
    {
        private Action _interval;
        private Action _remove;
        private BuffMainData _data;
        private double _duration;
        private double _elapsed;
        private double _tickElapsed;
        private bool _isTutorial;
        private bool _done;

        /// <param name="remainTime">Seconds left as the server sent them; 0 means the whole TotalTime.</param>
        /// <param name="serverTimeDiff">Server clock minus local clock in seconds; DueTime is on the local clock.</param>
        public TimerBuff(Action interval, Action remove, BuffMainData data, double remainTime, double serverTimeDiff, bool isTutorial)
        {
            _interval = interval;
            _remove = remove;
            _data = data;
            Start(remainTime > 0 ? remainTime : double.Parse(_data.BuffData[(int)BuffMainDataParam.TotalTime]), isTutorial);
        }

        /// <summary>
        /// When the buff runs out, on the local clock.
        /// </summary>
        public DateTime DueTime { get; private set; }

        /// <summary>
        /// The same buff came again: its time starts over at the full TotalTime.
        /// </summary>
        public void ResetTimer(bool isTutorial)
        {
            Start(double.Parse(_data.BuffData[(int)BuffMainDataParam.TotalTime]), isTutorial);
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);
            if (_done)
                return;

            _elapsed += deltaTime;
            _tickElapsed += deltaTime;
            double tickTime = double.Parse(_data.BuffData[(int)BuffMainDataParam.TickTime]);
            while (tickTime > 0 && _tickElapsed >= tickTime && (_isTutorial || _elapsed < _duration))
            {
                _tickElapsed -= tickTime;
                _interval();
            }

            if (!_isTutorial && _elapsed >= _duration)
            {
                _done = true;
                _remove();
            }
        }

        public override void RemoveAffect()
        {
            base.RemoveAffect();
            _done = true;
        }

        private void Start(double duration, bool isTutorial)
        {
            _duration = duration;
            _elapsed = 0;
            _tickElapsed = 0;
            _isTutorial = isTutorial;
            _done = false;
            DueTime = DateTime.Now.AddSeconds(duration);
        }
    }
}
