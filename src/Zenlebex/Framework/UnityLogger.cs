/*
 * Writes log messages through UnityEngine.Debug; debug messages are written only when IsDebug is
 * set, which the single, lazily created instance copies from Debug.isDebugBuild when it is first
 * created.
 */
using System;
using UnityEngine;
using Zenlebex.Framework.Logging;

namespace Zenlebex.Framework
{
    public sealed class UnityLogger : ICommonLogger
    {
        private static ICommonLogger _instance = null;
        private UnityLogger()
        {
        }

        public static ICommonLogger Instance
        {
            get
            {
                if(_instance == null)
                {
                    _instance = new UnityLogger();
                    (_instance as UnityLogger).IsDebug = UnityEngine.Debug.isDebugBuild;
                }
                return _instance;
            }
        }

        public bool IsDebug
        {
            get;
            set;
        }

        /// <summary>
        /// IsDebug can be changed at run time to turn debug output on or off; errors and warnings
        /// are written whatever its value.
        /// </summary>
        public void Debug(System.Object message)
        {
            if(IsDebug)
            {
                UnityEngine.Debug.Log(message);
            }
        }

        public void Error(System.Object message)
        {
            UnityEngine.Debug.LogError(message);
        }

        public void Warn(System.Object message)
        {
            UnityEngine.Debug.LogWarning(message);
        }


    }
}
