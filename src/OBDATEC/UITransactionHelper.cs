/*
 * Holds two separate parts of the trade UI. UIAccumulateBaseHelper maps a currency key, either a
 * numeric coin index or a name such as "Money", to a localization ID, an icon ID or a coin index,
 * and returns an empty string or -1 for unknown keys. UITransactionHelper is a lazily created
 * singleton that opens the trade page. It blocks input, loads the page prefab asynchronously and
 * closes other open UI, then moves the singleton to the loaded page's component and destroys its
 * placeholder.
 */
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;

namespace OBDATEC
{
	public static class UIAccumulateBaseHelper
	{
		public enum CheckType
		{
			NumberKeyToLocalizeID,	//根据数值作为键，查找本体化档
			NumberKeyToAccumulateIcon,
			KeyLocalizeIDSet,	//根据键值，查看本地化档
			KeyToLocalizeIDDict,
			KeyToCoinTypeIndex,
			KeyToAccumulateIcon
		}

		#region dict
		/// <summary>
		/// Holds the localization IDs that the number-keyed and name-keyed maps below produce;
		/// IsContainKey checks it for KeyLocalizeIDSet.
		/// </summary>
		private static readonly HashSet<string> AccumulateBaseKeySet = new HashSet<string> {
			"N1",
			"N2",
			"N3",
			"N5",
			"N6",
			"N7",
			"N8",
			"N9",
			"N10",
			"N11",
			"N12",
			"N13",
			"N14",
			"N15",
			"N16",
			"N17",
			"N18",
			"N19",
			"N20"
		};

		/// <summary>
		/// Numeric keys equal the values of KeyToCoinTypeIndexDict, so "Money" gives index 2, and
		/// GetLocalizeID(2) gives "N2", the same as GetLocalizeID("Money"). Index 4 has no entry in
		/// any table.
		/// </summary>
		private static readonly Dictionary<int, string> NumberKeyToLocalizeIDDict = new Dictionary<int, string>
		{
			{ 2,  "N2" },
			{ 1,  "N1" },
			{ 3,  "N3" },
			{ 5,  "N5" },
			{ 6,  "N6" },
			{ 7,  "N7" },
			{ 8,  "N8" },
			{ 9,  "N9" },
			{ 10, "N10" },
			{ 11, "N11" },
			{ 12, "N12" },
			{ 13, "N13" },
			{ 14, "N14" },
			{ 15, "N15" },
			{ 16, "N16" },
			{ 17, "N17" },
			{ 18, "N18" },
			{ 19, "N19" },
			{ 20, "N20" }
		};

		/// <summary>
		/// Same keys as the map above; each icon matches the one the name-keyed icon map gives for
		/// the corresponding name.
		/// </summary>
		private static readonly Dictionary<int, string> NumberKeyToAccumulateIconDict = new Dictionary<int, string>
		{
			{ 2,  "60620074" },
			{ 1,  "60620073" },
			{ 3,  "60670117" },
			{ 5,  "60670100" },
			{ 6,  "60670101" },
			{ 7,  "60670102" },
			{ 8,  "60670103" },
			{ 9,  "60670104" },
			{ 10, "60670105" },
			{ 11, "60670106" },
			{ 12, "60670107" },
			{ 13, "60670108" },
			{ 14, "60670109" },
			{ 15, "60670110" },
			{ 16, "60670111" },
			{ 17, "60670112" },
			{ 18, "60670113" },
			{ 19, "60670114" },
			{ 20, "60670116" }
		};

		private static readonly Dictionary<string, string> KeyToLocalizeIDDict = new Dictionary<string, string>
		{
			{ "Money", "N2" },
			{ "Diamond", "N1" },
			{ "RaidPoint", "N3" },
			{ "RedS", "N5" },
			{ "RedM", "N6" },
			{ "RedL", "N7" },
			{ "YellowS", "N8" },
			{ "YellowM", "N9" },
			{ "YellowL", "N10" },
			{ "PurpleS", "N11" },
			{ "PurpleM", "N12" },
			{ "PurpleL", "N13" },
			{ "GreenS", "N14" },
			{ "GreenM", "N15" },
			{ "GreenL", "N16" },
			{ "BlueS", "N17" },
			{ "BlueM", "N18" },
			{ "BlueL", "N19" },
			{ "Exchange", "N20" }
		};

