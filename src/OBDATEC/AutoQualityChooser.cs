/*
 * Adjusts QualitySettings at run time to keep the measured frame rate at or above
 * MinAcceptableFramerate. Start picks a first level, either the top one or an estimate from fill
 * rate, screen size and hardware, and RestartComponent records it. Update counts frames over
 * windows of 1/UpdateRate seconds and calls ChangeQuality one level down when the rate is too low,
 * or one level up when it beats the minimum by more than Threshold. Threshold jumps each time
 * quality steps straight back to the level it left and decays by one per window, damping
 * oscillation; a level change made elsewhere can switch the component off.
 */
using UnityEngine;

namespace OBDATEC
{
    public class AutoQualityChooser : MonoBehaviour
    {
        public float MinAcceptableFramerate = 30.0f;
        public bool DisableAfterManualQualityChange = true;

        public float UpdateRate = 1.0f;
        /// <summary>
        /// Margin in frames per second above MinAcceptableFramerate that a window must beat before
        /// quality rises; Start takes its inspector value as the starting floor.
        /// </summary>
        public float Threshold = 5.0f;

        public string CurrentQuality;
        public float CurrentFramerate;

        public bool ForceBestQualityOnStart = false;
        public bool Disabled = false;
        public bool Verbose = false;

        /// <summary>
        /// Level last seen or set here; a mismatch with QualitySettings in Update is treated as an
        /// outside change.
        /// </summary>
        private int _currQuality;
        /// <summary>
        /// Level held before the last ChangeQuality, used to detect stepping straight back; -1
        /// means no change yet.
        /// </summary>
        private int _previousQuality = -1;
        private float _minThreshold;
        /// <summary>
        /// _minThreshold is the floor Threshold decays to; _maxThreshold is what Threshold jumps to
        /// on a step back, doubling each time.
        /// </summary>
        private float _maxThreshold;
        private int _frameCount =0;
        private float _nextUpdate = 0.0f;

        /// <summary>
        /// Makes Update skip the next measured window; it starts true and is set again after each
        /// change and while disabled.
        /// </summary>
        private bool _ignoreOneIteration = true;
        /// <summary>
        /// Set after an increase so the next judged window re-checks the new level against the
        /// minimum first.
        /// </summary>
        private bool _testIteration = false;

        public void RestartComponent()
        {
            // Resets Threshold and _maxThreshold to the floor and re-reads the level, so the next
            // Update does not take it for an outside change.
            Threshold = _minThreshold;
            _maxThreshold = _minThreshold;
            _currQuality = QualitySettings.GetQualityLevel();
        }

        public void IncreaseQuality()
        {
            ChangeQuality(1);
        }

        public void DecreaseQuality()
        {
            ChangeQuality(-1);
        }

        void Update()
        {
            _frameCount++;
            if (Time.realtimeSinceStartup > _nextUpdate)
            {
                // Uses real time since startup, so Time.timeScale does not stretch the windows.
                _nextUpdate = Time.realtimeSinceStartup + 1.0f / UpdateRate;

                // Frames per window times windows per second: 30 frames with UpdateRate 2 (0.5 s
                // windows) gives 60.
                CurrentFramerate = _frameCount * UpdateRate;
                _frameCount = 0;

                // Decays a raised Threshold by one per window back toward the floor.
                if (Threshold > _minThreshold)
                    Threshold--;

                // ChangeQuality and RestartComponent keep _currQuality in step, so a different
                // level here was set elsewhere.
                if (_currQuality != QualitySettings.GetQualityLevel())
                {
                    _currQuality = QualitySettings.GetQualityLevel();
                    CurrentQuality = string.Empty + _currQuality + " (" + QualitySettings.names[_currQuality] + ")";
                    if (DisableAfterManualQualityChange == true)
                    {
                        Disabled = true;
                        return;
                    }
                }

                // While disabled, each window re-arms the skip so the first window after
                // re-enabling is ignored.
                if (Disabled == true)
                {
                    _ignoreOneIteration = true;
                    return;
                }

                _currQuality = QualitySettings.GetQualityLevel();

                if (_ignoreOneIteration == true)
                {
                    _ignoreOneIteration = false;
                    return;
                }

                if (_testIteration == true)
                {
                    _testIteration = false;

                    if (CurrentFramerate < MinAcceptableFramerate)
                    {
                        DecreaseQuality();
                        return;
                    }
                }

                if (CurrentFramerate < MinAcceptableFramerate)
                {
                    DecreaseQuality();
                    return;
                }

                // With a minimum of 30 and Threshold 5, a window of 36 raises quality, while 30
                // through 35 leave it unchanged.
                if (CurrentFramerate - Threshold > MinAcceptableFramerate)
                {
                    IncreaseQuality();
                }
            }
        }

