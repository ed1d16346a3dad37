/*
 * Publishes player stat changes. HP, MP, SG and experience each have a channel whose trigger
 * passes the current and maximum values to registered handlers. Nothing is stored or checked, so a
 * current value above the maximum, or a negative one, reaches subscribers unchanged. A subscriber
 * added later gets no earlier value.
 */
using System;


namespace Zenlebex.Framework
{
    public class BaseUserStateMeditaor : IUserStateMeditaor
    {

        /// <summary>
        /// All four channels share the (cur, max) signature. One handler can be registered on
        /// several of them, though it cannot tell which channel called it.
        /// </summary>
        private Action<int, int> _hpchangeEvent;
        private Action<int, int> _mpchangeEvent;
        private Action<int, int> _sgchangeEvent;
        private Action<int, int> _expchangeEvent;
        #region IUserStateMeditaor implementation

        public void AddHpChangeEvent(Action<int, int> action)
        {
            _hpchangeEvent += action;
        }

        public void AddMpChangeEvent(Action<int, int> action)
        {
            _mpchangeEvent += action;
        }

        public void AddSGChangeEvent(Action<int, int> action)
        {
            _sgchangeEvent += action;
        }

        public void AddExpChangeEvent(Action<int, int> action)
        {
            _expchangeEvent += action;
        }

        public void RemoveHpChangeEvent(Action<int, int> action)
        {
            _hpchangeEvent -= action;
        }

        public void RemoveMpChangeEvent(Action<int, int> action)
        {
            _mpchangeEvent -= action;
        }

        public void RemoveSGChangeEvent(Action<int, int> action)
        {
            _sgchangeEvent -= action;
        }

        public void RemoveExpChangeEvent(Action<int, int> action)
        {
            _expchangeEvent -= action;
        }

        /// <summary>
        /// With no handler registered the call does nothing; otherwise handlers run in the order
        /// they were added.
        /// </summary>
        public void HpChange(int cur, int max)
        {
            if (_hpchangeEvent != null)
            {
                _hpchangeEvent(cur, max);
            }
        }

        public void MpChange(int cur, int max)
        {
            if (_mpchangeEvent != null)
            {
                _mpchangeEvent(cur, max);
            }
        }

        public void SGChange(int cur, int max)
        {
            if (_sgchangeEvent != null)
            {
                _sgchangeEvent(cur, max);
            }
        }

        public void ExpChange(int cur, int max)
        {
            if (_expchangeEvent != null)
            {
                _expchangeEvent(cur, max);
            }
        }

        #endregion
    }
}
