using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.ClientPlugin;
using OBDATEC.Extension;

namespace OBDATEC
{
    /// <summary>
    /// 更新物品UI資訊的基底，子類別需實作的部分如下：
    ///     <para>1. TurnOn：開啟UI。依據不同的子類別參數可開啟不同種類的UI。 </para>
    ///     <para>2. TurnOff：關閉UI。 </para>
    ///     <para>3. Button的OnClicked：UI上每種按鍵的事件Method。 </para>
    ///     <para>4. OnInfoUpdate：UI收到傳給自己資料的Method。 </para>
    ///     <para>5. OnTweenerForwardFinished：當UI在TurnOn時，Tween效果結束的Method。</para>
    /// </summary>
    public abstract class BaseItemInfoNew : UIBase
    {
        #region Public Property
        #endregion

        #region Protected Property

        /// <summary>
        /// 通用
        /// </summary>
        public UILabel ItemName;
        /// <summary>
        /// 道具icon
        /// </summary>
        public UISprite ItemIcon;
        /// <summary>
        /// 道具星級
        /// </summary>
        public UISprite[] ItemStars;
        /// <summary>
        /// 道具剩餘數量資料放置
        /// </summary>
        public BackpackLabelAdapter ItemStackSprites;

        /// <summary>
        /// 道具暫時放置資訊
        /// 可能會被移除掉，依遊戲需求會不一樣(只有角色會有)
        /// </summary>
        protected ItemBase _selectItemInfo;

        /// <summary>
        /// 道具暫時放置位置
        /// 可能會被移除掉，依遊戲需求會不一樣
        /// </summary>
        protected OBDATEC.Common.FilterUIType _currentFilterUIType;

        /// <summary>
        /// 如果5個Stack的Sprites都掛上去按鈕是使用或是裝備用按鈕倒數5
        /// 如果1個Stack的Sprites都掛上去按鈕是使用或是裝備用按鈕   倒數1
        /// 如果0個Stack的Sprites都掛上去按鈕是使用或是裝備用按鈕都不會有倒數
        /// 
        /// Stack = 倒數
        /// </summary>
        public GameObject UseOrEquipButton;
        /// <summary>
        /// 合成用的道具會需要進行TurnOn
        /// </summary>
        public GameObject SynthesisOrCardButton;

        public UILabel UseOrEquipLabel;

        #region Special Button
        /// <summary>
        /// TestCase標示
        /// </summary>
        public UIButton TestCaseButtonObject;
        #endregion
        #endregion
        #region Private Property
        #endregion
        #region Public Method
        /// <summary>
        /// Every TurnOn overload is empty here. A subclass overrides the ones its screen uses, and
        /// calls to the others do nothing. TurnOn(item) with one argument binds to this overload,
        /// not the one with a defaulted filter, because C# prefers a candidate that needs no
        /// default arguments.
        /// </summary>
        public virtual void TurnOn(ItemBase item) { }
        public virtual void TurnOn(int itemID, int count) { }
        public virtual void TurnOn(int itemID, int count, string localString) { }
        public virtual void TurnOn(ItemBase item, bool setButton, bool isSetUpDiff = true) { }
        public virtual void TurnOn(ItemBase item, OBDATEC.Common.FilterUIType filterType = default(OBDATEC.Common.FilterUIType)) { }
        public virtual void TurnOn(ItemDataDisplay item) { }
        /// <summary>
        /// 關閉
        /// </summary>
        public virtual void TurnOff() { }
        /// <summary>
        /// Update通知裝備更新並且獲得更新UI的資料
        /// </summary>
        /// <param name="infoData"></param>
        public virtual void OnInfoUpdate(BaseItemInfoData infoData) { }
        /// <summary>
        /// 透過List批次更新資料
        /// </summary>
        /// <param name="itemInfoList"></param>
        public virtual void OnExchangePriceUpdate(List<ItemBase> itemInfoList) { }

        /// <summary>
        /// When system is finishing purchasing successfully
        /// </summary>
        /// <param name="iportItems"></param>
        public virtual void OnPurchaseExchangeInfoUpdate(List<IPoint.SinglePriceInfo> iportItems) { }
        #endregion
        #region Private Method
        #endregion
        #region Protected Method
        /// <summary>
        /// A subclass that calls base.OnTweenerForwardFinished reaches this empty body, not
        /// UIBase's version.
        /// </summary>
        protected override void OnTweenerForwardFinished()
        {
        }
        #endregion
        #region Special Private Method
        #endregion
    }
}
