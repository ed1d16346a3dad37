/*
 * A lazily created singleton holding per-task daily quest progress, keyed by task ID. The setters
 * store the finished count and flags, and raise ShowInform once per task when the count equals
 * DailyQuestData.TargetValue. The update variants then fire UpdateEventDel. SetReceiveReward marks
 * a task claimed and calls the success or failure callback. Listeners read RewardState and
 * ShowInform.
 */
using UnityEngine;
using System.Collections.Generic;
using OBDATEC.Common;
 

namespace Zenlebex.WB {
public class KatuyakuDataAdapter {

	public System.Action UpdateEventDel;
	public System.Action<int> OnRewardSucceed;
	public System.Action<int> OnRewardFailed;
	public bool ShowInform = false;

	public class KatuyakuData
	{
		public int FinishedTimes;
		public bool IsClaimReward;
		public bool IsUniqueReward;
		/// <summary>
		/// Not copied by SetRewardState, so once set for a task it stays set.
		/// </summary>
		public bool IsShowInformed;

		public KatuyakuData(int finishedTimes, bool isClaimReward, bool isUniqueReward)
		{
			FinishedTimes = finishedTimes;
			IsClaimReward = isClaimReward;
			IsUniqueReward = isUniqueReward;
		}
	}
	private Dictionary<int, KatuyakuData> _rewardState;
	public Dictionary<int, KatuyakuData> RewardState
	{
		get
		{
			if (_rewardState == null)
				_rewardState = new Dictionary<int, KatuyakuData>();
			return _rewardState;
		}
	}

	//singleton
    private KatuyakuDataAdapter() { }
	private static KatuyakuDataAdapter _instance = null;
	public static KatuyakuDataAdapter Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new KatuyakuDataAdapter();
			}
			return _instance;
		}
	}
	
	public void SetRewardState(int taskID, KatuyakuData data)
	{
		if(RewardState.ContainsKey(taskID))
		{
			// An existing entry is updated field by field and keeps its object and its
			// IsShowInformed. A new entry stores the passed object itself.
			RewardState[taskID].FinishedTimes = data.FinishedTimes;
			RewardState[taskID].IsClaimReward = data.IsClaimReward;
			RewardState[taskID].IsUniqueReward = data.IsUniqueReward;
			//监听达到指定完成次数
			InformOnComplete(taskID, data.FinishedTimes);
		}else {
			RewardState.Add(taskID, data);
			//监听达到指定完成次数
			InformOnComplete(taskID, data.FinishedTimes);
		}
	}

	/// <summary>
	/// SetRewardState alone fires no update, so batch callers call SetRewardStateFinish once after
	/// the last entry.
	/// </summary>
	public void SetRewardStateAndUpdate(int taskID, KatuyakuData data)
	{
		SetRewardState(taskID, data);
		SetRewardStateFinish();
	}
	
	public void UpdateRewardState(int taskID, int finishTimes)
	{
		if(RewardState.ContainsKey(taskID))
		{
			RewardState[taskID].FinishedTimes = finishTimes;
			//监听达到指定完成次数
			InformOnComplete(taskID, finishTimes);
			SetRewardStateFinish();
		}else {
			Zenlebex.Framework.Logging.CommonLogger.Error("[KatuyakuDataAdapter.UpdateRewardState] taskID not found.");
		}
	}
	
	public void SetReceiveReward(int taskID, bool isSuccessGetReward)
	{
		if(isSuccessGetReward)
		{
			// The task must already be in RewardState, or the indexer throws KeyNotFoundException.
			Instance.RewardState[taskID].IsClaimReward = true;
			if(OnRewardSucceed != null)
				OnRewardSucceed(taskID);
		}else {
			if(OnRewardFailed != null)
				OnRewardFailed(taskID);
		}
	}
	
	public void SetRewardStateFinish()
	{
		if(UpdateEventDel != null)
			UpdateEventDel();
	}
	
	//自测函数

	public void DoSelfTest()
	{

	}

	public void SelfTest_GetReward()
	{

	}

	public void SelfTest_NoticeBackpackIsFull()
	{

	}

	private void InformOnComplete(int taskID, int times)
	{
		// Uses exact equality: with a target of 5, a count of 5 raises the flag but 6 does not.
		// ShowInform is only set here; the launch button clears it when the UI is shown.
		if(BaseData<int, DailyQuestData>.Data.ContainsKey(taskID) && BaseData<int, DailyQuestData>.Data[taskID].TargetValue == times
            && !RewardState[taskID].IsClaimReward && !RewardState[taskID].IsShowInformed)
		{
			ShowInform = true;
			RewardState[taskID].IsShowInformed = true;
			return;
		}
	}

	//自测函数结束
}
}
