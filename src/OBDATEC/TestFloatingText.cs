/*
 * Repeatedly calls the test floating-text methods on a PlayerInfoComponent on the same object, as
 * set in the inspector. When Start is checked it sends the number text every Interval seconds, and
 * BuffStart does the same for the buff text, each on its own timer. The PlayerInfoComponent is
 * looked up lazily and shared by both.
 */
using System;
using Zenlebex.Framework;
using UnityEngine;

namespace OBDATEC
{
    public class TestFloatingText : MonoBehaviour
    {
        public int Number;
        public FloatingTextManager.Recover HPorSP;
        public FloatingTextManager.TextType Type;
        public bool IsCrit;
        public bool IsOther;

        public bool Start;
        public bool BuffStart;

        /// <summary>
        /// Both timers start at 0, so each kind fires on the first frame its flag is set.
        /// </summary>
        private float _timer = 0f;
        private float _timer2 = 0f;

        public string BuffText;
        public string IconName;
        public int Interval = 1;

        PlayerInfoComponent _targetObj;

        void Update()
        {
            if (Start)
            {
                _timer -= Time.deltaTime;
                if (_timer <= 0f)
                {
                    if (_targetObj == null)
                    {
                        // Looked up only while still missing, so the test keeps trying until the
                        // component appears.
                        _targetObj = gameObject.GetComponent<PlayerInfoComponent>();
                    }

                    if (_targetObj != null)
                    {
                        _targetObj.TestFloatingText(Number, HPorSP, Type, IsCrit, IsOther);
                    }
                    // Adding the interval instead of resetting keeps the cadence: with Interval 1
                    // and frames of 0.3 s the timer goes -0.3 (fire) to 0.7, 0.4, 0.1, then -0.2
                    // (fire) to 0.8.
                    _timer += Interval;
                }
            }

            if (BuffStart)
            {
                _timer2 -= Time.deltaTime;
                if (_timer2 <= 0f)
                {
                    if (_targetObj == null)
                    {
                        _targetObj = gameObject.GetComponent<PlayerInfoComponent>();
                    }

                    if (_targetObj != null)
                    {
                        _targetObj.TestBuffFloatingText(BuffText, IconName, Type);
                    }
                    _timer2 += Interval;
                }
            }
        }
    }
}
