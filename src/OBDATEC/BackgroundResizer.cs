/*
 * Stretches the attached NGUI widget to cover the whole screen in UIRoot units once, at start.
 */
using UnityEngine;
using Zenlebex.Framework;

namespace OBDATEC
{
public class BackgroundResizer : MonoBehaviour
{
	void Start()
	{
		//Use resolution scale to resize widget.
		UIRoot root = FindObjectOfType<UIRoot>();
		UIWidget widget = GetComponent<UIWidget>();

		if (root != null && widget != null)
		{
			float standardHeight = root.activeHeight;
			float displayHeight = Screen.height;
			float displayWidth = Screen.width;

			// Example: activeHeight 400 on a 1280x800 screen gives ratio 0.5, so the widget
			// becomes 640 wide and 400+2 = 402 high.
			float resizeRatio = standardHeight / displayHeight;

			int resizeHeight = Mathf.CeilToInt(displayHeight * resizeRatio) + 2; //多1 pixel覆蓋避免NGUIWidget的左上座標右下不到邊。
			int resizeWidth = Mathf.CeilToInt(displayWidth * resizeRatio);

			widget.width = resizeWidth;
			widget.height = resizeHeight;
		}

	}
}
}
