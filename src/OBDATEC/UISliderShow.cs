/*
 * Runs a horizontal, wrapping carousel of cells inside a clipped UI panel, where a SpringPanel
 * moves the panel one cell width per step. In Banner mode, Start reads banner ids for AcitivtyType
 * from the calendar. SetBannerTexture then clones one cell per texture and loads each texture
 * asynchronously, and once every load has returned the grid spreads the cells around the first
 * one. In Slide mode, SetSliderList starts a chain of spring and reposition callbacks that builds
 * plain cells while a blocking panel holds input. Drags feed RecordDragTrajectory, ClickAction
 * either runs a banner's action or calls CorrectSpring, and OnItemMove moves the cell at one end
 * of _contents to the other.
 */
using Zenlebex.Framework;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.Common;

namespace OBDATEC
{
    /// <summary>
    /// Do not reposition cell while you are scrolling
    /// If Enable Cell PrefabPool need to consider deactive state
    /// Copy ClipSizeX from sample CREATE SPRING SIZE
    /// </summary>
    public class UISliderShow : UIScrollView
    {

        /// <summary>
        /// To get the special case In this case, you need to push a count of banner into the mediator then you need to 
        /// set the _isSpecialCase to ture. Then it will process like a special case
        /// Special case logic
        /// </summary>
        private const int _specialCaseCount = 2;

        /// <summary>
        /// The path of Assetbundle
        /// It no need to add top folder name in Assetbundle --ex. Resources
        /// </summary>
        private const string _texturePath = "ResourcesAB/Banner/";

        /// <summary>
        /// Cast to int and passed to CalendarComponent.GetActivityValueOneList in Start to get the
        /// banner ids shown in Banner mode.
        /// </summary>
        public OBDATEC.Common.BannerAcitivtyType AcitivtyType = OBDATEC.Common.BannerAcitivtyType.FbShare;

        /// <summary>
        /// The index on the bottom
        /// </summary>
        public UISliderIndex SliderIndex;

        /// <summary>
        /// Prefab cloned once per cell by both InstantiateBanner overloads; each clone is parented
        /// to CurrentGrid and reset to zero position and unit scale.
        /// </summary>
        public Transform BannerTexture;

        /// <summary>
        /// Parent of every cell. Its cellWidth is the step for spring targets and cell moves, and
        /// its onReposition callback is swapped to drive each setup stage.
        /// </summary>
        public UIGrid CurrentGrid;

        /// <summary>
        /// The type of grid. There are three enum int this class..Referece with Enum SliderGridStartType
        /// </summary> 
        public SliderGridStartType CurGridStartType;

        /// <summary>
        /// The block signal  if it is true, block all event action..ex OnDrag,OnClick
        /// </summary>
        [HideInInspector]
        public bool IsMoving;

        /// <summary>
        /// The auto silde time
        /// </summary>
        private float _autoSilderTime = 3;

        /// <summary>
        /// Banner ids in display order. The index of an id here is the outter index used by
        /// ClickAction and _curBannerData. In the special case the list is followed by its own
        /// reverse.
        /// </summary>
        [HideInInspector]
        public List<int> CurrentBannerGroupList;

        #region private variable to Sping Panel

        /// <summary>
        /// Moves the clipped panel toward a target. Its onFinished is reassigned at each step of
        /// the Slide setup chain and set to an empty action afterwards.
        /// </summary>
        private SpringPanel _springPanel;

        #endregion

        /// <summary>
        /// Cells in creation order, handed to MainUIMediator.OnBannerInitFinished. In Banner mode,
        /// position i matches the bannerIndex carried to GetBackgroundCallback.
        /// </summary>
        private List<Transform> _bannerTransList;

        /// <summary>
        /// Cell textures in bannerIndex order. It stays null until InitField runs for a Banner or
        /// Kakinpage grid, and SetBannerTexture does nothing while it is null.
        /// </summary>
        private List<UITexture> _textureList;

        private EventDelegate _moveFinishEvent = new EventDelegate();

