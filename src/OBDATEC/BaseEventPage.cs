/*
 * Base class for event pages. TurnOn activates the object and refreshes it, and invoking
 * PageFinish ends the page through TurnOff.
 */
using System;
using Zenlebex.Framework;
using UnityEngine;

namespace OBDATEC
{
    public class BaseEventPage : MonoBehaviour
    {
        public UILabel EventTitle;
        public Action PageFinish = delegate { };

        public virtual void TurnOn()
        {
            gameObject.SetActive(true);
            _refreshInfo();
        }

        public virtual void TurnOff()
        {
            gameObject.SetActive(false);
        }

        public virtual void PageEnd()
        {
            TurnOff();
        }

        protected virtual void _refreshInfo()
        {
        }

        private void Awake()
        {
            PageFinish = delegate {  };
        }
        
        private void Start()
        {
            // Added in Start, after Awake has reset PageFinish, so every PageFinish call runs
            // PageEnd.
            PageFinish += PageEnd;
        }
    }
}
