/*
 * Shows money, gems and action points in the top bar, runs the action point regeneration clock,
 * and opens the mail, event, social, main menu and purchase screens. Awake registers the static
 * instance and a UI visibility listener. Start subscribes the refresh methods to the shared
 * MainUIMediator's money, diamond, AP and mail events, and OnDestroy detaches them. The player is
 * found lazily by SetCurrentPlayer, which Update, RefreshAP and RefreshMail all call, so the bar
 * still works if it wakes before the player exists. Once the recovery time passes, Update turns
 * elapsed seconds into AP on the mediator, then redraws the countdown. MAIN visibility events show
 * or hide the shortcuts and counters, and they gate the mail badge.
 */
using System;
using Zenlebex.Framework;
using UnityEngine;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using System.Collections.Generic;
using System.Collections;

namespace OBDATEC
{
    /// <summary>
    /// Top bar holding money, gems and action points with a regeneration timer, plus the mail,
    /// event and social shortcuts and their badges.
    /// </summary>
    public class UIRootTopInfomation : MonoBehaviour
    {
        public static UIRootTopInfomation Instance
        {
            get
            {
                // Null until Awake has run. The last instance to wake replaces any earlier one.
                return _instance;
            }
        }

        // Method
        #region Public
        [ContextMenu("Clear")]
        public void ClearEventPlayerPrefs()
        {
            // The ContextMenu attribute lets this run from the component's Inspector menu in the
            // editor.
            EventListUtility.Clear();
        }
        public void OnClickMailButton()
        {
            // Taps made during a multi-touch gesture are ignored. The same guard is used on every
            // button here.
            if ( Input.touchCount <= 1 )
            {
                // Before the mail prefab has loaded, this returns the placeholder, and its Init
                // starts the load. Later taps reopen the real page directly.
                MailPageController.Instance.Init();
            }
        }
        public void OnClickKatuyakuButton()
        {
        }

        public void OnClickEventButton()
        {
            if (Input.touchCount <= 1)
            {
                EventListUIController.Instance.Init(null);
            }
        }
        
        public void OnClickSocialButton()
        {       
            if ( UnityEngine.Input.touchCount <= 1 )
            {
                CommunityPageController.Instance.Init();

                // The friend and block lists are replaced before the request, so the reply fills
                // empty lists.
                BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.MyFriendList = new ArrayList();
                BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.MyBlcakList = new ArrayList();
                BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.SendGetAllFriendList();
            }
        }

        public void OnClickMainUIOpen()
        {
            if (Input.touchCount <= 1)
            {
                UIMgrMainUI.Instance.Open();
                UIWorldMap.instance.Hide();
            }
        }
        

        public void OnClickAPPlus()
        {
            if (Input.touchCount <= 1)
            {
                // The coroutine runs on this component, so it stops if this object is disabled or
                // destroyed during the load.
                StartCoroutine(_kakinDBtnAsync());
            }
        }

        public void OnDiamondPlus()
        {
            if (Input.touchCount <= 1)
            {
                BasePlayerInfoMediator<MainUIMediator>.Instance.OpenDiamondMenu();
            }
        }
        

        public void SetEventNewSightSymbol()
        {
            bool isFirstSight = false;
            // Walks every calendar entry. The badge turns on if at least one entry is first sight.
            // It turns off otherwise, and also when the dictionary is empty.
            Dictionary<int, OBDATEC.Common.Calendar.CalendarChecker.CalandarDateForClient>.Enumerator calandarDateForClientEnumerator = CalendarUtility.MissionToCalandarDateForClientDic.GetEnumerator();
            while (calandarDateForClientEnumerator.MoveNext())
            {
                // Once one entry is first-sight, the short-circuit skips IsFirstSight for the
                // rest.
                isFirstSight = isFirstSight || EventListUtility.IsFirstSight(calandarDateForClientEnumerator.Current.Value);
            }
            UIUtility.ObjectSetActive(this._eventNewSightSymbol, isFirstSight, this);
        }

