/*
 * Sends analytics events through MetapsAnalyticsScript, and every call does nothing unless
 * ConfigManager.IsUseMetaps is set. Purchases go out with the JPY currency code, spends carry the
 * category's enum name, and on Start each inspector-listed name is tracked once as an action.
 * Instance is null until an instance runs Awake, and the last one to awake wins.
 */
using UnityEngine;
using System;

namespace OBDATEC
{
    public class MetapsController : MonoBehaviour
    {
        public enum SpendCategory
        {
            Service,
            Item
        }

        [SerializeField]
        private String[] _metapsNameList;

        private static MetapsController _instance;
        private bool _isSet = false;

        public static MetapsController Instance
        {
            get { return _instance; }
        }

        public void AddTrackPurchase(string id, double price)
        {
            if ( ConfigManager.IsUseMetaps )
            {
                MetapsAnalyticsScript.TrackPurchase(id, price, "JPY");
            }
        }

        public void AddTrackSpend(SpendCategory category, string name, int value)
        {
            if ( ConfigManager.IsUseMetaps)
            {
                // The category becomes its enum name, so the event category is either "Service" or
                // "Item".
                MetapsAnalyticsScript.TrackSpend(category.ToString(), name, value);
            }
        }

        void Awake()
        {
            _instance = this;
        }


        // Use this for initialization
        void Start()
        {
            // _isSet is an instance field that starts false, so a new instance, such as one in a
            // freshly loaded scene, sends the whole list again.
            if ( _isSet == false && ConfigManager.IsUseMetaps )
            {
                for ( int i = 0 ; i < _metapsNameList.Length ; ++i )
                {
                    MetapsAnalyticsScript.TrackAction(_metapsNameList[i]);
                }

                _isSet = true; // Because, It have potential to infinity scene loading..
            }
        }
    }
}
