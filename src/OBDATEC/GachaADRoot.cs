/*
 * Shows one ad banner on the gacha page and makes it clickable. If a position tween is attached,
 * the banner waits for it to finish; otherwise it starts at once. It takes a banner group from the
 * calendar's activity list and loads that group's textures asynchronously into one UITexture. The
 * button then acts on the entry stored in _dataset, which is the last entry the load loop reached.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenlebex.Framework.Logging;
using OBDATEC.Common;

namespace OBDATEC
{
    public class GachaADRoot : MonoBehaviour
    {
        #region Public

        public UITexture ADTexture;
        public UIButton ADButton;
        public TweenPosition TweenPos;

        #endregion

        private BannerDataSet _dataset;
        /// <summary>
        /// Default group, kept when the calendar returns no IDs; the loop below indexes the banner
        /// data with it.
        /// </summary>
        private int currentBannerGroup = 70001001;
        private const string _texturePath = "ResourcesAB/UI/";

        void Start()
        {
            if (TweenPos != null)
            {
                // Hooking onFinished makes the banner load only once the slide-in tween has ended.
                TweenPos.onFinished.Add(new EventDelegate(this.GetTextureFunction));
            }
            else
            {
                GetTextureFunction();
            }
        }

        private void GetTextureFunction()
        {
            List<int> eventIDList = CalendarComponent.Instance.GetActivityValueOneList(6);
            // Only the first ID is used; when there are several, the rest are ignored and a
            // warning is logged.
            if (eventIDList.Count == 1)
            {
                currentBannerGroup = eventIDList[0];
            }
            else if (eventIDList.Count > 1)
            {
                currentBannerGroup = eventIDList[0];
                Debug.LogWarning("[GachaADRoot.GetTextureFunction] eventIDList is lager than 1. Please check 00000000_System_Calendar");
            }
            else if (eventIDList.Count < 1)
            {
                Debug.LogWarning("[GachaADRoot.GetTextureFunction] eventIDList is empty. Please check 00000000_System_Calendar");
            }

            // Each pass starts its own load and overwrites _dataset, so after the loop _dataset
            // holds the last entry: with TextureCount 3 it is DataSetList[2]. Every completed load
            // sets ADTexture, so the texture shown is whichever load finishes last.
            for (int index = 0; index < BaseData<int, BannerData>.Data[currentBannerGroup].TextureCount; index++)
            {
                StartCoroutine(UIPrefabManager.Instance.GetAssetObjectAsync(gameObject, GetBackgroundCallback, _texturePath + BaseData<int, BannerData>.Data[currentBannerGroup].DataSetList[index].BannerTextureName, true));
                _dataset = BaseData<int, BannerData>.Data[currentBannerGroup].DataSetList[index];                
            }
            // Clearing first keeps repeated calls from stacking several ClickAction handlers on
            // the button.
            ADButton.onClick.Clear();
            ADButton.onClick.Add(new EventDelegate(this.ClickAction));
        }

        private void GetBackgroundCallback(object downloadedObj, List<object> paraObj)
        {
            // A failed load leaves the texture already shown unchanged.
            if (downloadedObj == null)
            {
                CommonLogger.Error("[UISliderShow.GetBackgroundCallback] downloadedObj is null");
                return;
            }

            ADTexture.mainTexture = downloadedObj as Texture2D;
        }

        /// <summary>
        /// 點擊廣告
        /// </summary>
        void ClickAction()
        {
            // Any ActionType other than 1 or 2 does nothing.
            switch (_dataset.ActionType)
            {
                case 1:    // 超連結
                    Application.OpenURL(_dataset.ActionGoal);
                    break;
                case 2:    // 開啟商城並選取商品
                    List<object> paraList = new List<object>();
                    paraList.Add(_dataset.ActionGoal);
                    BasePlayerInfoMediator<MainUIMediator>.Instance.OpenKakinPageWithSelect(paraList);
                    break;
            }
        }
    }
}
