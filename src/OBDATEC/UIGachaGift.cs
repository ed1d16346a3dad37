/*
 * Fills a lobby gift-pack panel for one MallTableList entry, with a single purchase button.
 * ButtomSetUp stores the entry, then runs the icon, text, banner and SpecialSetUp steps in that
 * order. The text step depends on the substitute flag that the icon step sets, and SpecialSetUp
 * shows the purchase limit and the discount badge. The purchase button works out how many bag
 * slots the pack needs, checks free space, stores the entry in KakinUtility.KakinData and then
 * calls KakinUtility.DoubleButtonSetUp. The banner prefab loads asynchronously, and its callback
 * turns the entry's Banner string into the slider's only banner group.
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
	/// 大廳上的右面廣式(禮包)
	/// </summary>
	public class UIGachaGift : MonoBehaviour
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
		/// 鑽石ICON名稱
		/// </summary>
		private const string _diamondSpriteName = "iconUI_mallcoin";

		/// <summary>
		/// 金幣ICON名稱
		/// </summary>
		private const string _coinSpriteName = "iconUI_coin";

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
		/// 道具購買次數
		/// </summary>
		public GameObject CountGroup;

		/// <summary>
		/// 購買次數
		/// </summary>
		public UILabel CountLabel;

		/// <summary>
		/// 折扣Group
		/// </summary>
		public GameObject SaleGroup;

		/// <summary>
		/// 折扣數字
		/// </summary>
		public UILabel SaleLabel;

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
		/// 按鈕幣別(禮包抽蛋的方式)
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
			CoinPoint = 2
		}

		/// <summary>
		/// 單抽(免費)購買按鈕
		/// </summary>
		public void OnOneRoundClick()
		{
			//一抽扣除電池數量
			Int32 batteryCount = _oneRoundCount;

			//若道具資料中有此道具
			if (BaseData<int, EggTable>.Data.ContainsKey(_kakinData.ID))
			{
				//若是免費抽或者有額外方式且裡面夾帶電池
				if (_kakinData.Page == (Int32)CurrencyType.CoinPoint)
				{
					// Only entries whose Page equals CoinPoint (2) sum the egg table items. Any
					// other page, or an ID missing from EggTable, keeps the required slot count at
					// 1.
					foreach (var item in BaseData<int, EggTable>.Data[_kakinData.ID].ItemList)
					{
						// The sum starts from the initial 1, so that 1 is also divided below. For
						// example, items with Prob[0] of 5000 and 15000 give 1 + 20000 = 20001,
						// and integer division makes that 2. A total up to 9999 yields 0, which
						// passes any bag check.
						batteryCount += item.Value.Prob[0];
					}

					//道具機率為萬分比,十抽就是10000 * 10,因此除以10000就是十抽的數量
					batteryCount = batteryCount / 10000;
				}
			}

			//防呆,玩家背包道具數量不能大於最大道具數量
			if (BasePlayerInfoMediator<ContainerMediator>.Instance.BaggageNum - BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemCount("BackPack") < batteryCount)
			{
				// Free slots are BaggageNum minus what BackPack holds. When they are fewer than
				// batteryCount, system message 552 is sent and no purchase dialog opens.
				MessageManager.Instance.SendMessage((OBDATEC.Common.SystemMessageType)552);
				return;
			}

			//全域資料最新savepoint
			KakinUtility.KakinData = _kakinData;

			//開啟單抽提示訊息
			KakinUtility.DoubleButtonSetUp(this, _oneRoundCount);
		}
		/// <summary>
		/// 開啟道具機率清單
		/// </summary>
		public void OnShowContentList()
		{
            // The entry ID is written to MainUIMediator's StrengNeedMoney before the item list is
            // built from that same ID.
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

			//banner設定
			BannerSetUp();

			//特殊設定
			SpecialSetUp();
		}


		/// <summary>
		/// 底部按鈕ICON設定
		/// </summary>
		private void ButtomSpriteSetUp()
		{
			//若金額類型為鑽石
			if ((Int32)_kakinData.CurrencyType == (Int32)CurrencyType.Diamond)
			{
				//設置按鈕貼圖名稱為UIicon_02
				UIAtlasLoader.LoadAtlas("UIicon_02", OneRoundSprite, this);

				//設定道具綁定圖片名稱
				_spriteName = _diamondSpriteName;
			}
			//若金額類型為金幣
			else if ((Int32)_kakinData.CurrencyType == (Int32)CurrencyType.CoinPoint)
			{
				//設置按鈕貼圖名稱為UIicon_02
				UIAtlasLoader.LoadAtlas("UIicon_02", OneRoundSprite, this);

				//設定道具綁定圖片名稱
				_spriteName = _coinSpriteName;
			}
			//若金額類型為替代道具
			else if ((Int32)_kakinData.CurrencyType == _itemCurrencyType)
			{
				//根據替代道具種類讀取不同貼圖
				UIAtlasLoader.LoadAtlas((Int32)_kakinData.CurrencyType, OneRoundSprite, this);

				//設定道具綁定圖片名稱
				_spriteName = BaseData<string, Icontable>.Data[((Int32)_kakinData.CurrencyType).ToString()].IconID;
			}

			//是否為替代道具
			_isSubstituteItem = _kakinData.CurrencyType == PlayerAccumulatePropBase.CoinType.DailyPoint;

			//禮包按鈕固定使用鑽石圖片名稱
			_spriteName = _diamondSpriteName;

			//設置按鈕貼圖名稱
			OneRoundSprite.spriteName = _spriteName;
		}

		/// <summary>
		/// 底部文字設置
		/// </summary>
		private void ButtomTextSetUp()
		{
			//金額ICON文字
			Int32 oneRoundValue = 0;

			//若折扣不為零
			if (_kakinData.CurrencyValueSales > 0)
			{
				// Any positive CurrencyValueSales is shown as the price, and zero or below falls
				// back to CurrencyValue. Unlike the badge in SpecialSetUp, this does not require
				// the sale price to be below CurrencyValue, so a sale price of 120 against a value
				// of 100 still shows 120.
				oneRoundValue = _kakinData.CurrencyValueSales;
			}
			else
			{
				oneRoundValue = _kakinData.CurrencyValue;
			}

			//若為替代道具
			if (_isSubstituteItem)
			{
				// _isSubstituteItem is set in ButtomSpriteSetUp, which ButtomSetUp runs just
				// before this method. Swapping that order would read the flag left by the previous
				// entry.
				oneRoundValue = _kakinData.SubstituteCount;
			}

			//金額文字設置
			OneRoundLabel.text = oneRoundValue.ToString();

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
				// On a null download the method logs and returns before touching _adobject or the
				// slider.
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
				// the bare catch below treats all of these alike. A Banner of "3" becomes group 3.
				bannerGroup = Int32.Parse(_kakinData.Banner);
				// Clearing first leaves exactly one group, the parsed one. A failed parse never
				// reaches this line, so the slider's earlier list stays as it was.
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

		/// <summary>
		/// Shows the remaining purchase count and the discount badge. It runs last in ButtomSetUp
		/// and reads only _kakinData and the player's gacha record for this ID.
		/// </summary>
		private void SpecialSetUp()
		{
			#region 購買次數
			Int32 remainCount = 0;
			// Remaining is LimitTime minus the BuyCount recorded for this ID. For example, a limit
			// of 5 with 2 bought gives 3.
			remainCount = _kakinData.LimitTime - BasePlayerInfoMediator<KakinMediator>.Instance.GachaRecordData[_kakinData.ID].BuyCount;

			// Zero or a negative result (limit 0, or purchases at or above the limit) hides the
			// count group instead of showing a non-positive number.
			if (remainCount > 0)
			{
				// The text is localized string 823 followed by localized format 650, filled in
				// with the count.
				UIUtility.SetLabelText(CountLabel, Localization.Get("823") + string.Format(Localization.Get("650"), remainCount));
				UIUtility.ObjectSetActive(CountGroup, true);
			}
			else
			{
				UIUtility.ObjectSetActive(CountGroup, false);
			}

			#endregion

			#region 折扣
			//若折扣不為零,則將折扣設為啟動
			if (_kakinData.CurrencyValueSales > 0 && _kakinData.CurrencyValueSales < _kakinData.CurrencyValue)
			{
			    // Both bounds matter: together they make CurrencyValue larger than a positive sale
			    // price. So the division below cannot be by zero, and the percentage lies strictly
			    // between 0 and 100.
			    UIUtility.ObjectSetActive(SaleGroup, true);

			    // Example: a sale of 80 against 100 gives 0.8, then 80, then 100 - 80 = 20, shown
			    // as "20.00% OFF".
			    float discount = (float)_kakinData.CurrencyValueSales / (float)_kakinData.CurrencyValue;
			    discount = discount * 100;
			    discount = 100 - discount;

			    UIUtility.SetLabelText(SaleLabel, discount.ToString("0.00") + "% OFF");
			}
			else
			{
			    // The badge is hidden explicitly, so a value from an earlier entry on this reused
			    // component is not left showing.
			    UIUtility.ObjectSetActive(SaleGroup, false);
			}
			#endregion
		}
	}
}
