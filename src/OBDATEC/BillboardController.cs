/*
 * Opens the guild and server ranking board. TurnOn records the board type and state controller,
 * loads cron job data and shows a blocking panel. It then starts the async load of the RankUI
 * prefab and sends two RPCs, one for the player's rank and one for the list data. The list arrives
 * through OnBillboardListUpdate, which waits in a coroutine until RankUICallback has stored the
 * BillboardViewer, then builds the model, hands it to the viewer and removes the blocking panel.
 * All state is static, so a second TurnOn overwrites the first one's state, and TurnOff clears it.
 * The GetNextRefreshTime overloads turn a cron schedule or a raid's remaining time into refresh
 * text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Common;
using Fabric;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Protocol;
using UnityEngine;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;

namespace OBDATEC
{
    /// <summary>
    /// 公會榜及伺服器榜controller,處理榜單顯示的開關關,詳見TurnOn()及TurnOff()
    /// </summary>
    public class BillboardController : MonoBehaviour
    {
        private const string _resPath = "ResourcesAB/CommonUINew/";
        private const string _resName = "RankUI";

        private static BillBoardType _nowBillboardType;
        private static PlayerInfo _info;
        private static UIStateController _stateController;
        private static BillboardViewer _billboardViewer;
        /// <summary>
        /// Reusable buffer of days, hours, minutes and seconds for GetNextRefreshTimeText; it is
        /// cleared on each use and by TurnOff.
        /// </summary>
        private static List<int> _spanDivideList;

        /// <summary>
        /// Maps index 0 to 3 of that buffer to the unit label shown after the number.
        /// </summary>
        private static Dictionary<int, string> _timeTypeToLocalizeDict;

        static BillboardController()
        {
            // Labels are fetched once, when the type is first used, so they stay in the language
            // active at that moment.
            _spanDivideList = new List<int>();
            _timeTypeToLocalizeDict = new Dictionary<int, string>()
                {
                    { 0, Localization.Get("474") },
                    { 1, Localization.Get("475") },
                    { 2, Localization.Get("476") },
                    { 3, Localization.Get("477") },
                };
        }

        /// <summary>
        /// 公會榜及伺服器榜顯示開啟點
        /// </summary>
        /// <param name="type"></param>
        /// <param name="stateController"></param>
        public static void TurnOn(BillBoardType type, UIStateController stateController)
        {
            // Without a main player there is no Info to send the RPCs from and no object to run
            // coroutines on, so nothing is set up.
            if (MainPlayerInfoComponent.Current == null || MainPlayerInfoComponent.Current.Info == null)
            {
                CommonLogger.Error("[BillboardController.TurnOn] MainPlayerInfoComponent is null");
                return;
            }

            _nowBillboardType = type;
            _stateController = stateController;
            BaseData<int, CronJobData>.Load();

            // Input stays blocked until CheckViewerInstance shows the data, or until
            // RankUICallback finds that the prefab failed to load.
            Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.BillboardController, 50);
            MainPlayerInfoComponent.Current.StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(
                MainPlayerInfoComponent.Current.gameObject, RankUICallback, _resPath + _resName, "UI Root", true));
            // The handler is registered before the requests below are sent, so a reply routed
            // through it finds it in place.
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnBillboardListUpdate = OnBillboardListUpdate;

            _info = MainPlayerInfoComponent.Current.Info as PlayerInfo;
            _info.SendRPCCurrentRankForBillboardGet(type);
            _info.SendRPCGetNewBillboardData(type);
        }

        public static void TurnOff()
        {
            _info = null;
            _stateController = null;
            _billboardViewer = null;
            _spanDivideList.Clear();
        }

        public static string GetNextRefreshTime(string cronJobKey)
        {
            // Unknown keys give empty text.
            if (!CronJobData.DataDict.ContainsKey(cronJobKey))
            {
                return string.Empty;
            }

            TimeSpan span;
            DateTime nextDate = DateTime.MaxValue;
            DateTime tempDate = DateTime.MaxValue;
            // Each entry writes its next trigger into tempDate, and the earliest trigger still in
            // the future is kept.
            foreach (var item in CronJobData.DataDict[cronJobKey])
            {
                item.GetNextCronTrigger(ref tempDate);
                if (tempDate > DateTime.Now && nextDate > tempDate)
                {
                    nextDate = tempDate;
                }
            }

            span = nextDate - DateTime.Now;
            return GetNextRefreshTimeText(span);
        }

        public static string GetNextRefreshTime(int sceneMainID)
        {
            // -1 means there is no raid scene, so there is no text.
            if (sceneMainID == -1)
            {
                return string.Empty;
            }

            // ActivityRunningLeftTime is read as seconds; adding it to now and subtracting now
            // again turns it into a TimeSpan.
            DateTime nextDate = DateTime.Now.AddSeconds(CalendarComponent.Instance.ActivityRunningLeftTime((int)OBDATEC.Common.CalendarType.Raid, sceneMainID));
            return GetNextRefreshTimeText(nextDate - DateTime.Now);
        }

        private static void RankUICallback(GameObject downloadedGameObject, List<object> paraObj)
        {
            if (downloadedGameObject == null)
            {
                CommonLogger.Error("[BillboardController.RankUICallback] downloadedGameObject is null");
                Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.BillboardController);
                return;
            }

            _billboardViewer = downloadedGameObject.GetComponent<BillboardViewer>();
        }

        private static void OnBillboardListUpdate(string billboardData)
        {
            // The list can arrive before the prefab has finished loading, so the display step
            // waits in CheckViewerInstance.
            MainPlayerInfoComponent.Current.StartCoroutine(CheckViewerInstance(_nowBillboardType, billboardData));
        }

        private static string GetNextRefreshTimeText(TimeSpan span)
        {
            _spanDivideList.Clear();
            _spanDivideList.Add(span.Days);
            _spanDivideList.Add(span.Hours);
            _spanDivideList.Add(span.Minutes);
            _spanDivideList.Add(span.Seconds);

            // Only the largest non-zero unit is shown. A span of 0 days, 3 hours and 20 minutes
            // gives the prefix text, then 3 in NGUI color markup, then the label for index 1. A
            // span whose days, hours, minutes and seconds are all zero gives empty text.
            for (int i = 0; i <= 3; i++)
            {
                if (_spanDivideList[i] != 0)
                {
                    return Localization.Get("473") + string.Format(" [FFCC22]{0}[-] ", _spanDivideList[i]) + _timeTypeToLocalizeDict[i];
                }
            }

            return string.Empty;
        }

        private static IEnumerator CheckViewerInstance(BillBoardType type, string billboardData)
        {
            // Polls every 0.1 seconds until RankUICallback has set the viewer.
            WaitForSeconds delay = new WaitForSeconds(0.1f);
            while (_billboardViewer == null)
            {
                yield return delay;
            }

            _stateController.Play(false);
            _billboardViewer.TurnOn(BillboardModel.CreateBillboardModel(type, billboardData), _stateController);
            Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.BillboardController);
        }
    }
}
