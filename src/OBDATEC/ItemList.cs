/*
 * Shows a popup of the items a gacha can give, with a list page and a detail page switched by a
 * button. Until the UI prefab is loaded, Instance returns a placeholder. Init on the placeholder
 * stores the info and starts an async load, and the load callback calls Init again on the loaded
 * component and then destroys the placeholder. On a loaded instance, Init fills the page
 * dictionaries, activates the popup, sets the texts, shows the list page and fills the list, in
 * that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace OBDATEC
{
	using UnityEngine;
	using Zenlebex.Framework;
	using OBDATEC.Common;
	using Debug = UnityEngine.Debug;
	
	public class ItemList : MonoBehaviour 
	{
		private enum PageType
		{
			List,
			Detail
		}

		/// <summary>
		/// Built from a gacha ID; it holds the IDs of the items to list.
		/// </summary>
		public class ItemListInfo
		{
			public int GachaID ;
			public string TitleText ;
			public string ButtonText ;
			public ArrayList ItemNameRareList = new ArrayList () ;
			
			public ItemListInfo(int gachaID)
			{
				GachaID = gachaID ;
				
				ArrayList tempItemArrayList = new ArrayList ();
				int tempProb = 0 ;
				foreach ( KeyValuePair<int,ItemUnit> n in OBDATEC.Common.BaseData<int,EggTable>.Data[GachaID].ItemList)
				{
					// Item probabilities are added up in table order, and the first item that
					// pushes the total above 10000 is dropped along with all later items. With
					// 6000, 3000 and 2000, the first two are kept (9000) and the third is cut
					// (11000). A total of exactly 10000 is still kept.
					tempProb = tempProb + n.Value.Prob[0] ;
					if (tempProb > 10000)
					{
						break ;
					}
					tempItemArrayList.Add(n.Value.ID) ;
				}
				ItemNameRareList = tempItemArrayList ;
			}
		}
		
		/// <summary>
		/// This is the placeholder returned by Instance and destroyed once the real prefab has
		/// loaded.
		/// </summary>
		private static ItemList _dummyInstance ;
		private static ItemList _instance = null;
		
		private ItemListInfo _itemInfo ;
		
		[SerializeField] private InfiniteListPopulator _itemPopulator;
		[SerializeField] private UILabel _titleText ;
		[SerializeField] private UILabel _buttonText ;
		[SerializeField] private UILabel _changePageButtonLabel ;
		[SerializeField] private string _listPageText ;
		[SerializeField] private string _detailPageText ;
		[SerializeField] private UILabel _detailLabel ;
		[SerializeField] private GameObject _detailPage ;
		[SerializeField] private GameObject _listPage ;
		
		private PageType _currentPageType;
		private Dictionary<PageType,GameObject> _pageTypeGameObjectDic = new Dictionary<PageType, GameObject>() ;
		private Dictionary<PageType,string> _pageTypeLabelTexttDic = new Dictionary<PageType, string>() ;
		
		/// <summary>
		/// While no loaded instance exists, every read gets the one placeholder object, made on first
		/// need and kept in _dummyInstance, which the load callback destroys.
		/// </summary>
		public static ItemList Instance
		{
			get
			{
				if (_instance == null)
				{
					if (_dummyInstance == null)
						_dummyInstance = new GameObject("ItemList_dummyInstance").AddComponent<ItemList>();
					
					return _dummyInstance;
				}
				return _instance;
			}
		}
		
		public void Init(ItemListInfo info)
		{
			_itemInfo = info;

			if (ItemList._instance == null) 	// Load From Resource
			{
				StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(gameObject, new ResourceManager.GameObjectCallback(InitItemListCallback),
				                                                       "ResourcesAB/CommonUINew/ItemList", "UI Root"));
			} 
			else 	// ItemList Object already instantiated
			{
				// DataSetUp must run before SetPage, because SetPage indexes the label dictionary
				// by the current page. On empty dictionaries that lookup throws
				// KeyNotFoundException.
				DataSetUp();
				UIUtility.ObjectSetActive(gameObject, true) ;
				TextSetUp();
				SetPage();
				ListSetUp();
			}
		}

		public void ClickCloseButton ()
		{
			UIUtility.ObjectSetActive(gameObject, false) ;
		}
		
		/// <summary>
		/// Flips between the two pages, then refreshes which page object is active and the button's
		/// label.
		/// </summary>
		public void ClickChangePageButton ()
		{
			switch (_currentPageType)
			{
			case PageType.List :
				_currentPageType = PageType.Detail ;
				break ;
				
			case PageType.Detail :
				_currentPageType = PageType.List ;
				break ;
			}
			SetPage() ;
		}

		void TextSetUp()
		{
			// A null title or button text leaves the prefab's own label text in place.
			if (_itemInfo.TitleText != null)
			{
				_titleText.text = _itemInfo.TitleText ;
			}
			
			if (_itemInfo.ButtonText != null)
			{
				_buttonText.text = _itemInfo.ButtonText ;
			}

			// The detail text is localized from "S" followed by the gacha ID.
			UIUtility.SetLabelText(_detailLabel , Localization.Get("S"+_itemInfo.GachaID)) ;
		}
		
		void ListSetUp()
		{
			_itemPopulator.InitTableView(_itemInfo.ItemNameRareList);
		}
		
		void DataSetUp()
		{
			_currentPageType = PageType.List ;
			// The dictionaries are cleared before Add on every Init, because Dictionary.Add throws
			// on a duplicate key when the same instance is opened again.
			_pageTypeGameObjectDic.Clear() ;
			_pageTypeGameObjectDic.Add (PageType.List,_listPage) ;
			_pageTypeGameObjectDic.Add (PageType.Detail,_detailPage) ;
			
			_pageTypeLabelTexttDic.Clear() ;
			_pageTypeLabelTexttDic.Add (PageType.List,_listPageText) ;
			_pageTypeLabelTexttDic.Add (PageType.Detail,_detailPageText) ;
		}

		private void InitItemListCallback(GameObject downloadedGameObject, List<object> paraObj)
		{
			if (downloadedGameObject != null)
			{
				// This runs on the placeholder, which passes its stored info to the loaded
				// component. That component takes the already-loaded branch of Init.
				_instance = downloadedGameObject.GetComponent<ItemList>();
				_instance.Init(_itemInfo);

				Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(_dummyInstance.gameObject);
				return ;
			}
			else
			{
				// On failure the placeholder stays and _instance stays null, so the next Init
				// tries the load again.
				Debug.LogError("[ItemList.InitItemListCallback] downloadedGameObject is null.");
			}
		}
		
		/// <summary>
		/// Activates the object for the current page, deactivates every other page, and sets the
		/// button label to the localized text for the current page.
		/// </summary>
		void SetPage()
		{
			foreach (var elem in _pageTypeGameObjectDic)
			{
				if (elem.Key == _currentPageType)
				{
					UIUtility.ObjectSetActive(elem.Value, true) ;
				}
				else
				{
					UIUtility.ObjectSetActive(elem.Value, false) ;
				}
			}
			UIUtility.SetLabelText(_changePageButtonLabel, Localization.Get(_pageTypeLabelTexttDic[_currentPageType])) ;
		}
	}
}
