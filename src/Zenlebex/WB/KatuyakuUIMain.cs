/*
 * Owns the daily quest screen as a lazily loaded singleton and links it to quest data events. The
 * first read of Instance builds an empty placeholder object, whose coroutine shows a blocking
 * panel and loads the screen prefab asynchronously. The load callback destroys the placeholder and
 * makes the prefab's own component the instance. Once loaded, Start subscribes that component to
 * the data adapter's update, reward-success and reward-failure events and to UI visibility events,
 * and OnDestroy removes those subscriptions. Reward results refresh the page, then either play a
 * reward animation or show a warning.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using OBDATEC;
using OBDATEC.Common;
using Zenlebex.Framework.Logging;

namespace Zenlebex.WB
{
    public class KatuyakuUIMain : MonoBehaviour
    {
        #region Public Member

        #region Object

        /// <summary>
        /// Page whose cells UpdateInfo refreshes; it is assigned only on the component that comes
        /// from the prefab, not on the placeholder made by AddComponent.
        /// </summary>
        public KatuyakuUIPage KatuyakuPage;

        /// <summary>
        /// Warning panel that RewardFail shows; Start hides it on the loaded component.
        /// </summary>
        public UIWarningInfo KatuyakuWarning;
        #endregion Object
        #endregion Public Member

        #region Private Member

        #region Singleton

        /// <summary>
        /// Holds the placeholder until the prefab load finishes, then the loaded component. That
        /// component's OnDestroy clears it again.
        /// </summary>
        private static KatuyakuUIMain _instance;

        #endregion Singleton

        #endregion Private Member

        #region Public Member

        /// <summary>
        /// System message ID that MessageManager resolves for the text of the reward-failure
        /// warning.
        /// </summary>
        public int PackFullMsgID = 552;
        /// <summary>
        /// Passed unchanged to the warning panel as the OK button's message ID.
        /// </summary>
        public string OKButtonMsgID = "407";
        #endregion Public Member

        #region Static

        /// <summary>
        /// KatuyakuPage是否已经Load了，只要有一个地方激活之后，另外几个地方就可以不激活了
        /// </summary>
        public static bool Isloaded = false;
        #endregion Static

        #region Property

        /// <summary>
        /// Right after the first access this returns the placeholder, because the prefab loads
        /// asynchronously. _instance points at the loaded component, with its page and warning
        /// fields set, only once LoadKatuyakuPageCallback has run.
        /// </summary>
        public static KatuyakuUIMain Instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject obj = new GameObject("KatuyakuUIMain");
                    _instance = obj.AddComponent<KatuyakuUIMain>();
                    _instance.Load();
                }
                return _instance;
            }
        }
        #endregion Property

        #region Public Method

        #region General

        /// <summary>
        /// Handler for the adapter's update event; it recomputes which task each cell shows and the
        /// achievement count.
        /// </summary>
        public void UpdateInfo()
        {
            KatuyakuPage.UpdateCellInfo();
        }

        /// <summary>
        /// Refreshes the page first so the cells reflect the adapter's current state. The reward
        /// animation plays only when GetReceiveReward can resolve the task's reward; on false,
        /// nothing more happens.
        /// </summary>
        public void RewardSucceed(int taskID)
        {
            UpdateInfo();

            // Initial values only; every path of GetReceiveReward assigns all three out
            // parameters.
            AnimationSpecialGet.RewardType itemType = AnimationSpecialGet.RewardType.Item;
            int itemID = 0;
            int amount = 0;

            if (this.GetReceiveReward(taskID, out itemType, out itemID, out amount))
            {
                // The empty callback means nothing runs after the animation ends.
                AnimationSpecialGet.ShowAnimation(itemType, itemID, amount, () => { });
            }
        }

        /// <summary>
        /// The task ID is not used, so every failure shows the same warning.
        /// </summary>
        public void RewardFail(int taskID)
        {
            KatuyakuWarning.Show(MessageManager.Instance.GetSysMsgID(this.PackFullMsgID),
                                this.OKButtonMsgID,
                                () => { },
                                null);
        }
        #endregion General

        #endregion Public Method

        #region Private Method

        #region General

        /// <summary>
        /// Called from the Instance getter right after the placeholder component is added.
        /// </summary>
        private void Load()
        {
            StartCoroutine(this.LoadKatuyakuPage());
        }
        #endregion General

        #endregion Private Method

        #region IEnumerator

        private IEnumerator LoadKatuyakuPage()
        {
            // Blocks input while loading; LoadKatuyakuPageCallback turns it off again.
            Zenlebex.Framework.Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.LoadUI, 50);

            // Loads the screen prefab asynchronously and hands the result to
            // LoadKatuyakuPageCallback; this coroutine ends when that load finishes.
            yield return StartCoroutine(Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.InstancePrefabAsync
                                            (
                                            this.gameObject,
                                            this.LoadKatuyakuPageCallback,
                                            "ResourcesAB/CommonUINew/KatuyakuUI",
                                            "UI Root",
                                            true)
                                       );
        }
        #endregion IEnumerator

        #region Action

        private void LoadKatuyakuPageCallback(GameObject loadedGameObject, List<object> paraObj)
        {
            Zenlebex.Framework.Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.LoadUI);

            // Unity defers Destroy to the end of the frame. By the time the placeholder's
            // OnDestroy runs, _instance already points at the loaded component and is left
            // untouched.
            Destroy(KatuyakuUIMain._instance.gameObject);

            KatuyakuUIMain._instance = loadedGameObject.GetComponent<KatuyakuUIMain>();
            // Set before the object is activated so that the loaded component's Start, which runs
            // after activation, sees true and subscribes its handlers.
            KatuyakuUIMain.Isloaded = true;

            KatuyakuUIMain._instance.gameObject.SetActive(true);
        }
        #endregion Action

        #region Other Method
        /// <summary>
        /// Picks either the unique or the regular reward columns of the quest row, depending on the
        /// adapter's IsUniqueReward flag. It then maps type code 0, 1 or 2 to Money, Diamond or
        /// Item. For example, a unique reward with UniqueRewardType 1 yields Diamond with
        /// UniqueRewardID and UniqueRewardNumber. An unknown code logs an error and returns false
        /// with Item as the type. A task missing from the quest table returns false with zeros.
        /// </summary>
        private bool GetReceiveReward(int taskID,
                                      out AnimationSpecialGet.RewardType type,
                                      out int itemID,
                                      out int amount)
        {
            if (BaseData<int, DailyQuestData>.Data.ContainsKey(taskID))
            {
                DailyQuestData data = BaseData<int, DailyQuestData>.Data[taskID];

                // Indexes RewardState directly, so the adapter needs an entry for any task ID in
                // the quest table that reaches this line.
                bool isUniqueReward = KatuyakuDataAdapter.Instance.RewardState[taskID].IsUniqueReward;

                itemID = isUniqueReward ? data.UniqueRewardID : data.RewardID;
                amount = isUniqueReward ? data.UniqueRewardNumber : data.RewardNumber;

                int rewardType = isUniqueReward ? data.UniqueRewardType : data.RewardType;

                switch (rewardType)
                {
                    case 0:
                        type = AnimationSpecialGet.RewardType.Money;
                        break;

                    case 1:
                        type = AnimationSpecialGet.RewardType.Diamond;
                        break;

                    case 2:
                        type = AnimationSpecialGet.RewardType.Item;
                        break;

                    default:
                        type = AnimationSpecialGet.RewardType.Item;
                        CommonLogger.Error("[KatuyakuUIMain.GetReceiveReward] Reward type [" + rewardType + "] is not match.");
                        return false;
                }
                return true;
            }
            else
            {
                itemID = 0;
                amount = 0;
                type = AnimationSpecialGet.RewardType.Item;
                return false;
            }
        }

        #endregion Other Method

        #region Event

        private void OnUIVisible(int type, bool isVisible, string callerName)
        {
            // Only the ALL type shows or hides the whole screen; other types and callerName are
            // ignored.
            if ((int)DisappearBtnType.ALL == type)
            {
                this.gameObject.SetActive(isVisible);
            }
        }

        #endregion Event

        #region MonoBehaviour

        // Use this for initialization
        void Start()
        {
            // Only a component started while Isloaded is true attaches handlers; otherwise Start
            // does nothing.
            if (KatuyakuUIMain.Isloaded)
            {
                // Shows the page and keeps the warning hidden until RewardFail displays it.
                KatuyakuPage.gameObject.SetActive(true);
                KatuyakuWarning.gameObject.SetActive(false);

                KatuyakuDataAdapter.Instance.UpdateEventDel += UpdateInfo;
                KatuyakuDataAdapter.Instance.OnRewardSucceed += RewardSucceed;
                KatuyakuDataAdapter.Instance.OnRewardFailed += RewardFail;

                Zenlebex.Framework.Singleton<Zenlebex.Framework.UserInputManager>.
                Instance.UIEvent.AddUIVisiableEvent(OnUIVisible);
            }
        }

        void Update()
        {

        }

        /// <summary>
        /// Unsubscribes; the instance (not the placeholder the loaded page replaced) also clears
        /// itself and Isloaded, so the next Instance access loads the prefab again.
        /// </summary>
        void OnDestroy()
        {
            KatuyakuDataAdapter.Instance.UpdateEventDel -= UpdateInfo;
            KatuyakuDataAdapter.Instance.OnRewardSucceed -= RewardSucceed;
            KatuyakuDataAdapter.Instance.OnRewardFailed -= RewardFail;

            Zenlebex.Framework.Singleton<Zenlebex.Framework.UserInputManager>.
                Instance.UIEvent.RemoveUIVisiableEvent(OnUIVisible);

            if (_instance == this)
            {
                _instance = null;

                KatuyakuUIMain.Isloaded = false;
            }
        }
        #endregion MonoBehaviour
    }
}
