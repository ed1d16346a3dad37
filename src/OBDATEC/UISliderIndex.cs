/*
 * Tracks which banner is current and shows its glow sprite while hiding the previous one.
 * OnBannerInit builds the list of usable sprites from the active points. It must run before
 * OnBannerChanged or UpdateDisplay, because both index into that list. _lastIndex keeps the shown
 * list position between calls.
 */
using System.Collections.Generic;

using Zenlebex.Framework.Logging;

using NGUI = UnityEngine;

namespace OBDATEC
{
    public class UISliderIndex : NGUI.MonoBehaviour
    {
        public NGUI.GameObject[] BannerPoints;
        public NGUI.GameObject[] BinaryBannerPoints;
        public UISprite[] BannerSprites;

        private List<UISprite> _bannerList = new List<UISprite>();
        private int _lastIndex;

        public int CurrentIndex { get { return this._lastIndex; } }

        /// <summary>
        /// Hides every glow sprite but leaves _lastIndex unchanged.
        /// </summary>
        public void TurnOffAllGlowSprite()
        {
            for (int i = 0; i < this.BannerSprites.Length; i++)
            {
                if (this.BannerSprites[i].gameObject.activeInHierarchy == true)
                {
                    this.BannerSprites[i].gameObject.SetActive(false);
                }
            }
        }

        public void SetCurrentIndex(int curIndex)
        {
            this.UpdateDisplay(curIndex);
        }
 
        public void OnBannerChanged(int curIndex)
        {
            if (this._bannerList.Count == 0)
            {
                CommonLogger.Error("[UISliderIndex.OnBannerChanged] BannerList's count is 0");
                return;
            }

            // left
            if (curIndex < 0)
            {
                // Only the sign of curIndex matters. A negative value steps back and wraps around:
                // with 3 banners and _lastIndex 0, the result is 2.
                curIndex = this._lastIndex == 0 ? this._bannerList.Count - 1 : this._lastIndex - 1;
            }
            // right
            else
            {
                // Zero or a positive value steps forward, so with 3 banners, 2 wraps to 0.
                curIndex = this._lastIndex == this._bannerList.Count - 1 ? 0 : this._lastIndex + 1;
            }
            this.UpdateDisplay(curIndex);
        }
        
        public void OnBannerInit(int indexCount, int startIndex)
        {
            this._lastIndex = startIndex == 0 ? 0 : startIndex;
            this._bannerList = new List<UISprite>();

            // 初始化点
            for (int j = 0; j < this.BinaryBannerPoints.Length; j++)
            {
                // Points at positions below indexCount are enabled and the rest are disabled.
                this.BinaryBannerPoints[j].SetActive(j < indexCount ? true : false);
            }

            // 初始化background
            for (int i = 0; i < this.BannerPoints.Length; i++)
            {
                // 点
                if (this.BannerPoints[i].activeInHierarchy == true)
                {
                    // A sprite joins the list only when the BannerPoints entry at the same array
                    // index is active in the hierarchy, so list positions can differ from array
                    // indices.
                    this._bannerList.Add(this.BannerSprites[i]);
                    // Only the sprite whose list position equals startIndex starts visible;
                    // startIndex 2 shows the third sprite added.
                    this.BannerSprites[i].gameObject.SetActive(startIndex == 0 ? this._bannerList.Count == 1 : this._bannerList.Count == startIndex + 1);
                }
            }
        }

        public void UpdateDisplay(int curIndex)
        {
            this._bannerList[this._lastIndex].gameObject.SetActive(false);
            this._bannerList[curIndex].gameObject.SetActive(true);
            this._lastIndex = curIndex;
        }
    }
}
