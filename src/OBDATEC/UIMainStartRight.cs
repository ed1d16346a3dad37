/*
 * Drives a main-screen panel that shows the player's raid point total, the next raid point reward
 * tier, and a swipeable billboard card that cycles through three ranking types. OnTurnOn fills the
 * parallel type and title tables, wires the press and drag handlers on Listener, subscribes to the
 * mediator's billboard event and then requests all billboard score data; the card is first filled
 * when that event fires. Dragging adds up horizontal movement, and releasing steps the card one
 * type in the direction given by the sign of that movement. The step plays the tween in reverse,
 * swaps the text, then plays it forward, with input blocked throughout. OnTurnOff clears the
 * tables, tears down the banner controller and unsubscribes.
 */
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.Protocol;
using OBDATEC.Common;

namespace OBDATEC
{
    public class UIMainStartRight : UIObject
    {
        public UIPlayTween Tweener;
        public UISliderIndex SliderIndex;
        public UIEventListener Listener;
        public UILabel RPPoint;
        public UILabel RPRewardTitle;
        public UILabel RPRewardSubTitle;
        public UILabel RPRewardContent;
        public UILabel RPRewardAllFinished;

        public UILabel BillboardTitle;
        public UILabel BillboardRank;

        public MainUIBannerController BannerController;

        /// <summary>
        /// Number of billboard types. It must equal the lengths of _billboardType and
        /// _billboardTitle, because _typeIndex indexes both arrays.
        /// </summary>
        private const int _typeCount = 3;
        /// <summary>
        /// Position shared by both billboard arrays. GetTypeIndex keeps it within 0.._typeCount-1.
        /// </summary>
        private int _typeIndex = 0;
        /// <summary>
        /// Sum of drag x deltas since the last release. Only its sign is used, and it is reset to 0
        /// on each release.
        /// </summary>
        private float _momentumX = 0;
        private int[] _billboardType;
        private string _billboardSubTitle;
        private string[] _billboardTitle;
        protected override void OnTurnOn()
        {
            // Entry i is the billboard type passed to CurrentPlayer.GetCurrentRank, and it pairs
            // with the title key at the same position in _billboardTitle.
            _billboardType = new int[] { 1, 5, 6 };
            _billboardTitle = new string[] { "467", "644", "951" };
            _billboardSubTitle = Localization.Get("922");

            _momentumX = 0;
            SliderIndex.OnBannerInit(_typeCount, 0);
            Listener.onPress = OnPressEvent;
            Listener.onDrag = OnDragEvent;
            RPPoint.text = MainUIMediator.Instance.RaidPoint.ToString();
            SetRewardInfo();

            // The handler is attached before the request is sent, so it is already in place when
            // the reply's event is raised. It is removed in both OnTurnOff and OnDestroy.
            MainUIMediator.Instance.OnAllBillboardDataReceived += OnAllBillboardDataReceived;
            CurrentPlayer.SendRPCGetAllBillboardScoreData();

            // When the inspector field is empty, this falls back to a MainUIBannerController on
            // the same GameObject. If there is none, banner setup is skipped.
            if (BannerController == null)
            {
                BannerController = gameObject.GetComponent<MainUIBannerController>();
            }
            if (BannerController != null)
            {
                BannerController.Init();
            }

            base.OnTurnOn();
        }

        protected override void OnTurnOff()
        {
            _billboardType = null;
            _billboardTitle = null;
            _billboardSubTitle = null;

            if (BannerController == null)
            {
                BannerController = gameObject.GetComponent<MainUIBannerController>();
            }
            if (BannerController != null)
            {
                BannerController.SelfDestroy();
            }

            MainUIMediator.Instance.OnAllBillboardDataReceived -= OnAllBillboardDataReceived;
            base.OnTurnOff();
        }

        void OnDestroy()
        {
            // Unsubscribing here too keeps a destroyed panel that never went through OnTurnOff off
            // the mediator's event. Removing a handler that is not attached has no effect.
            MainUIMediator.Instance.OnAllBillboardDataReceived -= OnAllBillboardDataReceived;
        }

