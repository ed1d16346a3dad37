/*
 * A panel that shows the fragment count, five combat stats and the bonus of the next level. Init
 * runs only on the first turn-on: it maps each attribute key to a PlayerStatus label index and
 * takes a snapshot of the current values. After each OnExmemorySuccess event, OnStatusChanged
 * compares fresh values with that snapshot, colours changed labels green and refreshes the
 * explanation. The level is the first entry of PlayerExmemoryLV, and 10 counts as the maximum.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;

public class UIExmemoryRight : UIObject
{
	private enum ExplainType
	{
		Title,
		Ability,
		Weapon
	}
    
	public UILabel MemoryFragmentTitle;
    
	public UILabel MemoryFragment;
    
	public UILabel[] PlayerStatus;
    
	public UILabel[] Explaintion;
    
	private List<int> _levelList;
    
	private Dictionary<ExmemoryAbilityType, string> _abilityNameDict;
    
	private Dictionary<string, int> _statusLabelDict;
    
	private Dictionary<string, int> _previousStatus;
    
	private ExmemoryGroupData _groupData;
    
	private ExmemoryGroupData.ExmemoryData _exmemoryData;
    
	private CombatData _combatData;
    
	protected override void OnTurnOn()
	{
		BasePlayerInfoMediator<MainUIMediator>.Instance.OnExmemorySuccess += this.OnStatusChanged;
		// _combatData is captured once, at the first turn-on, and reused after that. Every turn-on
		// resets all stat labels to white.
		if (this._statusLabelDict == null)
		{
			this._combatData = CurrentPlayer.CombatInfo;
			this.Init();
		}
		foreach (string current in this._statusLabelDict.Keys)
		{
			this.PlayerStatus[this._statusLabelDict[current]].color = Color.white;
		}
		this.StatusDisplay();
	}
    
	protected override void OnTurnOff()
	{
		BasePlayerInfoMediator<MainUIMediator>.Instance.OnExmemorySuccess -= this.OnStatusChanged;
	}
    
	private void OnStatusChanged(string levelList)
	{
		this.MemoryFragment.text = BasePlayerInfoMediator<MainUIMediator>.Instance.Fragment.ToString();
		foreach (string current in this._statusLabelDict.Keys)
		{
			// E.g. HP going from 1200 to 1250 shows 1250 in green and stores 1250, so the next
			// event compares against that value.
			if (this._combatData.FinalAttrData[current] != this._previousStatus[current])
			{
				this.PlayerStatus[this._statusLabelDict[current]].text = this._combatData.FinalAttrData[current].ToString();
				this.PlayerStatus[this._statusLabelDict[current]].color = Color.green;
				this._previousStatus[current] = this._combatData.FinalAttrData[current];
			}
			else
			{
				this.PlayerStatus[this._statusLabelDict[current]].color = Color.white;
			}
		}
		this._levelList = BasePlayerInfoMediator<MainUIMediator>.Instance.PlayerExmemoryLV;
		// At level 10 the previous _exmemoryData is kept, but ExplainDisplay then takes its max
		// branch and never reads it.
		if (this._levelList[0] < 10)
		{
			this._exmemoryData = this._groupData.MemoryList[this._levelList[0]];
		}
		this.ExplainDisplay();
	}
    
	private void Init()
	{
		this._levelList = BasePlayerInfoMediator<MainUIMediator>.Instance.PlayerExmemoryLV;
		// An empty list is padded with ten zeros, so reading index 0 below gives level 0.
		if (this._levelList.Count == 0)
		{
			for (int i = 0; i < 10; i++)
			{
				this._levelList.Add(0);
			}
		}
		// MemoryList is indexed by level, so levels 0 to 9 each need an entry.
		this._groupData = BaseData<int, ExmemoryGroupData>.Data[(int)CurrentPlayer.PlayerClass];
		if (this._levelList[0] < 10)
		{
			this._exmemoryData = this._groupData.MemoryList[this._levelList[0]];
		}
		this.SetAbilityNameDict();
		// The label indexes are HP 0, SP 1, class attack 2, light defence 3 and dark defence 4, so
		// PlayerStatus needs at least five labels.
		this._statusLabelDict = new Dictionary<string, int>();
		this._statusLabelDict.Add(CharAttrMainDataIndex.HP_MAX.ToString(), 0);
		this._statusLabelDict.Add(CharAttrMainDataIndex.SP_MAX.ToString(), 1);
		this._statusLabelDict.Add(CharAttrMainDataIndex.DEF_LIGHT.ToString(), 3);
		this._statusLabelDict.Add(CharAttrMainDataIndex.DEF_DARK.ToString(), 4);
		this._statusLabelDict.Add(this.GetCareerATKString(), 2);
		this._previousStatus = new Dictionary<string, int>();
		foreach (string current in this._statusLabelDict.Keys)
		{
			this._previousStatus.Add(current, this._combatData.FinalAttrData[current]);
		}
	}
    
	private string GetCareerATKString()
	{
		string result;
		// Class 1 uses ATK_LIGHT; every other class uses ATK_DARK.
		if (CurrentPlayer.PlayerClass == 1)
		{
			result = CharAttrMainDataIndex.ATK_LIGHT.ToString();
		}
		else
		{
			result = CharAttrMainDataIndex.ATK_DARK.ToString();
		}
		return result;
	}
    
	private void StatusDisplay()
	{
		this.ExplainDisplay();
		this.MemoryFragmentTitle.text = Localization.Get("507");
		this.MemoryFragment.text = BasePlayerInfoMediator<MainUIMediator>.Instance.Fragment.ToString();
		foreach (string current in this._statusLabelDict.Keys)
		{
			this.PlayerStatus[this._statusLabelDict[current]].text = this._combatData.FinalAttrData[current].ToString();
		}
	}
    
	private void ExplainDisplay()
	{
		if (this._levelList[0] < 10)
		{
			List<ExmemoryGroupData.AdditionalAbility> additionalAbilityList = this._exmemoryData.AdditionalAbilityList;
			// Shows the next level, one above the stored value: stored level 3 formats "506" with
			// "4".
			this.Explaintion[0].text = string.Format(Localization.Get("506"), (this._levelList[0] + 1).ToString());
			// Needs at least two additional abilities, and each Type must be one of the six keys
			// in _abilityNameDict.
			this.Explaintion[1].text = string.Concat(new string[]
			{
				Localization.Get("509"),
				this._abilityNameDict[(ExmemoryAbilityType)additionalAbilityList[0].Type],
				" + ",
				additionalAbilityList[0].IncreaseAbility.ToString(),
				" ，",
				this._abilityNameDict[(ExmemoryAbilityType)additionalAbilityList[1].Type],
				" + ",
				additionalAbilityList[1].IncreaseAbility.ToString()
			});
			this.Explaintion[2].text = string.Empty;
			// The extra line "510" appears only at even levels from 2 up, i.e. 2, 4, 6 and 8, and
			// not at 0.
			if (this._levelList[0] >= 2 && this._levelList[0] % 2 == 0)
			{
				this.Explaintion[2].text = Localization.Get("510");
			}
		}
		else
		{
			this.Explaintion[0].text = Localization.Get("236") + " LV MAX";
			this.Explaintion[2].text = string.Empty;
			this.Explaintion[1].text = string.Empty;
		}
	}
    
	private void SetAbilityNameDict()
	{
		this._abilityNameDict = new Dictionary<ExmemoryAbilityType, string>();
		this._abilityNameDict.Add(ExmemoryAbilityType.HP, "HP");
		this._abilityNameDict.Add(ExmemoryAbilityType.SP, "SP");
		// LATK and DATK share one "ATK" label.
		this._abilityNameDict.Add(ExmemoryAbilityType.LATK, "ATK");
		this._abilityNameDict.Add(ExmemoryAbilityType.DATK, "ATK");
		this._abilityNameDict.Add(ExmemoryAbilityType.LDEF, "LDEF");
		this._abilityNameDict.Add(ExmemoryAbilityType.DDEF, "DDEF");
	}
}
