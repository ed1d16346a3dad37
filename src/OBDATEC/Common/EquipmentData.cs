namespace OBDATEC.Common
{
	/// <summary>
	/// Each sort key has a pair of values, one per direction. Default and the keys from Equip on
	/// are the filter's other choices, which have no sort rule.
	/// </summary>
	public enum FilterSortType
	{
		Default = 0,
		TimeNear = 1,
		TimeFar = 2,
		QualityHigh = 3,
		QualityLow = 4,
		NameHigh = 5,
		NameLow = 6,
		LevelHigh = 7,
		LevelLow = 8,
		Equip = 9,
		Attribute = 10,
		Kind = 11,
		Cat = 12,
	}

	public enum FilterUIType
	{
		None = -1,
		BegPage = 0,
		AvatarPage = 1,
		ManufacturePage = 2,
		EnhanceSelectList = 3,
		ManufactureCreatePage = 4,
		MaxUpPage = 5,
		SellItemList = 6,
	}

	/// <summary>
	/// Powers of two so the filter buttons combine as bit flags.
	/// </summary>
	public enum FilterButtonType
	{
		UsableItem			= 1,
		SpecialItem			= 2,
		UnusableItem		= 4,
		Accessory			= 8,
		Avatar				= 16,
	}

	/// <summary>
	/// Inclusive column ranges: filter bars use columns 1 to 8 and buttons 9 to 20.
	/// </summary>
	public enum FilterDataParams
	{
		PageID				= 0,
		FilterBarStart		= 1,
		FilterBarEnd		= 8,
		FilterBtnStart		= 9,
		FilterBtnEnd		= 20,
		NeedAllButton		= 21,

		Count,
	}

}
