/*
 * Recycles a fixed pool of prefab item views under an NGUI UITable so a long data list scrolls
 * with only a pool's worth of objects. An init call copies the data and turns on a blocking panel,
 * then the RefreshPool coroutine builds or resets the pool over several frames. Its callback binds
 * pool slots to consecutive data indices in InitListItem, which then invokes a layout method by
 * name. That layout path ends in CallEvent, which reveals items, raises the finish events and
 * turns the blocking panel off. While scrolling, ItemIsInvisible rebinds items that left the view
 * to data a pool length ahead or behind, with dataTracker mapping data index to pool slot. Start
 * must run first so the scroll view references are set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Infinite list populator.
/// </summary>
public class InfiniteListPopulator : MonoBehaviour {

	public bool EnableLog;

	/// <summary>
	/// Start checks that this prefab is tagged ListItem, and RefreshPool instantiates poolSize
	/// copies of it. Its InfiniteItemBehavior must have a DisplaySet, or InitTableViewImp stops
	/// early.
	/// </summary>
	public Transform ItemPrefab;
	public UITable Table;
	public UIScrollView DraggablePanel;
	/// <summary>
	/// These three lists are parallel: RefreshPool fills them together, so one index refers to the
	/// same item's transform, behavior and collider.
	/// </summary>
	public List<BoxCollider> BoxColliderList = new List<BoxCollider>();
	public List<Transform> ItemsPool = new List<Transform>();
	public List<InfiniteItemBehavior> ItemBehaviorPool = new List<InfiniteItemBehavior>();

	/// <summary>
	/// The cell sizes drive cell layout, virtual content size, scroll offsets, and the pool size in
	/// RefreshPool.
	/// </summary>
	public float CellWidth = 94;
	public float CellHeight = 94;

	public OBDATEC.TweenAnimationType AnimationType = OBDATEC.TweenAnimationType.None;
	public float AnimationUnitDelay = 0.05f;
	public Vector3 AnimationUnit = new Vector3(1000, 0, 0);
	/// <summary>
	/// Overwritten on every non-empty init with the number of items that fill the panel.
	/// </summary>
	public int AnimationEndIndex;
	public OBDATEC.InfiniteListAnimationController AnimationController;

	/// <summary>
	/// Maps each bound data index to the pool slot showing it. Only indices currently on screen or
	/// buffered are keys.
	/// </summary>
	protected System.Collections.Hashtable dataTracker = new System.Collections.Hashtable();
	/// <summary>
	/// Copy of the last list passed in, which the three-argument InitTableView compares with the
	/// new list to grow or shrink the virtual size.
	/// </summary>
	protected System.Collections.ArrayList originalData = new System.Collections.ArrayList();
	protected System.Collections.ArrayList dataList = new System.Collections.ArrayList();
	protected List<int> sectionsIndices = new List<int>();

	protected int scrollCursor = 0;
	protected int poolSize = 0;
	/// <summary>
	/// Extra pool slots beyond one screen of rows. Half of this is how far from a hidden item
	/// ItemIsInvisible begins its recycling scan.
	/// </summary>
	protected int extraBuffer = 0;
	protected int startIndex = 0;
	protected int numberOfSections = 0;

	/// <summary>
	/// The pool buffer is fixedBuffer + unitBuffer * (columns - 1), so 3 columns give 5 + 20 = 25.
	/// The coroutines yield a frame once per columns * unitRows items.
	/// </summary>
	protected const int fixedBuffer = 5;
	protected const int unitBuffer = 10;
	protected const int unitRows = 5;
	private const string listItemTag = "ListItem";

	protected UIScrollView _nguiScrollView;
	protected UIAnchor _infiniteAnchor;
	protected InfiniteScrollView _infiniteScrollView;

	/// <summary>
	/// Marks that ItemIsInvisible is moving items. A second call waits one frame and then runs
	/// anyway.
	/// </summary>
	protected bool isUpdatingList = false;
	/// <summary>
	/// Set only by the two-argument InitTableView and kept for later inits. It decides whether
	/// RepositionList calls Table.Reposition.
	/// </summary>
	private bool _isExecute = true;

	/// <summary>
	/// Filled from outside through SetItemContainerPosData and cleared on each non-empty init.
	/// </summary>
	private Dictionary<int, InfiniteItemBehavior> itemContainerPosToBehaviorInsDict = new Dictionary<int, InfiniteItemBehavior>();
	/// <summary>
	/// Item positions captured in RepositionList and handed to the animation controller by
	/// PlayAnimation.
	/// </summary>
	private List<Vector3> _itemPosList = new List<Vector3>();

	/// <summary>
	/// The row count is Ceil(dataCount / columns). With 10 items and 3 columns that is 4 rows, or 4
	/// * 94 = 376. The local named rows holds the column count.
	/// </summary>
	public float VirtualContentWidth {
		get {
			float dataCount = dataList.Count;
			float rows = Table.columns;
			float totalRows = Mathf.Ceil(dataCount / rows);
			return totalRows * CellWidth;
		}
	}

	public float VirtualContentHeight {
		get {
			float dataCount = dataList.Count;
			float rows = Table.columns;
			float totalRows = Mathf.Ceil(dataCount / rows);
			return totalRows * CellHeight;
		}
	}

	public event System.Action<int, bool> OnItemPressed;
	public event System.Action<int> OnItemClicked;
	public event System.Action InfiniteScrollViewInitFinishedEvent;
	public event System.Action<bool> InfiniteItemInitFinishedEvent;
	public event System.Action<Transform, int> OnItemInit;

	/// <summary>
	/// Packs the current pool, the recorded positions and the data count into animation parameters.
	/// The controller component is added on first use.
	/// </summary>
	public void PlayAnimation(OBDATEC.TweenAnimationType aniType, System.Action callback) {
		OBDATEC.InfiniteListAnimationParams infiniteListParams = new OBDATEC.InfiniteListAnimationParams();
		infiniteListParams.EndIndex = AnimationEndIndex;
		infiniteListParams.TweenAnimationUnit = AnimationUnit;
		infiniteListParams.TweenAnimationUnitDelay = AnimationUnitDelay;
		infiniteListParams.AnimationType = aniType; 
		infiniteListParams.DataListCount = dataList.Count;
		infiniteListParams.ItemsPool = ItemsPool;
		infiniteListParams.ItemPosList = _itemPosList;
		infiniteListParams.ItemBehaviorPool = ItemBehaviorPool;
		infiniteListParams.TweenCallback = callback;

		if (AnimationController == null) {
			AnimationController = this.gameObject.AddComponent<OBDATEC.InfiniteListAnimationController>();
		}
		
		AnimationController.PlayAnimation(infiniteListParams);
	}

	/// <summary>
	/// Release this instance.
	/// </summary>
	public void Release() {
		_nguiScrollView = null;
		_infiniteScrollView = null;
		_infiniteAnchor = null;
		if (_itemPosList != null) {
			_itemPosList.Clear();
			_itemPosList = null;
		}
		if (itemContainerPosToBehaviorInsDict != null) {
			itemContainerPosToBehaviorInsDict.Clear();
			itemContainerPosToBehaviorInsDict = null;
		}
		if (BoxColliderList != null) {
			BoxColliderList.Clear();
			BoxColliderList = null;
		}
		if (ItemsPool != null) {
			ItemsPool.Clear();
			ItemsPool = null;
		}
		if (ItemBehaviorPool != null) {
			ItemBehaviorPool.Clear();
			ItemBehaviorPool = null;
		}
		if (dataTracker != null) {
			dataTracker.Clear();
			dataTracker = null;
		}
		if (originalData != null) {
			originalData.Clear();
			originalData = null;
		}
		if (dataList != null) {
			dataList.Clear();
			dataList = null;
		}
	}

	/// <summary>
	/// Clears all table child.
	/// </summary>
	public void ClearAllTableChild() {
		// Destroy takes effect at the end of the frame, so childCount stays the same while this
		// loop walks the children. Only ItemsPool is emptied here, and RefreshPool clears the
		// behavior and collider lists when it finds ItemsPool empty.
		Transform tableTransform = Table.transform;
		for (int i = 0; i < tableTransform.childCount; i ++) {
			GameObject _go = tableTransform.GetChild (i).gameObject;
			_go.SetActive (false);
			GameObject.Destroy (_go);
		}
		if (ItemsPool != null) {
			ItemsPool.Clear ();
		}
	}

	public void InitTableView(System.Collections.ArrayList inDataList, bool isExecuteTableReposition) {
		// The flag outlives this call and also affects later inits made through the other
		// overloads.
		this._isExecute = isExecuteTableReposition;
		this.InitTableView(inDataList);
	}

	/// <summary>
	/// Init table view
	/// </summary>
	/// <param name="inDataList">In data list.</param>
	public void InitTableView(System.Collections.ArrayList inDataList)
	{
		if (inDataList.Count > 0 && this.startIndex >= inDataList.Count)
		{
			this.startIndex = inDataList.Count - 1;
		}
		// This overload always restarts the list at data index 0.
		this.InitTableViewImp(inDataList, 0);
	}

	public void InitTableView(System.Collections.ArrayList inDataList, int inStartIndex, int inScrollCursor, string callback = "RepositionListNotUseTableReposition") {
		// Before rebinding, changes the virtual size by the row difference times the cell size
		// along the scroll axis, and backs up the scroll position. The default callback restores
		// both afterwards. This needs the scroll view to be an InfiniteScrollView.
		this.CalculateUpdateVirtualValue(this.originalData.Count, inDataList.Count, this.Table.columns, this._nguiScrollView.movement == UIScrollView.Movement.Vertical ? this.CellHeight : this.CellWidth);
		this._infiniteScrollView.BackupPosition();
		this.InitTableViewImp(inDataList, inStartIndex, callback);
	}

	/// <summary>
	/// Item is invisible.
	/// </summary>
	/// <param name="itemNumber">Item number.</param>
	public IEnumerator ItemIsInvisible(int itemNumber) {
		// Runs as a coroutine. It does nothing unless the data outnumbers the pool, because
		// otherwise every item stays bound.
		if (this.isUpdatingList) {
			yield return null;
		}
		this.isUpdatingList = true;

		if (this.dataList.Count > this.poolSize) {
			Transform item = this.ItemsPool[itemNumber];
			int itemDataIndex = 0;
			// Section's DraggableCenter tag is Untagged
			if (item.tag.Equals(listItemTag)) {
				itemDataIndex = this.ItemBehaviorPool[itemNumber].ItemDataIndex;
			}
			int indexToCheck = 0;
			InfiniteItemBehavior infItem = null;
			InfiniteSectionBehavior infSection = null;
			// When the next item (+1) is still visible, the hidden item has left at the start
			// side. Bound items from extraBuffer/2 before it, going backwards, are moved forward
			// by one pool length. The scan stops at the first unbound index.
			if (this.dataTracker.ContainsKey(itemDataIndex + 1)) {
				infItem = this.ItemBehaviorPool[(int)this.dataTracker[itemDataIndex + 1]];
				if ((infItem != null && infItem.VerifyVisibility()) || (infSection != null && infSection.verifyVisibility())) {
					// With extraBuffer 5 and item 10 hidden, the scan starts at 10 - 2 = 8. If
					// item 8 is invisible and poolSize is 15, its slot is rebound to data 23.
					indexToCheck = itemDataIndex - this.extraBuffer / 2;
					if (this.dataTracker.ContainsKey(indexToCheck)) {
						for (int p = indexToCheck; p >= 0; p--) {
							if (this.dataTracker.ContainsKey(p)) {
								infItem = this.ItemBehaviorPool[(int)this.dataTracker[p]];
								if ((infItem != null && !infItem.VerifyVisibility()) || (infSection != null && !infSection.verifyVisibility())) {
									item = this.ItemsPool[(int)this.dataTracker[p]];
									if (p + this.poolSize < this.dataList.Count && p > -1) {
										this.PrepareListItemWithIndex(item, p + this.poolSize, p, (int)this.dataTracker[p]);
									}
								}
							} else {
								this.scrollCursor = itemDataIndex - 1;
								break;
							}
						}
					}
				}
			}
			// This is the mirror case: the previous item is visible, so the hidden item left at
			// the end side. Invisible items from extraBuffer/2 past it, going forwards, are moved
			// back by one pool length.
			if (this.dataTracker.ContainsKey(itemDataIndex - 1)) {
				infItem = this.ItemBehaviorPool[(int)this.dataTracker[itemDataIndex - 1]];
				if ((infItem != null && infItem.VerifyVisibility()) || (infSection != null && infSection.verifyVisibility())) {
					indexToCheck = itemDataIndex + this.extraBuffer / 2;
					if (this.dataTracker.ContainsKey(indexToCheck)) {
						for (int p=indexToCheck; p < this.dataList.Count; p++) {
							if (this.dataTracker.ContainsKey(p)) {
								infItem = this.ItemBehaviorPool[(int)this.dataTracker[p]];
								if ((infItem != null && !infItem.VerifyVisibility()) || (infSection != null && !infSection.verifyVisibility())) {
									item = this.ItemsPool[(int)this.dataTracker[p]];
									if (p - this.poolSize > -1 && p < this.dataList.Count) {
										this.PrepareListItemWithIndex(item, p - this.poolSize, p, (int)this.dataTracker[p]);
									}
								}
							} else {
								this.scrollCursor = itemDataIndex + 1;
								break;
							}
						}
					}
				}
			}
		}
		this.isUpdatingList = false;
	}

	/// <summary>
	/// Gets the behavior by itemData index. 
	/// </summary>
	/// <returns>The behavior by itemData index.</returns>
	/// <param name="itemDataIndex">Item data index.</param>
	public InfiniteItemBehavior GetBehaviorByItemDataIndex(int itemDataIndex) {
		// Picks a slot by modulo. With 20 slots, data index 47 maps to slot 7.
		int headPos = itemDataIndex % this.ItemBehaviorPool.Count;
		if (this.ItemBehaviorPool[headPos] == null) {
			Zenlebex.Framework.Logging.CommonLogger.Error("[InfiniteListPopulator.GetBehaviorByItemDataIndex] ItemBehaviorPool Index " + headPos + " is null");
			return null;
		}
		return this.ItemBehaviorPool[headPos];
	}

	/// <summary>
	/// Gets the behavior by itemContainer pos. 
	/// Returns null if it can't be found.
	/// </summary>
	/// <returns>The behavior by itemContainer pos.</returns>
	/// <param name="pos">pos.</param>
	public InfiniteItemBehavior GetBehaviorByItemContainerPos(int pos) {
		// Recreates the dictionary if Release has nulled it, then answers null for unknown
		// positions.
		if (itemContainerPosToBehaviorInsDict == null) {
			itemContainerPosToBehaviorInsDict = new Dictionary<int, InfiniteItemBehavior>();
		}
		if (!itemContainerPosToBehaviorInsDict.ContainsKey(pos)) {
			return null;
		}
		return itemContainerPosToBehaviorInsDict [pos];
	}

	/// <summary>
	/// Sets the itemContainer position instance data.
	/// </summary>
	/// <param name="pos">Position.</param>
	/// <param name="behavior">Behavior.</param>
	public void SetItemContainerPosData(int pos, InfiniteItemBehavior behavior) {
		// A repeated pos replaces the earlier behavior.
		itemContainerPosToBehaviorInsDict [pos] = behavior;
	}

	/// <summary>
	/// Populates the list item with index. (open for overridden method)
	/// </summary>
	/// <param name="item">Item.</param>
	/// <param name="dataIndex">Data index.</param>
	/// <param name="poolIndex">Pool index.</param>
	protected virtual void PopulateListItemWithIndex(Transform item, int dataIndex, int poolIndex) {
		// A negative data index leaves the item as it is. When OnItemInit has subscribers, data
		// items must be BegPageCellData, because the cast result is dereferenced.
		if (dataIndex >= 0) {
			ItemBehaviorPool[poolIndex].Init(dataList[dataIndex]);

			if (Table.columns != 1) {
				// In a grid, the collider covers the cell plus the table padding so taps between
				// cells still hit an item.
				BoxColliderList[poolIndex].size = new Vector3(CellWidth + Table.padding.x, CellHeight + Table.padding.y, 0);
			}

			if (OnItemInit != null) {
				OBDATEC.BegPageCellData data = dataList[dataIndex] as OBDATEC.BegPageCellData;
				OnItemInit(item, data.ItemContainerPos);
			}
		}
	}

	/// <summary>
	/// A missing or mistagged prefab is only logged. The scroll view must be on this GameObject,
	/// and _infiniteScrollView stays null unless it is an InfiniteScrollView.
	/// </summary>
	private void Start() {
		if (this.ItemPrefab == null) {
			Zenlebex.Framework.Logging.CommonLogger.Error("InfiniteListPopulator:: itemPrefab is not assigned");
		} else if (!this.ItemPrefab.tag.Equals(listItemTag)) {
			Zenlebex.Framework.Logging.CommonLogger.Error("InfiniteListPopulator:: itemPrefab tag should be ListItem");
		}

		this._nguiScrollView = this.GetComponent<UIScrollView>();
		this._infiniteScrollView = this._nguiScrollView as InfiniteScrollView;
	}

	/// <summary>
	/// With 3 columns, growing from 7 to 10 items changes the rows from 3 to 4, so the size grows
	/// by 1 * value. Growing from 7 to 9 keeps 3 rows and changes nothing. A single column changes
	/// the size per item.
	/// </summary>
	private void CalculateUpdateVirtualValue(float originalDataCount, float newDataCount, float columns, float value) {
		if ((newDataCount - originalDataCount) == 0) {
			return;
		}
		if (columns == 1) {
			this._infiniteScrollView.UpdateVirtualValue((newDataCount - originalDataCount) * value);
			return;
		}

		float originalRowCount = Mathf.Ceil(originalDataCount / columns);
		float newRowCount = Mathf.Ceil(newDataCount / columns);
		if (originalRowCount != newRowCount) {
			this._infiniteScrollView.UpdateVirtualValue((newRowCount - originalRowCount) * value);
		}
	}

	private string GetTitleForSection(int i) {
		return "Section " + i;
	}

	private void PopulateListSectionWithIndex(Transform item, int index) {
		item.GetComponent<InfiniteSectionBehavior>().Label.text = this.GetTitleForSection(index);
	}

	/// <summary>
	/// Inits the table view imp.
	/// When there is no data, the list is cleared and initialization finishes at once.
	/// </summary>
	/// <param name="inDataList">In data list.</param>
	/// <param name="inStartIndex">In start index.</param>
	private void InitTableViewImp(System.Collections.ArrayList inDataList, int inStartIndex, string callbackName = "RepositionList") {
		// Empty data clears the table without building a pool. With an infinite scroll view,
		// RepositionList also ends in CallEvent(true), so the finish events are raised from both
		// calls.
		if (inDataList.Count == 0) {
			this.ClearAllTableChild();
			if (this._infiniteScrollView != null) {
				this.dataList = new System.Collections.ArrayList(inDataList);
				this.RepositionList();
			}
			this.CallEvent(false);
			return;
		}

		InfiniteItemBehavior item = this.ItemPrefab.GetComponent<InfiniteItemBehavior>();
		int maxPanelFillingCount = 0;
		if (item != null) {
			if (item.DisplaySet == null) {
				Debug.LogError("[InfiniteListPopulator.InitTableViewImp] ItemBehavior displaySet is null, PrefabName is [" + ItemPrefab.name + "]");
				return;
			}
			// This sets alpha on the prefab's own component, not on an instance.
			item.DisplaySet.alpha = 0;

			Vector2 itemSize = item.GetBackgroundSize();
			// The count is (clip width / item width) * (clip height / item height), truncated. A
			// 400x600 clip with 100x100 items gives 4 * 6 = 24.
			maxPanelFillingCount = (int)((DraggablePanel.panel.finalClipRegion.z / itemSize.x) * (DraggablePanel.panel.finalClipRegion.w / itemSize.y));
			AnimationEndIndex = maxPanelFillingCount;
		}

		// CallEvent turns this blocking panel off once layout finishes.
		Zenlebex.Framework.Singleton<OBDATEC.BlockingPanel>.Instance.TurnOn(OBDATEC.BlockingPanel.BlockingType.InfiniteListPopulator, 50);
		// Runs after the pool is ready. It resets tracking state and copies the input list, so
		// later changes the caller makes to their list do not affect the display.
		this.StartCoroutine(this.RefreshPool(delegate{
			this._itemPosList.Clear();
			this.startIndex = inStartIndex;
			this.scrollCursor = inStartIndex;
			this.dataTracker.Clear();
			this.itemContainerPosToBehaviorInsDict.Clear();
			this.originalData = new System.Collections.ArrayList(inDataList);
			this.dataList = new System.Collections.ArrayList(inDataList);
			this.numberOfSections = 0;

			startIndex = GetStartIndexChecked(maxPanelFillingCount, startIndex, poolSize, dataList.Count);
			this.StartCoroutine(this.InitListItem(startIndex, callbackName));
		}));
	}

	/// <summary>
	/// Rules: a non-positive start gives 0, and a start within a pool when the data is smaller than
	/// the pool gives 0. When fewer than a panel's worth of items remain, the last pool is shown.
	/// Otherwise the start is centered. With poolSize 20, 100 items and maxFill 24, a start of 50
	/// gives 50 - 10 = 40, and a start of 90 gives 100 - 20 = 80.
	/// </summary>
	private int GetStartIndexChecked(int maxFillingCount, int startIndex, int poolSize, int dataListCount) {
		if (startIndex <= 0) {
			return 0;
		}

		if (startIndex <= poolSize && dataListCount < poolSize) {
			return 0;
		}

		// already the last page
		if (dataListCount - startIndex < maxFillingCount) {
			return dataListCount - poolSize;
		}

		startIndex = startIndex - poolSize / 2;
		return startIndex <= 0 ? 0 : startIndex;
	}

	/// <summary>
	/// Inits the list item.
	/// </summary>
	/// <returns>The list item.</returns>
	/// <param name="startIndex">Start index.</param>
	private IEnumerator InitListItem(int startIndex, string callbackName) {
		// Binds slot j to data i from startIndex until the data or the pool runs out. It yields a
		// frame when i is a multiple of columns * unitRows, then uses Unity's Invoke to call
		// callbackName on this component after 0.1 seconds.
		int j = 0;
		for (int i = startIndex; i < this.dataList.Count; i++) {
			Transform item = this.GetItemFromPool(j);
			if (item != null) {
				this.InitListItemWithIndex(item, i, j);
				j++;

				// Hide the item's Toggle child
				Transform trans = item.FindChild("Toggle");
				if(trans)trans.gameObject.SetActive(false);

				if (i % (this.Table.columns * unitRows) == 0) {
					yield return null;
				}
			} else {
				break;
			}
		}
		this.Invoke(callbackName, 0.1f);
	}

	/// <summary>
	/// Lays out the table, scrolls to the origin and records each slot's position. In one column
	/// that is the real position after Reposition, and in a grid it is the computed cell position
	/// for the slot index. It then lays out again and positions the scroll view.
	/// </summary>
	private void RepositionList() {
		this.ExecuteTableReposition(this._isExecute);
		this.DraggablePanel.SetDragAmount(0, 0, false);
		// Record all items position
		for (var i = 0; i < ItemsPool.Count; i++) {
			this._itemPosList.Add((Table.columns == 1) ? ItemsPool[i].localPosition : GetItemCellLocalPosition(i));
		}

		this.ExecuteTableReposition(this._isExecute);
		this.RepoisitionScrollView();
	}

	/// <summary>
	/// Executes the table reposition.
	/// </summary>
	/// <param name="value">Value.</param>
	private void ExecuteTableReposition(bool value) {
		if (value) {
			this.Table.Reposition();
		}
	}

	private void RepoisitionScrollView() {
		if (this._infiniteScrollView != null) {
			if (this.startIndex > 0) {
				// The offset always uses CellHeight. For start 40 and 94-pixel cells it is 94 * 39
				// = 3666.
				this._infiniteScrollView.InitPos(this.CellHeight * (this.startIndex - 1));
			} else {
				this._infiniteScrollView.InitPos(0);
			}
			this._infiniteScrollView.ResetPosition();
			this._infiniteAnchor = this._infiniteScrollView.GetComponentInChildren<UIAnchor>();
			if (this._infiniteAnchor) {
				this._infiniteAnchor.enabled = true;
			}
		}

		this.CallEvent(true);
	}

	/// <summary>
	/// Reposition list normally.
	/// </summary>
	private void RepositionListNotUseTableReposition() {
		// Slot i is placed at the cell for data index startIndex + i, which keeps the backed-up
		// scroll position pointing at the same content.
		int newIndex = this.startIndex;
		for (int i=0; i < ItemsPool.Count; ++i) {
			Transform itemTransform = this.ItemsPool[i];
			itemTransform.localPosition = GetItemCellLocalPosition(newIndex);
			newIndex++;
		}

		if (this.Table.columns == 1) {
			this.ExecuteTableReposition(true);
		}

		this.RepoisitionScrollViewUseBackupVirtualValue();
	}

	/// <summary>
	/// Use backup virtual value to reposition scroll view.
	/// </summary>
	private void RepoisitionScrollViewUseBackupVirtualValue() {
		if (this._infiniteScrollView != null) {
			this._infiniteScrollView.RestoreVirtualSize();
			this._infiniteScrollView.ResetPosition();
			this._infiniteScrollView.RestorePosition();
			// Reset so the next init does not reuse this offset.
			this.startIndex = 0;
		}
		this.CallEvent(false);
	}

	/// <summary>
	/// Calls the event.
	/// </summary>
	/// <param name="isPlayTweenAnimation">If set to <c>true</c> is play tween animation.</param>
	private void CallEvent(bool isPlayTweenAnimation) {
		// Items are made visible right away unless a tween animation of a real type is requested.
		if (this.AnimationType == OBDATEC.TweenAnimationType.None || !isPlayTweenAnimation) {
			for (int i = 0; i < ItemBehaviorPool.Count; i++) {
				ItemBehaviorPool[i].DisplaySet.alpha = 1;
			}
		}
		if (this.InfiniteScrollViewInitFinishedEvent != null) {
			this.InfiniteScrollViewInitFinishedEvent();
		}
		if (this.InfiniteItemInitFinishedEvent != null) {
			this.InfiniteItemInitFinishedEvent(isPlayTweenAnimation);
		}
		Zenlebex.Framework.Singleton<OBDATEC.BlockingPanel>.Instance.TurnOff(OBDATEC.BlockingPanel.BlockingType.InfiniteListPopulator);
	}

	/// <summary>
	/// Inits the list item with index.
	/// </summary>
	/// <returns>The list item with index.</returns>
	/// <param name="item">Item.</param>
	/// <param name="dataIndex">Data index.</param>
	/// <param name="poolIndex">Pool index.</param>
	private void InitListItemWithIndex(Transform item, int dataIndex, int poolIndex) {
		// The pool slot must carry a behavior. dataTracker stores the slot's ItemNumber, which
		// RefreshPool set to the slot index, and the first binding of a data index wins.
		InfiniteItemBehavior itemCellBehavior = this.ItemBehaviorPool[poolIndex];
		if (itemCellBehavior == null) {
			Zenlebex.Framework.Logging.CommonLogger.Error("[InfiniteListPopulator.InitListItemWithIndex] ItemCell not have infiniteItemBehavior");
			return;
		}
		itemCellBehavior.ItemDataIndex = dataIndex;
		itemCellBehavior.SetComponent(this.DraggablePanel.panel, this);
		item.name = "item" + dataIndex;
		this.PopulateListItemWithIndex(item, dataIndex, poolIndex);

		if (!this.dataTracker.ContainsKey(itemCellBehavior.ItemDataIndex)) {
			this.dataTracker.Add(itemCellBehavior.ItemDataIndex, itemCellBehavior.ItemNumber);
		}
	}

	/// <summary>
	/// In one column the cell position is a whole pool length, so the item is shifted by that
	/// amount: back when moving to an earlier index, forward otherwise. x is forced non-negative.
	/// Grid items get their absolute cell position. The dataTracker key moves from oldIndex to
	/// newIndex, and Hashtable.Add throws if newIndex is already bound.
	/// </summary>
	private void PrepareListItemWithIndex(Transform item, int newIndex, int oldIndex, int poolIndex) {
		Vector3 vec3 = this.GetItemCellLocalPosition(newIndex);
		vec3.x = (vec3.x >= 0) ? vec3.x : -vec3.x;
		if (this.Table.columns == 1) {
			if (newIndex < oldIndex) {
				item.localPosition = item.localPosition + vec3;
			} else {
				item.localPosition = item.localPosition - vec3;
			}
		} else {
			item.localPosition = Vector3.zero;
			item.localPosition = vec3;
		}

		this.ItemBehaviorPool[poolIndex].ItemDataIndex = newIndex;
		item.name = "item" + newIndex;
		this.PopulateListItemWithIndex(item, newIndex, poolIndex);
		this.dataTracker.Add(newIndex, (int)this.dataTracker[oldIndex]);
		this.dataTracker.Remove(oldIndex);
	}

	/// <summary>
	/// Example for a vertical grid with 3 columns, index 7, 94-pixel cells and padding (4, 4): row
	/// = 7 / 3 + 1 = 3 and column = 1. So x = 94 + 4 = 98 and y = -282 - 12 = -294. In one column
	/// the index is ignored and the result is one pool length plus padding.
	/// </summary>
	private Vector3 GetItemCellLocalPosition(int index) {
		float x, y;
		if (this.Table.columns == 1) {
			x = ((this._nguiScrollView.movement == UIScrollView.Movement.Vertical) ?
				0 : this.poolSize * this.CellWidth) + this.Table.padding.x;
			y = ((this._nguiScrollView.movement == UIScrollView.Movement.Vertical) ?
				this.poolSize * this.CellHeight : 0) + this.Table.padding.y;
		} else {
			int row = index / this.Table.columns + 1;
			int column = index % this.Table.columns;

			float xpad = (this._nguiScrollView.movement == UIScrollView.Movement.Vertical) ?
				column * this.Table.padding.x : row * this.Table.padding.x;
			float ypad = (this._nguiScrollView.movement == UIScrollView.Movement.Vertical) ?
				row * this.Table.padding.y : column * this.Table.padding.y;

			x = ((this._nguiScrollView.movement == UIScrollView.Movement.Vertical) ?
				column * this.CellWidth : row * this.CellWidth) + xpad;
			y = ((this._nguiScrollView.movement == UIScrollView.Movement.Vertical) ?
				-row * this.CellHeight : -column * this.CellHeight) - ypad;
		}
		return new Vector3(x, y, 0);
	}

	/// <summary>
	/// Adds the number of section headers before the item. With section indices [5, 12], item 13
	/// becomes 13 + 2 = 15.
	/// </summary>
	private int GetJumpIndexForItem(int itemDataIndex) {
		if (this.numberOfSections > 0 && itemDataIndex > this.sectionsIndices[0]) {
			for (int p = this.numberOfSections - 1; p >= 0; p--) {
				if (itemDataIndex > this.sectionsIndices[p]) {
					itemDataIndex += p + 1;
					break;
				}
			}
		}
		return itemDataIndex;
	}

	/// <summary>
	/// Gets the item from pool.
	/// </summary>
	/// <returns>The item from pool.</returns>
	/// <param name="itemIndex">Item index.</param>
	private Transform GetItemFromPool(int itemIndex) {
		// A refresh that comes while the pool is still being built sees fewer views than poolSize.
		if (itemIndex >= 0 && itemIndex < this.ItemsPool.Count) {
			// Pool items are parked inactive, so a fetched item is activated before it is bound.
			this.ItemsPool[itemIndex].gameObject.SetActive(true);
			return this.ItemsPool[itemIndex];
		}
		return null;
	}

	private int GetItemPoolBuffer() {
		return fixedBuffer + unitBuffer * (this.Table.columns - 1);
	}

	/// <summary>
	/// Refreshs the pool.
	/// </summary>
	/// <returns>The pool.</returns>
	private IEnumerator RefreshPool(System.Action callback) {
		// poolSize is the clip height divided by CellHeight, truncated, plus the buffer. A
		// 600-pixel clip with 94-pixel cells and a buffer of 5 gives 6 + 5 = 11. An existing pool
		// is reused at its current size even if this value has changed.
		this.extraBuffer = this.GetItemPoolBuffer();
		this.poolSize = (int)(this.DraggablePanel.panel.baseClipRegion.w / this.CellHeight) + this.extraBuffer;
		if (this.ItemsPool.Count == 0) {
			// All three lists are cleared because ClearAllTableChild empties only ItemsPool.
			this.ItemsPool.Clear();
			this.ItemBehaviorPool.Clear();
			this.BoxColliderList.Clear ();

			Transform item;
			InfiniteItemBehavior itemBehavior;
			BoxCollider itemBoxCollider;
			for (int i = 0; i < this.poolSize; i++) {
				item = Instantiate(this.ItemPrefab) as Transform;
				itemBehavior = item.GetComponent<InfiniteItemBehavior>();
				itemBoxCollider = item.GetComponent<BoxCollider>();
				item.gameObject.SetActive(false);

				item.name = "item" + i;
				item.parent = this.Table.transform;
				// Unbound items are parked far below the view until they are laid out.
				item.localPosition = new Vector3(0, -5000, 0);

				itemBehavior.ItemNumber = i;
				itemBehavior.DisplaySet.alpha = 0;

				this.ItemsPool.Add(item);
				this.ItemBehaviorPool.Add(itemBehavior);
				this.BoxColliderList.Add(itemBoxCollider);

				if (i % (this.Table.columns * unitRows) == 0) {
					yield return null;
				}

			}
		} else {
			// Reuse resets each slot's number, alpha, position and active state so rebinding
			// starts from the same state as a fresh pool.
			for (int i = 0; i < this.ItemsPool.Count; i++) {
				this.ItemBehaviorPool[i].ItemNumber = i;
				this.ItemBehaviorPool[i].DisplaySet.alpha = 0;
				this.ItemsPool[i].localPosition = new Vector3(0, -5000, 0);
				this.ItemsPool[i].gameObject.SetActive(false);
			}
			yield return null;
		}
		if (callback != null) {
			callback();
			callback = null;
		}
	}
}