        /// <summary>
        /// Cells sorted by x from left to right. OnItemMove keeps it as a ring whose order matches
        /// the cells' x positions after each move.
        /// </summary>
        private List<UIWidget> _contents;

        private UIPanel _clipPanel;

        /// <summary>
        /// Panel start position; its y and z are reused for every spring target so that only x
        /// changes.
        /// </summary>
        private Vector3 _startVector;

        /// <summary>
        /// One entry per CurrentBannerGroupList id at the same index, giving TextureCount and the
        /// per-texture DataSetList that ClickAction reads.
        /// </summary>
        private BannerData[] _curBannerData;

        /// <summary>
        /// Copy of CurrentGrid.cellWidth taken in InitField. Drag capping and cell moves use this
        /// copy, while CellWidth reads the grid directly.
        /// </summary>
        private float _cellWidth;

        private float _curTimeCount;

        /// <summary>
        /// Drag distance gathered since the last move, held between -_cellWidth and _cellWidth. Its
        /// sign picks the direction in CorrectSpring.
        /// </summary>
        private float _curMomentumX;

        /// <summary>
        /// Panel x that the spring aims at. CorrectSpring adds one cell step per move, and
        /// SetCurrentSrollValue can overwrite it.
        /// </summary>
        private float _curPos;

        private float _startPos;

        /// <summary>
        /// Set by RecordDragTrajectory and cleared by ResetSetting. While true, ClickAction treats
        /// a release as the end of a drag rather than a tap.
        /// </summary>
        private bool _isOnDrag;

        private bool _isOnAutoDrag;

        /// <summary>
        /// Direction of the latest CorrectSpring, true for positive momentum; it decides which end
        /// of _contents OnItemMove moves.
        /// </summary>
        private bool _isPositive;

        /// <summary>
        /// Number of texture loads that have returned, failed ones included. The grid is laid out
        /// when this equals _totalBannerCount.
        /// </summary>
        private int _curTextureIndex;

        /// <summary>
        /// Cell count given to SetSliderList, read later by OnFirstSpringFinished when the cells
        /// are built.
        /// </summary>
        private int _sliderBannerCount;

        /// <summary>
        /// Starting cell from SetSliderList. The first spring aims at this many cell widths, and
        /// the second subtracts the same amount from the grid offset.
        /// </summary>
        private int _startIndex;

        /// <summary>
        /// Total textures across all listed banners, recounted by SpecialCaseHandler,
        /// SetBannerTexture and InstantiateBanner. With one or fewer, neither taps nor drags on
        /// Banner or Kakinpage grids move the slider.
        /// </summary>
        private int _totalBannerCount;

        /// <summary>
        /// Set only by SpecialCaseHandler; when true, the index bar reports _specialCaseCount
        /// pages.
        /// </summary>
        private bool _isSpecialCase;

        #region public variable getter

        /// <summary>
        /// Reads the grid on each access, so it follows later changes to cellWidth, which the
        /// cached _cellWidth does not.
        /// </summary>
        public float CellWidth
        {
            get { return CurrentGrid.cellWidth; }
        }

        public float CurMomentumX
        {
            get { return _curMomentumX; }
        }

        public List<Transform> BannerTransList
        {
            get
            {
                return _bannerTransList;
              
            }
        }

        #endregion

        #region Public Method

        /// <summary>
        /// Starts the Slide setup chain. This spring's finish calls OnFirstSpringFinished, which
        /// builds the cells and leads through DelayReposition, OnRepositionFinished and
        /// OnSecondSpringFinished. For example, startIndex 2 with cellWidth 300 aims the panel at x
        /// 600.
        /// </summary>
        public void SetSliderList(int bannerCount,int startIndex)
        {
            // Blocks input until OnSecondSpringFinished turns this blocking type off at the end of
            // the chain.
            Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.UISliderShow, 50);
            _springPanel = GetComponent<SpringPanel>();
            // Assigned before the spring is enabled, so the end of this first move runs the next
            // stage.
            _springPanel.onFinished = OnFirstSpringFinished;
            _springPanel.target = new Vector3((startIndex) * CurrentGrid.cellWidth, 0, 0);
            _springPanel.enabled = true;

