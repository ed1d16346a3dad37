/*
 * Shows a boss health bar whose real prefab is loaded on demand. Until that load finishes,
 * Instance hands out a placeholder with IsDownloadingFake set. SetBossBar on the placeholder
 * queues its two arguments and starts an async prefab load. ExecuteEntryPoint later dequeues them
 * and calls SetBossBar on whatever _instance then holds, which FakeInstance lets be reassigned.
 * When active, the bar subscribes to the boss's data change events and refreshes the slider and
 * filled sprite on HP changes. Deactivating it unsubscribes, plays the tween backward and hides
 * the object when the tween finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Framework;

using Zenlebex.Framework.Logging;

namespace OBDATEC
{
	public class UIBossBar : FakeBehaviour
	{
		public UIPlayTween BloodTweener;
		public UISlider BloodSlider;
		public UIFilledSpriteController FilledController;
		public UILabel NameLabel;

		private const string _hpcurParam = "HP_CUR";	// 血量參數名稱:目前血量
		private const string _hpmaxParam = "HP_MAX";	// 血量參數名稱:最大血量
		private const string _downloadPrefabName = "UIBossHPBar";
		private static UIBossBar _instance;				// Singleton
		private PlayerInfoComponent _infoComponent;		// 紀錄PlayerInfoComponent
		private Coroutine _downloadCoroutine;			// 紀錄DownloadCoroutine

		/// <summary>
		/// UIBossBar單例
		/// </summary>
		/// <value>自身Instance</value>
		public static UIBossBar Instance
		{
			get
			{
				// The first access creates a placeholder on a new GameObject, so callers never get
				// null; it routes SetBossBar into the download branch.
				if (_instance == null)
				{
					var go = new GameObject("Fake_UIBossBar");
					_instance = go.AddComponent<UIBossBar>();
					_instance.IsDownloadingFake = true;	// 此Instance開啟Download機制並產出正式Instance
				}

				return _instance;
			}
		}

		/// <summary>
		/// 用於Download機制重新指向正確實體
		/// </summary>
		/// <value>Fake實體連結</value>
		public override MonoBehaviour FakeInstance
		{
			get { return _instance; }
			// The `as` cast stores null when the assigned value is not a UIBossBar.
			set { _instance = value as UIBossBar; }
		}

		/// <summary>
		/// 用於Download機制重新執行進入點
		/// </summary>
		/// <param name="funParams">函式傳變數佇列</param>
		public override void ExecuteEntryPoint(Queue funParams)
		{
			// The dequeue order must match the enqueue order in SetBossBar: the info component
			// first, then the bool. A different order or type makes the casts throw.
			var infoComp = (PlayerInfoComponent)funParams.Dequeue();
			var isActive = (bool)funParams.Dequeue();

			// This calls through _instance rather than this, so the work lands on the instance
			// _instance points to at that moment.
			_instance.SetBossBar(infoComp, isActive);
		}

		/// <summary>
		/// 設定BOSSBAR用,依照外部傳入的PlayerInfoComponent設定對應Boss頭像及名稱
		/// </summary>
		/// <param name="infoComp">來自Boss Prefab上Mono的玩家資訊</param>
		/// <param name="isActive">是否啟用BossBar的開關</param>
		public void SetBossBar(PlayerInfoComponent infoComp, bool isActive)
		{
			if (IsDownloadingFake)
			{
				// 已有正式實體和下載流程,故開啟準備下載並執行真正功能
				var queParams = new Queue(); 		// 附屬變數
				queParams.Enqueue(infoComp);
				queParams.Enqueue(isActive);

				FakeDownloadInstance fakeDIns = new FakeDownloadInstance();
				fakeDIns.SetStartSetting(this, queParams, "OBDATEC", "UIBossBar");
				// The coroutine is kept so OnDestroy can stop a load still in flight.
				_downloadCoroutine = StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(gameObject, fakeDIns.DownloadCallback,
																									"ResourcesAB/CommonUINew/UIBossHPBar",
																									DownloadParent, true));

				return;	// 下載模式就不真正執行
			}

			// This detaches the previous boss's handler, so the bar never listens to two bosses at
			// once. It is skipped when the old component or its Info is null.
			Action funInit = () =>
			{
				if (!this.IsInfoComponentDataNull(this._infoComponent))
				{
					this._infoComponent.Info.RemoveDataChangeEvent(OnDataChange);
					this._infoComponent = null;
				}
			};

			// Hiding is animated: the fill is turned off and the tween plays backward, and the
			// object is deactivated only when that reverse play finishes.
			if (isActive == false)
			{
				EventDelegate.Callback finishCall = () =>
				{
					// The callback clears onFinished so it does not fire again and hide the bar at
					// the end of the next forward play.
					this.BloodTweener.onFinished.Clear();
					this.gameObject.SetActive(false);
				};

				funInit();

				this.FilledController.TurnOff();
				this.BloodTweener.onFinished.Add(new EventDelegate(finishCall));
				this.BloodTweener.Play(false);
				return;
			}

			funInit();

			// The new component is subscribed before the MobMainData check, so it stays subscribed
			// even when that check fails and returns.
			this._infoComponent = infoComp;
			this._infoComponent.Info.AddDataChangeEvent(this.OnDataChange);

			var mobInfo = infoComp.Info as OBDATEC.ClientPlugin.MobInfo;
			if (!Common.BaseData<int, Common.MobMainData>.Data.ContainsKey(mobInfo.MobID))
			{
				CommonLogger.Error("[UIBossBar.SetBossBar] MobMainData not contain key [" + mobInfo.MobID + "]");
				return;
			}

			{
				var BossID = mobInfo.MobID;
				this.gameObject.SetActive(true);

				// One rate feeds both the filled sprite and the slider, so the two always start in
				// step.
				var rate = UIBaseBar.GetBloodRate(infoComp.Info.CombatInfo.FinalAttrData);

				// 設定BOSS名稱
				this.NameLabel.text = GetRemoveLineFeedSymbolName(Localization.Get(Common.BaseData<int, Common.MobMainData>.Data[BossID].MobName));

				// 設定頭像血條
				this.FilledController.TurnOn(rate);
				this.BloodSlider.value = rate;
				this.BloodTweener.Play(true);
			}
			return;
		}

		/// <summary>
		/// Override Base Release
		/// </summary>
		protected override void ReleaseCorrectInstance()
		{
			// 實體歸零
			_instance = null;
			// Clearing the static means the next Instance access creates a fresh placeholder and
			// download.
			this._infoComponent = null;

			base.ReleaseCorrectInstance();
		}

		private void OnDestroy()
		{
			// Stops a pending prefab load when this object goes away first.
			if (_downloadCoroutine != null)
			{
				StopCoroutine(_downloadCoroutine);
			}
		}

		#region Private Method
		/// <summary>
		/// 取得移除換行符號的角色名稱
		/// </summary>
		/// <returns>角色名稱</returns>
		private string GetRemoveLineFeedSymbolName(string curRealName)
		{
			// This rebuilds the name while dropping only '\n' characters. For example,
			// "Dark\nKnight" becomes "DarkKnight"; any other character, such as '\r', is kept.
			string name = string.Empty;

			char[] nameChar = curRealName.ToCharArray();
			int forNumber = nameChar.Length;
			for (int a = 0; a < forNumber; a++)
			{
				if (nameChar[a] == '\n')
				{
					continue;
				}
				name += nameChar[a];
			}

			return name;
		}

		/// <summary>
		/// 資料變化時Callback
		/// </summary>
		/// <param name="type">參數類型</param>
		/// <param name="afterData">傳回改變值</param>
		private void OnDataChange(string type, int attackerID, int prevData, int afterData, bool isCrit, bool needShowDigit, bool ignoreHitTag, int healHP, int healSP)
		{
			// Only the two HP parameters matter here; every other data change is ignored.
			if (type.CompareTo(_hpcurParam) == 0 || type.CompareTo(_hpmaxParam) == 0)
			{
				if (this.IsInfoComponentDataNull(this._infoComponent))
				{
					return;
				}

				var finAttr = this._infoComponent.Info.CombatInfo.FinalAttrData;

				var rate = UIBaseBar.GetBloodRate(finAttr);
				// A zero max or current HP, for example a boss at 0 HP, passes false to
				// ObjectSetActive, and anything else passes true. The slider and fill are updated
				// in both cases.
				if (UIBaseBar.GetMaxHP(finAttr) == 0 || UIBaseBar.GetCurrentHP(finAttr) == 0)
				{
					UIUtility.ObjectSetActive(this, false);
				}
				else
				{
					UIUtility.ObjectSetActive(this, true);
				}
				this.BloodSlider.value = rate;
				this.FilledController.SetFilledAmount(rate);
			}
			return;
		}

		/// <summary>
		/// 判斷PlayerInfoComponent是否為空
		/// </summary>
		/// <returns>為空回傳true否則回傳false</returns>
		/// <param name="infoComp">PlayerInfoComponent</param>
		private bool IsInfoComponentDataNull(PlayerInfoComponent infoComp)
		{
			return (infoComp == null || infoComp.Info == null);
		}
		#endregion
	}
}
