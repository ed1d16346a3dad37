/*
 * Fills one row of the infinite event list from a SceneMain record: localized name, recommended
 * level, up to three reward icons filtered by the player's class, remaining or waiting time,
 * target NPC, new tag and an optional sprite. Init takes the row state from the calendar's running
 * time. It overrides that state to Walking when the saved auto-walk mission id equals this
 * mission, then shows the matching display object. A click hands the row to EventListUIController,
 * which starts auto-movement to the NPC resolved from the mission group and closes the list.
 */
using UnityEngine;

using OBDATEC;
using OBDATEC.Common;
using Zenlebex.Framework;

namespace OBDATEC
{
    /// <summary>
    /// 活动任务条目
    /// </summary>
    public class EventBehavior : InfiniteItemBehavior
    {

        private enum EventState
        {
            Open,    //活动处于开启状态
            Close,   //关闭
            Walking, //正在前往（存在点击了但是没有关闭列表的情况）
        }

        /// <summary>
        /// Capacity of the reward icon row. _getItemIcon must hold at least this many sprites,
        /// because Init hides the unused slots by index.
        /// </summary>
        private const int _maxIconCount = 3;

        [SerializeField] private UISprite[] _getItemIcon;
        [SerializeField] private UILabel _missionName;
        [SerializeField] private UILabel _missionLevel;
        [SerializeField] private UILabel _remainTimeMinute;
        [SerializeField] private UILabel _remainTimeHour;
        [SerializeField] private UISprite _newTag;
        [SerializeField] private GameObject _missionIsOpenDisplay;
        [SerializeField] private GameObject _missionIsCloseDisplay;
        [SerializeField] private GameObject _walkingDisplay;
        /// <summary>
        /// Localization key put before the count while the activity runs; _waitStartTime is used
        /// instead while it has not started.
        /// </summary>
        [SerializeField] private string _remainTime = "1050";
        [SerializeField] private string _waitStartTime = "1027";
        [SerializeField] private int _youbiNpcID = 50099999;
        [SerializeField] private int _worldBossNpcID = 50099999;
        [SerializeField] private int _trainNpcID = 50099993;
        [SerializeField] private UISprite _eventSprite;

        private int _targetNpcID;

        private SceneMain _sceneMaindata;

        /// <summary>
        /// Slots filled so far during Init. SetRewardItemID increments it only when an icon record
        /// exists, so it is also the index of the next free slot.
        /// </summary>
        private int _setItemCount = 0;

        /// <summary>
        /// Set by SetRemainTime, then possibly overridden to Walking in Init before ChangeShowState
        /// applies it.
        /// </summary>
        private EventState _currentState;

        public int TargetNpcID
        {
            get { return _targetNpcID; }
        }

        public int ThisMissionID
        {
            get
            {
                // Returns 0 before Init has loaded a record.
                if (_sceneMaindata != null)
                {
                    return _sceneMaindata.ID;
                }
                return 0;
            }
        }

        /// <summary>
        /// 任务种类ID
        /// </summary>
        public int MissionBusinessType
        {
            get
            {
                if (_sceneMaindata != null)
                {
                    return _sceneMaindata.MissionGroup;
                }
                return 0;
            }
        }