            // Both values are read only by the later spring callbacks, which is why they can be
            // stored after the spring is started.
            _sliderBannerCount = bannerCount;
            _startIndex = startIndex;
            
          

        }

        /// <summary>
        /// Overwrites the base x that CorrectSpring adds a cell step to, so the next spring target
        /// starts from this value.
        /// </summary>
        public void SetCurrentSrollValue(float value)
        {
            _curPos = value;
        }

        /// <summary>
        /// Sets the banner texture.
        /// </summary>
        public void SetBannerTexture()
        {
            // Textures are set up only after InitField has created _textureList, which happens for
            // Banner and Kakinpage grids.
            if (_textureList != null)
            {
                _curBannerData = new BannerData[CurrentBannerGroupList.Count];
                // Recounted from the table so that the completion check in GetBackgroundCallback
                // compares against the number of loads started below.
                _totalBannerCount = 0;

                for (var i = 0; i < CurrentBannerGroupList.Count; i++)
                {

                    var bannerKey = CurrentBannerGroupList[i];

                    if (!BaseData<int, BannerData>.Data.ContainsKey(bannerKey))
                    {
                        Debug.LogWarning("[UISliderShow.SetBannerTexture] BannerData not contain key [" + bannerKey + "]");
                        // An unknown id stops the whole setup before any cell is created, leaving
                        // the slider without cells.
                        return;
                    }
                    _curBannerData[i] = BaseData<int, BannerData>.Data[bannerKey];
                    _totalBannerCount += _curBannerData[i].TextureCount;
                }
                // Creates one cell per texture of every banner, in the same outer and inner order
                // as the loop below, so _bannerTransList[bannerIndex] is the cell for texture j of
                // banner i. For example, banners with 2 and 1 textures give bannerIndex 0 and 1
                // for the first banner and 2 for the second.
                _bannerTransList = InstantiateBanner(CurrentBannerGroupList);

                var bannerIndex = 0;

                for (var i = 0; i < CurrentBannerGroupList.Count; i++)
                {
                    for (var j = 0; j < _curBannerData[i].TextureCount; j++)
                    {

                        _textureList.Add(_bannerTransList[bannerIndex].GetComponent<UITexture>());

                        // Adds the panel's current clip offset to each cell's x.
                        _bannerTransList[bannerIndex].transform.localPosition += new Vector3(_clipPanel.clipOffset.x, 0, 0);

                        var fullpath = _texturePath + _curBannerData[i].DataSetList[j].BannerTextureName;

                        var list = new List<object>();
                       
                        // The cell index travels in the parameter list so the callback fills the
                        // right texture, whatever order the loads finish in.
                        list.Add(bannerIndex);

                        bannerIndex++;

                        StartCoroutine(Singleton<UIPrefabManager>.Instance.GetAssetObjectAsync(gameObject, GetBackgroundCallback,
                        list, fullpath, true));


                    }
                }
            }
        }

        /// <summary>
        /// Called when on move
        /// It will change the list of banner. The validate is based on  Bool isposotive
        /// </summary>
        /// <param name="isPositive">If set to <c>true</c> is positive.</param>
        public IEnumerator OnItemMove(bool isPositive)
        {
            // For positive momentum, the rightmost cell jumps left by the width of the whole ring
            // and becomes index 0. For example, four cells of width 400 sit at -400, 0, 400 and
            // 800; the one at 800 moves to -800.
            if (isPositive)
            {
                var lastElement = _contents[_contents.Count - 1];

                lastElement.transform.localPosition -= GetNewVector(_cellWidth, _contents.Count);
                _contents.RemoveAt(_contents.Count - 1);
                _contents.Insert(0, lastElement);

            }
            else
            {
                // For negative momentum, the leftmost cell jumps right by the ring width and
                // becomes the last entry. With four cells of width 400, the cell at -400 moves to
                // 1200.
                var firstElement = _contents[0];

                firstElement.transform.localPosition += GetNewVector(_cellWidth, _contents.Count);

                _contents.RemoveAt(0);
                _contents.Add(firstElement);

            }
            // Names follow the new order. ResetSetting clears the drag state and IsMoving right
            // after the cell move, while the spring may still be running.
            ResetCellName();
            ResetSetting();
            yield return null;
        }

