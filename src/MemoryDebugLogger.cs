/*
 * Every LogFrequency seconds while OnLogging is on, logs Unity's total reserved memory in
 * megabytes with a timestamp. Each entry is appended to a text history kept under one PlayerPrefs
 * key, which is restored on the first Update.
 */
using System;
using UnityEngine;

public class MemoryDebugLogger : MonoBehaviour
{
    private const string _memoryDebugLoggerKey = "MemoryDebugLogger";
    public bool OnLogging = true;
    public float LogFrequency = 60f;
    public bool IsClearnPlayerPrefs = false;

    private DateTime _nextLogtime = DateTime.Now;
    private String _debugLogs = String.Empty;
    private bool _isstart;
    
    private int _saveFrequency = 5;
    private int _saveCurrFrequency = 0;

    void Update()
    {
        // This runs before the first-frame restore, so setting it in the inspector wipes the
        // stored history before it is read.
        if (IsClearnPlayerPrefs)
        {
            PlayerPrefs.DeleteAll();
            IsClearnPlayerPrefs = false;
        }

        if ( !_isstart)
        {
            _debugLogs = PlayerPrefs.GetString(_memoryDebugLoggerKey);
            _isstart = true;
        }

        if (OnLogging && _nextLogtime < DateTime.Now)
        {
            _nextLogtime = DateTime.Now.AddSeconds(LogFrequency);
            // Dividing bytes by 1048576 (1024 × 1024) gives megabytes, so 2147483648 bytes gives
            // 2048.
            float memForGB = (((float)Profiler.GetTotalReservedMemory() / 1048576.0f));

            String str = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString() + " @ " +
                memForGB + " MB\n";
			Debug.LogWarning("[MemoryDebugLogger.Update] "+str, gameObject);
            _debugLogs += str;
            PlayerPrefs.SetString(_memoryDebugLoggerKey, _debugLogs);
            _saveCurrFrequency++;
            // The counter reaches 6 before it exceeds 5, so PlayerPrefs.Save flushes only on every
            // sixth entry.
            if (_saveCurrFrequency > _saveFrequency)
            {
                _saveCurrFrequency = 0;
                PlayerPrefs.Save();
            }
        }
    }
}
