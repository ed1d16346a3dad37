/*
 * Loads the shared item-page prefab under this object on Start and turns it into a reforge source
 * list. The asynchronous load finishes in BegPageCallback. That callback attaches a
 * MaxUpSourceList set for decoration items on the max-up filter page, with single-click filtering,
 * and passes Root on to it. TurnOffList relies on that callback having run, since it uses the
 * attached list.
 */
using System.Collections.Generic;
using Zenlebex.Framework;
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;


namespace  OBDATEC
{
    public class MaxUpSourceSelect : MonoBehaviour
    {
        private const string _curPrefabLocal = "ResourcesAB/CommonUINew/BaseItemPage";

        public MaxUpRoot Root;
        

        
        private MaxUpSourceList _maxUpSourceList;
        
        
        
        
	    
		public void TurnOnList()
		{
			StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(gameObject, BegPageCallback, _curPrefabLocal, gameObject.name, true));
		}

        public void TurnOffList() 
        {
            // Clearing IsCloseRoot before asking the mediator to destroy the list keeps MaxUpRoot
            // alive when the list goes away.
            _maxUpSourceList.IsCloseRoot = false;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnBaseItemListDestroy();
        }

        void Start()
        {
            TurnOnList();
        }

        private void BegPageCallback(GameObject downloadedGameObject, List<object> paraObj)
        {
            if (downloadedGameObject != null)
            {
                _maxUpSourceList = downloadedGameObject.AddComponent<MaxUpSourceList>();
                _maxUpSourceList.ListFilterUIType = FilterUIType.MaxUpPage;
                _maxUpSourceList.ListType = ItemFilterType.Decoration;
                _maxUpSourceList.CurPageType= PageType.BegPage;
                _maxUpSourceList.CurFilterClickType = FilterClickType.Single;
				_maxUpSourceList.MaxUpRoot = Root;
                _maxUpSourceList.IsCloseRoot = true;
            }
            else
            {
                Debug.LogError("[MaxUpSourceSelect.BegPageCallback] downloadedGameObject is null. GameObject : " + gameObject.name);
            }
        }
    }
}