        /// <summary>
        /// Records the drag trajectory. Get the current drag data is +-
        /// </summary>
        /// <param name="delta">Delta.</param>
        public void RecordDragTrajectory(Vector2 delta)
        {
            // Adds the horizontal delta and caps the total at one cell. Once the sum reaches
            // _cellWidth in size, GetRealMaxMomentum replaces it with plus or minus _cellWidth,
            // taking the sign of the value before this delta. For example, with width 400,
            // momentum 350 and delta 80, the sum is 430, so the momentum becomes 400.
            _curMomentumX = Mathf.Abs(_curMomentumX + delta.x) >= _cellWidth ? GetRealMaxMomentum() : _curMomentumX + delta.x;
            _isOnDrag = true;
            _curTimeCount = 0;
        }

        /// <summary>
        /// Called when [click action].
        /// </summary>
        /// <param name="outter">current banner list's index</param>
        /// <param name="inner">current banner's index </param>
        /// <returns></returns>
        /// 
        public IEnumerator ClickAction(int outter, int inner)
        {

            // 不在MoveMent狀態
            if (CurGridStartType == SliderGridStartType.Banner && !_isOnDrag)
            {

                //開啟對外連結
                if (_curBannerData[outter].DataSetList[inner].ActionType == 1)
                {
                    // The tap branch runs only for Banner grids when no drag has been recorded.
                    // Types 1 and 2 are also skipped while IsMoving is set, so a tap during a
                    // slide opens no link or page.
                    if (!IsMoving)
                    {
                        Application.OpenURL(_curBannerData[outter].DataSetList[inner].ActionGoal);
                    }
                }
                //開啟MessageDialog 卡Page
                else if (_curBannerData[outter].DataSetList[inner].ActionType == 2)
                {
                    // Type 2 passes ActionGoal as the single selection parameter to
                    // OpenKakinPageWithSelect.
                    var paras = new List<object>();
                    paras.Add(_curBannerData[outter].DataSetList[inner].ActionGoal);

                    if (!IsMoving)
                    {
                        BasePlayerInfoMediator<MainUIMediator>.Instance.OpenKakinPageWithSelect(paras);
                    }

                }
                //端開新的圖片
                else if (_curBannerData[outter].DataSetList[inner].ActionType == 0 && _totalBannerCount > 1)
                {
                    // Type 0 advances the slider the same way a drag does. Because momentum has
                    // been reset to 0, GetRealMaxMomentum gives -_cellWidth, so a tap moves one
                    // cell in the negative direction and the index bar gets +1.
                    IsMoving = true;
                    StartCoroutine(CorrectSpring());
                }
                else if (_curBannerData[outter].DataSetList[inner].ActionType == 3)
                {
                    try
                    {
                        // ActionGoal must parse as an int mission id. A parse failure falls into
                        // the catch, which only logs, and the group manager below is closed either
                        // way.
                        var missionID = int.Parse(_curBannerData[outter].DataSetList[inner].ActionGoal);
                        // The mission id is applied inside the callback of the first Init call.
                        EventListUIController.Instance.Init(() =>
                            {
                                EventListUIController.Instance.Init(missionID);
                            });

                    }
                    catch
                    {

                        Debug.LogError("[UISliderShow.ClickAction]missionID : " + _curBannerData[outter].DataSetList[inner].ActionGoal +
                            " is wrong. Cehck 70000000_banner.xls");
                    }

                    // Types 3 and 4 both close the group manager when one exists.
                    if (BasePlayerInfoMediator<MainUIMediator>.Instance.GroupManager != null)
                    {
                        BasePlayerInfoMediator<MainUIMediator>.Instance.GroupManager.Close();
                    }

                }
                else if (_curBannerData[outter].DataSetList[inner].ActionType == 4)
                {
                    if (BasePlayerInfoMediator<MainUIMediator>.Instance.GroupManager != null)
                    {
                        BasePlayerInfoMediator<MainUIMediator>.Instance.GroupManager.Close();
                    }

                    BasePlayerInfoMediator<MainUIMediator>.Instance.OpenDiamondMenu();

                }

            }
            else if (_isOnDrag)
            {
                // After a drag, Banner and Kakinpage grids snap one cell only when there is more
                // than one texture; any other grid type snaps regardless of count.
                if (CurGridStartType == SliderGridStartType.Banner || CurGridStartType == SliderGridStartType.Kakinpage)
                {
                    if (_totalBannerCount > 1)
                    {
                        IsMoving = true;
                        StartCoroutine(CorrectSpring());
                    }
                }

                    //The slide panel Only has one texture
                else if (_isOnDrag)
                {
                    IsMoving = true;

                    StartCoroutine(CorrectSpring());
                }

            }
            yield return null;
        }

