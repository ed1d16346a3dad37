using UnityEngine;
using Zenlebex.Framework;

/// <summary>
/// 手柄重置按钮
/// </summary>
public class UIRootBtnReset : MonoBehaviour 
{
	/// <summary>
	/// 按钮按下事件
	/// </summary>
	public void OnBthClick()
	{
		//重置手柄
		Singleton<UserInputManager>.Instance.JoystickMediator.Offset = Vector2.zero;
		//重置选择物体
		Singleton<UserInputManager>.Instance.ClickObject.RemoveClickObject();
		//默认跟随
		Singleton<UserInputManager>.Instance.CameraMediator.BackBehind();
	}
}
