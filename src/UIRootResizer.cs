/*
 * Sets the UIRoot's heights on enable so the 960x640 reference layout keeps a 960-unit width on
 * screens proportionally taller than 3:2.
 */
using UnityEngine;
using Zenlebex.Framework;

//这个脚本根据屏幕宽高比自动调整UIRoot的高度，用来做对齐的
public class UIRootResizer : MonoBehaviour
{
	void OnEnable()
	{
		int width = 960;
		int height = 640;
		UIRoot uiRoot = GameObject.FindObjectOfType(typeof(UIRoot)) as UIRoot;
		if(uiRoot != null)
		{
			//当前屏幕高宽比大于640/960则缩放
			if(System.Convert.ToSingle(Screen.height)/Screen.width > System.Convert.ToSingle(height)/width)
			{
				//一个逻辑像素点= 960 / screenWidth个屏幕像素点
				//使用屏幕高度得到
				uiRoot.manualHeight = (int)Mathf.Round(System.Convert.ToSingle(width) / Screen.width * Screen.height);
				// Example: a 1024x768 screen gives round(960 / 1024 * 768) = 720.
				uiRoot.minimumHeight = uiRoot.manualHeight;
			}
			else
			{
				// Screens at 3:2 or wider keep the 640 floor.
				uiRoot.minimumHeight = height;
			}
		}
	}
}
