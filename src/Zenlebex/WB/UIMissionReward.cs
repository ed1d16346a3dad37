/*
 * Drives a two-page mission result screen. InitBonus copies a JSON reward object into the integer
 * array Value, with one slot per ValueIndex name, builds the page-two icon grid, and picks a
 * normal or raid display set; OpenBonus then starts playback. On each LateUpdate a counter state
 * machine runs: UpdateCondition for the normal set, UpdateRaidSet for the raid set. It moves
 * CurrentValue or CurrentRaidInfo toward the targets in Value and redraws labels through
 * CoinAndCondition or SetRaidDisplayValue. OnSkip jumps page one forward in stages, and OnConfirm
 * goes from page one to page two and then to CloseUI, which hands the reward JSON on and destroys
 * the object after an optional delay. The static Instance first returns a placeholder that loads
 * the real prefab asynchronously; SelfCallback replays the placeholder's InitBonus and OpenBonus
 * calls into the loaded copy and swaps it in.
 */
using LitJson;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;
using ClientPlugin = OBDATEC.ClientPlugin;

namespace Zenlebex.WB
{
    using Zenlebex.Framework;
    using Zenlebex.Framework.Logging;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Reward screen component. The copy loaded from the prefab has IsReady set and drives the UI.
    /// The placeholder made by Instance has _isDummy set and only records TmpReward and _isBonus
    /// until its replacement arrives.
    /// </summary>
    public class UIMissionReward : MonoBehaviour
    {
        /// <summary>
        /// True while the placeholder's prefab load is pending, so Instance does not start a second
        /// load. SelfCallback clears it whether or not the load produced an object. While it is
        /// true and _instance is null, Instance returns null.
        /// </summary>
        public static bool IsInitSelf = false;
        /// <summary>
        /// Starts as RewardPage.One, the enum default. GotoPage2 switches it to Two, and OnConfirm
        /// branches on it to decide between going to page two and closing.
        /// </summary>
        private RewardPage _nowPage;
        /// <summary>
        /// Returns the Diamond slot (index 5) of Value, or 0 while Value is null or has fewer than
        /// 19 entries. InitBonus allocates exactly 19, so the property is non-zero only after
        /// InitBonus has run with a diamond amount. The InteractiveDiamond slot is not included;
        /// OnConfirm and OpenBonus pass this number to the diamond animation.
        /// </summary>
        public int DiamondReward
        {
            get
            {
                if (this.Value == null)
                {
                    return 0;
                }
                if (this.Value.Length < 0x13)
                {
                    return 0;
                }
                return this.Value[5];
            }
        }
        private static UIMissionReward _instance;
        /// <summary>
        /// Makes the body of Start run once. Start is called by Unity and also directly by
        /// InitBonus, OpenBonus and SelfCallback, whichever happens first.
        /// </summary>
        private bool _isStart;
        /// <summary>
        /// Set only on the placeholder created by Instance. OnDestroy and OnDisable skip their
        /// teardown when it is set, so destroying the placeholder in SelfCallback leaves the menu,
        /// audio and blocking panel alone.
        /// </summary>
        private bool _isDummy;
        /// <summary>
        /// Index into _iconList of the icon currently being tweened in on page two; InitBonus
        /// resets it to 0 and OnItemShowFinished advances it.
        /// </summary>
        private int _nowItemShow;
        /// <summary>
        /// Level-up popup created by _levelUpCallback. While it is set, the final counter states do
        /// not call OnFinished; LateUpdate destroys it after DestroyTime and calls OnFinished then.
        /// </summary>
        private GameObject _levelUPAnime;
        /// <summary>
        /// Set on the first OpenBonus call, which also blocks later calls. The placeholder sets it
        /// too, even without IsReady, so SelfCallback knows to replay OpenBonus on the loaded copy.
        /// </summary>
        private bool _isBonus;
        /// <summary>
        /// Coarse page-one stage that OnSkip switches on. The counters also move it forward (RP to
        /// RPOver, TotalEXP to EXPOver, BonusTotalEXP to BonusOver), so a skip continues from
        /// wherever counting has reached.
        /// </summary>
        private Page1State _page1State;
        /// <summary>
        /// Set by the first OnSkip after it has added the whole remaining exp to CurrentExp. From
        /// then on the TotalEXP, BonusTotalEXP and ExpBar counters still move their own values but
        /// stop adding to CurrentExp, so the exp is not counted twice.
        /// </summary>
        private bool _isExpAdded;
        private const string _resultCountAudioName = "S_UI_Billing";
        private const string _rewardBgmName = "billing";
        /// <summary>
        /// Page one counts as empty when the Money, InteractiveMoney, Exp and InteractiveExp slots
        /// are all zero. Time, RP and JobExp are not part of this test.
        /// </summary>
        private bool IsPage1EmptyReward
        {
            get
            {
                if (this.Value == null)
                {
                    return true;
                }
                if ((((this.Value[3] != 0) || (this.Value[4] != 0)) || (this.Value[11] != 0)) || (this.Value[12] != 0))
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Page two counts as empty when both MemoryFragment slots are zero and no icon was built.
        /// It depends on _iconList, so it is only meaningful after InitBonus has filled the grid.
        /// </summary>
        private bool IsPage2EmptyReward
        {
            get
            {
                if (this.Value == null)
                {
                    return true;
                }
                if (((this.Value[7] != 0) || (this.Value[8] != 0)) || (this._iconList.Count != 0))
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// True when both the Diamond and InteractiveDiamond slots are zero, or when Value is null.
        /// </summary>
        private bool IsEmptyDiamondReward
        {
            get
            {
                if (this.Value == null)
                {
                    return true;
                }
                if ((this.Value[5] != 0) || (this.Value[6] != 0))
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Empty only when page one, page two and diamonds are all empty and the JobExp slot (index
        /// 9) is zero. A JobExp-only reward therefore still plays the result music and runs the
        /// normal flow.
        /// </summary>
        private bool IsEmptyReward
        {
            get
            {
                if (this.Value == null)
                {
                    return true;
                }
                bool isEmpty = (this.IsPage1EmptyReward && this.IsPage2EmptyReward) && this.IsEmptyDiamondReward;
                if (this.Value[9] != 0)
                {
                    isEmpty = false;
                }
                return isEmpty;
            }
        }
        /// <summary>
        /// Used both as the column spacing and as the row height of the page-two grid, and by
        /// OnItemShowFinished to decide when to scroll. With the default 125, row 2 starts 250
        /// units down.
        /// </summary>
        public float Page2IconGap = 125f;
        public float Page2IconTopGap = 10f;
        public float Page2TitleLeftGap = -65f;
        public float Page2TitleTopGap = 50f;
        public float Page2TitleHeight = 20f;
        /// <summary>
        /// Icons per grid row. _initPage2Bonus places an icon at column iconCount % this and row
        /// iconCount / this.
        /// </summary>
        public int Page2IconRowCount = 7;
        /// <summary>
        /// Slots follow Page1ElementIndex order; the code indexes them with raw numbers, and slot
        /// 10 (ConfirmBtn) is the confirm button shown when a page finishes. RewardDisplayerPage1
        /// uses the same slot numbers.
        /// </summary>
        public GameObject[] Page1Element;
        public GameObject[] Page2Element;
        public GameObject NormalRewardSet;
        public GameObject RaidRewardSet;
        public AbilityDisplayer[] RewardDisplayerPage1;
        public UILabel ItemTitle;
        public TweenPosition TweenPos1;
        public TweenPosition TweenPos2;
        public UILabel Title;
        public UIProgressBar RewardBar;
        public UIProgressBar RewardBar2;
        public UIGrid ItemGrid;
        /// <summary>
        /// Indexed with the same slot numbers; only slots 1, 3 and 6 are switched on, by the bonus
        /// cases of CoinAndCondition.
        /// </summary>
        public GameObject[] BonusIcon;
        public GameObject ItemNormalIcon;
        public GameObject ItemRareIcon;
        public GameObject ItemInteractiveNormalIcon;
        public GameObject ItemInteractiveRareIcon;
        /// <summary>
        /// Items whose quality from ItemDataUtility is at or above this value get the rare icon
        /// prefab instead of the normal one.
        /// </summary>
        public int RareQuality = 3;
        public UIPlayTween ItemPlayTween;
        public GameObject[] Page2PreBackground;
        public UILabel ItemInfo;
        public UISprite Rank;
        public UITexture RankIcon;
        /// <summary>
        /// Indexed by the RANK slot (Value[0]); InitBonus only reads it when that value is below 5,
        /// and entry 0 is an empty sprite name.
        /// </summary>
        public string[] SpriteName = new string[] { string.Empty, "shareUI_word_S", "shareUI_word_A", "shareUI_word_B", "shareUI_word_C" };
        /// <summary>
        /// Indexed like SpriteName; the chosen name is appended to "ResourcesAB/UI/" and loaded
        /// asynchronously into RankIcon.
        /// </summary>
        public string[] RankIcomName = new string[] { string.Empty, "RankUI_icon01", "RankUI_icon02", "RankUI_icon03", "RankUI_icon03" };
        public string TitleLocalize = "393";
        private const string _localizeReward = "392";
        public string EmptyLocalize = "802";
        private const string _localizeCharLv = "432";
        private const string _localizeEmpty = "589";
        private const string _localizeNextExp = "823";
        /// <summary>
        /// Nineteen ints filled by InitBonus, where index i holds the JSON field named by
        /// ValueIndex i, or 0 when that field is missing. All counters and empty checks read their
        /// targets from here.
        /// </summary>
        public int[] Value;
        /// <summary>
        /// Raid display rows; slots 0, 1, 3, 4, 5 and 6 are written by SetRaidDisplayValue and
        /// _processExp, and SetPageElementActive skips null entries.
        /// </summary>
        public AbilityDisplayer[] RaidTypeRewardDisplayInfo;
        /// <summary>
        /// JSON key of the array of ID/Count objects read by the Stable section of _initPage2Bonus;
        /// the next constant is the key read by the Interactive section, whose objects also carry
        /// RewardIconName.
        /// </summary>
        private const string rewardTypeName = "Reward";
        private const string rewardInteractiveTypeName = "InteractiveReward";
        public UISprite NextScoreRewardIcon;
        /// <summary>
        /// Counts icons created by the Memory and Stable sections. The Interactive section starts
        /// its merge search at this index of _iconList; the count is bumped before the controller
        /// check, so it equals that start index only while every instantiated prefab has a
        /// UIMissionRewardIconController.
        /// </summary>
        private int _stableRewareCount;
        /// <summary>
        /// Raw reward JSON. It is stored before the IsReady check so the placeholder keeps it for
        /// SelfCallback, and CloseUI serialises it with ToJson to hand on.
        /// </summary>
        public JsonData TmpReward;
        private List<UIMissionRewardIconController> _iconList = new List<UIMissionRewardIconController>();
        /// <summary>
        /// These three hold the _iconList index of each section's first icon, or -1 when the
        /// section is empty. setPage2TitleVisible compares them with _nowItemShow to reveal each
        /// section title just before its first icon animates.
        /// </summary>
        private int _page2MemoryIndex = -1;
        private int _page2StableIndex = -1;
        private int _page2InteractiveIndex = -1;
        /// <summary>
        /// Whether the Memory, Stable and Interactive sections each got at least one icon. Later
        /// sections move down by Page2TitleHeight for every earlier title that is shown.
        /// </summary>
        private bool[] _page2RewardTitleShow = new bool[3];
        /// <summary>
        /// Last grid row used, as returned by the Interactive pass of _initPage2Bonus.
        /// </summary>
        private int _totalPage2Row;
        /// <summary>
        /// Set once OnItemShowFinished has scrolled the clip panel. If it stays false the scroll
        /// view is disabled when all icons have been shown.
        /// </summary>
        private bool _isPanelMove;
        public string[] Page2TitleLocalize = new string[] { "[UIMissionReward]記憶碎片LocalizationID", "[UIMissionReward]任務道具LocalizationID", "[UIMissionReward]追加道具LocalizationID" };
        public DateTime DestroyTime;
        public int LevelUpLiveSecond;
        /// <summary>
        /// Player's total exp as displayed. OpenBonus seeds it from the "Exp" property, the exp
        /// counters and OnSkip raise it, and _processExp turns it into a level and bar fill.
        /// </summary>
        public float CurrentExp;
        /// <summary>
        /// Amount added to a page-one counter each frame. Start seeds it from IncreaseRate, and
        /// UpdateCondition replaces it through CalculateIncreaseRate whenever the counting target
        /// changes.
        /// </summary>
        private int _valueIncreaseRate = 1;
        /// <summary>
        /// Target the current rate was computed for. The -1 start differs from any non-negative
        /// target, so the first target seen triggers a computation.
        /// </summary>
        private int _cacheValueChange = -1;
        public GameObject SkipPanel;
        public GameObject TweenerSet;
        public bool IsReady;
        /// <summary>
        /// Running page-one values, indexed like Page1ElementIndex. Slot 7 tracks how much exp the
        /// total-exp counters have already added into CurrentExp, which OnSkip relies on.
        /// </summary>
        public float[] CurrentValue = new float[8];
        public Color BonusCoinNumColor;
        public Color BonusDiamondNumColor;
        public Color BonusMemoryFragmentNumColor;
        public Color BonusExpNumColor;
        public UILabel[] Page2TitleLabel;
        /// <summary>
        /// Starts as Normal, the enum default, so LateUpdate runs UpdateCondition before InitBonus.
        /// That stays idle because State also starts at Count.
        /// </summary>
        private RewardSet _currentRewardSet;
        /// <summary>
        /// Running raid values. Slot 0 is time, 1 is the score just earned, 2 the total score, 5
        /// exp and 6 the exp bar; InitRaidInfo holds the starting points that UpdateRaidSet
        /// measures each gain from.
        /// </summary>
        public float[] CurrentRaidInfo = new float[7];
        public float[] InitRaidInfo = new float[7];
        /// <summary>
        /// Seconds delayCloseUI waits before destroying the screen. Start sets it to 0.1 in the
        /// Classroom scene type and 2 elsewhere, and it is skipped for an empty reward.
        /// </summary>
        public float DelayCloseUITime;
        public GameObject BlackButton;

        /// <summary>
        /// Invoked once by delayCloseUI and then set to null, so every subscriber is dropped after
        /// the screen closes.
        /// </summary>
        public static event Action OnCloseUI;

        /// <summary>
        /// Lazily creates a bare GameObject with this component and calls InitSelf, which marks it
        /// as the placeholder and starts loading the real prefab. Callers receive the placeholder
        /// until SelfCallback swaps the loaded copy into _instance; delayCloseUI clears _instance
        /// so the next access starts over.
        /// </summary>
        public static UIMissionReward Instance
        {
            get
            {
                if ((_instance == null) && !IsInitSelf)
                {
                    IsInitSelf = true;
                    GameObject target = new GameObject();
                    if (target != null)
                    {
                        _instance = target.AddComponent<UIMissionReward>();
                        _instance.InitSelf();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Copies the reward JSON into Value, resets all counters, builds the page-two grid and
        /// picks the display set. On the placeholder only TmpReward is stored; SelfCallback calls
        /// this again on the loaded copy.
        /// </summary>
        public void InitBonus(JsonData data)
        {
            // Runs the one-time Start setup first, because the counting and localized title depend
            // on it, even when this is called before Unity's own Start.
            this.Start();
            // Storing TmpReward ahead of the IsReady check is what lets the placeholder hand the
            // data on. A null argument keeps the previous TmpReward.
            if (data != null)
            {
                this.TmpReward = data;
            }
            if (this.IsReady)
            {
                Zenlebex.Framework.Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, false, "UIMissionReward.InitBonus");
                BusinessMenu.SetOpen();
                // JsonData is used through IDictionary so Contains can test each key; fields
                // missing from the JSON leave their slot at 0.
                IDictionary dictionary = data;
                this.Value = new int[0x13];
                // Each index is turned into its ValueIndex name as the JSON key. For example,
                // index 3 reads the "Money" field and index 11 reads "Exp".
                for (int i = 0; i < 0x13; i++)
                {
                    ValueIndex index = (ValueIndex)i;
                    this.Value[i] = 0;
                    if (dictionary.Contains(index.ToString()))
                    {
                        this.Value[i] = (int)data[index.ToString()];
                    }
                }
                // Only ranks 0 to 4 choose a sprite; other values keep whatever sprite Rank
                // already had.
                if (this.Value[0] < 5)
                {
                    this.Rank.spriteName = this.SpriteName[this.Value[0]];
                }
                this.CurrentValue = new float[8];
                for (int j = 0; j < 8; j++)
                {
                    this.CurrentValue[j] = 0f;
                }
                // Every page-one element starts hidden; CoinAndCondition reveals each one as
                // counting reaches it, which produces the one-by-one appearance.
                this.SetPageElementActive(RewardPage.One, false);
                this.CurrentRaidInfo = new float[7];
                this.InitRaidInfo = new float[7];
                for (int k = 0; k < 7; k++)
                {
                    this.CurrentRaidInfo[k] = 0f;
                    this.InitRaidInfo[k] = 0f;
                }
                // For MissionGroup 7 the total-score counter starts at BossRecord minus
                // PlayerDealDamage so it can climb by the damage. For example, BossRecord 1000 and
                // damage 300 start it at 700, and UpdateRaidSet then raises it to 1000. Group 5
                // does the same with AtkTrainingRecord and AddScore.
                if (BaseData<int, SceneMain>.Data[this.Value[1]].MissionGroup == 7)
                {
                    this.CurrentRaidInfo[2] = this.Value[0x10] - this.Value[15];
                    this.InitRaidInfo[2] = this.Value[0x10] - this.Value[15];
                }
                else if (BaseData<int, SceneMain>.Data[this.Value[1]].MissionGroup == 5)
                {
                    this.CurrentRaidInfo[2] = this.Value[0x12] - this.Value[0x11];
                    this.InitRaidInfo[2] = this.Value[0x12] - this.Value[0x11];
                }
                // Kept for CloseUI, which passes it on together with the reward JSON in the battle
                // map case.
                this._curMissionSceneMainID = this.Value[1];
                this._nowItemShow = 0;
                this._iconList.Clear();
                this._stableRewareCount = 0;
                // Both the tweener set and skip panel stay hidden until OpenBonus shows them.
                this.SetAllVisible(false);
                // Sections are laid out in order Memory, Stable, Interactive, each starting on the
                // row after the previous section's last row. For example, 9 memory icons with 7
                // per row fill rows 0 and 1 and return 1, so Stable starts at row 2; an empty
                // Stable section returns 1 again, so Interactive also starts at row 2.
                int startRow = -1;
                startRow = this._initPage2Bonus(Page2RewardType.Memory, data, startRow + 1);
                startRow = this._initPage2Bonus(Page2RewardType.Stable, data, startRow + 1);
                this._totalPage2Row = this._initPage2Bonus(Page2RewardType.Interactive, data, startRow + 1);
                this.SetPageElementActive(RewardPage.Two, false);
                // The old texture is cleared before the asynchronous load, so a previous rank
                // image does not linger; GetTextureFromAssest fills it in when the asset arrives.
                if (this.RankIcon != null)
                {
                    this.RankIcon.mainTexture = null;
                    if (this.Value[0] < 5)
                    {
                        base.StartCoroutine(Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.GetAssetObjectAsync(base.gameObject, new UIPrefabManager.UnityObjectCallback(this.GetTextureFromAssest), "ResourcesAB/UI/" + this.RankIcomName[this.Value[0]], true));
                    }
                }
                // Must come after Value is filled, since it reads the MissionID slot to choose
                // between the normal and raid sets.
                this.DisplayGroupSet();
            }
        }

        /// <summary>
        /// Starts playback of data loaded by InitBonus. Empty rewards are driven through skip and
        /// confirm at once, and a diamond-only reward goes straight to the diamond animation.
        /// </summary>
        public void OpenBonus()
        {
            this.Start();
            // The flag is set even when IsReady is false, so a call on the placeholder is
            // remembered and replayed by SelfCallback.
            if (!this._isBonus)
            {
                this._isBonus = true;
                if (this.IsReady)
                {
                    this.SetAllVisible(true);
                    if (this.ItemTitle)
                    {
                        this.ItemTitle.gameObject.SetActive(true);
                        this.ItemTitle.text = Localization.Get(_localizeReward);
                    }
                    Zenlebex.Framework.Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, false, "UIMissionReward.OpenBonus");
                    BusinessMenu.SetOpen();
                    // Moving State and the raid state off Count is what makes LateUpdate start
                    // counting.
                    this.State = StateIndex.Contain;
                    this._currentRiadRewardDiaplyState = RiadRewardDiaplyState.Contain;
                    this._page1State = Page1State.Init;
                    // CurrentExp must hold the player's exp before the exp counters add to it; if
                    // player info is missing it keeps its previous value.
                    if ((MainPlayerInfoComponent.Current != null) && (MainPlayerInfoComponent.Current.Info != null))
                    {
                        ClientPlugin.PlayerInfo info = MainPlayerInfoComponent.Current.Info as ClientPlugin.PlayerInfo;
                        this.CurrentExp = info.GetCurPropVal("Exp");
                    }
                    this.SkipPanel.SetActive(true);
                    if (!this.IsEmptyReward)
                    {
                        AudioPrefabController.Instance.PlayAudio(_rewardBgmName, AudioPrefabController.AudioType.Music, false);
                        AudioPrefabController.Instance.PlayAudio(_resultCountAudioName, AudioPrefabController.AudioType.Sound, false);
                    }
                    // With nothing to show, three skips take _page1State from Init through RPOver
                    // and EXPOver to BonusOver, filling every value. OnConfirm then goes to page
                    // two, and since page two is empty it calls itself again and closes the
                    // screen.
                    if (this.IsEmptyReward)
                    {
                        this.OnSkip();
                        this.OnSkip();
                        this.OnSkip();
                        this.OnConfirm();
                        if (this._nowPage == RewardPage.One)
                        {
                            this.OnConfirm();
                        }
                    }
                    else if (this.IsPage1EmptyReward)
                    {
                        // Only diamonds remain, so both pages are hidden and the diamond animation
                        // is shown, with CloseUI as its completion callback.
                        if (this.IsPage2EmptyReward && !this.IsEmptyDiamondReward)
                        {
                            this.SetAllVisible(false);
                            AnimationSpecialGet.ShowAnimation(AnimationSpecialGet.RewardType.Diamond, 0, this.DiamondReward, new Action(this.CloseUI));
                            return;
                        }
                        // Page one is skipped to its end, and OnConfirm moves to page two, closing
                        // straight away if that is empty too.
                        this.OnSkip();
                        this.OnSkip();
                        this.OnSkip();
                        this.OnConfirm();
                    }
                }
            }
        }

        /// <summary>
        /// Begins the page-two icon sequence at _nowItemShow by pointing ItemPlayTween at that
        /// icon. OnItemShowFinished continues with the next one, and input is blocked while the
        /// tweens run.
        /// </summary>
        public void StartItemShow()
        {
            if (this._iconList.Count > 0)
            {
                this._setPage2PreBackground(true);
                Zenlebex.Framework.Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.UITweening, 50);
                this.setPage2TitleVisible();
                this.ItemPlayTween.tweenTarget = this._iconList[this._nowItemShow].gameObject;
                this.ItemPlayTween.Play(true);
            }
            else
            {
                // With no icons, the empty-reward message is shown and the confirm button appears
                // at once.
                if (this.ItemInfo)
                {
                    this.ItemInfo.gameObject.SetActive(true);
                    this.ItemInfo.text = Localization.Get(this.EmptyLocalize);
                }
                this._setPage2PreBackground(false);
                Zenlebex.Framework.Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.UITweening);
                this.Page1Element[10].SetActive(true);
            }
        }

        /// <summary>
        /// Advances to the next icon and tweens it, scrolling the grid when a new row from the
        /// third row down begins. After the last icon it restores input, shows the confirm button
        /// and hides the pre-backgrounds.
        /// </summary>
        public void OnItemShowFinished()
        {
            this._nowItemShow++;
            this.setPage2TitleVisible();
            if (this._nowItemShow < this._iconList.Count)
            {
                GameObject go = this._iconList[this._nowItemShow].gameObject;
                // Only the first icon of a row (x = 0) can trigger a scroll, and only when its y
                // is at or below -2 × Page2IconGap. That is -250 with the default gap, which is
                // reached at row 2.
                if (go.transform.localPosition.x == 0f)
                {
                    if (go.transform.localPosition.y <= (this.Page2IconGap * -2f))
                    {
                        UIPanel panel = this.ItemGrid.transform.parent.GetComponent<UIPanel>();
                        Vector2 clipOffset = panel.clipOffset;
                        // The panel is moved up and its clip offset moved down by the same amount,
                        // so the clipped window stays put while the content moves. For example, y
                        // = -260 with gap 125 gives panelY = 260 - 187.5 = 72.5 and clipOffset.y =
                        // -72.5.
                        float panelY = (go.transform.localPosition.y * -1f) - (this.Page2IconGap * 1.5f);
                        clipOffset.y = panelY * -1f;
                        panel.clipOffset = clipOffset;
                        Vector3 localPosition = panel.transform.localPosition;
                        localPosition.y = panelY;
                        panel.transform.localPosition = localPosition;
                        this._isPanelMove = true;
                    }
                }
                this.ItemPlayTween.tweenTarget = go;
                this.ItemPlayTween.Play(true);
            }
            // This fires once, when the index has just passed the last icon.
            if (this._nowItemShow == this._iconList.Count)
            {
                this.Page1Element[10].SetActive(true);
                this._setPage2PreBackground(false);
                Zenlebex.Framework.Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.UITweening);
                // If the grid never needed scrolling, the UIScrollView is disabled so the grid
                // cannot be dragged; each missing link in the chain is logged instead.
                if (!this._isPanelMove)
                {
                    if (this.ItemGrid.transform == null)
                    {
                        UnityEngine.Debug.LogError("[UIMissionReward.OnItemShowFinished] ItemGrid.transform is null", base.gameObject);
                    }
                    else if (this.ItemGrid.transform.parent == null)
                    {
                        UnityEngine.Debug.LogError("[UIMissionReward.OnItemShowFinished] ItemGrid.transform.parent is null", base.gameObject);
                    }
                    else if (this.ItemGrid.transform.parent.gameObject == null)
                    {
                        UnityEngine.Debug.LogError("[UIMissionReward.OnItemShowFinished] ItemGrid.transform.parent.gameObject is null", base.gameObject);
                    }
                    else if (this.ItemGrid.transform.parent.gameObject.GetComponent<UIScrollView>() == null)
                    {
                        UnityEngine.Debug.LogError("[UIMissionReward.OnItemShowFinished] ItemGrid.transform.parent.gameObject.GetComponent<UIScrollView>() is null", base.gameObject);
                    }
                    else
                    {
                        this.ItemGrid.transform.parent.gameObject.GetComponent<UIScrollView>().enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Each call moves page one forward by one stage. Init fills the base values, RPOver fills
        /// base exp, and EXPOver fills the bonus totals and stops counting; BonusOver only marks
        /// the page as over.
        /// </summary>
        public void OnSkip()
        {
            switch (this._page1State)
            {
                case Page1State.Init:
                    // State jumps to Exp so the frame loop goes on counting exp from here.
                    this.State = StateIndex.Exp;
                    this._currentRiadRewardDiaplyState = RiadRewardDiaplyState.Exp;
                    this.onskipValueSetInit();
                    // CurrentValue[7] is the exp the counter has already added to CurrentExp, so
                    // only the remainder of base plus bonus exp is added. For example, Exp 100,
                    // InteractiveExp 20 and 30 already counted add 90.
                    this.CurrentExp += ((this.Value[11] + this.Value[12]) - this.CurrentValue[7]);
                    this._isExpAdded = true;
                    // States 0 to 5 are redrawn. Only Contain, Money and RP have drawing cases
                    // among them, so the other three draw nothing.
                    for (int i = 0; i <= 5; i++)
                    {
                        this.CoinAndCondition((StateIndex)i);
                    }
                    this._page1State = Page1State.RPOver;
                    break;

                // Fills base exp and starts the bonus money counter. Redrawing up to TotalEXP also
                // runs _processExp with the updated CurrentExp.
                case Page1State.RPOver:
                    this.State = StateIndex.BonusMoney;
                    this.onskipValueSetInit();
                    this.onskipValueSetRPOver();
                    for (int j = 0; j <= 7; j++)
                    {
                        this.CoinAndCondition((StateIndex)j);
                    }
                    this._page1State = Page1State.EXPOver;
                    break;

                // All values are set to base plus bonus and State becomes Count, which stops
                // UpdateCondition. The redraw goes through the non-bonus cases, which now show the
                // combined totals.
                case Page1State.EXPOver:
                    this.State = StateIndex.Count;
                    this._currentRiadRewardDiaplyState = RiadRewardDiaplyState.Count;
                    this.onskipValueSetInit();
                    this.onskipValueSetRPOver();
                    this.onskipValueSetEXPOver();
                    for (int k = 0; k <= 7; k++)
                    {
                        this.CoinAndCondition((StateIndex)k);
                    }
                    // If a level-up popup exists, OnFinished waits until LateUpdate destroys it.
                    if (this._levelUPAnime == null)
                    {
                        this.OnFinished();
                    }
                    this._page1State = Page1State.BonusOver;
                    break;

                case Page1State.BonusOver:
                    this.State = StateIndex.Count;
                    this._currentRiadRewardDiaplyState = RiadRewardDiaplyState.Count;
                    this._page1State = Page1State.Page1Over;
                    break;

                case Page1State.Page1Over:
                    break;
            }
        }

        /// <summary>
        /// Goes from page one to page two, or from page two to closing, with the diamond animation
        /// first when there are diamonds. The dictionary on AvatarHelper is cleared on every call,
        /// including the recursive one.
        /// </summary>
        public void OnConfirm()
        {
            RewardPage page = this._nowPage;
            if (page != RewardPage.One)
            {
                if (page == RewardPage.Two)
                {
                    if (this.DiamondReward > 0)
                    {
                        AnimationSpecialGet.ShowAnimation(AnimationSpecialGet.RewardType.Diamond, 0, this.DiamondReward, new Action(this.CloseUI));
                    }
                    else
                    {
                        this.CloseUI();
                    }
                }
            }
            else
            {
                // When page two has nothing to show, the recursive call runs with _nowPage already
                // Two and closes the screen.
                this.GotoPage2();
                if (this.IsPage2EmptyReward)
                {
                    this.OnConfirm();
                }
            }
            AvatarHelper.Instance.UIInteractiveRewardCounterDic.Clear();
        }

        /// <summary>
        /// One-time setup guarded by _isStart. It is public because InitBonus, OpenBonus and
        /// SelfCallback call it directly, as well as Unity.
        /// </summary>
        public void Start()
        {
            if (!this._isStart)
            {
                this._isStart = true;
                this._isBonus = false;
                this._valueIncreaseRate = this.IncreaseRate;
                // The title and the long-press handler are only set up on the loaded copy; the
                // placeholder has no UI references.
                if (this.IsReady)
                {
                    this.Title.text = Localization.Get(this.TitleLocalize);
                    // Unsubscribed in OnDestroy, which also runs only for the non-placeholder
                    // copy.
                    BasePlayerInfoMediator<MainUIMediator>.Instance.OnPressButtonClicked += new Action<int, int, int, int>(this._longPressOnItemIcon);
                }
                if (Zenlebex.Framework.Singleton<SceneManager>.Instance.CurrentSceneType == SceneType.Classroom)
                {
                    this.DelayCloseUITime = 0.1f;
                }
                else
                {
                    this.DelayCloseUITime = 2f;
                }
                if (this.BlackButton != null)
                {
                    // Replaces any earlier click handler, so clicking the black button acts as a
                    // confirm.
                    UIEventListener.Get(this.BlackButton).onClick = blackButton => this.OnConfirm();
                }
            }
        }

        /// <summary>
        /// Runs the counter machine for the active display set each frame, then removes the
        /// level-up popup once its lifetime has passed and finishes page one.
        /// </summary>
        public void LateUpdate()
        {
            if (this._currentRewardSet == RewardSet.Normal)
            {
                this.UpdateCondition();
            }
            else if (this._currentRewardSet == RewardSet.Raid)
            {
                this.UpdateRaidSet();
            }
            if ((this._levelUPAnime != null) && (DateTime.Now > this.DestroyTime))
            {
                Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(this._levelUPAnime, false);
                this._levelUPAnime = null;
                this.OnFinished();
            }
        }

        /// <summary>
        /// Teardown for the loaded copy only. It closes the business menu, drops the long-press
        /// handler and releases input blocking.
        /// </summary>
        public void OnDestroy()
        {
            if (!this._isDummy)
            {
                BusinessMenu.Close();
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnPressButtonClicked -= new Action<int, int, int, int>(this._longPressOnItemIcon);
                // Music is switched back only when OpenBonus started the result music, which it
                // does only for non-empty rewards.
                if (!this.IsEmptyReward)
                {
                    AudioPrefabController.Instance.StopAudio(_resultCountAudioName, 0.3f);
                    AudioPrefabController.Instance.PlayAudio(AvatarHelper.Instance.LastBgmName, AudioPrefabController.AudioType.Music, false);
                }
                Zenlebex.Framework.Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.UITweening);
            }
        }

        private void OnDisable()
        {
            if (!this._isDummy)
            {
                AudioPrefabController.Instance.StopAudio(_resultCountAudioName, 0.3f);
            }
        }

        /// <summary>
        /// Shows the final rank and confirm button and hides the skip panel once counting and any
        /// level-up popup are done; the placeholder does nothing here.
        /// </summary>
        private void OnFinished()
        {
            if (this.IsReady)
            {
                this.Rank.gameObject.SetActive(true);
                this.RankIcon.gameObject.SetActive(true);
                this.SkipPanel.SetActive(false);
                if (this.Page1Element.Length > 10)
                {
                    this.Page1Element[10].SetActive(true);
                }
                AudioPrefabController.Instance.StopAudio(_resultCountAudioName, 0.3f);
            }
        }

        /// <summary>
        /// Frame step of the normal set. The current state's counter gains _valueIncreaseRate; on
        /// passing its target it is clamped, drawn and State moves on. Otherwise the running value
        /// is drawn. The target feeds CalculateIncreaseRate so long counts speed up.
        /// </summary>
        private void UpdateCondition()
        {
            SceneMain main;
            switch (this._nowPage)
            {
                case RewardPage.One:
                    // States past BonusTotalEXP, meaning Count, leave the counters idle.
                    if (this.State > StateIndex.BonusTotalEXP)
                    {
                        break;
                    }
                    bool stateAdvanced = false;
                    int target = 0;
                    switch (this.State)
                    {
                        case StateIndex.Contain:
                            // An unknown mission ID is logged and the time state is given up for
                            // this frame; returning early also skips the rate update below.
                            if (!BaseData<int, SceneMain>.Data.ContainsKey(this.Value[1]))
                            {
                                CommonLogger.Error("[UIMissionReward.UpdateCondition] SecenMainID:" + this.Value[1] + " error");
                                this.CoinAndCondition(this.State);
                                stateAdvanced = true;
                                this.State++;
                                return;
                            }
                            main = BaseData<int, SceneMain>.Data[this.Value[1]];
                            // RankType picks the first counter's target: 2 counts to the KillCount
                            // slot, 3 to the HitCount slot, and any other value to the Time slot,
                            // which CoinAndCondition shows as hh:mm:ss. This case never sets
                            // target, so the rate is computed for 0.
                            switch (main.RankType)
                            {
                                case 2:
                                    this.CurrentValue[0] += this._valueIncreaseRate;
                                    if (this.CurrentValue[0] > this.Value[13])
                                    {
                                        this.CurrentValue[0] = this.Value[13];
                                        this.CoinAndCondition(this.State);
                                        stateAdvanced = true;
                                        this.State++;
                                    }
                                    break;

                                case 3:
                                    this.CurrentValue[0] += this._valueIncreaseRate;
                                    if (this.CurrentValue[0] > this.Value[14])
                                    {
                                        this.CurrentValue[0] = this.Value[14];
                                        this.CoinAndCondition(this.State);
                                        stateAdvanced = true;
                                        this.State++;
                                    }
                                    break;

                                default:
                                    this.CurrentValue[0] += this._valueIncreaseRate;
                                    if (this.CurrentValue[0] > this.Value[2])
                                    {
                                        this.CurrentValue[0] = this.Value[2];
                                        this.CoinAndCondition(this.State);
                                        stateAdvanced = true;
                                        this.State++;
                                    }
                                    break;
                            }
                            break;

                        case StateIndex.Money:
                            {
                                this.CurrentValue[1] += this._valueIncreaseRate;
                                if (this.CurrentValue[1] > this.Value[3])
                                {
                                    this.CurrentValue[1] = this.Value[3];
                                    this.CoinAndCondition(this.State);
                                    stateAdvanced = true;
                                    this.State++;
                                }
                                target = this.Value[3];
                                break;
                            }
                        // Diamond, MemoryFragment and JobExp are not counted on page one of the
                        // normal set; their states pass straight through without drawing.
                        case StateIndex.Diamond:
                            stateAdvanced = true;
                            this.State++;
                            break;

                        case StateIndex.MemoryFragment:
                            stateAdvanced = true;
                            this.State++;
                            break;

                        case StateIndex.JobExp:
                            stateAdvanced = true;
                            this.State++;
                            break;

                        case StateIndex.RP:
                            {
                                this.CurrentValue[5] += this._valueIncreaseRate;
                                if (this.CurrentValue[5] > this.Value[10])
                                {
                                    this.CurrentValue[5] = this.Value[10];
                                    this.CoinAndCondition(this.State);
                                    stateAdvanced = true;
                                    // Reaching the end of RP also moves the skip stage, so a later
                                    // OnSkip fills exp rather than starting from Init again.
                                    this._page1State = Page1State.RPOver;
                                    this.State++;
                                }
                                target = this.Value[10];
                                break;
                            }
                        case StateIndex.Exp:
                            {
                                this.CurrentValue[6] += this._valueIncreaseRate;
                                if (this.CurrentValue[6] > this.Value[11])
                                {
                                    this.CurrentValue[6] = this.Value[11];
                                    this.CoinAndCondition(this.State);
                                    stateAdvanced = true;
                                    this.State++;
                                }
                                target = this.Value[11];
                                break;
                            }
                        // At the top level, where PlayerExpData has no entry for the next level,
                        // counting stops once CurrentExp reaches the current level's value. The
                        // exp counter is then marked as fully counted.
                        case StateIndex.TotalEXP:
                            {
                                ClientPlugin.PlayerInfo playerInfo = MainPlayerInfoComponent.Current.Info as ClientPlugin.PlayerInfo;
                                if (!PlayerExpData.DataDict.ContainsKey(playerInfo.PlayerLevel + 1))
                                {
                                    if (PlayerExpData.DataDict.ContainsKey(playerInfo.PlayerLevel))
                                    {
                                        int maxExp = (int)PlayerExpData.DataDict[playerInfo.PlayerLevel].Level;
                                        if (this.CurrentExp >= maxExp)
                                        {
                                            this.CurrentExp = maxExp;
                                            this.CurrentValue[7] = this.Value[11];
                                            this.CoinAndCondition(this.State);
                                            stateAdvanced = true;
                                            this.State++;
                                            this._page1State = Page1State.EXPOver;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        UnityEngine.Debug.LogWarning("[UIMissionReward.UpdateCondition] Invalid PlayerLevel in PlayerExpData. playerInfo.PlayerLevel: " + playerInfo.PlayerLevel);
                                    }
                                }
                                // Normal path, also taken at the top level while CurrentExp is
                                // still below the cap.
                                this.CurrentValue[7] += this._valueIncreaseRate;
                                if (this.CurrentValue[7] > this.Value[11])
                                {
                                    if (!this._isExpAdded)
                                    {
                                        // The overshoot is taken off so the total added equals the
                                        // exp reward exactly. For example, reward 100, 98 already
                                        // counted and rate 5 make the counter 103, and 5 + 100 -
                                        // 103 = 2 is added.
                                        this.CurrentExp += (this._valueIncreaseRate + this.Value[11]) - this.CurrentValue[7];
                                    }
                                    this.CurrentValue[7] = this.Value[11];
                                    this.CoinAndCondition(this.State);
                                    stateAdvanced = true;
                                    this.State++;
                                    this._page1State = Page1State.EXPOver;
                                }
                                else if (!this._isExpAdded)
                                {
                                    this.CurrentExp += this._valueIncreaseRate;
                                }
                                target = this.Value[11];
                                break;
                            }
                        // Continues from the base amount toward base plus bonus money.
                        case StateIndex.BonusMoney:
                            {
                                this.CurrentValue[1] += this._valueIncreaseRate;
                                if (this.CurrentValue[1] > (this.Value[3] + this.Value[4]))
                                {
                                    this.CurrentValue[1] = this.Value[3] + this.Value[4];
                                    this.CoinAndCondition(this.State);
                                    stateAdvanced = true;
                                    this.State++;
                                }
                                target = this.Value[3] + this.Value[4];
                                break;
                            }
                        case StateIndex.BonusDiamond:
                            stateAdvanced = true;
                            this.State++;
                            break;

                        case StateIndex.BonusMemoryFragment:
                            stateAdvanced = true;
                            this.State++;
                            break;

                        // Continues from base exp toward base plus InteractiveExp.
                        case StateIndex.BonusExp:
                            {
                                this.CurrentValue[6] += this._valueIncreaseRate;
                                if (this.CurrentValue[6] > (this.Value[11] + this.Value[12]))
                                {
                                    this.CurrentValue[6] = this.Value[11] + this.Value[12];
                                    this.CoinAndCondition(this.State);
                                    stateAdvanced = true;
                                    this.State++;
                                }
                                target = this.Value[11] + this.Value[12];
                                break;
                            }
                        // Same as TotalEXP with base plus bonus exp as the target. Finishing it
                        // also ends page one, calling OnFinished unless a level-up popup is
                        // showing.
                        case StateIndex.BonusTotalEXP:
                            {
                                ClientPlugin.PlayerInfo playerInfo = MainPlayerInfoComponent.Current.Info as ClientPlugin.PlayerInfo;
                                if (!PlayerExpData.DataDict.ContainsKey(playerInfo.PlayerLevel + 1))
                                {
                                    if (PlayerExpData.DataDict.ContainsKey(playerInfo.PlayerLevel))
                                    {
                                        int maxBonusExp = (int)PlayerExpData.DataDict[playerInfo.PlayerLevel].Level;
                                        if (this.CurrentExp >= maxBonusExp)
                                        {
                                            this.CurrentExp = maxBonusExp;
                                            this.CurrentValue[7] = this.Value[11] + this.Value[12];
                                            this.CoinAndCondition(this.State);
                                            stateAdvanced = true;
                                            this.State++;
                                            this._page1State = Page1State.BonusOver;
                                            if (this._levelUPAnime == null)
                                            {
                                                this.OnFinished();
                                            }
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        UnityEngine.Debug.LogWarning("[UIMissionReward.UpdateCondition] Invalid PlayerLevel in PlayerExpData. playerInfo.PlayerLevel: " + playerInfo.PlayerLevel);
                                    }
                                }
                                this.CurrentValue[7] += this._valueIncreaseRate;
                                if (this.CurrentValue[7] > (this.Value[11] + this.Value[12]))
                                {
                                    if (!this._isExpAdded)
                                    {
                                        this.CurrentExp += (this._valueIncreaseRate + (this.Value[11] + this.Value[12])) - this.CurrentValue[7];
                                    }
                                    this.CurrentValue[7] = this.Value[11] + this.Value[12];
                                    this.CoinAndCondition(this.State);
                                    stateAdvanced = true;
                                    this.State++;
                                    this._page1State = Page1State.BonusOver;
                                    if (this._levelUPAnime == null)
                                    {
                                        this.OnFinished();
                                    }
                                }
                                else if (!this._isExpAdded)
                                {
                                    this.CurrentExp += this._valueIncreaseRate;
                                }
                                target = this.Value[11] + this.Value[12];
                                break;
                            }
                    }
                    // A state that advanced this frame has already drawn its final value, so only
                    // a still-running state is drawn here; both branches make the same call.
                    if (!stateAdvanced)
                    {
                        if (this.State <= StateIndex.TotalEXP)
                        {
                            this.CoinAndCondition(this.State);
                        }
                        else
                        {
                            this.CoinAndCondition(this.State);
                        }
                    }
                    // The per-frame step is recomputed only when the target differs from the one
                    // last used, so it stays constant during one counter.
                    if ((this.State <= StateIndex.Count) && (this._cacheValueChange != target))
                    {
                        this._valueIncreaseRate = this.CalculateIncreaseRate(target);
                        this._cacheValueChange = target;
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Frame step of the raid set, timed by deltaTime rather than counted per frame. Each
        /// counter gains gain / RewardNumberPlayTime per second, so with 300 to add and 0.5 seconds
        /// it moves 600 per second, finishing in about half a second at any frame rate.
        /// </summary>
        private void UpdateRaidSet()
        {
            if (this._currentRiadRewardDiaplyState < RiadRewardDiaplyState.Count)
            {
                int gain = 0;
                bool ischangeState = false;
                switch (this._currentRiadRewardDiaplyState)
                {
                    case RiadRewardDiaplyState.Contain:
                        // An unknown mission ID skips the time row; RaidRewardGoNextState still
                        // draws it first.
                        if (!BaseData<int, SceneMain>.Data.ContainsKey(this.Value[1]))
                        {
                            CommonLogger.Error("[UIMissionReward.UpdateRaidSet] SecenMainID:" + this.Value[1] + " error");
                            this.RaidRewardGoNextState(ref ischangeState);
                        }
                        else
                        {
                            // InitRaidInfo[0] is 0 after InitBonus, so the gain is the full time
                            // value.
                            gain = this.Value[2] - ((int)this.InitRaidInfo[0]);
                            this.CurrentRaidInfo[0] += (gain / this.RewardNumberPlayTime) * UnityEngine.Time.deltaTime;
                            if (this.CurrentRaidInfo[0] >= this.Value[2])
                            {
                                this.CurrentRaidInfo[0] = this.Value[2];
                                this.RaidRewardGoNextState(ref ischangeState);
                            }
                        }
                        break;

                    case RiadRewardDiaplyState.Score:
                        // Score and total score run together: score from 0 up to the damage slot
                        // and total from total-minus-damage up to the record slot. The state ends
                        // only when both have arrived.
                        if (BaseData<int, SceneMain>.Data[this.Value[1]].MissionGroup == 7)
                        {
                            int scoreGain = this.Value[15] - ((int)this.InitRaidInfo[1]);
                            int totalGain = this.Value[0x10] - ((int)this.InitRaidInfo[2]);
                            this.CurrentRaidInfo[1] += (scoreGain / this.RewardNumberPlayTime) * UnityEngine.Time.deltaTime;
                            this.CurrentRaidInfo[2] += (totalGain / this.RewardNumberPlayTime) * UnityEngine.Time.deltaTime;
                            if ((this.CurrentRaidInfo[1] >= this.Value[15]) && (this.CurrentRaidInfo[2] >= this.Value[0x10]))
                            {
                                this.CurrentRaidInfo[1] = this.Value[15];
                                this.CurrentRaidInfo[2] = this.Value[0x10];
                                this.RaidRewardGoNextState(ref ischangeState);
                            }
                        }
                        else if (BaseData<int, SceneMain>.Data[this.Value[1]].MissionGroup == 5)
                        {
                            int scoreGain = this.Value[0x11] - ((int)this.InitRaidInfo[1]);
                            int totalGain = this.Value[0x12] - ((int)this.InitRaidInfo[2]);
                            this.CurrentRaidInfo[1] += (scoreGain / this.RewardNumberPlayTime) * UnityEngine.Time.deltaTime;
                            this.CurrentRaidInfo[2] += (totalGain / this.RewardNumberPlayTime) * UnityEngine.Time.deltaTime;
                            if ((this.CurrentRaidInfo[1] >= this.Value[0x11]) && (this.CurrentRaidInfo[2] >= this.Value[0x12]))
                            {
                                this.CurrentRaidInfo[1] = this.Value[0x11];
                                this.CurrentRaidInfo[2] = this.Value[0x12];
                                this.RaidRewardGoNextState(ref ischangeState);
                            }
                        }
                        break;

                    // The score-total row has no drawing of its own; the state is passed without
                    // drawing.
                    case RiadRewardDiaplyState.ScoreTotal:
                        ischangeState = true;
                        this._currentRiadRewardDiaplyState++;
                        break;

                    // These rows draw once through RaidRewardGoNextState and move on the same
                    // frame.
                    case RiadRewardDiaplyState.ScoreDiff:
                        this.RaidRewardGoNextState(ref ischangeState);
                        break;

                    case RiadRewardDiaplyState.RewardItem:
                        this.RaidRewardGoNextState(ref ischangeState);
                        break;

                    case RiadRewardDiaplyState.Exp:
                        gain = this.Value[11] - ((int)this.InitRaidInfo[5]);
                        this.CurrentRaidInfo[5] += (gain / this.RewardNumberPlayTime) * UnityEngine.Time.deltaTime;
                        if (this.CurrentRaidInfo[5] >= this.Value[11])
                        {
                            this.CurrentRaidInfo[5] = this.Value[11];
                            this.RaidRewardGoNextState(ref ischangeState);
                        }
                        break;

                    // Same top-level cap as the normal set. Once CurrentExp reaches it, the exp
                    // bar row ends, page one is marked EXPOver and OnFinished runs unless a
                    // level-up popup is showing.
                    case RiadRewardDiaplyState.ExpBar:
                        {
                            ClientPlugin.PlayerInfo info = MainPlayerInfoComponent.Current.Info as ClientPlugin.PlayerInfo;
                            if (!PlayerExpData.DataDict.ContainsKey(info.PlayerLevel + 1))
                            {
                                if (PlayerExpData.DataDict.ContainsKey(info.PlayerLevel))
                                {
                                    int maxExp = (int)PlayerExpData.DataDict[info.PlayerLevel].Level;
                                    if (this.CurrentExp >= maxExp)
                                    {
                                        this.CurrentExp = maxExp;
                                        this.CurrentRaidInfo[5] = this.Value[11];
                                        this.RaidRewardGoNextState(ref ischangeState);
                                        this._page1State = Page1State.EXPOver;
                                        if (this._levelUPAnime == null)
                                        {
                                            this.OnFinished();
                                        }
                                        break;
                                    }
                                }
                                else
                                {
                                    UnityEngine.Debug.LogWarning("[UIMissionReward.UpdateCondition] Invalid PlayerLevel in PlayerExpData. playerInfo.PlayerLevel: " + info.PlayerLevel);
                                }
                            }
                            gain = this.Value[11] - ((int)this.InitRaidInfo[6]);
                            float expStep = (gain / this.RewardNumberPlayTime) * UnityEngine.Time.deltaTime;
                            this.CurrentRaidInfo[6] += expStep;
                            if (this.CurrentRaidInfo[6] >= this.Value[11])
                            {
                                if (!this._isExpAdded)
                                {
                                    // Only the part up to the target is added. For example, target
                                    // 100, a step of 8 and a counter now at 104 add 8 + 100 - 104
                                    // = 4.
                                    this.CurrentExp += (expStep + this.Value[11]) - this.CurrentRaidInfo[6];
                                }
                                this.CurrentRaidInfo[6] = this.Value[11];
                                this.RaidRewardGoNextState(ref ischangeState);
                                this._page1State = Page1State.EXPOver;
                                if (this._levelUPAnime == null)
                                {
                                    this.OnFinished();
                                }
                                break;
                            }
                            if (!this._isExpAdded)
                            {
                                this.CurrentExp += expStep;
                            }
                            break;
                        }
                }
                // States that advanced have been drawn by RaidRewardGoNextState; otherwise the
                // running value is drawn. Both branches make the same call.
                if (!ischangeState)
                {
                    if (this._currentRiadRewardDiaplyState < RiadRewardDiaplyState.Count)
                    {
                        this.SetRaidDisplayValue(this._currentRiadRewardDiaplyState);
                    }
                    else
                    {
                        this.SetRaidDisplayValue(this._currentRiadRewardDiaplyState);
                    }
                }
            }
        }

        private void SetAllVisible(bool visible)
        {
            this.TweenerSet.SetActive(visible);
            this.SkipPanel.SetActive(visible);
        }

        /// <summary>
        /// Page one also covers the raid rows, the next-reward icon and the second exp bar, so
        /// hiding page one hides both display sets.
        /// </summary>
        private void SetPageElementActive(RewardPage page, bool active)
        {
            switch (page)
            {
                case RewardPage.One:
                {
                    for (int i = 0; i < this.Page1Element.Length; i++)
                    {
                        this.Page1Element[i].SetActive(active);
                    }
                    for (int j = 0; j < this.RaidTypeRewardDisplayInfo.Length; j++)
                    {
                        if (this.RaidTypeRewardDisplayInfo[j] != null)
                        {
                            UIUtility.ObjectSetActive(this.RaidTypeRewardDisplayInfo[j].gameObject, active, this);
                        }
                    }
                    UIUtility.ObjectSetActive(this.NextScoreRewardIcon.gameObject, active, this);
                    UIUtility.ObjectSetActive(this.RewardBar2.gameObject, active, this);
                    break;
                }
                case RewardPage.Two:
                {
                    for (int k = 0; k < this.Page2Element.Length; k++)
                    {
                        this.Page2Element[k].SetActive(active);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Draws the row for one StateIndex from the running CurrentValue and reveals its element.
        /// States without a case here (Diamond, MemoryFragment, JobExp and BonusDiamond) draw
        /// nothing. Localize is indexed by ValueIndex position, for example 3 for Money and 11 for
        /// Exp.
        /// </summary>
        private void CoinAndCondition(StateIndex state)
        {
            SceneMain main = BaseData<int, SceneMain>.Data[this.Value[1]];
            string labelKey = string.Empty;
            string valueText = string.Empty;
            if (state <= StateIndex.TotalEXP)
            {
                switch (state)
                {
                    case StateIndex.Contain:
                    {
                        switch (main.RankType)
                        {
                            case 2:
                                labelKey = this.Localize[13];
                                valueText = ((int)this.CurrentValue[0]).ToString();
                                break;

                            case 3:
                                labelKey = this.Localize[14];
                                valueText = ((int)this.CurrentValue[0]).ToString();
                                break;

                            default:
                            {
                                labelKey = this.Localize[2];
                                // The seconds are shown through the TimeSpan hour, minute and
                                // second parts. 3725 seconds gives "01:02:05", while whole days
                                // are not part of the text.
                                TimeSpan span = new TimeSpan(0, 0, (int)this.CurrentValue[0]);
                                valueText = string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
                                break;
                            }
                        }
                        this.RewardDisplayerPage1[0].Show(Localization.Get(labelKey), valueText);
                        this.Page1Element[0].SetActive(true);
                        break;
                    }
                    case StateIndex.Money:
                        this.RewardDisplayerPage1[1].Show(Localization.Get(this.Localize[3]), ((int)this.CurrentValue[1]).ToString());
                        this.Page1Element[1].SetActive(true);
                        break;

                    case StateIndex.RP:
                        this.RewardDisplayerPage1[5].Show(Localization.Get(this.Localize[10]), ((int)this.CurrentValue[5]).ToString());
                        this.Page1Element[5].SetActive(true);
                        break;

                    case StateIndex.Exp:
                        this.RewardDisplayerPage1[6].Show(Localization.Get(this.Localize[11]), ((int)this.CurrentValue[6]).ToString());
                        this.Page1Element[6].SetActive(true);
                        break;

                    case StateIndex.TotalEXP:
                        this._processExp();
                        break;
                }
            }
            else if (state < StateIndex.Count)
            {
                switch (state)
                {
                    case StateIndex.BonusMoney:
                        // The bonus icon and bonus colour appear only when the matching
                        // interactive slot is non-zero; the value itself is always drawn.
                        if (this.Value[4] != 0)
                        {
                            if (this.BonusIcon[1] != null)
                            {
                                this.BonusIcon[1].SetActive(true);
                            }
                            if (this.RewardDisplayerPage1[1].ValueLabel != null)
                            {
                                this.RewardDisplayerPage1[1].ValueLabel.color = this.BonusCoinNumColor;
                            }
                            else
                            {
                                UnityEngine.Debug.LogError("[UIMissionReward.CoinAndConditionBonus] RewardDisplayerPage1[(int)Page1ElementIndex.Coin].ValueLabel is null.");
                            }
                        }
                        this.RewardDisplayerPage1[1].Show(Localization.Get(this.Localize[3]), ((int)this.CurrentValue[1]).ToString());
                        this.Page1Element[1].SetActive(true);
                        break;

                    case StateIndex.BonusMemoryFragment:
                        if (this.Value[8] != 0)
                        {
                            if (this.BonusIcon[3] != null)
                            {
                                this.BonusIcon[3].SetActive(true);
                            }
                            if (this.RewardDisplayerPage1[3].ValueLabel != null)
                            {
                                this.RewardDisplayerPage1[3].ValueLabel.color = this.BonusMemoryFragmentNumColor;
                            }
                            else
                            {
                                UnityEngine.Debug.LogError("[UIMissionReward.CoinAndConditionBonus] RewardDisplayerPage1[(int)Page1ElementIndex.MemoryFragment].ValueLabel is null.");
                            }
                        }
                        this.RewardDisplayerPage1[3].Show(Localization.Get(this.Localize[7]), ((int)this.CurrentValue[3]).ToString());
                        this.Page1Element[3].SetActive(true);
                        break;

                    case StateIndex.BonusExp:
                        if (this.Value[12] != 0)
                        {
                            if (this.BonusIcon[6] != null)
                            {
                                this.BonusIcon[6].SetActive(true);
                            }
                            if (this.RewardDisplayerPage1[6].ValueLabel != null)
                            {
                                this.RewardDisplayerPage1[6].ValueLabel.color = this.BonusExpNumColor;
                            }
                            else
                            {
                                UnityEngine.Debug.LogError("[UIMissionReward.CoinAndConditionBonus] RewardDisplayerPage1[(int)Page1ElementIndex.Exp].ValueLabel is null.");
                            }
                        }
                        this.RewardDisplayerPage1[6].Show(Localization.Get(this.Localize[11]), ((int)this.CurrentValue[6]).ToString());
                        this.Page1Element[6].SetActive(true);
                        break;

                    case StateIndex.BonusTotalEXP:
                        this._processExp();
                        break;
                }
            }
        }

        /// <summary>
        /// Draws one raid row from CurrentRaidInfo or the final values in Value. Rows after Score
        /// also redraw the score line with the final numbers every time.
        /// </summary>
        private void SetRaidDisplayValue(RiadRewardDiaplyState state)
        {
            SceneMain main = BaseData<int, SceneMain>.Data[this.Value[1]];
            string labelKey = string.Empty;
            string valueText = string.Empty;
            if (state < RiadRewardDiaplyState.Count)
            {
                switch (state)
                {
                    case RiadRewardDiaplyState.Contain:
                    {
                        if (!BaseData<int, SceneMain>.Data.ContainsKey(this.Value[1]))
                        {
                            CommonLogger.Error("[UIMissionReward.UpdateCondition] SecenMainID:" + this.Value[1] + " error");
                            this._currentRiadRewardDiaplyState++;
                            return;
                        }
                        labelKey = this.Localize[2];
                        TimeSpan span = new TimeSpan(0, 0, (int)this.CurrentRaidInfo[0]);
                        valueText = string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
                        this.RaidTypeRewardDisplayInfo[0].Show(Localization.Get(labelKey), valueText);
                        UIUtility.ObjectSetActive(this.RaidTypeRewardDisplayInfo[0].gameObject, true, this);
                        break;
                    }
                    case RiadRewardDiaplyState.Score:
                        if (BaseData<int, SceneMain>.Data[this.Value[1]].MissionGroup != 7)
                        {
                            if (BaseData<int, SceneMain>.Data[this.Value[1]].MissionGroup == 5)
                            {
                                this.RaidTypeRewardDisplayInfo[1].Show(Localization.Get(this.Localize[0x11]), new object[] { ((int)this.CurrentRaidInfo[1]).ToString(), ((int)this.CurrentRaidInfo[2]).ToString() });
                            }
                        }
                        else
                        {
                            this.RaidTypeRewardDisplayInfo[1].Show(Localization.Get(this.Localize[15]), new object[] { ((int)this.CurrentRaidInfo[1]).ToString(), ((int)this.CurrentRaidInfo[2]).ToString() });
                        }
                        UIUtility.ObjectSetActive(this.RaidTypeRewardDisplayInfo[1].gameObject, true, this);
                        break;

                    // Shows how far the total score is from the next reward tier. For example, a
                    // total of 1000 with the next tier starting at 1500 shows 500. With no higher
                    // tier, a fixed text is shown and the row's sprite is resized and moved to
                    // hold it.
                    case RiadRewardDiaplyState.ScoreDiff:
                    {
                        SystemRewardData rewardItem = new SystemRewardData();
                        int currentScore = (int)this.CurrentRaidInfo[2];
                        if (BaseData<int, SceneMain>.Data[this.Value[1]].MissionGroup == 7)
                        {
                            this.RaidTypeRewardDisplayInfo[1].Show(Localization.Get(this.Localize[15]), new object[] { this.Value[15].ToString(), this.Value[0x10].ToString() });
                            rewardItem = this.GetRewardItem(currentScore, RewardModel.RewardUIType.BossRank, SystemRewardData.SystemRewardSystemType.Boss);
                        }
                        else if (BaseData<int, SceneMain>.Data[this.Value[1]].MissionGroup == 5)
                        {
                            this.RaidTypeRewardDisplayInfo[1].Show(Localization.Get(this.Localize[0x11]), new object[] { this.Value[0x11].ToString(), this.Value[0x12].ToString() });
                            rewardItem = this.GetRewardItem(currentScore, RewardModel.RewardUIType.TrainAttackRank, SystemRewardData.SystemRewardSystemType.AttackTraining);
                        }
                        if (rewardItem != null)
                        {
                            if ((rewardItem.RangeStartValue - ((int)this.CurrentRaidInfo[2])) > 0)
                            {
                                this.RaidTypeRewardDisplayInfo[3].Show(Localization.Get("1114"), rewardItem.RangeStartValue - ((int)this.CurrentRaidInfo[2]));
                            }
                        }
                        else
                        {
                            this.RaidTypeRewardDisplayInfo[3].Show(Localization.Get("1118"));
                            UISprite sprite = this.RaidTypeRewardDisplayInfo[3].gameObject.GetComponent<UISprite>();
                            sprite.type = UISprite.Type.Sliced;
                            sprite.GetComponent<UIWidget>().SetDimensions(520, 140);
                            sprite.transform.localPosition = new Vector3(0f, -150f, 0f);
                        }
                        UIUtility.ObjectSetActive(this.RaidTypeRewardDisplayInfo[3].gameObject, true, this);
                        break;
                    }
                    // Shows the next tier's icon, loading its atlas. When no higher tier exists,
                    // the icon and the row are hidden.
                    case RiadRewardDiaplyState.RewardItem:
                    {
                        int currentScore = (int)this.CurrentRaidInfo[2];
                        SystemRewardData rewardItem = new SystemRewardData();
                        if (BaseData<int, SceneMain>.Data[this.Value[1]].MissionGroup == 7)
                        {
                            rewardItem = this.GetRewardItem(currentScore, RewardModel.RewardUIType.BossRank, SystemRewardData.SystemRewardSystemType.Boss);
                            this.RaidTypeRewardDisplayInfo[4].Show(Localization.Get(this.Localize[0x10]));
                        }
                        else if (BaseData<int, SceneMain>.Data[this.Value[1]].MissionGroup == 5)
                        {
                            rewardItem = this.GetRewardItem(currentScore, RewardModel.RewardUIType.TrainAttackRank, SystemRewardData.SystemRewardSystemType.AttackTraining);
                            this.RaidTypeRewardDisplayInfo[4].Show(Localization.Get(this.Localize[0x12]));
                        }
                        if (rewardItem == null)
                        {
                            UIUtility.ObjectSetActive(this.NextScoreRewardIcon.gameObject, false, this);
                            this.RaidTypeRewardDisplayInfo[4].Show(Localization.Get("1118"));
                            UIUtility.ObjectSetActive(this.RaidTypeRewardDisplayInfo[4], false, this);
                        }
                        else
                        {
                            this.NextScoreRewardIcon.spriteName = rewardItem.RewardIcon;
                            UIAtlasLoader.LoadAtlas(rewardItem.RewardIconAtlas, this.NextScoreRewardIcon, this);
                            UIUtility.ObjectSetActive(this.NextScoreRewardIcon.gameObject, true, this);
                            UIUtility.ObjectSetActive(this.RaidTypeRewardDisplayInfo[4], true, this);
                        }
                        break;
                    }
                    case RiadRewardDiaplyState.Exp:
                        this.RaidTypeRewardDisplayInfo[5].Show(Localization.Get(this.Localize[11]), (int)this.CurrentRaidInfo[5]);
                        UIUtility.ObjectSetActive(this.RaidTypeRewardDisplayInfo[5].gameObject, true, this);
                        break;

                    case RiadRewardDiaplyState.ExpBar:
                        this._processExp();
                        break;
                }
                // Once past the Score state, the score line keeps showing the final numbers from
                // Value rather than the animated ones.
                if (state > RiadRewardDiaplyState.Score)
                {
                    if (BaseData<int, SceneMain>.Data[this.Value[1]].MissionGroup == 7)
                    {
                        this.RaidTypeRewardDisplayInfo[1].Show(Localization.Get(this.Localize[15]), new object[] { this.Value[15].ToString(), this.Value[0x10].ToString() });
                    }
                    else if (BaseData<int, SceneMain>.Data[this.Value[1]].MissionGroup == 5)
                    {
                        this.RaidTypeRewardDisplayInfo[1].Show(Localization.Get(this.Localize[0x11]), new object[] { this.Value[0x11].ToString(), this.Value[0x12].ToString() });
                    }
                }
            }
        }

        /// <summary>
        /// Turns CurrentExp into a level and bar fill. Each level's PlayerExpData value is used as
        /// the exp at which that level starts; for example, 1000 for the level, 1500 for the next
        /// and 1200 exp give a fill of 0.4 and 300 left. The result is written to both the normal
        /// and raid rows.
        /// </summary>
        private void _processExp()
        {
            if ((MainPlayerInfoComponent.Current != null) && (MainPlayerInfoComponent.Current.Info != null))
            {
                int levelExp = 0;
                int nextLevelExp = 1;
                float barValue = 0f;
                ClientPlugin.PlayerInfo info = MainPlayerInfoComponent.Current.Info as ClientPlugin.PlayerInfo;
                int exp = (int)this.CurrentExp;
                int current = LevelExt.CalcLevel(info.PlayerLevel, exp);
                // A level change starts the popup load and writes the new level back into player
                // info, so the next call compares against it and the popup starts once per change.
                if (current != info.PlayerLevel)
                {
                    base.StartCoroutine(this.levelUp(current));
                    info.PlayerLevel = current;
                }
                if (PlayerExpData.DataDict.ContainsKey(info.PlayerLevel))
                {
                    levelExp = (int)PlayerExpData.DataDict[info.PlayerLevel].Level;
                }
                if (PlayerExpData.DataDict.ContainsKey(info.PlayerLevel + 1))
                {
                    nextLevelExp = (int)PlayerExpData.DataDict[info.PlayerLevel + 1].Level;
                    // The check guards against a zero or negative span between levels, leaving the
                    // bar at 0.
                    if ((nextLevelExp - levelExp) > 0)
                    {
                        barValue = ((float)(exp - levelExp)) / ((float)(nextLevelExp - levelExp));
                    }
                    int expLeft = nextLevelExp - exp;
                    this.RewardDisplayerPage1[7].Show(Localization.Get(_localizeNextExp), expLeft.ToString());
                    this.Page1Element[7].SetActive(true);
                    this.RaidTypeRewardDisplayInfo[6].Show(Localization.Get(_localizeNextExp), expLeft.ToString());
                    UIUtility.ObjectSetActive(this.RaidTypeRewardDisplayInfo[6].gameObject, true, this);
                    UIUtility.ObjectSetActive(this.RewardBar2.gameObject, true, this);
                }
                else
                {
                    nextLevelExp = levelExp;
                    levelExp = 0;
                    if (PlayerExpData.DataDict.ContainsKey(info.PlayerLevel - 1))
                    {
                        levelExp = (int)PlayerExpData.DataDict[info.PlayerLevel - 1].Level;
                    }
                    if (exp > nextLevelExp)
                    {
                        exp = nextLevelExp;
                    }
                    barValue = 1f;
                    int expLeft = nextLevelExp - exp;
                    this.RewardDisplayerPage1[7].Show(Localization.Get(_localizeNextExp), expLeft.ToString());
                    this.Page1Element[7].SetActive(true);
                    this.RaidTypeRewardDisplayInfo[6].Show(Localization.Get(_localizeNextExp), expLeft.ToString());
                    UIUtility.ObjectSetActive(this.RaidTypeRewardDisplayInfo[6].gameObject, true, this);
                    UIUtility.ObjectSetActive(this.RewardBar2.gameObject, true, this);
                }
                this.RewardBar.value = barValue;
                if (this.RewardBar2 != null)
                {
                    this.RewardBar2.value = barValue;
                }
            }
        }

        /// <summary>
        /// Loads the level-up popup prefab under "UI Root", passing the new level through the
        /// parameter list to _levelUpCallback.
        /// </summary>
        private IEnumerator levelUp(int current)
        {
            List<object> paraObj = new List<object>();
            paraObj.Add(current);
            yield return base.StartCoroutine(Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(base.gameObject, new ResourceManager.GameObjectCallback(this._levelUpCallback), paraObj, "ResourcesAB/AnimationUI/LevelUp_Reward", "UI Root", true));
        }

        /// <summary>
        /// Shows the popup going from level - 1 to the new level, so a jump from 5 to 7 shows 6 to
        /// Lv(7). It sets DestroyTime so LateUpdate removes the popup after LevelUpLiveSecond
        /// seconds.
        /// </summary>
        private void _levelUpCallback(GameObject downloadedGameObject, List<object> paraObj)
        {
            if (downloadedGameObject != null)
            {
                int level = (int)paraObj[0];
                this._levelUPAnime = downloadedGameObject;
                string[] args = new string[] { Localization.Get(_localizeCharLv), (level - 1).ToString(), string.Format("Lv({0})", level.ToString()) };
                this._levelUPAnime.GetComponent<AbilityDisplayerPlus>().Show(args, true);
                this.DestroyTime = DateTime.Now.AddSeconds(this.LevelUpLiveSecond);
            }
        }

        private void GetTextureFromAssest(UnityEngine.Object downloadedObj, List<object> paraObj)
        {
            if ((downloadedObj != null) && (this.RankIcon != null))
            {
                this.RankIcon.mainTexture = downloadedObj as Texture2D;
                this.RankIcon.MakePixelPerfect();
            }
        }

        /// <summary>
        /// Plays both position tweens forward and hides the page-one confirm button before marking
        /// the page as Two.
        /// </summary>
        private void GotoPage2()
        {
            this.TweenPos1.PlayForward();
            this.TweenPos2.PlayForward();
            if (this.Page1Element.Length > 10)
            {
                this.Page1Element[10].SetActive(false);
            }
            this._nowPage = RewardPage.Two;
        }

        /// <summary>
        /// Hands the reward JSON on: in a battle map to the party controller with the mission ID,
        /// otherwise as a quest RPC on the player info. Then it releases input blocking and starts
        /// the delayed teardown.
        /// </summary>
        private void CloseUI()
        {
            if (Zenlebex.Framework.Singleton<SceneManager>.Instance.IsBattleMap())
            {
                UIMissionPartyRootContriller.Instance.SetQuestFinishedSetting(this.TmpReward.ToJson(), this._curMissionSceneMainID);
            }
            else if ((MainPlayerInfoComponent.Current != null) && (MainPlayerInfoComponent.Current.Info != null))
            {
                ClientPlugin.PlayerInfo info = MainPlayerInfoComponent.Current.Info as ClientPlugin.PlayerInfo;
                info.SendRPCQuest(new long[] { 3L }, this.TmpReward.ToJson());
            }
            Zenlebex.Framework.Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.UITweening);
            base.StartCoroutine(this.delayCloseUI());
        }

        /// <summary>
        /// Waits DelayCloseUITime unless the reward is empty, closes the business menu, fires
        /// OnCloseUI once, clears the singleton so the next Instance access starts a new load, and
        /// destroys this object.
        /// </summary>
        private IEnumerator delayCloseUI()
        {
            if ((this.DelayCloseUITime > 0f) && !this.IsEmptyReward)
            {
                yield return new WaitForSeconds(this.DelayCloseUITime);
            }
            BusinessMenu.Close();
            if (OnCloseUI != null)
            {
                OnCloseUI();
                OnCloseUI = null;
            }
            _instance = null;
            Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(base.gameObject, false);
        }

        /// <summary>
        /// Marks this object as the placeholder so its destruction skips teardown, then starts the
        /// prefab load.
        /// </summary>
        private void InitSelf()
        {
            this._isDummy = true;
            base.StartCoroutine(this.LoadSelf());
        }

        private IEnumerator LoadSelf()
        {
            yield return base.StartCoroutine(Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(base.gameObject, new ResourceManager.GameObjectCallback(this.SelfCallback), "ResourcesAB/CommonUINew/UIMissionReward", "UI Root", true));
        }

        /// <summary>
        /// Completes the Instance handshake. The loaded copy is made ready, and any InitBonus and
        /// OpenBonus calls the placeholder received are replayed on it. The placeholder is then
        /// destroyed and replaced in _instance. When _instance has already been cleared, the loaded
        /// copy is left unassigned and a warning is logged.
        /// </summary>
        private void SelfCallback(GameObject downloadedGameObject, List<object> paraObj)
        {
            IsInitSelf = false;
            if (downloadedGameObject != null)
            {
                UIMissionReward loaded = downloadedGameObject.GetComponent<UIMissionReward>();
                loaded.IsReady = true;
                loaded.Start();
                if (_instance != null)
                {
                    if (_instance.TmpReward != null)
                    {
                        loaded.InitBonus(_instance.TmpReward);
                        if (_instance._isBonus)
                        {
                            loaded.OpenBonus();
                        }
                    }
                    if (_instance != null)
                    {
                        UnityEngine.Object.DestroyObject(_instance.gameObject);
                    }
                    _instance = loaded;
                }
                else
                {
                    UnityEngine.Debug.LogWarning("[UIMissionReward.SelfCallback] _instance is null, Skip.");
                }
            }
        }

        /// <summary>
        /// Toggles every pre-background object together; on while icons animate and off once the
        /// sequence ends.
        /// </summary>
        private void _setPage2PreBackground(bool visible)
        {
            for (int i = 0; i < this.Page2PreBackground.Length; i++)
            {
                this.Page2PreBackground[i].SetActive(visible);
            }
        }

        /// <summary>
        /// Opens item info only for press type 0. buttonIndex is used directly as an index into
        /// _iconList, so it must match the icon's ItemIndex.
        /// </summary>
        private void _longPressOnItemIcon(int buttonIndex, int itemID, int itemPos, int curPressType)
        {
            if (curPressType == 0)
            {
                ItemDataUtility.TurnOnItemInfoUIAysnc(this._iconList[buttonIndex].ItemID, this._iconList[buttonIndex].ItemCount, "285", this, null);
            }
        }

        private int _initPage2Bonus(Page2RewardType type, JsonData data, int startRow)
        {
            // Returns the last grid row this section filled. If no icon is added it returns
            // startRow - 1, so the caller's +1 puts the next section on the same row. The icon
            // count iconCount restarts at 0 for each section, so a section always begins at column 0.
            int lastRow = startRow - 1;
            int iconCount = 0;
            switch (type)
            {
                case Page2RewardType.Memory:
                {
                    // The section title is reparented into the grid so it scrolls with the icons,
                    // and is placed at the section's first row.
                    Transform title = this.Page2TitleLabel[0].transform.parent;
                    title.parent = this.ItemGrid.transform;
                    title.localPosition = new Vector3(this.Page2TitleLeftGap, this.Page2TitleTopGap - (this.Page2IconGap * startRow), 0f);
                    this._page2MemoryIndex = this._iconList.Count;
                    // Only map entries with a key above 4 and a positive amount in the JSON make
                    // icons; the key serves as the item ID, and the ID must exist in Icontable.
                    foreach (KeyValuePair<int, string> pair in PlayerAccumulatePropBase.RewardPropsMap)
                    {
                        if ((pair.Key > 4) && (((int)data[pair.Value]) > 0))
                        {
                            string key = pair.Key.ToString();
                            string countText = ((int)data[pair.Value]).ToString();
                            int itemID = int.Parse(key);
                            if (!BaseData<string, Icontable>.Data.ContainsKey(key))
                            {
                                UnityEngine.Debug.LogError("[UIMissionReward.InitBonus] Invalid ID in Icontable. id: " + key);
                            }
                            else
                            {
                                this._stableRewareCount++;
                                GameObject prefabObject = UnityEngine.Object.Instantiate(this.ItemNormalIcon) as GameObject;
                                UIMissionRewardIconController icon = prefabObject.GetComponent<UIMissionRewardIconController>();
                                if (icon == null)
                                {
                                    UnityEngine.Debug.LogError("[UIMissionReward.InitBonus] not found UIMissionRewardIconController");
                                }
                                else
                                {
                                    icon.ItemID = itemID;
                                    icon.ItemIndex = this._iconList.Count;
                                    icon.ItemCount = int.Parse(countText);
                                    icon.Refresh();
                                    Transform iconTransform = icon.transform;
                                    iconTransform.parent = this.ItemGrid.transform;
                                    iconTransform.localRotation = Quaternion.identity;
                                    iconTransform.localScale = Vector3.one;
                                    int column = iconCount % this.Page2IconRowCount;
                                    int row = iconCount / this.Page2IconRowCount;
                                    // Worked example with Page2IconGap 125, Page2IconTopGap 10,
                                    // Page2IconRowCount 7 and startRow 0: the ninth icon (iconCount 8)
                                    // is at column 1, row 1, so x 125 and y -135.
                                    iconTransform.localPosition = new Vector3(this.Page2IconGap * column, ((this.Page2IconGap * (row + startRow)) + this.Page2IconTopGap) * -1f, 0f);
                                    iconCount++;
                                    this._iconList.Add(icon);
                                    UIAtlasLoader.LoadAtlas(itemID, icon.IconSprite, this);
                                    // Memory icons have their button and collider switched off, so
                                    // they do not react to presses.
                                    UIButton button = prefabObject.GetComponent<UIButton>();
                                    if (button != null)
                                    {
                                        button.enabled = false;
                                    }
                                    Collider collider = prefabObject.GetComponent<Collider>();
                                    if (collider != null)
                                    {
                                        collider.enabled = false;
                                    }
                                    lastRow = row + startRow;
                                }
                            }
                        }
                    }
                    // An empty section hides its title and sets its index to -1, so
                    // setPage2TitleVisible never matches it.
                    if (this._iconList.Count == this._page2MemoryIndex)
                    {
                        this._page2RewardTitleShow[0] = false;
                        this._page2MemoryIndex = -1;
                    }
                    else
                    {
                        this._page2RewardTitleShow[0] = true;
                    }
                    return lastRow;
                }
                case Page2RewardType.Stable:
                {
                    Transform title = this.Page2TitleLabel[1].transform.parent;
                    title.parent = this.ItemGrid.transform;
                    // When the Memory title is shown, this section moves down by Page2TitleHeight.
                    // For example, startRow 2 with defaults puts the title at y = 50 - 250 - 20 =
                    // -220 and the first icon at y = -(250 + 10 + 20) = -280.
                    float titleOffset = 0f;
                    if (this._page2RewardTitleShow[0])
                    {
                        titleOffset += this.Page2TitleHeight;
                    }
                    title.localPosition = new Vector3(this.Page2TitleLeftGap, (this.Page2TitleTopGap - (this.Page2IconGap * startRow)) - titleOffset, 0f);
                    this._page2StableIndex = this._iconList.Count;
                    for (int i = 0; i < data[rewardTypeName].Count; i++)
                    {
                        string idText = ((int)data[rewardTypeName][i]["ID"]).ToString();
                        string countText = ((int)data[rewardTypeName][i]["Count"]).ToString();
                        int itemID = int.Parse(idText);
                        // Entries with an ID below 20 are left out of the Stable section entirely.
                        if (itemID < 20)
                        {
                            continue;
                        }
                        if (!BaseData<string, Icontable>.Data.ContainsKey(idText))
                        {
                            UnityEngine.Debug.LogError("[UIMissionReward.InitBonus] Invalid ID in Icontable. id: " + idText);
                        }
                        else
                        {
                            this._stableRewareCount++;
                            ItemType itemType = ItemDataUtility.GetItemType(itemID);
                            GameObject prefabObject;
                            // The quality decides between the rare and normal icon prefabs.
                            if (ItemDataUtility.GetItemQuality(itemType, itemID) >= this.RareQuality)
                            {
                                prefabObject = UnityEngine.Object.Instantiate(this.ItemRareIcon) as GameObject;
                            }
                            else
                            {
                                prefabObject = UnityEngine.Object.Instantiate(this.ItemNormalIcon) as GameObject;
                            }
                            UIMissionRewardIconController icon = prefabObject.GetComponent<UIMissionRewardIconController>();
                            if (icon == null)
                            {
                                UnityEngine.Debug.LogError("[UIMissionReward.InitBonus] not found UIMissionRewardIconController");
                            }
                            else
                            {
                                icon.ItemID = itemID;
                                icon.ItemIndex = this._iconList.Count;
                                icon.ItemCount = int.Parse(countText);
                                icon.Refresh();
                                Transform iconTransform = icon.transform;
                                iconTransform.parent = this.ItemGrid.transform;
                                iconTransform.localRotation = Quaternion.identity;
                                iconTransform.localScale = Vector3.one;
                                int column = iconCount % this.Page2IconRowCount;
                                int row = iconCount / this.Page2IconRowCount;
                                iconTransform.localPosition = new Vector3(this.Page2IconGap * column, (((this.Page2IconGap * (row + startRow)) + this.Page2IconTopGap) + titleOffset) * -1f, 0f);
                                iconCount++;
                                this._iconList.Add(icon);
                                lastRow = row + startRow;
                                UIAtlasLoader.LoadAtlas(itemID, icon.IconSprite, this);
                            }
                        }
                    }
                    if (this._iconList.Count == this._page2StableIndex)
                    {
                        this._page2RewardTitleShow[1] = false;
                        this._page2StableIndex = -1;
                    }
                    else
                    {
                        this._page2RewardTitleShow[1] = true;
                    }
                    return lastRow;
                }
                case Page2RewardType.Interactive:
                {
                    Transform title = this.Page2TitleLabel[2].transform.parent;
                    title.parent = this.ItemGrid.transform;
                    // Each shown earlier title, Memory or Stable, moves this section down by one
                    // Page2TitleHeight.
                    float titleOffset = 0f;
                    if (this._page2RewardTitleShow[0])
                    {
                        titleOffset += this.Page2TitleHeight;
                    }
                    if (this._page2RewardTitleShow[1])
                    {
                        titleOffset += this.Page2TitleHeight;
                    }
                    title.localPosition = new Vector3(this.Page2TitleLeftGap, (this.Page2TitleTopGap - (this.Page2IconGap * startRow)) - titleOffset, 0f);
                    this._page2InteractiveIndex = this._iconList.Count;
                    for (int j = 0; j < data[rewardInteractiveTypeName].Count; j++)
                    {
                        bool merged = false;
                        string idText = ((int)data[rewardInteractiveTypeName][j]["ID"]).ToString();
                        string countText = ((int)data[rewardInteractiveTypeName][j]["Count"]).ToString();
                        string boxSpriteName = (string)data[rewardInteractiveTypeName][j]["RewardIconName"];
                        int itemID = int.Parse(idText);
                        if (!BaseData<string, Icontable>.Data.ContainsKey(idText))
                        {
                            UnityEngine.Debug.LogError("[UIMissionReward.InitBonus] Invalid ID in Icontable. id: " + idText);
                        }
                        else
                        {
                            // Earlier interactive icons with the same item ID and box sprite
                            // absorb this entry instead of getting a new icon. For example, two
                            // entries for the same item and box with counts 2 and 3 end as one
                            // icon showing 5 with BoxCount 2. The scan covers at most the j
                            // interactive icons added so far.
                            for (int k = this._stableRewareCount; k < (j + this._stableRewareCount); k++)
                            {
                                if (((k < this._iconList.Count) && (this._iconList[k].ItemID == itemID)) && (this._iconList[k].BoxSprite.spriteName == boxSpriteName))
                                {
                                    UIMissionRewardIconController sameIcon = this._iconList[k];
                                    sameIcon.ItemCount += int.Parse(countText);
                                    sameIcon.BoxCount++;
                                    sameIcon.Refresh();
                                    merged = true;
                                }
                            }
                            if (!merged)
                            {
                                ItemType itemType = ItemDataUtility.GetItemType(itemID);
                                GameObject prefabObject;
                                if (ItemDataUtility.GetItemQuality(itemType, itemID) >= this.RareQuality)
                                {
                                    prefabObject = UnityEngine.Object.Instantiate(this.ItemInteractiveRareIcon) as GameObject;
                                }
                                else
                                {
                                    prefabObject = UnityEngine.Object.Instantiate(this.ItemInteractiveNormalIcon) as GameObject;
                                }
                                UIMissionRewardIconController icon = prefabObject.GetComponent<UIMissionRewardIconController>();
                                if (icon == null)
                                {
                                    UnityEngine.Debug.LogError("[UIMissionReward.InitBonus] not found UIMissionRewardIconController");
                                }
                                else
                                {
                                    if (icon.BoxSprite != null)
                                    {
                                        icon.BoxSprite.spriteName = boxSpriteName;
                                    }
                                    // Interactive icons with an ID below 20 are kept but made
                                    // non-interactive by switching off their collider and button.
                                    if (itemID < 20)
                                    {
                                        prefabObject.GetComponent<Collider>().enabled = false;
                                        prefabObject.GetComponent<UIButton>().enabled = false;
                                    }
                                    icon.ItemID = itemID;
                                    icon.ItemIndex = this._iconList.Count;
                                    icon.ItemCount = int.Parse(countText);
                                    icon.BoxCount = 1;
                                    icon.Refresh();
                                    Transform iconTransform = icon.transform;
                                    iconTransform.parent = this.ItemGrid.transform;
                                    iconTransform.localRotation = Quaternion.identity;
                                    iconTransform.localScale = Vector3.one;
                                    int column = iconCount % this.Page2IconRowCount;
                                    int row = iconCount / this.Page2IconRowCount;
                                    iconTransform.localPosition = new Vector3(this.Page2IconGap * column, (((this.Page2IconGap * (row + startRow)) + this.Page2IconTopGap) + titleOffset) * -1f, 0f);
                                    iconCount++;
                                    this._iconList.Add(icon);
                                    lastRow = row + startRow;
                                    UIAtlasLoader.LoadAtlas(itemID, icon.IconSprite, this);
                                }
                            }
                        }
                    }
                    if (this._iconList.Count == this._page2InteractiveIndex)
                    {
                        this._page2RewardTitleShow[2] = false;
                        this._page2InteractiveIndex = -1;
                    }
                    else
                    {
                        this._page2RewardTitleShow[2] = true;
                    }
                    return lastRow;
                }
                default:
                    return lastRow;
            }
        }

        /// <summary>
        /// True when any of the four interactive slots (money, diamond, memory fragment, exp) is
        /// positive.
        /// </summary>
        private bool isinteractiveBonus()
        {
            return (((this.Value[4] > 0) || (this.Value[6] > 0)) || (this.Value[8] > 0)) || (this.Value[12] > 0);
        }

        /// <summary>
        /// Called before each icon animates; it reveals a section title when the icon about to play
        /// is that section's first. Empty sections have index -1 and never match.
        /// </summary>
        private void setPage2TitleVisible()
        {
            if (this._nowItemShow == this._page2MemoryIndex)
            {
                this.Page2TitleLabel[0].transform.parent.gameObject.SetActive(true);
                this.Page2TitleLabel[0].text = Localization.Get(this.Page2TitleLocalize[0]);
            }
            else if (this._nowItemShow == this._page2StableIndex)
            {
                this.Page2TitleLabel[1].transform.parent.gameObject.SetActive(true);
                this.Page2TitleLabel[1].text = Localization.Get(this.Page2TitleLocalize[1]);
            }
            else if (this._nowItemShow == this._page2InteractiveIndex)
            {
                this.Page2TitleLabel[2].transform.parent.gameObject.SetActive(true);
                this.Page2TitleLabel[2].text = Localization.Get(this.Page2TitleLocalize[2]);
            }
        }

        /// <summary>
        /// Same test as !IsEmptyDiamondReward but without the null check on Value.
        /// </summary>
        private bool DiamondRewardCheck()
        {
            if ((this.Value[5] != 0) || (this.Value[6] != 0))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the base page-one values to their final amounts. The first counter takes the same
        /// slot UpdateCondition picks by RankType, and exp is left for the later stages.
        /// </summary>
        private void onskipValueSetInit()
        {
            switch (BaseData<int, SceneMain>.Data[this.Value[1]].RankType)
            {
                case 2:
                    this.CurrentValue[0] = this.Value[13];
                    break;

                case 3:
                    this.CurrentValue[0] = this.Value[14];
                    break;

                default:
                    this.CurrentValue[0] = this.Value[2];
                    break;
            }
            this.CurrentValue[1] = this.Value[3];
            this.CurrentValue[2] = this.Value[5];
            this.CurrentValue[3] = this.Value[7];
            this.CurrentValue[5] = this.Value[10];
            this.CurrentValue[4] = this.Value[9];
        }

        /// <summary>
        /// Fills base exp both for display and in the counted-exp slot.
        /// </summary>
        private void onskipValueSetRPOver()
        {
            this.CurrentValue[6] = this.Value[11];
            this.CurrentValue[7] = this.Value[11];
        }

        /// <summary>
        /// Sets every counter to base plus bonus, the values page one ends on.
        /// </summary>
        private void onskipValueSetEXPOver()
        {
            this.CurrentValue[1] = this.Value[3] + this.Value[4];
            this.CurrentValue[2] = this.Value[5] + this.Value[6];
            this.CurrentValue[3] = this.Value[7] + this.Value[8];
            this.CurrentValue[6] = this.Value[11] + this.Value[12];
            this.CurrentValue[7] = this.Value[11] + this.Value[12];
        }

        /// <summary>
        /// MissionGroup 7 and 5 use the raid set with the starting total score set as in InitBonus;
        /// any other group uses the normal set. The choice decides which update loop LateUpdate
        /// runs.
        /// </summary>
        private void DisplayGroupSet()
        {
            if (BaseData<int, SceneMain>.Data[this.Value[1]].MissionGroup == 7)
            {
                this._currentRewardSet = RewardSet.Raid;
                UIUtility.ObjectSetActive(this.NormalRewardSet, false, this);
                UIUtility.ObjectSetActive(this.RaidRewardSet, true, this);
                this.CurrentRaidInfo[2] = this.Value[0x10] - this.Value[15];
            }
            else if (BaseData<int, SceneMain>.Data[this.Value[1]].MissionGroup == 5)
            {
                this._currentRewardSet = RewardSet.Raid;
                UIUtility.ObjectSetActive(this.NormalRewardSet, false, this);
                UIUtility.ObjectSetActive(this.RaidRewardSet, true, this);
                this.CurrentRaidInfo[2] = this.Value[0x12] - this.Value[0x11];
            }
            else
            {
                this._currentRewardSet = RewardSet.Normal;
                UIUtility.ObjectSetActive(this.NormalRewardSet, true, this);
                UIUtility.ObjectSetActive(this.RaidRewardSet, false, this);
            }
        }

        /// <summary>
        /// Draws the current state's final value before advancing, because the caller skips its
        /// usual draw once ischangeState is true.
        /// </summary>
        private void RaidRewardGoNextState(ref bool ischangeState)
        {
            this.SetRaidDisplayValue(this._currentRiadRewardDiaplyState);
            ischangeState = true;
            this._currentRiadRewardDiaplyState++;
        }

        /// <summary>
        /// Asks RewardModelHelper for the recommended tiers of the given type and returns the first
        /// one, in list order, whose RangeStartValue is above the score, or null when none is.
        /// </summary>
        private SystemRewardData GetRewardItem(int currentScore, RewardModel.RewardUIType rewardUIType, SystemRewardData.SystemRewardSystemType systemRewardSystemType)
        {
            RewardListParam param = new RewardListParam {
                RewardUIType = rewardUIType,
                BillboardType = systemRewardSystemType,
                RankType = SystemRewardData.RewardSubType.RecommendData,
                SubCondition = RewardConditionType.GreaterThan
            };
            List<SystemRewardData> currentRewardList = RewardModelHelper.GetCurrentRewardList(param);
            for (int i = 0; i < currentRewardList.Count; i++)
            {
                if (currentRewardList[i].RangeStartValue > currentScore)
                {
                    return currentRewardList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Counting by IncreaseRate per frame at _frameRate would take Value / (IncreaseRate × 45)
        /// seconds. If that exceeds the configured limit, the step becomes Value / (45 × limit) in
        /// integer division. For example, 1000 with rate 1 and a limit of 3 gives 22 seconds, so
        /// the step becomes 7.
        /// </summary>
        private int CalculateIncreaseRate(int Value)
        {
            int limitTime = BaseData<string, global::OBDATEC.Common.Constant>.Data["MissionRewardCountLimitTime"].Value01;
            int increaseRate = this.IncreaseRate;
            if ((Value / (this.IncreaseRate * this._frameRate)) > limitTime)
            {
                increaseRate = Value / (this._frameRate * limitTime);
            }
            return increaseRate;
        }

        /// <summary>
        /// Seconds each raid counter takes to reach its target, used as the divisor in
        /// UpdateRaidSet.
        /// </summary>
        public float RewardNumberPlayTime = 0.5f;
        /// <summary>
        /// Starts at Count so UpdateCondition stays idle until OpenBonus sets Contain; the counters
        /// move it with ++ through the enum order.
        /// </summary>
        public StateIndex State = StateIndex.Count;
        public int IncreaseRate = 1;
        /// <summary>
        /// Localization keys, indexed the same way as Value.
        /// </summary>
        public string[] Localize = new string[0x13];
        /// <summary>
        /// Assumed frames per second for CalculateIncreaseRate, not the measured rate.
        /// </summary>
        private int _frameRate = 45;
        private int _curMissionSceneMainID = -1;
        /// <summary>
        /// Starts at Count so UpdateRaidSet stays idle until OpenBonus sets Contain.
        /// </summary>
        private RiadRewardDiaplyState _currentRiadRewardDiaplyState = RiadRewardDiaplyState.Count;

        public enum ItemInfoLabelType
        {
            Item,
            Accessory,
            Avatar,
            Count
        }

        /// <summary>
        /// Slot order of Page1Element, RewardDisplayerPage1 and CurrentValue, which the code
        /// indexes with the matching raw numbers.
        /// </summary>
        public enum Page1ElementIndex
        {
            Contain,
            Money,
            Diamond,
            MemoryFragment,
            JobExp,
            RP,
            Exp,
            TotalEXP,
            Rank,
            RankIcon,
            ConfirmBtn,
            Count
        }

        /// <summary>
        /// Order of the stages OnSkip steps through; the counters move it forward as well.
        /// </summary>
        public enum Page1State
        {
            Init,
            RPOver,
            EXPOver,
            BonusOver,
            Page1Over
        }

        public enum Page2ElementIndex
        {
            ItemTitle,
            Content,
            ConfirmBtn,
            Count
        }

        /// <summary>
        /// Order in which InitBonus lays out the sections; each value is also the index into
        /// Page2TitleLabel, Page2TitleLocalize and _page2RewardTitleShow.
        /// </summary>
        public enum Page2RewardType
        {
            Memory,
            Stable,
            Interactive,
            Count
        }

        public enum RewardCurrencyIndex
        {
            Diamond = 1,
            Money = 2,
            RP = 3,
            Memory = 4,
            RedS = 5,
            RedM = 6,
            RedL = 7,
            YellowS = 8,
            YellowM = 9,
            YellowL = 10,
            PurpleS = 11,
            PurpleM = 12,
            PurpleL = 13,
            GreenS = 14,
            GreenM = 15,
            GreenL = 0x10,
            BlueS = 0x11,
            BlueM = 18,
            BlueL = 0x13,
            Count = 20
        }

        public enum RewardPage
        {
            One,
            Two
        }

        public enum RewardSet
        {
            Normal,
            Raid
        }

        /// <summary>
        /// Order is significant: UpdateRaidSet moves through it with ++, and Count means finished.
        /// </summary>
        public enum RiadRewardDiaplyState
        {
            Contain,
            Score,
            ScoreTotal,
            ScoreDiff,
            RewardItem,
            Exp,
            ExpBar,
            Count
        }

        /// <summary>
        /// Order is significant: the counters advance with ++, and comparisons against TotalEXP and
        /// Count decide between base drawing, bonus drawing and idle.
        /// </summary>
        public enum StateIndex
        {
            Contain,
            Money,
            Diamond,
            MemoryFragment,
            JobExp,
            RP,
            Exp,
            TotalEXP,
            BonusMoney,
            BonusDiamond,
            BonusMemoryFragment,
            BonusExp,
            BonusTotalEXP,
            Count
        }

        /// <summary>
        /// Each name is the JSON field InitBonus reads, and its position is that field's index in
        /// Value.
        /// </summary>
        public enum ValueIndex
        {
            RANK,
            MissionID,
            Time,
            Money,
            InteractiveMoney,
            Diamond,
            InteractiveDiamond,
            MemoryFragment,
            InteractiveMemoryFragment,
            JobExp,
            RP,
            Exp,
            InteractiveExp,
            KillCount,
            HitCount,
            PlayerDealDamage,
            BossRecord,
            AddScore,
            AtkTrainingRecord,
            Count
        }
    }
}
