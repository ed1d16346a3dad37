namespace OBDATEC.Common
{
	public enum BannerActionType
	{
		None			= 0,
		Url				= 1,
		Kakinpage		= 2,
		Eventpage		= 3,
		DiamondPage		= 4,

	}
	public enum BannerAcitivtyType
	{
		// A slider's default; no calendar activity has it, so no banner group is listed for it.
		FbShare			= 0,
		MainBanner		= 5,
		GachaAD			= 6,
		Kakinpage		= 7,
	}

	/// <summary>
	/// A page row has PageID and BannerIndex; each banner takes 3 columns (texture, action, url)
	/// counted from 0 inside its group. Values repeat, so the names here are offsets, not unique
	/// codes.
	/// </summary>
	public enum BannerDataType
	{

		PageID = 0,
		BannerIndex,

		BannerTextureName = 0,
		BannerActionType = 1,
		BannerActionUrl = 2,

		BannerParamCount = 3,

		// bannerdata begin
		BannerTotal = 7,
		/// <summary>
		/// The last banner slot is column 21, and BannerDataCount is 22 columns.
		/// </summary>
		BeforeEnd = 21,     //最後一個Banner,可能會是活動進入倒數的Banner

		// 開始的數值
		BannerDataCount = 22,
	}
}