        private void Awake()
        {
            // The singleton is tested by its conversion to bool. If the test fails, no listener is
            // attached, and MAIN visibility changes never reach this bar.
            if (Zenlebex.Framework.Singleton
                    <Zenlebex.Framework.UserInputManager>.Instance)
            {
                Zenlebex.Framework.Singleton
                    <Zenlebex.Framework.UserInputManager>.Instance.
                    UIEvent.AddUIVisiableEvent(OnUIVisible);
            }
            else
            {
                Debug.LogError("[" + this + "Start] UserInputManager.Instance is null");
            }
            UIRootTopInfomation._instance = this;
        }

        private void Start()
        {
            // Labels are not filled here. Each one changes only when the mediator raises its
            // event.
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMoneyUpdated += RefreshMoney;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnDiamondUpdated += RefreshDiamond;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnAPUpdated += RefreshAP;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMailUpdated += RefreshMail;
            // If the player is not ready yet, Update keeps retrying every frame.
            SetCurrentPlayer();
        }

        private void OnDestroy()
        {
            if (Zenlebex.Framework.Singleton
                    <Zenlebex.Framework.UserInputManager>.Instance)
            {
                Zenlebex.Framework.Singleton
                    <Zenlebex.Framework.UserInputManager>.Instance.
                    UIEvent.RemoveUIVisiableEvent(OnUIVisible);
            }
            // These removals match the four subscriptions in Start. Without them, the mediator's
            // events would still hold and call this destroyed component.
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMoneyUpdated -= RefreshMoney;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnDiamondUpdated -= RefreshDiamond;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnAPUpdated -= RefreshAP;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMailUpdated -= RefreshMail;
        }