        #region public method about gesture

        #endregion

        #endregion

        #region Unity event

        /// <summary>
        /// Banner grids take their ids from the calendar and disable this component when none are
        /// listed. Kakinpage grids only initialise fields, and Slide grids do nothing here.
        /// </summary>
        private void Start()
        {

            _curTextureIndex = 0;
            var contents = new List<int>();

            if (CurGridStartType == SliderGridStartType.Banner)
            {

                CurrentBannerGroupList = new List<int>();
                // Replaces the empty list created above with the calendar's ids for this activity
                // type.
                contents = CalendarComponent.Instance.GetActivityValueOneList((int)AcitivtyType);
               
                    if (contents.Count >= 1)
                    {
                        for (int i = 0; i < contents.Count; ++i)
                        {
                            CurrentBannerGroupList.Add(contents[i]);
                        }

                    }
                    if (contents.Count < 1)
                    {
                        Debug.LogWarning("[UISliderShow.Start] bannerIDList is empty. Please check 00000000_System_Calendar");
                        // Disabling here leaves _textureList null, because InitField is never
                        // reached, so later SetBannerTexture calls do nothing.
                        enabled = false;
                        return;
                    }
            
               // Doubles the id list in the two-texture case before any cells are built from it.
               SpecialCaseHandler();
               InitField();
           }
         
           else if (CurGridStartType == SliderGridStartType.Kakinpage)
            {
                InitField();

            }
            
        }

        private void Update()
        {
   
        }

        private void OnDisable()
        {
            // Slide grids destroy every cell on disable, so the next SetSliderList builds new
            // ones; Banner cells are kept.
            if (CurGridStartType == SliderGridStartType.Slide)
            {
                var grid = this.CurrentGrid.transform;

                for (int i = 0; i < grid.childCount; i++)
                {
                    Destroy(grid.GetChild(i).gameObject);
                }
            }
        }

        private void OnDestroy()
        {
            // Clears the texture reference held by each cell widget.
            if (_textureList == null)
            {
                return;
            }

            for (int i = 0; i < _textureList.Count; i++)
            {
                _textureList[i].mainTexture = null;
            }
        }

        #endregion

        #region private method

        /// <summary>
        /// Initialization
        /// </summary>
      private void InitField()
        {

          

            // The type checked here is the value from before the grid's own type is read below.
            // Only Banner and Kakinpage grids get new texture and content lists; for Slide grids,
            // _contents keeps what OnFirstSpringFinished built.
            if (CurGridStartType == SliderGridStartType.Banner || CurGridStartType == SliderGridStartType.Kakinpage)
            {
                _textureList = new List<UITexture>();
                _contents = new List<UIWidget>();
            }

            _clipPanel = GetComponent<UIPanel>();

            if (_clipPanel == null)
            {
                Debug.LogWarning("[UISliderShow.InitField] ClipPanel is null");
                // Without a panel or a grid, the rest of the setup, including the spring panel, is
                // skipped.
                return;
            }

            if (CurrentGrid == null)
            {
                Debug.LogWarning("[UISliderShow.InitField] Grid is null");
                return;
            }

            // A UISliderGrid's StartType overrides the inspector value, and any other grid is
            // treated as Banner.
            CurGridStartType = CurrentGrid is UISliderGrid ? (CurrentGrid as UISliderGrid).StartType : SliderGridStartType.Banner;
            _startVector = _clipPanel.transform.localPosition;
            _startPos = _clipPanel.transform.localPosition.x;
            _curPos = _startPos;
            _curMomentumX = 0;
            _curTextureIndex = 0;
            _cellWidth = CurrentGrid.cellWidth;

            _springPanel = GetComponent<SpringPanel>();

            if (_springPanel == null)
            {
                // Adds a disabled spring with strength 10 when the object has none, so later moves
                // have one to target.
                _springPanel = gameObject.AddComponent<SpringPanel>();
                _springPanel.enabled = false;
                _springPanel.strength = 10;
            }
        }

