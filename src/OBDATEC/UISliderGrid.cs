/*
 * Lays out the grid at Start, then has the slider show set its banner textures. The grid's local
 * position is left unchanged. Nothing happens if there is no slider show or if layout is set to
 * wait for a resize.
 */
using Zenlebex.Framework.Logging;

namespace OBDATEC
{
    public class UISliderGrid : UIGrid
    {
        public SliderGridStartType StartType;

        public UISliderShow SliderView;

        protected override void Start()
        {
            if (SliderView == null)
            {
                CommonLogger.Error("[UISliderGrid.Start] Current SilderShow is null");
                return;
            }
            if (StartType == SliderGridStartType.AfterRepositionOnResize)
            {
                return;
            }
            // Saved so the restore below undoes any shift caused by layout or banner setup.
            UnityEngine.Vector3 tempPos = transform.localPosition;
            base.Start();
            SliderView.SetBannerTexture();
            transform.localPosition = tempPos;
        }
    }
}
