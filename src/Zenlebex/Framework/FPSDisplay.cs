/*
 * Shows the frame rate on a child UILabel. Every frame adds timeScale / deltaTime to a running
 * sum, and after UpdateInterval seconds it writes the average of those values and starts a new
 * interval. With a 0.02 s frame time and timeScale 1, each frame adds 50, so the average is 50
 * FPS.
 */
using System;
using UnityEngine;

namespace Zenlebex.Framework
{
    public class FPSDisplay : MonoBehaviour
    {
        float _accum = 0;
        int _frames = 0;
        /// <summary>
        /// Counts down from UpdateInterval each interval; it is reset rather than carried over, so
        /// any overshoot is dropped.
        /// </summary>
        float _timeleft;
        public float UpdateInterval = 1;
        UILabel _label;

        void Start()
        {
            if (_label == null)
            {
                _label = GetComponentInChildren<UILabel>();
            }
            _timeleft = UpdateInterval;
        }

        void Update()
        {
            _timeleft -= Time.deltaTime;
            // Dividing timeScale by deltaTime gives each frame's rate in scaled time, so a paused
            // game (timeScale 0) reads 0.
            _accum += Time.timeScale / Time.deltaTime;
            _frames++;

            // Interval ended - update GUI text and start new interval
            if (_timeleft <= 0.0)
            {
                // display two fractional digits (f2 format)
                float fps = _accum / _frames;
                float memory = 0;
                string format = string.Format("{0:F2} FPS\n Memory {1:F2}%", fps, (memory / 1024) / SystemInfo.systemMemorySize);
                _label.text = format;
                // The sum and frame count are cleared so each reading covers only the last
                // interval.
                _timeleft = UpdateInterval;
                _accum = 0.0f;
                _frames = 0;
            }
        }
    }
}
