/*
 * Fills a shop panel for one MallTableList gacha entry, with one-round and ten-round purchase
 * buttons. ButtomSetUp stores the entry, then runs ButtomSpriteSetUp, which picks the currency
 * icon and the substitute flag. Next it runs ButtomTextSetUp, which reads that flag for prices,
 * and BannerSetUp. Finally it picks a layout from SkillTen, with discount badges and, for the
 * single button, the remaining purchase count. Each purchase button checks free bag slots for its
 * round count, stores the entry in KakinUtility.KakinData and then calls
 * KakinUtility.DoubleButtonSetUp. The banner prefab loads asynchronously, and its callback turns
 * the entry's Banner string into the slider's only banner group.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
	/// <summary>
	/// 大廳上的右面廣式
	/// </summary>
	public class UIGachaPay : MonoBehaviour
	{
		/// <summary>
		/// 一抽購買的道具數量
		/// </summary>
		private const Int32 _oneRoundCount = 1;

		/// <summary>
		/// 十抽購買的道具數量
		/// </summary>
		private const Int32 _tenRoundCount = 10;

		/// <summary>
		/// 顯示禮包資訊的字串
		/// </summary>
		private const string _kakunin = "666";

		/// <summary>
		/// 替代道具的幣別代碼
		/// </summary>
		private const Int32 _itemCurrencyType = 20;

		/// <summary>
		/// 購買按鈕(單抽)
		/// </summary>
		public GameObject OneRoundBtn;

		/// <summary>
		/// 幣別ICON(單抽)
		/// </summary>
		public UISprite OneRoundSprite;

		/// <summary>
		/// 金額(單抽)
		/// </summary>
		public UILabel OneRoundLabel;

		/// <summary>
		/// 十抽購買按鈕
		/// </summary>
		public GameObject TenRoundBtn;

		/// <summary>
		/// 幣別ICON(十抽)
		/// </summary>
		public UISprite TenRoundSprite;

		/// <summary>
		/// 金額(十抽)
		/// </summary>
		public UILabel TenRoundLabel;

		/// <summary>
		/// 內容物按鈕
		/// </summary>
		public GameObject ContentBtn;

		/// <summary>
		/// 道具標題
		/// </summary>
		public UILabel TitleLabel;

		/// <summary>
		/// 道具說明
		/// </summary>
		public UILabel InfoLabel;

		/// <summary>
		/// 活動圖片(免費)
		/// </summary>
		public UITexture CampainBanner;


		/// <summary>
		/// 父物件
		/// </summary>
		public UIObjKakinRight Owner;

		/// <summary>
		/// 兩個按鈕Group
		/// </summary>
		public GameObject TwoButtonGroup;

		/// <summary>
		/// 單抽折扣Group
		/// </summary>
		public GameObject OneRoundSaleGroup;
		
		/// <summary>
		/// 單抽折扣Label
		/// </summary>
		public UILabel OneRoundSaleLabel;

		/// <summary>
		/// 十抽折扣Group
		/// </summary>
		public GameObject TenRoundSaleGroup;

		/// <summary>
		/// 十抽折扣Label
		/// </summary>
		public UILabel TenRoundSaleLabel;

		/// <summary>
		/// 一個按鈕Group
		/// </summary>
		public GameObject OneButtonGroup;

		/// <summary>
		/// 大顆按鈕折扣Group
		/// </summary>
		public GameObject BigButtonSaleGroup;

		/// <summary>
		/// 大顆按鈕折扣Label
		/// </summary>
		public UILabel BigButtonSaleLabel;

		/// <summary>
		/// 大顆按鈕限購Group
		/// </summary>
		public GameObject BigButtonRemainGroup;

		/// <summary>
		/// 大顆按鈕限購Label
		/// </summary>
		public UILabel BigButtonRemainLabel;

		/// <summary>
		/// 大顆按鈕花費Label
		/// </summary>
		public UILabel BigButtonPriceLabel;

		/// <summary>
		/// 金流資料
		/// </summary>
		private MallTableList _kakinData;

		/// <summary>
		/// IconSpriteName
		/// </summary>
		private string _spriteName;

		/// <summary>
		/// 是否為替代道具
		/// </summary>
		private bool _isSubstituteItem = false;

		/// <summary>
		/// Banner貼圖緩存(因為大廳重新整理會造成UITexture貼圖消失,因此存起來)
		/// </summary>
		private Texture2D _bannerTexture;

		/// <summary>
		/// 廣告物件
		/// </summary>
		private GameObject _adobject;

		/// <summary>
		/// 目前金流抽蛋次數
		/// </summary>
		private Int32 _roundCount;

		/// <summary>
		/// 按鈕幣別
		/// </summary>
		enum CurrencyType
		{
			/// <summary>
			/// 免費
			/// </summary>
			Free = 0,

			/// <summary>
			/// 鑽石
			/// </summary>
			Diamond = 1,

			/// <summary>
			/// 金幣
			/// </summary>
			CoinPoint = 2,

			/// <summary>
			/// 替代道具
			/// </summary>
			Active = 3
		}

		/// <summary>
		/// 按鈕商店頁面
		/// </summary>
		enum KakinPageType
		{
			/// <summary>
			/// 無
			/// </summary>
			None = 0,

			/// <summary>
			/// 召喚
			/// </summary>
			Gacha = 1,

			/// <summary>
			/// 道具
			/// </summary>
			Item = 2
		}

		/// <summary>
		/// 單抽(免費)購買按鈕
		/// </summary>
		public void OnOneRoundClick()
		{
			//防呆,玩家背包道具數量不能大於最大道具數量
			if (BasePlayerInfoMediator<ContainerMediator>.Instance.BaggageNum - BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemCount("BackPack") < _oneRoundCount)
			{
				// At least one free bag slot (BaggageNum minus the BackPack count) is needed;
				// otherwise system message 552 is sent and no confirmation opens.
				MessageManager.Instance.SendMessage((OBDATEC.Common.SystemMessageType)552);
				return;
			}

			//全域資料最新savepoint
			KakinUtility.KakinData = _kakinData;

			//開啟單抽提示訊息
			KakinUtility.DoubleButtonSetUp(this, _oneRoundCount);
		}

		/// <summary>
		/// 十抽購買按鈕
		/// </summary>
		public void OnOTenRoundClick()
		{
			//防呆,玩家背包道具數量不能大於最大道具數量
			if (BasePlayerInfoMediator<ContainerMediator>.Instance.BaggageNum - BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemCount("BackPack") < _tenRoundCount)
			{
				// The ten-round check needs ten free slots, so a player with 9 free slots can
				// still draw once but cannot draw ten.
				MessageManager.Instance.SendMessage((OBDATEC.Common.SystemMessageType)552);
				return;
			}

			//全域資料最新savepoint
			KakinUtility.KakinData = _kakinData;

			//開啟十抽提示訊息
			KakinUtility.DoubleButtonSetUp(this, _tenRoundCount);
		}

		/// <summary>
		/// 開啟道具機率清單
		/// </summary>
		public void OnShowContentList()
		{
            // The entry ID is stored in MainUIMediator's StrengNeedMoney before ItemList is
            // initialized with the same ID.
            BasePlayerInfoMediator<MainUIMediator>.Instance.StrengNeedMoney = _kakinData.ID;
            ItemList.ItemListInfo info = new ItemList.ItemListInfo(_kakinData.ID);
            ItemList.Instance.Init(info);
		}

		/// <summary>
		/// 抽蛋機UI
		/// </summary>
		/// <param name="kakinMachineData">金流資料</param>
		/// <param name="bannerTexture">緩存Banner貼圖</param>
		public void ButtomSetUp(MallTableList kakinMachineData, Texture2D bannerTexture = null)
		{
			//將物件設置為啟動
			this.gameObject.SetActive(true);

			//將傳入資訊設置給區域變數
			_bannerTexture = bannerTexture;

			//將傳入的金流資訊設置給區域變數
			_kakinData = kakinMachineData;

			//底部圖片設定
			ButtomSpriteSetUp();

			//底部文字設定
			ButtomTextSetUp();

			//banner設置
			BannerSetUp();

			//若有十抽設定
			if (_kakinData.SkillTen == 0)
			{
				// A SkillTen of 0 selects the single large-button layout; any other value shows
				// the one-round and ten-round pair.
				UIUtility.ObjectSetActive(OneButtonGroup, true);
				UIUtility.ObjectSetActive(TwoButtonGroup, false);

				//若有折扣存在,則將折扣設為啟動
				if (_kakinData.CurrencyValueSales > 0 && _kakinData.CurrencyValueSales < _kakinData.CurrencyValue)
				{
					// Only the big button's badge is shown. The pair's badges are switched off in
					// case an earlier entry used the two-button layout.
					UIUtility.ObjectSetActive(BigButtonSaleGroup, true);
					UIUtility.ObjectSetActive(OneRoundSaleGroup, false);
					UIUtility.ObjectSetActive(TenRoundSaleGroup, false);

					// Example: a sale of 70 against 90 gives 0.7777778, times 100 is 77.77778, and
					// 100 minus that is about 22.22.
					float discount = (float)_kakinData.CurrencyValueSales / (float)_kakinData.CurrencyValue;
					discount = discount * 100;
					discount = 100 - discount;

					// discount uses the default float format here, so it can print several decimal
					// places, while the two-button branch uses "0.00".
					UIUtility.SetLabelText(BigButtonSaleLabel, discount.ToString() + "% OFF");
				}
				else
				{
					UIUtility.ObjectSetActive(BigButtonSaleGroup, false);
				}

				//金額文字設置
				Int32 buyValue = 0;

				//若折扣不為零
				if (_kakinData.CurrencyValueSales > 0)
				{
					// Same price rule as ButtomTextSetUp: a positive sale price is used even when
					// it is not below CurrencyValue.
					buyValue = _kakinData.CurrencyValueSales;
				}
				else
				{
					buyValue = _kakinData.CurrencyValue;
				}

				//設置金額
				UIUtility.SetLabelText(BigButtonPriceLabel, buyValue);


				#region 購買次數
				Int32 remainCount = 0;
				// Remaining is LimitTime minus BuyCount for this ID. For example, a limit of 3
				// with 3 bought gives 0, which hides the limit group below.
				remainCount = _kakinData.LimitTime - BasePlayerInfoMediator<KakinMediator>.Instance.GachaRecordData[_kakinData.ID].BuyCount;

				if (remainCount > 0)
				{
					// The text is localized string 823 followed by localized format 650, filled in
					// with the remaining count.
					UIUtility.SetLabelText(BigButtonRemainLabel, Localization.Get("823") + string.Format(Localization.Get("650"), remainCount));
					UIUtility.ObjectSetActive(BigButtonRemainGroup, true);
				}
				else
				{
					UIUtility.ObjectSetActive(BigButtonRemainGroup, false);
				}

				#endregion



			}
			else
			{
				// Two-button layout. The remaining-count label is set only in the single-button
				// branch above.
				UIUtility.ObjectSetActive(OneButtonGroup, false);
				UIUtility.ObjectSetActive(TwoButtonGroup, true);


				//若有折扣存在,則將折扣設為啟動
				if (_kakinData.CurrencyValueSales > 0 && _kakinData.CurrencyValueSales < _kakinData.CurrencyValue)
				{
					UIUtility.ObjectSetActive(BigButtonSaleGroup, false);
					UIUtility.ObjectSetActive(OneRoundSaleGroup, true);
					UIUtility.ObjectSetActive(TenRoundSaleGroup, true);

					float discount = (float)_kakinData.CurrencyValueSales / (float)_kakinData.CurrencyValue;
					discount = discount * 100;
					discount = 100 - discount;

					// Both buttons show the same percentage, because the ten-round price is the
					// one-round price times ten.
					UIUtility.SetLabelText(OneRoundSaleLabel, discount.ToString("0.00") + "% OFF");
					UIUtility.SetLabelText(TenRoundSaleLabel, discount.ToString("0.00") + "% OFF");
				}
				else
				{
					UIUtility.ObjectSetActive(OneRoundSaleGroup, false);
					UIUtility.ObjectSetActive(TenRoundSaleGroup, false);
				}
			}
		}

		/// <summary>
		/// 底部按鈕ICON設定
		/// </summary>
		private void ButtomSpriteSetUp()
		{
			//若金額類型為鑽石
			if ((Int32)_kakinData.CurrencyType == (Int32)CurrencyType.Diamond)
			{
				//設置ICON顯示
				TenRoundBtn.SetActive(true);

				//設置按鈕貼圖名稱為UIicon_02
				UIAtlasLoader.LoadAtlas("UIicon_02", OneRoundSprite, this);
				// Both sprites load from the same atlas, and both later receive the same
				// _spriteName.
				UIAtlasLoader.LoadAtlas("UIicon_02", TenRoundSprite, this);

				//設定道具綁定圖片名稱
				_spriteName = "iconUI_mallcoin";

				// Each branch sets the flag itself because the component can be set up again with
				// another entry, and it must not keep the last entry's value.
				_isSubstituteItem = false;
			}
			//若金額類型為金幣
			else if ((Int32)_kakinData.CurrencyType == (Int32)CurrencyType.CoinPoint)
			{
				//設置ICON顯示
				TenRoundBtn.SetActive(true);

				//設置按鈕貼圖名稱為UIicon_02
				UIAtlasLoader.LoadAtlas("UIicon_02", OneRoundSprite, this);
				UIAtlasLoader.LoadAtlas("UIicon_02", TenRoundSprite, this);

				//設定道具綁定圖片名稱
				_spriteName = "iconUI_coin";

				_isSubstituteItem = false;
			}
			//若金額類型為替代道具
			else if ((Int32)_kakinData.CurrencyType == _itemCurrencyType)
			{
				//設置ICON顯示
				TenRoundBtn.SetActive(true);

				//根據替代道具種類讀取不同貼圖
				UIAtlasLoader.LoadAtlas((Int32)_kakinData.CurrencyType, OneRoundSprite, this);
				// Currency code 20 leaves the flag false.
				UIAtlasLoader.LoadAtlas((Int32)_kakinData.CurrencyType, TenRoundSprite, this);

				//設定道具綁定圖片名稱
				_spriteName = BaseData<string, Icontable>.Data[((Int32)_kakinData.CurrencyType).ToString()].IconID;

				//給予替代道具旗標
				_isSubstituteItem = false;
			}
			//否則以替代道具購買
			else
			{
				//設置ICON顯示
				TenRoundBtn.SetActive(false);

				//根據替代道具種類讀取不同貼圖
				_spriteName = ("N" + BaseData<string, Icontable>.Data[_kakinData.SubstituteItem.ToString()].IconID);

				//給予替代道具旗標
				_isSubstituteItem = true;
			}

			//設置按鈕貼圖名稱
			OneRoundSprite.spriteName = _spriteName;

			//設置按鈕貼圖名稱
			TenRoundSprite.spriteName = _spriteName;
		}

		/// <summary>
		/// 底部文字設置
		/// </summary>
		private void ButtomTextSetUp()
		{
			//金額ICON文字
			Int32 oneRoundValue = 0;
			Int32 tenRoundValue = 0;

			//若折扣不為零
			if (_kakinData.CurrencyValueSales > 0)
			{
				oneRoundValue = _kakinData.CurrencyValueSales;
				// The ten-round price is ten times the unit price, so a sale price of 30 shows 30
				// and 300.
				tenRoundValue = _kakinData.CurrencyValueSales * _tenRoundCount;
			}
			else
			{
				oneRoundValue = _kakinData.CurrencyValue;
				tenRoundValue = _kakinData.CurrencyValue * _tenRoundCount;
			}

			//若為替代道具
			if (_isSubstituteItem)
			{
				// Only the one-round label uses SubstituteCount; the ten-round label keeps the
				// currency total. ButtomSpriteSetUp hides TenRoundBtn whenever this flag is set.
				oneRoundValue = _kakinData.SubstituteCount;
			}

			//金額文字設置
			UIUtility.SetLabelText(OneRoundLabel, oneRoundValue);

			//金額文字設置
			UIUtility.SetLabelText(TenRoundLabel, tenRoundValue);

			//道具詳細資訊設置
			InfoLabel.text = Localization.Get(_kakinData.DescriptionRuleID);

			//道具標題設置
			TitleLabel.text = Localization.Get(_kakinData.GoodsNameID);
		}

		/// <summary>
		/// Banner設置
		/// </summary>
		private void BannerSetUp()
		{
			//有抓到之前此類型的kakinedata,則delete之前的物件
			if (_adobject != null)
			{
				// Removes the banner made for a previous entry, so calling ButtomSetUp again does
				// not add a second ad under the AD child.
				Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(_adobject);
			}

			//參數設定
			List<object> paramList = new List<object>();

			//實例化Banner物件
			StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(this.gameObject, GetBannerCallback, paramList, "ResourcesAB/CommonUINew/KakinpageFreeAD",
								this.transform.Find("AD").gameObject, true));
		}

		/// <summary>
		/// 取得banner貼圖的callback
		/// </summary>
		/// <param name="downloadedGameObject"></param>
		/// <param name="paraObj"></param>
		private void GetBannerCallback(GameObject downloadedGameObject, List<object> paraObj)
		{
			//若抓到空物件則提出警告
			if (downloadedGameObject == null)
			{
				// On a null download the method logs and returns; _adobject and the slider are
				// left unchanged.
				Debug.LogError("[UIObjMainAD.GetBannerCallback] downloadedGameObject is null. GameOblect : " + this.gameObject.name);
				return;
			}

			//將下載下來的物件設置給區域變數
			_adobject = downloadedGameObject;


			Int32 bannerGroup = 0;

			//獲得UISliderShow元件
			UISliderShow uiSlider = _adobject.GetComponent<UISliderShow>();

			//將banner圖片塞到list中
			try
			{
				// Int32.Parse throws for a null, non-numeric or out-of-range Banner string, and
				// each case lands in the catch below. A Banner of "7" yields group 7.
				bannerGroup = Int32.Parse(_kakinData.Banner);
				// Clearing first makes the parsed group the only one. A failed parse skips this,
				// leaving the earlier list in place.
				uiSlider.CurrentBannerGroupList.Clear();
				uiSlider.CurrentBannerGroupList.Add(bannerGroup);
			}
			//抓錯誤表示表格內容設定有誤
			catch
			{
				// A disabled Behaviour receives no Update calls from Unity. The log names the
				// spreadsheet that holds the Banner column.
				uiSlider.enabled = false;
				Debug.LogError("[UIGachaPay.GetBannerCallback] please check 70000000_Shoppingmall.xls");
			}
		}
	}
}
