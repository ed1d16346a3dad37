/*
 * Base MonoBehaviour for item detail panels. TurnOn and TurnOff switch a guarded open flag:
 * opening subscribes OnItemSelectedChanged to MainUIMediator's OnItemBtnSelected event, passes the
 * given item to it and activates the GameObject, while closing unsubscribes and deactivates.
 * Subclasses override OnItemSelectedChanged and the event hooks to react to new selections only
 * while the panel is open.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
    public class BaseItemInfo : MonoBehaviour
    {
        public ItemType Type;
        /// <summary>
        /// Only Career.Light and Career.Dark have entries, so a lookup for any other career finds
        /// none.
        /// </summary>
        protected static Dictionary<Career, string> _careerInfoIDMap = new Dictionary<Career, string>
                                                                         {
                                                                             {Career.Light, "139"},
                                                                             {Career.Dark, "140"},
                                                                         };
        /// <summary>
        /// Keys 1 and 0 map to two different string IDs; no other key has an entry.
        /// </summary>
        protected static Dictionary<int, string> _boundInfoMap = new Dictionary<int, string>
                                                                    {
                                                                        {1, "403"},
                                                                        {0, "404"},
                                                                    };

        /// <summary>
        /// Guards both methods so repeated TurnOn calls do not subscribe the handler twice and
        /// TurnOff unsubscribes only once.
        /// </summary>
        private bool _isTurnOn;
        /// <summary>
        /// 打开道具详情
        /// </summary>
        public virtual void TurnOn(ItemBase itemInfo)
        {
            if (!_isTurnOn)
            {
                _isTurnOn = true;
                OnSetupEvents();
                // The item is handed to the handler before the GameObject is activated.
                OnItemSelectedChanged(itemInfo);
                gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 关闭道具详情
        /// </summary>
        public virtual void TurnOff()
        {
            if (_isTurnOn)
            {
                _isTurnOn = false;
                OnRemoveEvents();
                gameObject.SetActive(false);
            }
        }

        protected virtual void OnItemSelectedChanged(ItemBase itemInfo)
        {

        }

        protected virtual void OnSetupEvents()
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemBtnSelected += OnItemSelectedChanged;
        }

        protected virtual void OnRemoveEvents()
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemBtnSelected -= OnItemSelectedChanged;
        }

        protected void SetStackableItemNum(UILabel stackLabel, ItemBase item)
        {
            if (stackLabel != null)
            {
            }
        }

        private void OnTransactionSystem(UILabel stackLabel, ItemBase item)
        {
        }
    }
}