        void OnPressEvent(GameObject go, bool state)
        {
            // Only the release (state false) does anything; pressing down is ignored.
            if (!state)
            {
                // Momentum of 0 or less (a leftward drag, or a tap with no drag) moves to the next
                // type, and positive momentum moves back. For example, a leftward swipe at index 2
                // wraps to 0, and a rightward swipe at index 0 wraps to 2.
                _typeIndex = GetTypeIndex(_momentumX <= 0 ? true : false, _typeIndex);
                _momentumX = 0;
                SliderIndex.UpdateDisplay(_typeIndex);

                // All input stays blocked until the forward tween finishes, so a second swipe
                // cannot change _typeIndex in the middle of the transition.
                BlockingPanel.Instance.TurnOn(BlockingPanel.BlockingType.ALLType);
                // Runs when the reverse play ends. It writes the new billboard text between the
                // two plays, then starts the forward play, whose finish callback releases the
                // blocking panel.
                EventDelegate.Callback startTweenCallback = delegate()
                {
                    EventDelegate.Callback waitCallback = delegate()
                    {
                        BlockingPanel.Instance.TurnOff(BlockingPanel.BlockingType.ALLType);
                    };

                    SetBillboardInfo(_billboardType[_typeIndex], _billboardTitle[_typeIndex]);
                    // The handler list is cleared again so this callback does not fire a second
                    // time when the forward play finishes.
                    Tweener.onFinished.Clear();
                    Tweener.onFinished.Add(new EventDelegate(waitCallback));
                    Tweener.Play(true);
                };
                Tweener.onFinished.Clear();
                Tweener.onFinished.Add(new EventDelegate(startTweenCallback));
                // Play(false) plays the tween in reverse, which is the first half of the card
                // swap.
                Tweener.Play(false);
            }
        }

        /// <summary>
        /// Steps one position with wraparound: isPositive adds 1 and otherwise subtracts 1, always
        /// giving a value in 0.._typeCount-1.
        /// </summary>
        int GetTypeIndex(bool isPositive, int curTypeIndex)
        {
            if (isPositive)
            {
                curTypeIndex += 1;
                if (curTypeIndex >= _typeCount)
                {
                    return 0;
                }
            }
            else
            {
                curTypeIndex -= 1;
                if (curTypeIndex < 0)
                {
                    return _typeCount - 1;
                }
            }

            return curTypeIndex;
        }

        void OnDragEvent(GameObject go, Vector2 delta)
        {
            _momentumX += delta.x;
        }

        void OnAllBillboardDataReceived()
        {
            // When data arrives, the first type's rank is written, whatever _typeIndex currently
            // is.
            SetBillboardInfo(_billboardType[0], _billboardTitle[0]);
        }

        void SetBillboardInfo(int type, string localizeID)
        {
            int rank = CurrentPlayer.GetCurrentRank(type);
            BillboardTitle.text = Localization.Get(localizeID);
            // A rank of -1 is shown as "-". Any other rank is printed as a number, for example 12
            // gives "12 " followed by the subtitle.
            BillboardRank.text = rank == -1 ? "- " + _billboardSubTitle : rank + " " + _billboardSubTitle;
        }

        void SetRewardInfo()
        {
            // The query asks for ranking rewards of the RaidPoint subtype with the Match
            // condition.
            RewardListParam param = new RewardListParam();
            param.RankType = SystemRewardData.RewardSubType.RaidPoint;
            param.SubCondition = RewardConditionType.Match;
            param.BillboardType = SystemRewardData.SystemRewardSystemType.Ranking;

            List<SystemRewardData> list = RewardModelHelper.GetCurrentRewardList(param);
            // Takes the first reward in list order whose RangeStartValue is above the current raid
            // points. With 150 points and thresholds 100, 200, 300 in that order, the 200 tier is
            // shown.
            for (int i = 0; i < list.Count; ++i)
            {
                if (MainUIMediator.Instance.RaidPoint < list[i].RangeStartValue)
                {
                    List<MissionReward.Reward> itemRewards;
                    List<MissionReward.Reward> purchaseGroupRewards;
                    RewardModelHelper.SetMissionRewardList(list[i], out itemRewards, out purchaseGroupRewards);

                    RPRewardTitle.text = Localization.Get(list[i].RewardTitle);
                    RPRewardContent.text = RewardModelHelper.GetRewardContent(list[i], itemRewards, purchaseGroupRewards);
                    // The subtitle shows the threshold followed by the current points in
                    // parentheses, for example "200(150)" between the two localized words.
                    RPRewardSubTitle.text = Localization.Get("230") + " " + list[i].RangeStartValue + "(" + MainUIMediator.Instance.RaidPoint + ") " + Localization.Get("628");
                    RPRewardAllFinished.text = string.Empty;
                    return;
                }
            }

            // This is reached when the list is empty or no threshold is above the current points.
            // The tier fields are blanked and only the all-finished label is shown.
            RPRewardTitle.text = string.Empty;
            RPRewardContent.text = string.Empty;
            RPRewardSubTitle.text = string.Empty;
            RPRewardAllFinished.text = Localization.Get("1034");

            return;
        }
    }
}