        void Start()
        {
            // Records the inspector Threshold as the floor before RestartComponent copies it into
            // _maxThreshold.
            _minThreshold = Threshold;

            if (ForceBestQualityOnStart == true)
            {
                // Selects the last entry of QualitySettings.names, the highest configured level.
                QualitySettings.SetQualityLevel(QualitySettings.names.Length-1);

                _currQuality = QualitySettings.GetQualityLevel();
                CurrentQuality = string.Empty + _currQuality + " (" + QualitySettings.names[_currQuality] + ")";
                if (Verbose == true)
                    Debug.Log("Quality on start: " + CurrentQuality);
            }
            else
            {
                AproxQuality();
            }

            RestartComponent();

            _nextUpdate = Time.realtimeSinceStartup + 1.0f / UpdateRate;
        }


        private void AproxQuality()
        {
            int pixelFillRate = SystemInfo.graphicsPixelFillrate;
            int gpuSharderLevel = SystemInfo.graphicsShaderLevel;
            int gpuMemorySize = SystemInfo.graphicsMemorySize;
            int cpuCores = SystemInfo.processorCount;

            // A negative fill rate is taken as unknown and estimated: shader level 30 gives 3000,
            // four cores double it to 6000, and 512 MB or more of graphics memory doubles it again
            // to 12000.
            if (pixelFillRate < 0)
            {
                if (gpuSharderLevel < 10)
                    pixelFillRate = 1000;
                else if (gpuSharderLevel < 20)
                    pixelFillRate = 1300;
                else if (gpuSharderLevel < 30)
                    pixelFillRate = 2000;
                else
                    pixelFillRate = 3000;

                if (cpuCores >= 6)
                    pixelFillRate *= 3;
                else if (cpuCores >= 3)
                    pixelFillRate *= 2;

                if (gpuMemorySize >= 512)
                    pixelFillRate *= 2;
                else if (gpuMemorySize <= 128)
                    pixelFillRate /= 2;
            }

            //scene requirements - how much fillrate do we need pr sceneSize,
            float min_acceptable_pixel_fillrate = ((Screen.width * Screen.height) + 120000) * (MinAcceptableFramerate / 1000000.0f);
            //ultra quality is finetuned to MinAcceptableFramerate.
            float currQualityPerformance;
            // Each level's requirement is the screen figure times an entry of q; for 1920x1080 at
            // 30 fps the figure is (2073600 + 120000) * 0.00003 = 65.808.
            float[] q = new float[] { 5, 30, 80, 130, 200, 320 };

            var currentQuality = 0;
            // Climbs while the fill rate beats the next level's requirement: 12000 passes 130 *
            // 65.808 = 8555 but not 200 * 65.808 = 13162, stopping at level 3; the loop never
            // passes the last level.
            for (; currentQuality < QualitySettings.names.Length - 1; currentQuality++)
            {
                currQualityPerformance = min_acceptable_pixel_fillrate * q[currentQuality + 1];
                if (pixelFillRate > currQualityPerformance)
                    continue;
                break;
            }

            QualitySettings.SetQualityLevel(currentQuality);
            _currQuality = QualitySettings.GetQualityLevel();
            CurrentQuality = string.Empty + _currQuality + " (" + QualitySettings.names[_currQuality] + ")";
            if (Verbose == true)
                Debug.Log("Quality on start: " + CurrentQuality);
        }

        private void AfterQualityChange()
        {
        }

        private void ChangeQuality(int amount)
        {
            if (amount > 0)
            {
                // Requests beyond either end of the level range are ignored, so the lowest or
                // highest level is held.
                if (_currQuality + amount >= QualitySettings.names.Length)
                    return;
            }
            else
            {
                if (_currQuality + amount < 0)
                    return;
            }

            // Stepping straight back to the level just left doubles _maxThreshold, sets Threshold
            // to it and raises the floor by 0.5: starting from 5, the first step back gives
            // Threshold 10 and floor 5.5.
            if (_currQuality + amount == _previousQuality)
            {
                _maxThreshold *= 2;
                Threshold = _maxThreshold;
                _minThreshold += 0.5f;
            }
            _previousQuality = _currQuality;

            QualitySettings.SetQualityLevel(_currQuality + amount);
            _currQuality = QualitySettings.GetQualityLevel();
            CurrentQuality = string.Empty + _currQuality + " (" + QualitySettings.names[_currQuality] + ")";

            // The window right after a change is skipped; after an increase the following window
            // is the test one.
            _ignoreOneIteration = true;

            if (amount > 0)
            {
                _testIteration = true;
                if (Verbose == true)
                    Debug.Log("Quality increased to " + _currQuality + ", framerate: " + CurrentFramerate);
            }
            else
            {
                if (Verbose == true)
                    Debug.Log("Quality decreased to " + _currQuality + ", framerate: " + CurrentFramerate);
            }

            AfterQualityChange();
        }
    }
}
