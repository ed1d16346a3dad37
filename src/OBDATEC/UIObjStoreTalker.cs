/*
 * Shows the store-front dialogue for the current store: the NPC name, dialogue text, store name
 * and NPC sprite. These are looked up by store ID in the Stores array set in the inspector. The
 * buy and sell buttons set the store mediator's current act first and then switch the manager to
 * the matching view. The cancel button closes the manager.
 */
using Zenlebex.Framework;
using System.Collections.Generic;
using UnityEngine;

namespace OBDATEC
{
    /// <summary>
    /// One inspector entry linking a store ID to its localization keys and its NPC sprite object.
    /// </summary>
    [System.Serializable]
    public class StoreInfo
    {
        public int StoreID;

        public string DialogueKey;

        public string NPCNameKey;

        public string StoreNameKey;

        public GameObject NPCSprite;
    }

    public class UIObjStoreTalker : UIObject
    {
        public UILabel StoreName;

        public UILabel NPCNameLabel;

        public UILabel DialogueContentLabel;

        public StoreInfo[] Stores;

        private Dictionary<int, StoreInfo> _storeMap;

        private StoreInfo _curInfo;

        /// <summary>
        /// Gets the store map.
        /// </summary>
        /// <value>The store map.</value>
        private Dictionary<int, StoreInfo> StoreMap
        {
            get
            {
                // The map is built on first access. Every NPC sprite is hidden here, so only the
                // one chosen in OnTurnOn becomes visible. A duplicate StoreID makes Dictionary.Add
                // throw.
                if (_storeMap == null)
                {
                    _storeMap = new Dictionary<int, StoreInfo>();
                    for (int i = 0; i < this.Stores.Length; i++)
                    {
                        this.Stores[i].NPCSprite.SetActive(false);
                        _storeMap.Add(this.Stores[i].StoreID, this.Stores[i]);
                    }
                }

                return _storeMap;
            }
        }

        public void OnBuyBtnClicked()
        {
            // The act is set before Change, so views that read CurrentAct on turn-on, such as the
            // top info bar, see the new value.
            BasePlayerInfoMediator<StoreMediator>.Instance.CurrentAct = StoreAct.Buy;
            this.Manager.Change("Buy");
        }

        public void OnSellBtnClicked()
        {
            BasePlayerInfoMediator<StoreMediator>.Instance.CurrentAct = StoreAct.Sell;
            this.Manager.Change("Sell");
        }

        public void OnCancelBtnClicked()
        {
            if(Manager != null)
            {
                Manager.Close();
            }
        }

        protected override void OnTurnOn()
        {
            // For a store ID that is not in the map, the labels and sprite keep what they last
            // showed.
            if (this.StoreMap.ContainsKey(BasePlayerInfoMediator<StoreMediator>.Instance.CurrentStore))
            {
                // Hides the previous store's NPC before showing the new one, so at most one sprite
                // is active.
                if (_curInfo != null) _curInfo.NPCSprite.SetActive(false);
                _curInfo = this.StoreMap[BasePlayerInfoMediator<StoreMediator>.Instance.CurrentStore];
                this.DialogueContentLabel.text = Localization.Get(_curInfo.DialogueKey);
                this.NPCNameLabel.text = Localization.Get(_curInfo.NPCNameKey);
                this.StoreName.text = Localization.Get(_curInfo.StoreNameKey);
                _curInfo.NPCSprite.SetActive(true);
            }

            base.OnTurnOn();
        }
    }
}
