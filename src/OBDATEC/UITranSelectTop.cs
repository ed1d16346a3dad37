/*
 * Top bar of the selection screen. Init records the group name, titles the bar with key "316" for
 * "TradeList" and "411" for any other group, and shows backpack use as "count / capacity".
 */
using UnityEngine;

namespace OBDATEC
{
	public class UITranSelectTop : MonoBehaviour
	{
		#region const fileds
		private const string _tradeList = "TradeList";
		private const string _tradingOptions = "TradingOptions";
		private const string _backPackNumber = "Baggagenumber";
		private const string _backPackName = "BackPack";
		#endregion

		#region components
		public UILabel Title;
		public UILabel BackPackStackNum;
		#endregion
		
		#region filed
		private string _currentGroup;
		#endregion

		#region Properties
		public string CurrentPage
		{
			get { return _currentGroup; }
		}

		/// <summary>
		/// Looked up from ContainerMediator by name on each access.
		/// </summary>
		protected BackpackContainer BackPack
		{
			get
			{
				return ContainerMediator.Instance.GetContainer<BackpackContainer>(_backPackName);
			}
		}
		#endregion
		
		#region Public Method
		public void Init(string nowGroup)
		{
			_currentGroup = nowGroup;

			Title.text = nowGroup == _tradeList ? Localization.Get("316") : Localization.Get("411");
			BackPackStackNum.text = BackPack.CurItemCount.ToString() + " / " + ContainerMediator.Instance.BaggageNum.ToString();
		}
		#endregion
	}
}