        /// <summary>
        /// Instantiates the banner.
        /// </summary>
        /// <returns>The banner.</returns>
        /// <param name="bannerCount">Banner count.</param>
        /// 
        private List<Transform> InstantiateBanner(int bannerCount)
        {
            // Slide cells carry only their position in BannerTextureIndex; their local positions
            // stay at zero for the caller to set.
            var contents = new List<Transform>();

            for (int i = 0; i < bannerCount; i++)
            {
                var go = Instantiate(BannerTexture) as Transform;
                go.parent = CurrentGrid.transform;
                go.localPosition = Vector3.zero;
                go.localScale = Vector3.one;

                if (go.GetComponent<UISliderDragScrollView>())
                {
                    go.GetComponent<UISliderDragScrollView>().BannerTextureIndex = i;
                }
                contents.Add(go);
            }
            return contents;
        }

        /// <summary>
        /// Instantiates the banner.
        /// </summary>
        /// <returns>The banner.</returns>
        /// <param name="bannerIDList">Banner I.</param>
        private List<Transform> InstantiateBanner(List<int> bannerIDList)
        {
            // Banner cells get the banner index as the outter index and the texture index as the
            // inner index, matching the arguments ClickAction takes. _totalBannerCount is
            // recounted from the same table.
            var contents = new List<Transform>();
            _totalBannerCount = 0;

            for (var i = 0; i < bannerIDList.Count; i++)
            {
                // Indexes the table directly, so every id must exist; SetBannerTexture checks this
                // before calling.
                for (var j = 0; j < BaseData<int, BannerData>.Data[bannerIDList[i]].TextureCount; j++)
                {

                    var go = Instantiate(BannerTexture) as Transform;
                    go.parent = CurrentGrid.transform;
                    go.localPosition = Vector3.zero;
                    go.localScale = Vector3.one;

                    if (go.GetComponent<UISliderDragScrollView>())
                    {
                        go.GetComponent<UISliderDragScrollView>().BannerTextureInnerIndex = j;
                        go.GetComponent<UISliderDragScrollView>().BannerTextureOutterIndex = i;
                    }
                    _totalBannerCount++;

                    contents.Add(go);
                }

            }
            return contents;
        }

        private void OnFirstSpringFinished()
        {
            // Clears the callback first, so later springs do not rebuild the cells.
            _springPanel.onFinished = () =>
            {

            };

            _contents = new List<UIWidget>();
            _bannerTransList = InstantiateBanner(_sliderBannerCount);

            for (int i = 0; i < _sliderBannerCount; i++)
            {
                // Lays the cells out left to right from x 0, one cell width apart; with width 300,
                // the cells sit at 0, 300 and 600.
                _bannerTransList[i].localPosition = new Vector3(i * CurrentGrid.cellWidth, _bannerTransList[i].localPosition.y, 0);
                _contents.Add(_bannerTransList[i].GetComponent<UITexture>());
            }

            if (SliderIndex)
            {
                if (!_isSpecialCase)
                {
                    SliderIndex.OnBannerInit(_contents.Count, _startIndex);
                }
                else
                {
                    // In the special case, the index bar shows two pages even though the list
                    // holds more cells.
                    SliderIndex.OnBannerInit(_specialCaseCount, _startIndex);
                }
            }

            StartCoroutine(DelayReposition());
        }
        private void OnSecondSpringFinished()
        {
            // Re-reads positions and cell width from the settled panel; for Slide grids, this
            // keeps the _contents built earlier.
            InitField();

            BasePlayerInfoMediator<MainUIMediator>.Instance.OnBannerInitFinished(_bannerTransList);

            CurrentGrid.gameObject.SetActive(true);
            // Ends the input block started in SetSliderList.
            Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.UISliderShow);

