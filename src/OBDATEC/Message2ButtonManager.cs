/*
 * Provides a two-button confirmation dialog through the static Instance. Until the real dialog
 * prefab is loaded, Instance returns a placeholder component on a new GameObject. Calling Init on
 * the placeholder stores the message, type, callback and parameters in static fields and loads the
 * "DoubleButtonInfo" prefab. The load callback takes the prefab's component as _instance, runs
 * Init again on it with the stored values and destroys the placeholder. Once _instance exists,
 * Init shows the dialog directly, and OK or Cancel hides it and calls the callback with true or
 * false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Framework;

namespace OBDATEC
{
    public class Message2ButtonManager : MonoBehaviour
    {
        #region config

        public UILabel Message;
        public UILabel Type;

        /// <summary>
        /// The loaded dialog; once it is set, Instance returns it and Init shows it immediately.
        /// </summary>
        private static Message2ButtonManager _instance = null;
        private static Message2ButtonManager _dummyInstance = null;
        private static string _dummyMessage;
        private static string _dummyType;
        private static OnClickEvt _dummyEvt;
        private static object[] _dummyParam1;
        private OnClickEvt _evt;
        public static Message2ButtonManager Instance
        {
            get
            {
                // Each access made while _instance is still null creates another placeholder
                // GameObject and overwrites _dummyInstance with it.
                if (_instance != null) return _instance;

                GameObject downloadedGameObject = new GameObject("Message2ButtonManager_dummyInstance");
                _dummyInstance = downloadedGameObject.AddComponent<Message2ButtonManager>();
                return _dummyInstance;
            }
        }

        /// <summary>
        /// param is passed as the string.Format arguments for the localized message, so the message
        /// key should resolve to a format string with matching {n} slots.
        /// </summary>
        public void Init(string message, string type, OnClickEvt evt, params object[] param)
        {
            if (_instance == null)
            {
                _dummyMessage = message;
                _dummyType = type;
                _dummyEvt = evt;
                _dummyParam1 = param;
                StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(this.gameObject,
                    _initParam1Callback,
                  "ResourcesAB/CommonUINew/" + "DoubleButtonInfo", "UI Root"));
            
            }
            else
            {
                Message.text = string.Format(Localization.Get(message), param);
                _initPost(type, evt);
            }
        }

        public void OnClickOK()
        {
            TurnOff();
            if (_evt != null)
            {
              _evt(true);
            }
        }

        public void OnClickCancel()
        {
            TurnOff();
            if (_evt != null)
            {
                _evt(false);
            }
        }

        #endregion

        #region Method

        private void TurnOff()
        {
            gameObject.SetActive(false);
            UIStateRecorder.Instance.Remove(this.gameObject.name);
        }

        #endregion

        private void _initParam1Callback(GameObject downloadedGameObject, List<object> paraObj)
        {
            if (downloadedGameObject != null)
            {
                _instance = downloadedGameObject.GetComponent<Message2ButtonManager>();
                _instance.Init(_dummyMessage, _dummyType, _dummyEvt, _dummyParam1);
                Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(_dummyInstance.gameObject);
            }
        }
        private void _initParam2Callback(GameObject downloadedGameObject, List<object> paraObj)
        {
            if (downloadedGameObject != null)
            {
                _instance = downloadedGameObject.GetComponent<Message2ButtonManager>();
                _instance.Init(_dummyMessage, _dummyType, _dummyEvt, _dummyParam1);
                Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(_dummyInstance.gameObject);
            }
        }
        /// <summary>
        /// The UIStateRecorder entry calls OnClickCancel, so closing the dialog through the
        /// recorder reports false to the callback.
        /// </summary>
        private void _initPost(string type, OnClickEvt evt)
        {
            _evt = evt;

            Type.text = Localization.Get(type);

            gameObject.SetActive(true);
            transform.localPosition = new Vector3(0f, 0f, -400f);

            UIStateRecorder.Instance.Add(new UIStateRecord(this.gameObject.name,  OnClickCancel));
        }
    }
}