        /// <summary>
        /// 初始化条目
        /// </summary>
        /// <param name="data">任务ID</param>
        public override void Init(object data)
        {
            // data must be a boxed int. Null or unknown ids leave the row unchanged.
            if (data != null && BaseData<int, SceneMain>.Data.ContainsKey((int)data))
            {
                //获取数据
                _sceneMaindata = BaseData<int, SceneMain>.Data[(int)data];

                //设置任务名字
                UIUtility.SetLabelText(_missionName, Localization.Get("CH" + _sceneMaindata.MissionType));

                //设置等级
                if (_sceneMaindata.RecommendedLV != 0)
                {
                    // When the recommended level is 0, the level label is left as it was.
                    UIUtility.SetLabelText(_missionLevel, Localization.Get("173") + " " + _sceneMaindata.RecommendedLV.ToString());
                }

                //设置显示物品
                _setItemCount = 0;
                // Stops once three icons are set. Items found in EquipData are shown only when
                // their CareerLimit equals the player's class. Ids absent from EquipData are shown
                // whenever an icon exists. Example: for ShowItems [A (equip, other class), B (not
                // equip), C, D], each with icons, slots 0..2 become B, C, D.
                for (int i = 0; i < _sceneMaindata.ShowItems.Count && _setItemCount < _maxIconCount; i++)
                {
                    if (BaseData<int, EquipData>.Data.ContainsKey(_sceneMaindata.ShowItems[i]))
                    {
                        EquipData data2 = BaseData<int, EquipData>.Data[_sceneMaindata.ShowItems[i]];
                        ClientPlugin.PlayerInfo playerInfo = MainPlayerInfoComponent.Current.Info as ClientPlugin.PlayerInfo;
                        if (data2.CareerLimit == playerInfo.PlayerClass)
                        {
                            SetRewardItemID(_sceneMaindata.ShowItems[i], _setItemCount);
                        }
                    }
                    else
                    {
                        SetRewardItemID(_sceneMaindata.ShowItems[i], _setItemCount);
                    }
                }

                // Hides every slot from the first unfilled one up to the capacity.
                for (int i = _setItemCount; i < _maxIconCount; i++)
                {
                    _getItemIcon[i].gameObject.SetActive(false);
                }

                SetRemainTime();

                SetTargetNpc();

                // The PlayerPrefs key holds the mission id currently being auto-walked to, with 0
                // after clearing. A rebuilt row for that mission therefore shows the walking
                // display.
                if(PlayerPrefs.GetInt(EventListUIController.Instance.EventButtonIsOn) == _sceneMaindata.ID)
                {
                    _currentState = EventState.Walking;
                }

                ChangeShowState();

                if (IsNewQuest(_sceneMaindata.ID))
                {
                    _newTag.gameObject.SetActive(true);
                }
                else
                {
                    _newTag.gameObject.SetActive(false);
                }

                // Marks the mission's calendar entry as seen, but only for missions mapped to a
                // calendar date.
                SetMissionIsSight();

                if (!string.IsNullOrEmpty(_sceneMaindata.EventListSpriteName))
                {
                    UIUtility.ObjectSetActive(_eventSprite, true);
                    UIUtility.SetSprite(_eventSprite, _sceneMaindata.EventListSpriteName);
                }
                else
                {
                    UIUtility.ObjectSetActive(_eventSprite, false);
                }
            }


        }

        /// <summary>
        /// 自动移动
        /// </summary>
        public void OnClickAutoMove()
        {
            // Requires a resolved NPC and an active joystick; otherwise the click does nothing.
            // Any running auto-move is cancelled before the controller starts the new one and
            // closes the list.
            if (_targetNpcID != 0 && Singleton<UserInputManager>.Instance.JoystickMediator.IsActive)
            {
                MainPlayerAutoMove.Instance.CancalAutoMove();

                EventListUIController.Instance.StartAutoMove(this);
                EventListUIController.Instance.OnClickCloseButton();
                MainPlayerAutoMove.IsGuideUI = false;
            }
        }

        /// <summary>
        /// 设置为正在开启状态
        /// </summary>
        public void SetOpen()
        {
            UIUtility.ObjectSetActive(_missionIsOpenDisplay, true);
            UIUtility.ObjectSetActive(_walkingDisplay, false);
            UIUtility.ObjectSetActive(_missionIsCloseDisplay, false);
        }

        /// <summary>
        /// 设置为未开启状态
        /// </summary>
        public void SetClose()
        {
            UIUtility.ObjectSetActive(_missionIsOpenDisplay, false);
            UIUtility.ObjectSetActive(_walkingDisplay, false);
            UIUtility.ObjectSetActive(_missionIsCloseDisplay, true);
        }

        /// <summary>
        /// 设置为正在行进中的任务
        /// </summary>
        public void SetWalking()
        {
            UIUtility.ObjectSetActive(_missionIsOpenDisplay, false);
            UIUtility.ObjectSetActive(_walkingDisplay, true);
            UIUtility.ObjectSetActive(_missionIsCloseDisplay, false);
        }

        /// <summary>
        /// 设置奖励用图标
        /// </summary>
        /// <param name="id">Item.csv的id</param>
        private void SetRewardItemID(int id, int index)
        {
            if (BaseData<string, Icontable>.Data.ContainsKey(id.ToString()))
            {
                Icontable item = BaseData<string, Icontable>.Data[id.ToString()];
                _getItemIcon[index].gameObject.SetActive(true);
                _getItemIcon[index].spriteName = item.IconID;
                UIAtlasLoader.LoadAtlas(id, _getItemIcon[index], AvatarHelper.Instance);
                _setItemCount++;
            }
        }