		private static readonly Dictionary<string, string> KeyToAccumulateIconDict = new Dictionary<string, string>
		{
			{ "Money", "60620074" },
			{ "Diamond", "60620073" },
			{ "RaidPoint", "60670117" },
			{ "RedS", "60670100" },
			{ "RedM", "60670101" },
			{ "RedL", "60670102" },
			{ "YellowS", "60670103" },
			{ "YellowM", "60670104" },
			{ "YellowL", "60670105" },
			{ "PurpleS", "60670106" },
			{ "PurpleM", "60670107" },
			{ "PurpleL", "60670108" },
			{ "GreenS", "60670109" },
			{ "GreenM", "60670110" },
			{ "GreenL", "60670111" },
			{ "BlueS", "60670112" },
			{ "BlueM", "60670113" },
			{ "BlueL", "60670114" },
			{ "Exchange", "60670116" }
		};

		/// <summary>
		/// The four tables agree entry by entry, so a change to one needs the matching change in
		/// the others to keep name and index lookups consistent.
		/// </summary>
		private static readonly Dictionary<string, int> KeyToCoinTypeIndexDict = new Dictionary<string, int>
		{
			{ "Money",		2 },
			{ "Diamond",	1 },
			{ "RaidPoint",	3 },
			{ "RedS",		5 },
			{ "RedM",		6 },
			{ "RedL",		7 },
			{ "YellowS",	8 },
			{ "YellowM",	9 },
			{ "YellowL",	10 },
			{ "PurpleS",	11 },
			{ "PurpleM",	12 },
			{ "PurpleL",	13 },
			{ "GreenS",		14 },
			{ "GreenM",		15 },
			{ "GreenL",		16 },
			{ "BlueS",		17 },
			{ "BlueM",		18 },
			{ "BlueL",		19 },
			{ "Exchange",	20 }
		};
		#endregion

		#region Methods
		/// <summary>
		/// Each CheckType reads one table. This string overload answers only the name-keyed types
		/// and the set, and returns false for the numeric types.
		/// </summary>
		public static bool IsContainKey(CheckType type, string key)
		{
			switch (type)
			{
				case CheckType.KeyToAccumulateIcon:
					return KeyToAccumulateIconDict.ContainsKey(key) ? true : false;
				case CheckType.KeyToLocalizeIDDict:
					return KeyToLocalizeIDDict.ContainsKey(key) ? true : false;
				case CheckType.KeyToCoinTypeIndex:
					return KeyToCoinTypeIndexDict.ContainsKey(key) ? true : false;
				case CheckType.KeyLocalizeIDSet:
					return AccumulateBaseKeySet.Contains(key) ? true : false;
				default:
					return false;
			}
		}

		/// <summary>
		/// Answers only the two number-keyed types; any other CheckType gives false.
		/// </summary>
		public static bool IsContainKey(CheckType type, int key)
		{
			switch (type)
			{
				case CheckType.NumberKeyToAccumulateIcon:
					return NumberKeyToAccumulateIconDict.ContainsKey(key) ? true : false;
				case CheckType.NumberKeyToLocalizeID:
					return NumberKeyToLocalizeIDDict.ContainsKey(key) ? true : false;
				default:
					return false;
			}
		}

		/// <summary>
		/// An unknown key yields string.Empty, so GetLocalizeID(4) is empty while GetLocalizeID(5)
		/// is "N5".
		/// </summary>
		public static string GetLocalizeID(int key)
		{
			return NumberKeyToLocalizeIDDict.ContainsKey(key) ? NumberKeyToLocalizeIDDict[key] : string.Empty;
		}

		public static string GetLocalizeID(string key)
		{
			return KeyToLocalizeIDDict.ContainsKey(key) ? KeyToLocalizeIDDict[key] : string.Empty;
		}

		public static string GetIconID(int key)
		{
			return NumberKeyToAccumulateIconDict.ContainsKey(key) ? NumberKeyToAccumulateIconDict[key] : string.Empty;
		}

		public static string GetIconID(string key)
		{
			return KeyToAccumulateIconDict.ContainsKey(key) ? KeyToAccumulateIconDict[key] : string.Empty;
		}