            _springPanel.onFinished = () =>
            {
               
            };
        }

        private void OnRepositionFinished()
        {

            // The grid stays hidden while the second spring moves the panel and is shown again in
            // OnSecondSpringFinished.
            CurrentGrid.gameObject.SetActive(false);
            // An empty callback, so later repositions of this grid do not rerun this stage.
            CurrentGrid.onReposition = () =>
            {
            };
            _springPanel.onFinished = OnSecondSpringFinished;
            // Aims at the size of the grid's x offset minus the start cell's offset. For example,
            // grid x -900 with startIndex 2 and width 300 gives a target of 900 - 600 = 300.
            _springPanel.target = new Vector3(System.Math.Abs(CurrentGrid.transform.localPosition.x) - _startIndex * CurrentGrid.cellWidth, 0, 0);
            _springPanel.enabled = true;
        }

        /// <summary>
        /// Dalays the reposition.
        /// If you do not delay it, sprintPanel on finished will not be called.
        /// Then the position is constantly error
        /// </summary>
        /// <returns>The reposition.</returns>
        private IEnumerator DelayReposition()
        {
            yield return new WaitForSeconds(0.1f);
            // The callback is set before Reposition so that it runs for this layout.
            CurrentGrid.onReposition = OnRepositionFinished;
            CurrentGrid.Reposition();
        }

        /// <summary>
        /// Gets the background texture and set it.
        /// </summary>
        /// <returns>The background callback.</returns>
        /// <param name="downloadedObj">Downloaded object.</param>
        /// <param name="paraObj">Para object.</param>
        private void GetBackgroundCallback(object downloadedObj, List<object> paraObj)
        {
            // A failed load is still counted, so the layout runs once every load has returned.
            if (downloadedObj == null)
            {
                Debug.LogWarning("[UISliderShow.GetBackgroundCallback] downloadedObj is null");
                _curTextureIndex++;
                if (_totalBannerCount == _curTextureIndex)
                {
                    CurrentGrid.onReposition = InitBannerListAndIndexPage;
                    CurrentGrid.repositionNow = true;
                }
                return;
            }
            // bannerIndex is the cell's position in creation order, which matches its entry in
            // _textureList.
            var bannerIndex = (int)paraObj[0];
          

            _textureList[bannerIndex].mainTexture = downloadedObj as Texture2D;

            _curTextureIndex++;

            if (_totalBannerCount == _curTextureIndex)
            {
                // After the last load, this flags the grid to lay out, and
                // InitBannerListAndIndexPage then runs as its reposition callback.
                CurrentGrid.onReposition = InitBannerListAndIndexPage;
                CurrentGrid.repositionNow = true;

            }

        }
        private void InitBannerListAndIndexPage()
        {
            // Includes inactive children. The first child keeps its position, and the rest
            // alternate to the right and left of it.
            var child = CurrentGrid.GetComponentsInChildren<UIWidget>(true);

            for (var i = 0; i < child.Length; i++)
            {
                if (i != 0)
                {

                    // Odd i goes right and even i goes left, at ceil(i/2) cells: i values 1, 2, 3
                    // and 4 land at +1, -1, +2 and -2 cell widths.
                    var posNeg = i % 2 == 0 ? -_cellWidth : _cellWidth;
                    child[i].transform.localPosition = new Vector3(GetIndexCeiling(i) * posNeg, child[i].transform.localPosition.y, 0);

                }

                _contents.Add(child[i]);
            }

            // Sorts by ascending x, so index 0 is the leftmost cell, as OnItemMove expects.
            _contents.Sort((UIWidget x, UIWidget y) =>
                {
                    var posX = x.transform.localPosition.x;
                    var posY = y.transform.localPosition.x;

                    return posX > posY ? 1 : posX == posY ? 0 : -1;
                });

            ResetCellName();

            if (SliderIndex)
            {

                if (!_isSpecialCase)
                {
                    // The index bar starts at page 0, the cell that kept its position.
                    SliderIndex.OnBannerInit(_contents.Count, 0);
                }
                else
                {
                    SliderIndex.OnBannerInit(_specialCaseCount, 0);
                }
            }

            // An empty callback, so later grid repositions do not lay the cells out again.
            CurrentGrid.onReposition = () =>
            {
            };
        }
        private int GetIndexCeiling(float curIndex)
        {
            // Returns ceil(curIndex / 2): 1 and 2 give 1, while 3 and 4 give 2.
            return Convert.ToInt32((Math.Ceiling((double)(curIndex / 2f))));
        }

        private float GetRealMaxMomentum()
        {
            // Zero counts as negative, so a tap with no momentum snaps by -_cellWidth.
            return _curMomentumX <= 0 ? -_cellWidth : _cellWidth;
        }

        private Vector3 GetNewVector(float cellWidth, int listCount)
        {
            // Ring width is listCount cells times cellWidth; for example, 4 x 400 = 1600.
            return new Vector3(cellWidth * listCount, 0, 0);
        }

        private void ResetSetting()
        {
            // Called after each cell move, so the next drag or tap starts with no drag recorded.
            _isOnAutoDrag = false;
            _isOnDrag = false;
            // 設定一開始計時
            _curTimeCount = 0;
            // 重置速度
            _curMomentumX = 0;
            // 移動完成 開啟操作
            IsMoving = false;
        }

        /// <summary>
        /// Resets the name of the cell.
        /// </summary>
        private void ResetCellName()
        {

            for (int i = 0; i < _contents.Count; i++)
            {
                // Names follow the current left-to-right order, with Cell 0 as the leftmost.
                _contents[i].name = "Cell " + i;
            }
        }

        private IEnumerator CorrectSpring()
        {

            // Snaps to a full cell step in the momentum's direction, so a partial drag still moves
            // exactly one cell.
            _curMomentumX = GetRealMaxMomentum();
            _isPositive = _curMomentumX < 0 ? false : true;
            _curPos += _curMomentumX;
            // _curPos keeps adding up; from a start of 0 with width 400, two negative moves aim at
            // -800.
            _springPanel.target = new Vector3(_curPos, _startVector.y, _startVector.z);
            _springPanel.enabled = true;

            // 啟動滑動動畫
            yield return StartCoroutine(OnItemMove(_isPositive));

            if (SliderIndex)
            {
                // The index bar moves opposite to the momentum sign: positive momentum gives -1
                // and negative gives +1.
                SliderIndex.OnBannerChanged(_isPositive ? -1 : 1);
            }
        }

        #region Special Case Handler

        private void SpecialCaseHandler()
        {
            _totalBannerCount = 0;

            // Unknown ids are skipped here, whereas SetBannerTexture stops at them.
            for (var i = 0; i < CurrentBannerGroupList.Count; i++)
            {
                if (BaseData<int, BannerData>.Data.ContainsKey(CurrentBannerGroupList[i]))
                {
                    _totalBannerCount += BaseData<int, BannerData>.Data[CurrentBannerGroupList[i]].TextureCount;
                }
            }

            if (_totalBannerCount == _specialCaseCount)
            {
                _isSpecialCase = true;
                //Manual setting for spciel case

                int tempCount = CurrentBannerGroupList.Count;

                // Appends the ids in reverse. For example, ids 7 and 9 with one texture each
                // become 7, 9, 9, 7, so four cells are built while the index bar reports two.
                for (int i = tempCount - 1; i >= 0; i--)
                {
                    CurrentBannerGroupList.Add(CurrentBannerGroupList[i]);
                }
            }
        }
        #endregion

        #endregion
    }
}
