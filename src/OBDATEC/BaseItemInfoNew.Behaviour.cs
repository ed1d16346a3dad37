/*
 * Base behaviour for the slide-out item info panels. Download instantiates the prefab that
 * GetUIName picks under "UI Root" and hands its BaseItemInfoNew component to a callback.
 * Subclasses override the TurnOn overloads to fill their own labels and then call down here. Every
 * base TurnOn shows the object, loads the icon atlas, optionally plays the opening tween and binds
 * the button, while TurnOff hides the object at once or plays the tween in reverse. When PlayTween
 * is set, opening registers TurnOff with UIStateRecorder under the object's name and closing
 * removes that entry; each tween completion fires its one-shot event and clears onFinished.
 */
using Common;
using Zenlebex.Framework.Logging;
using System;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.Common;
using OBDATEC.ClientPlugin;
using OBDATEC.Protocol;

namespace OBDATEC
{
    /// <summary>
    /// 顯示的滑出UI的type種類
    /// </summary>
    public enum InfoUIType
    {
        /// <summary>
        /// GetUIName maps each value to one prefab name; Stackable is fixed at 0, and the others
        /// follow as 1 and 2.
        /// </summary>
        Stackable = 0,  // 可堆疊道具
        Accessory,      // 配件
        Avatar          // 時裝
    }

    /// <summary>
    /// 所有滑出的UI都需要繼承此類別
    /// </summary>
    public class BaseItemInfoNew : MonoBehaviour
    {
        #region Variable
        public InfoUIType       Type;
        public UILabel          ItemName;
        public UISprite         ItemIcon;
        public UISprite[]       ItemStars;
        /// <summary>
        /// Optional. When null, TurnOn and TurnOff only toggle the GameObject: there is no tween,
        /// no UIStateRecorder entry, and neither finished event is raised.
        /// </summary>
        public UIPlayTween      PlayTween;
        /// <summary>
        /// SetUpEventList binds this to OnClickButtonEvent; if it is left null, no click handler is
        /// set.
        /// </summary>
        public GameObject       ButtonObject;

        /// <summary>
        /// Enabled when the opening tween finishes and disabled when the closing one does. It is
        /// only driven from the tween callbacks, so it is left alone when PlayTween is null.
        /// </summary>
        [SerializeField]
        private UIAndroidReturnButtonAdder _androidReturnButtonAdder;

        /// <summary>
        /// One-shot: each is invoked once when its tween direction finishes and is then set to
        /// null, so listeners must subscribe again before every open or close.
        /// </summary>
        public event Action       OnTweenerForwardFinishedEvent;
        public event Action       OnTweenerReverseFinishedEvent;
        
        /// <summary>
        /// Subclasses read this in TurnOn to choose the type icon, so it needs to be set before
        /// TurnOn.
        /// </summary>
        protected FilterUIType    _currentFilterUIType;
        /// <summary>
        /// In the base, only the TurnOn(ItemBase) overload stores it; the other overloads keep the
        /// previous value, and OnDropItemClicked passes it on as it is.
        /// </summary>
        protected ItemBase        _selectItemInfo;
        #endregion

        #region Property
        /// <summary>
        /// 選擇道具資料
        /// </summary>
        protected ItemBase SelectItem
        {
            get { return _selectItemInfo; }
        }
        #endregion

        #region Static Method
        /// <summary>
        /// 債入UI, 並透過callback列表進行元件索引
        /// </summary>
        public static void Download(InfoUIType type, MonoBehaviour mono, Action<BaseItemInfoNew> callback)
        {
            // mono both runs the loading coroutine and supplies the GameObject handed to the
            // prefab loader, so nothing can start without it.
            if(mono == null)
            {
                CommonLogger.Error("[BaseItemInfoNew.Download] mono is null");
                return;
            }

            // Without a callback the loaded panel could not be handed back, so loading is skipped.
            if(callback == null)
            {
                CommonLogger.Error("[BaseItemInfoNew.Download] callback is null");
                return;
            }

            // Each run of this delegate invokes callback exactly once, passing null when the
            // instantiated object or its BaseItemInfoNew component is missing.
            ResourceManager.GameObjectCallback gameObjectCallback = delegate(GameObject downloadItem, List<object> listParams)
            {
                if(downloadItem == null)
                {
                    CommonLogger.Error("[BaseItemInfoNew.Download] downloadItem is null");
                    callback(null);
                    return;
                }

                BaseItemInfoNew baseItemInfo = downloadItem.GetComponent<BaseItemInfoNew>();
                if(baseItemInfo == null)
                {
                    CommonLogger.Error("[BaseItemInfoNew.Download] downloadItem [" + downloadItem.name + "] not contain [BaseItemInfoNew]");
                    callback(null);
                    return;
                }

                callback(baseItemInfo);
            };

            // Example: Accessory loads "ResourcesAB/CommonUINew/ItemInfo_accessory" and parents it
            // under the object at this path.
            string parentPath = "UI Root";
            string uiPath = "ResourcesAB/CommonUINew/" + GetUIName(type);
            mono.StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(mono.gameObject, gameObjectCallback, uiPath, parentPath, true));
        }
        #endregion

        #region Function
        /// <summary>
        /// 接收道具資訊來源, itemInfo不可為空(此方法適用於快捷欄, 點擊時直接再遊戲中更新info)
        /// 整個UI流程會直接使用itemInfo資訊, 不再重新抓取道具資訊 
        /// </summary>
        public virtual void TurnOn(ItemBase itemInfo)
        {
            // The item is stored before the panel opens, so forward-finished listeners and the
            // button handler can already read SelectItem.
            SetSelectItem(itemInfo);
            OnBaseItemInfoTurnOn(itemInfo.ItemID);
            SetUpEventList();
        }
        