		/// <summary>
		/// An unknown name gives -1; "Exchange" gives 20.
		/// </summary>
		public static int GetCoinIndex(string key)
		{
			return KeyToCoinTypeIndexDict.ContainsKey(key) ? KeyToCoinTypeIndexDict[key] : -1;
		}
		#endregion
	}
	public class UITransactionHelper : MonoBehaviour
	{
		private const int _transactionItemMax = 6;
		private const int _actionNeedLevel = 10;
		private const string _curPrefabPath = "ResourcesAB/CommonUINew/";
		private const string _backPackName = "BackPack";

		private string _inviterName;
		private UITranCenterController _centerController;

		#region Instance
		private static UITransactionHelper _instance = null;
		/// <summary>
		/// Reading Instance before a page exists creates a placeholder object carrying this
		/// component. TransactionCallback later points _instance at the loaded page's component.
		/// </summary>
		public static UITransactionHelper Instance
		{
			get
			{
				if (null == _instance)
				{
					GameObject go = new GameObject("UITranscationHelperDummy");
					_instance = go.AddComponent<UITransactionHelper>();
				}
				return _instance;
			}

			private set { _instance = value; }
		}

		#endregion
		#region Public Methods
		/// <summary>
		/// Closes recorded UI and the base item list, then runs callback after 0.4 seconds in a
		/// coroutine on mono, so mono must stay active that long.
		/// </summary>
		public static void TurnOffAllOpenedUI(MonoBehaviour mono, System.Action callback)
		{
			UIStateRecorder.Instance.TurnOffAllOpenedUI();

			MainUIMediator.Instance.OnBaseItemListDestroy();

			mono.StartCoroutine(FpsChecker.WaitTimeThenExecute(mono, 0.4f, callback));
		}

		/// <summary>
		/// Level 10 or higher passes to the callback with TradeConfirm; level 9 only gets the
		/// not-enough-level message.
		/// </summary>
		public static void CheckLevel(int level, string targetName, System.Action<string, OBDATEC.ClientPlugin.PlayerInfo.SocialConfirmType> actionCallback)
		{
			if (level >= _actionNeedLevel)
			{
				actionCallback(targetName, ClientPlugin.PlayerInfo.SocialConfirmType.TradeConfirm);
			}
			else
			{
				MessageManager.Instance.SendMessage(SystemMessageType.TransactionActionNeedLevelNotEnough);
			}
		}

		public void TurnOn(string traderName)
		{
			_inviterName = traderName;
			// Input stays blocked from here until the loaded page has been turned on in
			// TransactionCallback, or until the load fails there.
			Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.UITransactionHelper, 50);
			StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(this.gameObject, TransactionCallback, _curPrefabPath + "TransactionPage", "UI Root", true));
		}
		#endregion

		#region Private Methods
		private void TransactionCallback(GameObject downloadedGameObject, List<object> paraObj)
		{
			// On a failed load, only the block is lifted, and the placeholder stays the instance.
			if (null == downloadedGameObject)
			{
				CommonLogger.Error("[UITransactionHelper.TransactionCallback] AwakeController is null");
				Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.UITransactionHelper);
				return;
			}

			// The swap happens only after the FPS check and then the 0.4-second wait in
			// TurnOffAllOpenedUI have called back in turn.
			StartCoroutine(FpsChecker.CheckCurrentFPS(this, 10,
				new System.Action(() =>
				{
					TurnOffAllOpenedUI(this, new System.Action(() =>
					{
						// The old object is captured before _instance is reassigned, so it can be
						// removed once the loaded component holds the center controller and has
						// opened it with the name stored by this TurnOn.
						GameObject oldDummy = _instance.gameObject;
						_instance = downloadedGameObject.GetComponent<UITransactionHelper>();

						_instance._centerController = downloadedGameObject.GetComponentInChildren<UITranCenterController>();
						_instance._centerController.TurnOn(_inviterName);

						// Deactivated first because Destroy only completes at the end of the
						// frame.
						oldDummy.SetActive(false);
						Destroy(oldDummy);

						Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.UITransactionHelper);
					}));
				}
				)));
		}
		#endregion
	}
}
