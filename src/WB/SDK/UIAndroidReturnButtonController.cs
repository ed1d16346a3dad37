using System.Collections.Generic;
using OBDATEC;
using UnityEngine;

namespace WB.SDK
{
    /// <summary>
    /// The device's back (return) key. Buttons register a record under their object name while
    /// they are enabled; the key acts the one registered last.
    /// </summary>
    public class UIAndroidReturnButtonController : MonoBehaviour
    {
        private static UIAndroidReturnButtonController _instance;
        private static int _currentCount;

        private readonly List<UIStateRecord> _records = new List<UIStateRecord>();

        /// <summary>Made on first use on a GameObject of its own, kept across scene loads.</summary>
        public static UIAndroidReturnButtonController Instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject go = new GameObject(typeof(UIAndroidReturnButtonController).Name);
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<UIAndroidReturnButtonController>();
                }
                return _instance;
            }
        }

        /// <summary>A new number on every read, so that each button gets a name of its own.</summary>
        public static int CurrentCount
        {
            get { return _currentCount++; }
        }

        /// <summary>A record with the same name is replaced and becomes the last.</summary>
        public void Add(UIStateRecord record)
        {
            Remove(record.RecordName);
            _records.Add(record);
        }

        public void Remove(string name)
        {
            _records.RemoveAll(r => r.RecordName == name);
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape) && _records.Count > 0)
            {
                _records[_records.Count - 1].Act();
            }
        }
    }
}
