/*
 * Runs a staggered slide-in of list items. PlayAnimation copies the items, their target positions
 * and the timing settings out of an InfiniteListAnimationParams. Each following Update frame then
 * starts one item's TweenPosition, which runs from its target plus an offset back to the target.
 * When the index reaches EndIndex or the data count, the remaining items are moved straight into
 * place, made visible, and the callback runs.
 */
using UnityEngine;
using System.Collections.Generic;

namespace OBDATEC{
	
	/// <summary>
	/// ItemsPool, ItemBehaviorPool and ItemPosList are read in parallel at the same index.
	/// </summary>
	public class InfiniteListAnimationParams
	{
		public int EndIndex = 0;
		public int DataListCount = 0;
		public float TweenAnimationUnitDelay = 0.0f;
		public TweenAnimationType AnimationType = TweenAnimationType.Start;
		public Vector3 TweenAnimationUnit = Vector3.zero;
		public System.Action TweenCallback = null;
		public List<Vector3> ItemPosList = null;
		public List<Transform> ItemsPool = null;
		public List<InfiniteItemBehavior> ItemBehaviorPool = null;
	}
	
    public class InfiniteListAnimationController : MonoBehaviour
	{
		#region fields
		
		/// <summary>
		/// This default is replaced by the unit passed to each PlayAnimation call.
		/// </summary>
		private Vector3 _tweenAnimationUnit = new Vector3(1000f,0.0f,0.0f);
		private float _tweenAnimationUnitDelay = 0.05f;
		
		private int _endIndex = 0;
		private System.Action _tweenCallback = null;
		private List<Vector3> _itemPosList = null;
		private List<Transform> _itemsPool = null;
		private List<InfiniteItemBehavior> _itemBehaviorPool = null;
	
		private int _tweenIndex = 0;
		private int _dataListCount = 0;
		private float _tweenDelayTime = 0.0f;
		private bool _isPlayTweenAnimation = false;
		
		#endregion
		
		#region public methods

		public void PlayAnimation(InfiniteListAnimationParams animationParam)
		{
			// reset
			_tweenDelayTime = 0.0f;
			// The index starts at -1 because Update increments it before use, so the first frame
			// handles item 0.
			_tweenIndex = -1;
			
			// set var
			_tweenAnimationUnit = animationParam.TweenAnimationUnit;
			_tweenAnimationUnitDelay = animationParam.TweenAnimationUnitDelay;
			_endIndex = animationParam.EndIndex;
			_tweenCallback = animationParam.TweenCallback;
			_itemsPool = animationParam.ItemsPool;
			_itemBehaviorPool = animationParam.ItemBehaviorPool;
			_itemPosList = animationParam.ItemPosList;
			_dataListCount = animationParam.DataListCount;

			
			// Only the Start type begins playback; with any other type the fields are stored but
			// nothing plays.
			switch(animationParam.AnimationType)
			{
			case TweenAnimationType.Start:
				_isPlayTweenAnimation = true;
				break;
			}
		}
		
		#endregion
		
		#region monobehaviour
		
		void Update()
		{
			if (_isPlayTweenAnimation)
			{
				_tweenIndex++;
				// Delay grows by one unit for each item: with 0.05, item 0 waits 0.05 and item 2
				// waits 0.15.
				_tweenDelayTime += _tweenAnimationUnitDelay;
		
				if (this.IsTweenerFinished(_tweenIndex))
				{
					int tweenStartNoDataListIndex = _endIndex;
					// Snapping stops at the smaller of the data count and the pool size.
					int tweenEndNoDataListIndex = (_dataListCount <= _itemBehaviorPool.Count) ? _dataListCount:_itemBehaviorPool.Count;
	
					for (int i = tweenStartNoDataListIndex; i < tweenEndNoDataListIndex; ++i)
					{
						_itemsPool[i].localPosition = _itemPosList[i];
						_itemBehaviorPool[i].DisplaySet.alpha = 1f;
					}
	
					_isPlayTweenAnimation = false;
					_tweenCallback();
					return;
				}
	
				_itemBehaviorPool[_tweenIndex].Tweener.to = _itemPosList[_tweenIndex];
	
				TweenPosition tweener = _itemBehaviorPool[_tweenIndex].Tweener;
	
                // The item is moved to the offset position first, so it does not appear at its
                // target before its delayed tween starts.
                Vector3 _curToV3 = _itemPosList[_tweenIndex] + _tweenAnimationUnit;
                _itemsPool[_tweenIndex].localPosition = _curToV3;
                tweener.from = _curToV3;                

				
				_itemBehaviorPool[_tweenIndex].Tweener.delay = _tweenDelayTime;
				_itemBehaviorPool[_tweenIndex].PlayTween.Play(true);
				_itemBehaviorPool[_tweenIndex].DisplaySet.alpha = 1f;
			}
		}
		
		#endregion

        #region private methods
		
		/// <summary>
		/// Determines whether this instance is tweener finished the specified tweenIndex.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is tweener finished the specified tweenIndex; otherwise, <c>false</c>.
		/// </returns>
		/// <param name='tweenIndex'>
		/// Tween index.
		/// </param>
		private bool IsTweenerFinished(int tweenIndex)
		{
			// True once the index reaches either EndIndex or the data count, whichever comes
			// first.
			return (tweenIndex >= _endIndex || tweenIndex >= _dataListCount);
		}
		
		#endregion
	}
}
