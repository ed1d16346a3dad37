using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace OBDATEC
{
    /// <summary>
    /// One part download of an avatar: when the part arrives it is handed on with the slot it
    /// belongs to.
    /// </summary>
    public class CombineInstance
    {
        private int _index;
        private Action<int, GameObject> _callback;

        public void SetCallback(int index, Action<int, GameObject> callback)
        {
            _index = index;
            _callback = callback;
        }

        /// <summary>
        /// The download's callback (UIPrefabManager.UnityObjectCallback).
        /// </summary>
        public void CombineCallback(Object downloadedObj, List<object> paraObj)
        {
            if (_callback != null)
                _callback(_index, downloadedObj as GameObject);
        }
    }
}