        /// <summary>
        /// 接收道具資訊來源
        /// </summary>
        public virtual void TurnOn(int itemID, int count)
        {
            // count is not used in the base; subclasses display it themselves.
            OnBaseItemInfoTurnOn(itemID);
            SetUpEventList();
        }

        /// <summary>
        /// 接收道具資訊來源
        /// </summary>
        public virtual void TurnOn(int itemID, int count, string localString)
        {
            OnBaseItemInfoTurnOn(itemID);
            SetUpEventList();
        }

        
        /// <summary>
        /// 只適用於配件, 時裝使用
        /// setButton 是否要使用選取道具按鈕
        /// isSetUpDiff 是否要設置身上有無穿和時裝上下裝對比
        /// </summary>
        public virtual void TurnOn(ItemBase itemID, bool setButton, bool isSetUpDiff=true)
        {
            // setButton and isSetUpDiff are ignored here; only the item ID is used, to load the
            // icon.
            OnBaseItemInfoTurnOn(itemID.ItemID);
            SetUpEventList();
        }

        /// <summary>
        /// 關閉UI
        /// </summary>
        public virtual void TurnOff()
        {
            // Without a tween the object is hidden immediately and OnTweenerReverseFinishedEvent
            // is not raised.
            if(PlayTween == null)
            {
                gameObject.SetActive(false);
            }
            else
            {
                UIStateRecorder.Instance.Remove(gameObject.name);
                // The handler is added before Play(false) so it is in place when the tween ends;
                // the handler then clears onFinished itself.
                PlayTween.onFinished.Add(new EventDelegate(OnTweenerReverseFinished));
                PlayTween.Play(false);
            }
        }

        /// <summary>
        /// 更新道具方法(使用道具, 丟棄道具同用此方法)
        /// </summary>
        public virtual void OnInfoUpdate(BaseItemInfoData infoData)
        {
            
        }

        /// <summary>
        /// 紀錄目前要過濾道具的UI種類
        /// </summary>
        public void SetCurrentFilterUIType(FilterUIType type)
        {
            _currentFilterUIType = type;
        }

        /// <summary>
        /// 通用按鈕功能
        /// </summary>
        public void OnDropItemClicked()
        {
            ItemButtonUtility.OnDropItemClicked(_selectItemInfo, this, ClickedType.DropItem);
        }
        #endregion

        #region Virtual Function
        /// <summary>
        /// 設置按鈕, 此方法只要代表會開啟UI
        /// </summary>
        public virtual void SetUpEventList()
        {
            if(ButtonObject != null)
            {
                // Assigning onClick replaces any earlier handler, so repeated TurnOn calls do not
                // stack clicks.
                UIEventListener.Get(ButtonObject).onClick = OnClickButtonEvent;
            }
        }

        /// <summary>
        /// 通常在此方法會呼叫關閉UI, 但假如Server有後續動作需要取得item資訊時(ex. Item Set), 現實道具
        /// id, 道具icon等靜態資訊是使用_selectItemInfo, 不會取得到重複mapping的道具id
        /// </summary>
        protected virtual void OnClickButtonEvent(GameObject button)
        {
            TurnOff();
        }

        protected virtual void OnTweenerForwardFinished()
        {
            if(_androidReturnButtonAdder != null)
            {
                _androidReturnButtonAdder.OnEnable();
            }

            if(OnTweenerForwardFinishedEvent != null)
            {
                OnTweenerForwardFinishedEvent();
                OnTweenerForwardFinishedEvent = null;
            }

            // Clearing drops this handler so the next Play(false) does not run the forward logic
            // again; TurnOff and OnBaseItemInfoTurnOn each re-add the one they need.
            PlayTween.onFinished.Clear();
        }

        protected virtual void OnTweenerReverseFinished()
        {
            if(_androidReturnButtonAdder != null)
            {
                _androidReturnButtonAdder.OnDisable();
            }

            if(OnTweenerReverseFinishedEvent != null)
            {
                OnTweenerReverseFinishedEvent();
                OnTweenerReverseFinishedEvent = null;
            }

            PlayTween.onFinished.Clear();
        }
        #endregion

        #region Private Method
        private static string GetUIName(InfoUIType type)
        {
            switch(type)
            {
                case InfoUIType.Stackable:         return "ItemInfo";
                case InfoUIType.Accessory:         return "ItemInfo_accessory";
                case InfoUIType.Avatar:            return "ItemInfo_avatar";
            }

            // Any value outside the three cases falls through to here, which makes uiPath just the
            // folder "ResourcesAB/CommonUINew/".
            return string.Empty;
        }

        /// <summary>
        /// Both branches show the object and load the icon. With a tween, it also registers with
        /// UIStateRecorder and plays forward, and that tween's completion runs
        /// OnTweenerForwardFinished.
        /// </summary>
        private void OnBaseItemInfoTurnOn(int itemID)
        {
            if(PlayTween == null)
            {
                gameObject.SetActive(true);
                UIAtlasLoader.LoadAtlas(itemID, ItemIcon, this);
            }
            else
            {
                gameObject.SetActive(true);

                // Records the panel with TurnOff as its close action; TurnOff removes the entry by
                // the same object name.
                UIStateRecorder.Instance.Add(new UIStateRecord(gameObject.name, TurnOff));
                UIAtlasLoader.LoadAtlas(itemID, ItemIcon, this);

                PlayTween.onFinished.Add(new EventDelegate(OnTweenerForwardFinished));
                PlayTween.Play(true);
            }
        }

        private void SetSelectItem(ItemBase item)
        {
            _selectItemInfo = item;
        }
        #endregion
    }
}