        /// <summary>
        /// 设置剩余时间
        /// </summary>
        private void SetRemainTime()
        {
            // A positive value is the seconds left before the running activity ends. Otherwise the
            // row is treated as closed and shows the time until start.
            int time = CalendarComponent.Instance.ActivityRunningLeftTime(EventListUtility.CurrentCalendarTypes, _sceneMaindata.ID);

            if (time > 0)
            {
                _currentState = EventState.Open;

                UIUtility.ObjectSetActive(_missionIsOpenDisplay, false);
                UIUtility.ObjectSetActive(_missionIsOpenDisplay, true);

                // Integer division truncates: 90000 s gives 90000 / 86400 = 1, 7200 s gives 2, and
                // 3599 s gives 59 minutes. Each count is followed by its own localized unit label.
                if (time > 86400)
                {
                    _remainTimeMinute.gameObject.SetActive(false);
                    _remainTimeHour.gameObject.SetActive(true);
                    _remainTimeHour.text = Localization.Get(_remainTime) + " " + (time / 86400).ToString() + Localization.Get("474");
                }
                else if (time > 3600)
                {
                    _remainTimeMinute.gameObject.SetActive(false);
                    _remainTimeHour.gameObject.SetActive(true);
                    _remainTimeHour.text = Localization.Get(_remainTime) + " " + (time / 3600).ToString() + Localization.Get("475");
                }
                else
                {
                    _remainTimeMinute.gameObject.SetActive(true);
                    _remainTimeHour.gameObject.SetActive(false);
                    _remainTimeMinute.text = Localization.Get(_remainTime) + " " + (time / 60).ToString() + Localization.Get("476");
                }
            }
            else
            {
                time = CalendarComponent.Instance.ActivityRunningWillStartTime(EventListUtility.CurrentCalendarTypes, _sceneMaindata.ID);

                _currentState = EventState.Close;

                UIUtility.ObjectSetActive(_missionIsCloseDisplay, true);
                UIUtility.ObjectSetActive(_missionIsOpenDisplay, false);
                // The absolute value keeps the displayed count positive whatever sign the start
                // time comes back with.
                time = Mathf.Abs(time);
                if (time > 86400)
                {
                    _remainTimeMinute.gameObject.SetActive(false);
                    _remainTimeHour.gameObject.SetActive(true);
                    _remainTimeHour.text = Localization.Get(_waitStartTime) + " " + (time / 86400).ToString() + Localization.Get("474");
                }
                else if (time > 3600)
                {
                    _remainTimeMinute.gameObject.SetActive(false);
                    _remainTimeHour.gameObject.SetActive(true);
                    _remainTimeHour.text = Localization.Get(_waitStartTime) + " " + (time / 3600).ToString() + Localization.Get("475");
                }
                else
                {
                    _remainTimeMinute.gameObject.SetActive(false);
                    _remainTimeHour.gameObject.SetActive(true);
                    _remainTimeHour.text = Localization.Get(_waitStartTime) + " " + (time / 60).ToString() + Localization.Get("476");
                }
            }
        }

        /// <summary>
        /// 设置目标NPC id
        /// </summary>
        private void SetTargetNpc()
        {
            // When the mission group has no navigation entry, _targetNpcID keeps its previous
            // value (initially 0) and an error is logged. OnClickAutoMove ignores 0.
            if (BaseData<int, NavigationMap>.Data.ContainsKey(_sceneMaindata.MissionGroup))
            {
                _targetNpcID = BaseData<int, NavigationMap>.Data[_sceneMaindata.MissionGroup].NpcID;
                return;
            }
            Debug.LogError("[EventBehavior.SetTargetNpc] No such MissionGroupID : " + _sceneMaindata.MissionGroup);
        }

        /// <summary>
        /// 是否是新的任务
        /// </summary>
        /// <param name="missionID"></param>
        /// <returns></returns>
        private bool IsNewQuest(int missionID)
        {
            // A mission counts as new until EventListUtility records it as played.
            return !EventListUtility.IsMissionPlayed(missionID);
        }

        /// <summary>
        /// 根据当前的状态改变显示
        /// </summary>
        private void ChangeShowState()
        {
            switch (_currentState)
            {
                case EventState.Open:
                    SetOpen();
                    break;
                case EventState.Close:
                    SetClose();
                    break;
                case EventState.Walking:
                    SetWalking();
                    break;
            }
        }

        private void SetMissionIsSight()
        {
            if (CalendarUtility.MissionToCalandarDateForClientDic.ContainsKey(_sceneMaindata.ID))
            {
                EventListUtility.ChangeSightInfo(CalendarUtility.MissionToCalandarDateForClientDic[_sceneMaindata.ID], true);
            }
        }

    }

}
