/*
 * Shows a skill's name, description, level, MP cost and max damage, and turns each skill page on
 * or off for the chosen skill. While the object is on, it subscribes to the SkillMediator's
 * skill-cell-click and learnable-skill events and refreshes from them. Turning the object on
 * starts from a blank state. A skill ID found in SkillMainData fills the panel. Any other ID falls
 * back to the parameterless RefreshInfo, which clears it.
 */
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;

namespace OBDATEC
{
/// <summary>
/// Skill page 中顯示技能描述的Object
/// </summary>
public class UIObjSkillInfo : UIObject
{
	public UILabel SkillNameLabel;
	
	public UILabel SkillInstruction;
	
	public UILabel SkillLevelLabel;

	public UILabel SkillMPLabel;

	public UILabel SkillDamegeLabel;

	public BaseSkillPage[] SkillPages;

	public GameObject BackGround;

	/// <summary>
	/// Passes the group name straight to Manager.Change.
	/// </summary>
	public void ChangeGroup(string groupName)
	{
		Manager.Change(groupName);
	}
	
	/// <summary>
	/// 根據傳入的SkillID刷新此頁面呈現的技能資訊
	/// </summary>
	/// <param name="skillID">SkillID.</param>
	public void RefreshInfo(int skillID)
	{
		if (BaseData<int, SkillMainData>.Data.ContainsKey(skillID))
		{
			SkillMainData data = BaseData<int, SkillMainData>.Data[skillID];
			// The name text comes from the localization key "N" plus the skill ID. The description
			// uses "E" plus the skill's GroupID, so skills in one group share a description.
			SkillNameLabel.text = Localization.Get("N"+skillID);

			SkillInstruction.text = Localization.Get("E"+data.GroupID);

			// Each non-null page decides through CheckNeedDisplay whether it applies to this
			// skill. Pages that don't are turned off, so a page from the previous skill never
			// stays visible.
			for (int i = 0; i < SkillPages.Length; i++)
			{
				if (SkillPages[i] != null)
				{
					if (SkillPages[i].CheckNeedDisplay(skillID))
					{
						SkillPages[i].TurnOn(skillID);
					}
					else
					{
						SkillPages[i].TurnOff();
					}
				}
			}

			if (BackGround != null)
			{
				BackGround.SetActive(true);
			}

			// These labels are optional and null-checked. Level shows as, for example, "LV.3". MP
			// and damage are read from SkillDamageData under the same skill ID.
			if (SkillLevelLabel != null)
			{
				SkillLevelLabel.text = "LV." + data.Level.ToString();
			}
			if (SkillMPLabel != null)
			{
				SkillMPLabel.text = BaseData<int, SkillDamageData>.Data[skillID].ConsumeSP.ToString();
			}
			if (SkillDamegeLabel != null)
			{
				SkillDamegeLabel.text = BaseData<int, SkillDamageData>.Data[skillID].MaxMainDamage.ToString();
			}
		}
		else
		{
			RefreshInfo();
		}
	}

	/// <summary>
	/// Subscribes first, then clears, so the panel stays blank until an event supplies a skill.
	/// </summary>
	protected override void OnTurnOn()
	{
		SetEvents(true);
		RefreshInfo();
	}

	/// <summary>
	/// Removes the same handlers OnTurnOn added. Without this, each turn-on would add another copy
	/// of every handler.
	/// </summary>
	protected override void OnTurnOff()
	{
		SetEvents(false);
	}

	/// <summary>
	/// Resets the panel: turns every page off, then turns page 0 back on with ID 0 as the default
	/// view, clears all texts and hides the background.
	/// </summary>
	private void RefreshInfo()
	{
		for (int i = 0; i < SkillPages.Length; i++)
		{
			if (SkillPages[i] != null)
			{
				SkillPages[i].TurnOff();
			}
		}

		if (SkillPages[0] != null)
		{
			SkillPages[0].TurnOn(0);
		}

		SkillNameLabel.text = string.Empty;
		SkillInstruction.text = string.Empty;

		if (BackGround != null)
		{
			BackGround.SetActive(false);
		}
		
		if (SkillLevelLabel != null)
		{
			SkillLevelLabel.text = string.Empty;
		}
		if (SkillMPLabel != null)
		{
			SkillMPLabel.text = string.Empty;
		}
		if (SkillDamegeLabel != null)
		{
			SkillDamegeLabel.text = string.Empty;
		}
	}

	/// <summary>
	/// True adds and false removes the RefreshInfo handler on both mediator events. The two calls
	/// must stay paired.
	/// </summary>
	private void SetEvents(bool isConnect)
	{
		if (isConnect)
		{
			BasePlayerInfoMediator<SkillMediator>.Instance.OnSkillCellClicked += RefreshInfo;
			BasePlayerInfoMediator<SkillMediator>.Instance.OnLearnableSkillChanged += RefreshInfo;
		}
		else
		{
			BasePlayerInfoMediator<SkillMediator>.Instance.OnSkillCellClicked -= RefreshInfo;
			BasePlayerInfoMediator<SkillMediator>.Instance.OnLearnableSkillChanged -= RefreshInfo;
		}
	}
}
}
