/*
 * Keeps a lazily created singleton list of open UI records, each pairing a name with a callback.
 * Add keeps one record per name, moving a repeat to the end, and turns multi-touch off on the UI
 * camera. Remove drops a record by name and turns multi-touch back on only once the list is empty.
 * TurnOffAllOpenedUI, which also runs on reconnect, invokes every record's callback and then
 * clears the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace OBDATEC
{
    public class UIStateRecord
    {
        private System.Action _executeAction;

        private string _gameObjectName;

        public UIStateRecord(string name, System.Action callback)
        {
            _gameObjectName = name;

            _executeAction = callback;
        }

        public string RecordName
        {
            get { return _gameObjectName; }
        }
        /// <summary>
        /// Runs the callback once and then clears it, so any later TurnOff or Act call does
        /// nothing.
        /// </summary>
        public void TurnOff()
        {
            if (_executeAction == null)
            {
                return;
            }

            _executeAction();

            _gameObjectName = null;

            _executeAction = null;
        }
        /// <summary>
        /// Runs the callback without clearing it, so it can be repeated.
        /// </summary>
        public void Act()
        {
            if (_executeAction == null)
            {
                return;
            }

            _executeAction();
        }
    }

    public class UIStateRecorder : MonoBehaviour
    {

        /// <summary>
        /// Add ignores records with this name.
        /// </summary>
        private List<string> _passCase = new List<string>() { "Buy_Diamond(Clone)" };

        private List<UIStateRecord> _curStateList;

        private bool _isTurnOffAllUI;

        private static UIStateRecorder _instance;

        /// <summary>
        /// The first access creates a GameObject with this component and subscribes to the
        /// reconnect event through InitField.
        /// </summary>
        public static UIStateRecorder Instance
        {
            get
            {
                if (_instance == null)
                {
                    var ter = new GameObject(typeof(UIStateRecorder).ToString());

                    _instance = ter.AddComponent<UIStateRecorder>();

                    _instance.InitField();
                }
                return _instance;
            }
        }

        private bool IsTurnOffAllUI
        {
            get { return _isTurnOffAllUI; }
            set { _isTurnOffAllUI = value; }
        }

        public void Add(UIStateRecord record)
        {
            if (_passCase.Contains(record.RecordName))
            {
                return;
            }
            var stateList = _curStateList;

            for (int i = 0; i < stateList.Count; i++)
            {
                var itemRecord = stateList[i];

                // A repeated name replaces the old record, which keeps one entry per name and
                // moves it to the end.
                if (itemRecord.RecordName == record.RecordName)
                {
                    stateList.RemoveAt(i);
                    break;
                }
            }
            stateList.Add(record);

            SetMultiTouchActive(false);
        }

        public void Remove(string name)
        {

            // Skipped during TurnOffAllOpenedUI, so a record's callback that calls Remove cannot
            // shift the list being looped over.
            if (IsTurnOffAllUI)
            {
                return;
            }

            var stateList = _curStateList;

            for (var i = 0; i < stateList.Count; i++)
            {
                if (stateList[i].RecordName == name)
                {
                    stateList.RemoveAt(i);
                    // Only the first match is removed, and multi-touch returns only when no
                    // records are left.
                    SetMultiTouchActive(true);
                    break;
                }
            }
        }

        public void TurnOffAllOpenedUI()
        {
            IsTurnOffAllUI = true;
            var stateList = _curStateList;
            for (int i = 0; i < stateList.Count; i++)
            {
                stateList[i].TurnOff();
            }
            stateList.Clear();
            IsTurnOffAllUI = false;

            SetMultiTouchActive(true);
        }

        private void InitField()
        {
            if (_curStateList == null)
            {
                _curStateList = new List<UIStateRecord>();
            }

            LoginController.Instance.OnReconnectedEvent += TurnOffAllOpenedUI;
        }

        private void SetMultiTouchActive(bool value)
        {
            var cameraObj = UICamera.eventHandler;

            if (cameraObj == null)
            {
                Debug.LogError("[UIStateRecorder.SetMultiTouchActive] Can not find any uicamera");
                return;
            }
            var stateList = _curStateList;
            //If it set true..check the current state..
            // getover the state count is more than 0
            if (value)
            {
                // While any record is still open, multi-touch stays off.
                if (stateList.Count > 0)
                {
                    return;
                }
                cameraObj.allowMultiTouch = true;
            }
            else
            {
                cameraObj.allowMultiTouch = false;
            }
        }
        void OnDestroy()
        {
            _curStateList.Clear();
            _curStateList = null;

            // Unsubscribes from the event that InitField subscribed to.
            LoginController.Instance.OnReconnectedEvent -= TurnOffAllOpenedUI;
        }
    }
}