        private void Update()
        {
            // Both calls run before the null check below, so the player lookup and the calendar
            // check happen every frame, even without an AP label.
            SetCurrentPlayer();
            CalandarPerformance();

            if ( this._aptimeLabel == null || this._currentPlayer == null )
            {
                return;
            }

            // The AP cap is looked up by class, then by level.
            int maxApValue = CharAttrMainData.DataDict[(int) _currentPlayer.PlayerClass][_currentPlayer.PlayerLevel].ActionPoint;

            // At or above the cap no regeneration step runs, so APRecoverTime and the carried
            // seconds are left unchanged until AP drops.
            if ( BasePlayerInfoMediator<MainUIMediator>.Instance.AP >= maxApValue )
            {
                _aptimeLabel.text = "--:--";
            }
            else
            {
                // Regeneration is applied only when the next recovery time has passed.
                if ( DateTime.Now > BasePlayerInfoMediator<MainUIMediator>.Instance.APRecoverTime)
                {
                    // Elapsed time is measured from APNoticeTime, the moment the last step was
                    // applied, not from the recovery time.
                    float past = (float)(DateTime.Now - BasePlayerInfoMediator<MainUIMediator>.Instance.APNoticeTime).TotalSeconds;
                    float bonus = 0;

                    int bonusID = BasePlayerInfoMediator<MainUIMediator>.Instance.APBonusID;
                    // An unknown bonus id leaves the bonus at zero, so the plain Aprecover
                    // interval applies.
                    if (BaseData<int, CharacterMastery>.Data.ContainsKey(bonusID))
                    {
                        CharacterMastery characterMastery = BaseData<int, CharacterMastery>.Data[bonusID];
                        // AttributeValue is scaled by 0.01 and subtracted from the Aprecover
                        // interval.
                        bonus = characterMastery.AttributeValue * 0.01f;
                    }

                    // Seconds left over from the last step are added back, so partial progress
                    // carries over. For example, with Aprecover 300 and no bonus, 650 s elapsed
                    // plus 10 s carried gives 2.2. That adds 2 AP, carries 60 s, and makes the
                    // next point due in 240 s.
                    past += BasePlayerInfoMediator<MainUIMediator>.Instance.ActionPointCounter;
                    float extraAP = past / (BaseData<string, Constant>.Data["Aprecover"].Value01 - bonus);
                    BasePlayerInfoMediator<MainUIMediator>.Instance.ActionPointCounter = (extraAP - (int)extraAP) * (BaseData<string, Constant>.Data["Aprecover"].Value01 - bonus);
                    // The gained AP never pushes the total above the cap.
                    BasePlayerInfoMediator<MainUIMediator>.Instance.ReceiveUpdateAP(System.Math.Min(BasePlayerInfoMediator<MainUIMediator>.Instance.AP + (int)extraAP, maxApValue));
                    BasePlayerInfoMediator<MainUIMediator>.Instance.APRecoverTime = DateTime.Now.AddSeconds(BaseData<string, Constant>.Data["Aprecover"].Value01 - bonus - BasePlayerInfoMediator<MainUIMediator>.Instance.ActionPointCounter);
                    // APNoticeTime is reset to now, so the next elapsed measurement starts here.
                    // That is why the leftover seconds must live in ActionPointCounter.
                    BasePlayerInfoMediator<MainUIMediator>.Instance.APNoticeTime = DateTime.Now;
                }

                // Because the hours are dropped, a span of 3,903 seconds (1 h 5 min 3 s) is shown
                // as 05:03.
                TimeSpan dif = BasePlayerInfoMediator<MainUIMediator>.Instance.APRecoverTime - DateTime.Now;
                // Only the Minutes and Seconds parts of the span are shown.
                _aptimeLabel.text = string.Format("{0:00}:{1:00}", dif.Minutes, dif.Seconds);
            }
        }
        #endregion
        #region Private
        private void SetCurrentPlayer()
        {
            // Runs once, when the player first becomes available. It sets up event notifications
            // and the event badge.
            if (this._currentPlayer == null && MainPlayerInfoComponent.Current != null)
            {
                // The as cast gives null if Info is not a ClientPlugin.PlayerInfo. In that case
                // _currentPlayer stays null, and this whole block, including the notification
                // setup, runs again on the next call.
                this._currentPlayer =
                    MainPlayerInfoComponent.Current.Info as ClientPlugin.PlayerInfo;

                CalendarUtility.EventNotificationSetUp(EventListUtility.EventListDayRange);
                SetEventNewSightSymbol();
            }
        }

        private void RefreshMoney()
        {
            if (this._cplabel != null)
            {
                this._cplabel.text = (BasePlayerInfoMediator<MainUIMediator>.Instance.Money).ToString();
            }
        }

        private void RefreshDiamond()
        {
            if (this._diamondLabel != null)
            {
                this._diamondLabel.text = (BasePlayerInfoMediator<MainUIMediator>.Instance.Diamond).ToString();
            }
        }

        private void RefreshAP()
        {
            // Called first, so an AP update that arrives before Update has found the player can
            // still fill the label.
            SetCurrentPlayer();

            if (this._currentPlayer != null)
            {
                int apValue = BasePlayerInfoMediator<MainUIMediator>.Instance.AP;
                // Uses the same class-then-level lookup as Update, so the shown maximum and the
                // regeneration cap agree.
                int maxApValue = CharAttrMainData.DataDict[(int)_currentPlayer.PlayerClass][_currentPlayer.PlayerLevel].ActionPoint;
                this._aplabel.text = apValue.ToString() + "/" + maxApValue.ToString();
            }
        }

