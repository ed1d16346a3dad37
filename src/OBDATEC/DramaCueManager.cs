using System;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.Common;

namespace OBDATEC
{
    /// <summary>
    /// The prompt cues (DramaCueData) shown over the screen. A cue plays from TurnOn until
    /// TurnOffImmediate, which ends every cue, runs their callbacks and then OnAllDramaCueFinished.
    /// </summary>
    public class DramaCueManager
    {
        private static DramaCueManager _instance;

        public static DramaCueManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DramaCueManager();
                }
                return _instance;
            }
        }

        private readonly List<Action> _playing = new List<Action>();

        public event Action OnAllDramaCueFinished;

        public bool IsPlaying
        {
            get { return _playing.Count > 0; }
        }

        /// <summary>
        /// Starts a cue; an ID missing from DramaCueData is logged and its callback runs at once.
        /// </summary>
        public void TurnOn(int cueID, Action onFinished, string[] styleArgs, string[] textArgs)
        {
            if (!BaseData<int, DramaCueData>.Data.ContainsKey(cueID))
            {
                Debug.LogError("[DramaCueManager.TurnOn] Invalid cueID in DramaCueData. cueID: " + cueID);
                if (onFinished != null)
                {
                    onFinished();
                }
                return;
            }
            _playing.Add(onFinished);
        }

        public void TurnOffImmediate()
        {
            if (_playing.Count == 0)
            {
                return;
            }
            List<Action> ended = new List<Action>(_playing);
            _playing.Clear();
            foreach (Action callback in ended)
            {
                if (callback != null)
                {
                    callback();
                }
            }
            if (OnAllDramaCueFinished != null)
            {
                OnAllDramaCueFinished();
            }
        }
    }
}
