using UnityEngine;
using System;

// tool for analyzing execution time details
namespace OBDATEC
{
    /// <summary>
    /// Forwards login and error hooks to zenlebex.ExcutionTimeTracer, and every call does nothing
    /// unless ConfigManager.IsUseMGC is set. Instance is null until an instance runs Awake, and the
    /// last one to awake wins.
    /// </summary>
    public class MGCController : MonoBehaviour
    {
        private static MGCController _instance;

        public static MGCController Instance
        {
            get { return _instance; }
        }

        public void SetAccountLogin(long accountID, String accountName)
        {
            if ( ConfigManager.IsUseMGC )
            {
                zenlebex.ExcutionTimeTracer.AccountLogin(accountID, accountName);
                Debug.Log(string.Format("[ExcutionTimeTracer.SetAccountLogin] accountID : {0}, accountName : {1}", accountID.ToString(), accountName));
            }
        }

        public void UnRegisterErrorEventHandler()
        {
            if (ConfigManager.IsUseMGC)
            {
                zenlebex.ExcutionTimeTracer.UnRegisterErrorEventHandler(TracerError);
            }
        }

        void Awake()
        {
            _instance = this;
        }

        // Use this for initialization
        void Start()
        {
            if ( ConfigManager.IsUseMGC )
            {
                zenlebex.ExcutionTimeTracer.StartTracing();
                // The handler added here is removed in OnDestroy, or earlier through
                // UnRegisterErrorEventHandler.
                zenlebex.ExcutionTimeTracer.RegisterErrorEventHandler(TracerError);
            }
        }

        void OnDestroy()
        {
            if ( ConfigManager.IsUseMGC )
            {
                UnRegisterErrorEventHandler();
            }
        }

        private void TracerError(zenlebex.ExcutionTimeTracer.TracerError error, string str)
        {
            Debug.LogError(string.Format("[ExcutionTimeTracer.Error] error : {0}, {1}", error.ToString(), str));
        }
    }
}
