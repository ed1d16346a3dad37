/*
 * Fills one shop-list row from a MallTableList row passed to Init: it sets the name and
 * description text, shows at most one badge, sets the icon sprite and atlas, and shows a discount
 * label when the matching MallTable entry has a sale price. Init first calls GetItem, which finds
 * the child widgets by GameObject name, so the prefab's child names decide which fields are bound.
 * A click hands the bound row to the main UI mediator and shows this row's selection sprite.
 */
using UnityEngine;

using OBDATEC.ClientPlugin;
using OBDATEC.Common;

namespace OBDATEC{
	/// <summary>
	/// 無限scrollviewのスクリプト
	/// </summary>
	public class InfiniteKaKinBehavior : InfiniteItemBehavior
	{
		public int KakinDataID{ get { return _kakinData.ID; }}

		public UISprite IsNew;
		public UISprite IsHot;
		public UISprite IsTime;
		public UISprite SelectObj;

		public GameObject SaleGroup;
		public UILabel DiscountLabel;

		private UILabel _kakinName;
		private UILabel _description;
		private UISprite _icon;


		/// <summary>
		/// Row bound by the most recent Init; null when Init received anything that is not a
		/// MallTableList.
		/// </summary>
		private MallTableList _kakinData;

		public override void Init(object data)
		{
			// Child widgets are looked up again on every Init, before any of them is written.
			GetItem();
			_kakinData = data as MallTableList;

			if(_kakinData != null){

				_kakinName.text = Localization.Get(_kakinData.GoodsNameID);
				_description.text = Localization.Get(_kakinData.DescriptionID);

				// SpecialLabel picks the badge: 1 shows IsNew, 2 shows IsHot, 3 shows IsTime, and
				// any other value hides all three. Each badge is null-checked, so a prefab without
				// one of them is skipped.
				switch((int)_kakinData.SpecialLabel){

				case 1:
					if(IsNew != null){
						IsNew.gameObject.SetActive(true);
					}

					if(IsHot != null){
						IsHot.gameObject.SetActive(false);
					}

					if(IsTime != null){
						IsTime.gameObject.SetActive(false);
					}

					break;

				case 2:
					if(IsNew != null){
						IsNew.gameObject.SetActive(false);
					}

					if(IsHot != null){
						IsHot.gameObject.SetActive(true);
					}

					if(IsTime != null){
						IsTime.gameObject.SetActive(false);
					}

					break;

				case 3:
					if(IsNew != null){
						IsNew.gameObject.SetActive(false);
					}

					if(IsHot != null){
						IsHot.gameObject.SetActive(false);
					}

					if(IsTime != null){
						IsTime.gameObject.SetActive(true);
					}

					break;

				default:

					if(IsNew != null){
						IsNew.gameObject.SetActive(false);
					}

					if(IsHot != null){
						IsHot.gameObject.SetActive(false);
					}

					if(IsTime != null){
						IsTime.gameObject.SetActive(false);
					}
					break;

				}

				// The sprite name is the numeric Icon value as text, resolved in the atlas named
				// by IconAtlas.
				_icon.spriteName = _kakinData.Icon.ToString();
				UIAtlasLoader.LoadAtlas(_kakinData.IconAtlas,_icon,this);

			}else{
				// Without row data the texts and icon are cleared and only the IsHot badge is
				// shown.
				_kakinName.text = string.Empty;
				_description.text = string.Empty;
				IsNew.gameObject.SetActive(false);
				IsHot.gameObject.SetActive(true);
				IsTime.gameObject.SetActive(false);
				_icon.spriteName = string.Empty;
			}
			
			// Sale data comes from the MallTable entry with the same ID, not from the list row. If
			// no entry exists, SaleGroup keeps whatever state it had.
			if(_kakinData != null && BaseData<int,MallTable>.Data.ContainsKey(_kakinData.ID))
			{	
				if(BaseData<int,MallTable>.Data[_kakinData.ID].CurrencyValue_sales > 0
					&& BaseData<int,MallTable>.Data[_kakinData.ID].CurrencyValue!=BaseData<int,MallTable>.Data[_kakinData.ID].CurrencyValue_sales)
				{
					// For example, a price of 200 with a sale price of 150 gives 0.75, then 75,
					// then 25, so the label reads "25% OFF".
					float _discount = (float)BaseData<int,MallTable>.Data[_kakinData.ID].CurrencyValue_sales / (float)BaseData<int,MallTable>.Data[_kakinData.ID].CurrencyValue;
					_discount = _discount * 100;
					_discount = 100 - _discount;
					
					UIUtility.ObjectSetActive(SaleGroup, true);
					UIUtility.SetLabelText(DiscountLabel,_discount+"% OFF");
				}else{
					UIUtility.ObjectSetActive(SaleGroup, false);
				}
			}
			
		}

		/// <summary>
		/// Records the bound row and its ID on the mediator as the selected item and the current
		/// gacha machine. It shows only this row's marker and does not hide the markers of other
		/// rows.
		/// </summary>
		public void OnClickKaKinBottom(){
			BasePlayerInfoMediator<MainUIMediator>.Instance.OnKaKinSelected(_kakinData);
			BasePlayerInfoMediator<MainUIMediator>.Instance.CurrentGachaMachineID = _kakinData.ID;
			if(SelectObj != null){
				SelectObj.gameObject.SetActive(true);
				SelectObj.enabled = true;
			}

		}

		private void GetItem()
		{
			var labels = this.GetComponentsInChildren<UILabel>();
			for (int i = 0; i < labels.Length; ++i)
			{
				// Labels are matched by exact GameObject name. If two children share a name, the
				// last one found wins.
				if (labels[i].name == "Description")
				{
					_description = labels[i];
				}
				else if ( labels[i].name == "KaKinName")
				{
					_kakinName = labels[i];
				}
			}

			var sprites = this.GetComponentsInChildren<UISprite>();
			for (int i = 0; i < sprites.Length; ++i)
			{
				if(sprites[i].name == "IsNew")
				{
					IsNew = sprites[i];

				}
				else if (sprites[i].name == "IsHot")
				{
					IsHot = sprites[i];
				}
				else if (sprites[i].name == "IsTime")
				{
					IsTime = sprites[i];
				}
				else if (sprites[i].name == "Icon")
				{
					_icon = sprites[i];
				}
				else if (sprites[i].name == "Toggle")
				{
					// The selection sprite starts disabled and is turned back on only by
					// OnClickKaKinBottom.
					SelectObj = sprites[i];
					SelectObj.enabled = false;
				}
			}
		}

     

	}
}
