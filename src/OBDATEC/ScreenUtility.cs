/*
 * Lowers the full-screen resolution to a design size of at least 960 by 640 that keeps the current
 * screen's aspect ratio. The size is computed once and kept in static fields. When the design size
 * is not smaller than the screen, nothing is stored and the resolution is left alone.
 */
using UnityEngine;

namespace OBDATEC
{
    public class ScreenUtility
    {
        // 表示宽最小960*高最小640 ；设计
        private static int scaleWidth = 0;
        private static int scaleHeight;

        //动态等比缩放
        public static void SetDesignContentScale()
        {
            if (scaleWidth == 0 && scaleHeight == 0)
            {
                int w = Screen.currentResolution.width;
                int h = Screen.currentResolution.height;
                //-------------------------------设置最小缩放的宽、高
                int scalewidth = 960;
                int scaleheight = 640;
                float aScreenScale = (float)scalewidth / (float)scaleheight;
                float screenScale = (float)w / (float)h;

                if (aScreenScale < screenScale)
                {
                    // A wider screen widens the design width. For example, 1920x1080 gives
                    // floor(640 * 1.778) = 1137, stored as 1137x640 because 1137 / 1920 < 1.
                    scalewidth = Mathf.FloorToInt(scaleheight * screenScale);
                }
                else if (aScreenScale > screenScale)
                {
                    scaleheight = Mathf.FloorToInt(scalewidth / screenScale);
                }
                float scale = (float)scalewidth / (float)w;
                if (scale >= 1)
                {
                }
                else
                {
                    scaleWidth = scalewidth;
                    scaleHeight = scaleheight;
                }
            }
            if (scaleWidth > 0 && scaleHeight > 0)
            {
                // Each call flips the stored width's parity, so repeated calls alternate between
                // two widths, e.g. 1136, then 1137.
                if (scaleWidth % 2 == 0) {
                    scaleWidth = scaleWidth + 1;
                }
                else {
                    scaleWidth = scaleWidth - 1;
                }

                Screen.SetResolution(scaleWidth, scaleHeight, true);
                Debug.LogError("Set");
            }
        }
    }
}