        private void RefreshMail()
        {
            if (UIRootTopInfomation._instance != null)
            {
                SetCurrentPlayer();

                // amount stays 0 when the label or the player is missing, and this hides the
                // badge.
                int amount = 0;
                if (this._mailNewLabel != null && this._currentPlayer != null)
                {
                    // The badge total adds both tabs. For example, 3 personal and 2 account mails
                    // show 5.
                    amount = this._currentPlayer.MailPersonalCount + this._currentPlayer.MailAccountCount;
                    this._mailNewLabel.text = amount.ToString();
                }
                // The badge is shown only while the main UI is visible and there is unread mail.
                UIUtility.ObjectSetActive(this._mailNewObject, amount > 0 && this._isvisible, this);
                UIUtility.ObjectSetActive(this._mailNewLabel.gameObject, amount > 0 && this._isvisible, this);
            }
        }

        private void OnUIVisible(int type, bool isVisible,string callerName)
        {
            // Only MAIN events matter. The mail page hides MAIN while it is open.
            if ((UIEventType)type == UIEventType.MAIN)
            {
                this._isvisible = isVisible;
                RefreshMail();
                // When the mail page closes, its TurnOff sends MAIN true. That brings back these
                // seven groups and recomputes the badge through RefreshMail above.
                UIUtility.TurnAll(_mailButtonObject, isVisible);
                UIUtility.TurnAll(_katuyakuButtonObject, isVisible);
                UIUtility.TurnAll(_eventButtonObject, isVisible);
                UIUtility.TurnAll(_socialButtonObject, isVisible);
                UIUtility.TurnAll(_cpobject, isVisible);
                UIUtility.TurnAll(_diamondObject, isVisible);
                UIUtility.TurnAll(_apobject, isVisible);
            }
        }

        private IEnumerator _kakinDBtnAsync()
        {
            // LoadUI stays blocked until _kakinDBtnAsyncCallback clears it, whether or not the
            // load succeeded.
            Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.LoadUI, 50);
            // Yielding on the inner coroutine keeps this one alive until the prefab load has
            // finished.
            yield return StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(this.gameObject, _kakinDBtnAsyncCallback, "ResourcesAB/CommonUINew/KakinDoubleButtonInfo", 
                                                                                                    "UI Root", true));
        }
        private void _kakinDBtnAsyncCallback(GameObject downloadedGameObject, List<object> paraObj)
        {
            Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.LoadUI);

            if (downloadedGameObject != null)
            {
                GameObject kakinUIObject = downloadedGameObject;
                KakinCheckInfo kakinDBtn = kakinUIObject.GetComponent<KakinCheckInfo>();
                if (kakinDBtn != null)
                {
                    // Opens the purchase dialog in its AP purchase mode with no extra arguments.
                    // If the prefab has no KakinCheckInfo, nothing is shown, but the block is
                    // already cleared.
                    kakinDBtn.TurnOn((int)KakinCheckInfo.KakinType.APBuyCheck, new object[0]);
                }
            }
        }

        private void CalandarPerformance()
        {
            // Update calls this every frame, so the mediator's check runs every frame, whether or
            // not the player is ready.
            BasePlayerInfoMediator<CalandarPerformanceMediator>.Instance.CheckDataAndCall();
        }
        #endregion
        #region Serialized variable
        [SerializeField]
        private GameObject _mailButtonObject;
        [SerializeField]
        private GameObject _mailNewObject;
        [SerializeField]
        private UILabel _mailNewLabel;
        [SerializeField]
        private GameObject _katuyakuButtonObject;
        [SerializeField]
        private GameObject _eventButtonObject;
        [SerializeField]
        private GameObject _socialButtonObject;
        [SerializeField]
        private GameObject _eventNewSightSymbol;

        [SerializeField]
        private GameObject _cpobject;
        [SerializeField]
        private UILabel _cplabel;
        [SerializeField]
        private GameObject _diamondObject;
        [SerializeField]
        private UILabel _diamondLabel;
        [SerializeField]
        private GameObject _apobject;
        [SerializeField]
        private UILabel _aplabel;
        [SerializeField]
        private UILabel _aptimeLabel;
        #endregion

        #region Normal variable
        private static UIRootTopInfomation _instance = null;
        private PlayerInfo _currentPlayer;
        private bool _isvisible = false;
        #endregion
    }
}
