/*
 * Shows one awakening-fragment requirement: an icon, the required count and the owned count, with
 * the owned count in red when it falls short. TurnOn(data) checks both consume-type lookups,
 * caches the required and owned values, and activates the cell. The parameterless TurnOn only
 * refreshes the icon and owned count for the cell's own ConsumeType. IsPieceEnough compares the
 * values cached by those calls.
 */
using UnityEngine;

using OBDATEC;
using OBDATEC.Common;

public class UIAwakePieceCell : MonoBehaviour
{
	public AwakeInsideConsumeData.ConsumeEnum ConsumeType;
	public UISprite PieceIcon;
	public UILabel RequiredQuantity;
	public UILabel OwnQuantity;
	private int _curConsumeValue;
	private int _curOwnValue;
	public bool IsPieceEnough()
	{
		// Returns true when the owned count meets or exceeds the required count, so 5 required and
		// 5 owned is enough.
		return (_curConsumeValue <= _curOwnValue) ? true : false;
	}
	public void TurnOn(AwakeInsideConsumeData curConsumeData)
	{
		if (!AwakeInsideConsumeData.ConsumeTypeToConsumeKeyDict.ContainsKey(curConsumeData.ConsumeType))
		{
			Zenlebex.Framework.Logging.CommonLogger.Error("[UIAwakePieceCell.TurnOn] AwakeInsideConsumeData.ConsumeTypeToConsumeKeyDict not contain key [" + curConsumeData.ConsumeType + "]");
			return;
		}
		if (!AwakeInsideConsumeData.ConsumeTypeToIconDict.ContainsKey(curConsumeData.ConsumeType))
		{
			Zenlebex.Framework.Logging.CommonLogger.Error("[UIAwakePieceCell.TurnOn] AwakeInsideConsumeData.ConsumeTypeToIconDict not contain key [" + curConsumeData.ConsumeType + "]");
			return;
		}
		_curConsumeValue = curConsumeData.ConsumeValue;
		_curOwnValue = BasePlayerInfoMediator<MainUIMediator>.Instance.GetAwakeFragmentValue(AwakeInsideConsumeData.ConsumeTypeToConsumeKeyDict[curConsumeData.ConsumeType]);
		PieceIcon.spriteName = AwakeInsideConsumeData.ConsumeTypeToIconDict[curConsumeData.ConsumeType];
		RequiredQuantity.text = _curConsumeValue.ToString();
		OwnQuantity.text = _curOwnValue.ToString();
		OwnQuantity.color = (_curConsumeValue <= _curOwnValue) ? Color.white : Color.red;
		this.gameObject.SetActive(true);
	}
	public void TurnOn()
	{
		// Unlike the other overload, this one does no key check and leaves the required value as
		// it was, and the label stays white whatever is owned.
		_curOwnValue = BasePlayerInfoMediator<MainUIMediator>.Instance.GetAwakeFragmentValue(AwakeInsideConsumeData.ConsumeTypeToConsumeKeyDict[(int)ConsumeType]);
		PieceIcon.spriteName = AwakeInsideConsumeData.ConsumeTypeToIconDict[(int)ConsumeType];
		OwnQuantity.text = _curOwnValue.ToString();
		OwnQuantity.color = UnityEngine.Color.white;
	}
}
