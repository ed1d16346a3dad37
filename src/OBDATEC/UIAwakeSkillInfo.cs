/*
 * Shows a detail panel for one skill group: an icon, a name, a row of level cells colored by the
 * player's current level, and a slider of up to five level banners. TurnOn records the skill and
 * group, subscribes to the main UI mediator's banner and index events, and plays the opening
 * tweens; the slider is built once they finish. The slider's init-finished event then fills each
 * banner's UIAwakeSkillCell from the group's skill list. TurnOff and OnDestroy remove the same
 * handlers, and TurnOff hides the display once the closing tweens end.
 */
using System.Collections.Generic;
using UnityEngine;

using OBDATEC.Common;

namespace OBDATEC
{
    public class UIAwakeSkillInfo : MonoBehaviour
    {
        private const int _curSkillMaxLevel = 5;

        public GameObject DisplaySet;
        public PlayTweenController TweenController;
        public UISliderShow SliderView;
        public UISliderGrid SliderGrid;
        public UISliderIndex SliderIndex;

        public UILabel SkillName;
        public UISprite SkillIcon;

        public UISprite[] CellLevelIcons;
        public UILabel[] CellLevelLabels;
        public SpringPanel SkillSpringPanel;

        public Color ColorEnable;
        public Color ColorDisable;
        public Color ColorEnableGradiant;
        public Color ColorDisableGradiant;

        private int _curSkillID;
        private int _curSkillGroupID;
        private int _curSkillLevel;

        public void TurnOn(int skillID, int skillGroupID)
        {
            if (SliderView == null)
            {
                Zenlebex.Framework.Logging.CommonLogger.Error("[UIAwakeSkillInfo.TurnOn] SliderView is null");
                return;
            }

            _curSkillID = skillID;
            _curSkillGroupID = skillGroupID;
            // A group with no entry in the player's skill levels counts as level 0.
            _curSkillLevel = BasePlayerInfoMediator<SkillMediator>.Instance.SkillGroupIDToCurrentLevel.ContainsKey(skillGroupID) ?
                                        BasePlayerInfoMediator<SkillMediator>.Instance.SkillGroupIDToCurrentLevel[skillGroupID] : 0;
            
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMemoryPieceClicked += OnIndexButtonClicked;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnBannerInitFinished += OnSliderViewInitFinished;

            SetSkillIcon(skillID.ToString());
            // The level is passed as level + 1 because SetSkillLevelCellColor subtracts one back,
            // so in the end the first _curSkillLevel cells are lit.
            SetSkillLevelCellColor(_curSkillLevel + 1);

            DisplaySet.SetActive(true);
            SkillName.text = Localization.Get("N" + skillID);

            // The slider starts at the banner for the current level, clamped to the last of the
            // five: level 0 selects banner 0, and level 5 or more selects banner 4.
            TweenController.SetOnFinishedEvent(() => { SliderView.SetSliderList(_curSkillMaxLevel, (_curSkillLevel >= _curSkillMaxLevel) ? (_curSkillMaxLevel - 1) :_curSkillLevel); });
            TweenController.PlayTweeners(true);
        }

        public void TurnOff()
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMemoryPieceClicked -= OnIndexButtonClicked;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnBannerInitFinished -= OnSliderViewInitFinished;
            SliderIndex.TurnOffAllGlowSprite();
            TweenController.SetOnFinishedEvent(() => { DisplaySet.SetActive(false); });
            TweenController.PlayTweeners(false);
        }

        private void OnDestroy()
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMemoryPieceClicked -= OnIndexButtonClicked;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnBannerInitFinished -= OnSliderViewInitFinished;
        }

        private void OnIndexButtonClicked(int index)
        {
            // This scroll offset brings the clicked banner to the panel origin. For example, a
            // banner at x 300 inside a grid at x -20 gives -280.
            float targetOffsetX = -(SliderView.BannerTransList[index].localPosition.x + SliderGrid.transform.localPosition.x);

            var curTransform = this.SliderView.transform;
            SkillSpringPanel.target = new Vector3(targetOffsetX, curTransform.localPosition.y, curTransform.localPosition.z);
            // Enabling the spring panel animates it toward the target, and the slider's scroll
            // value is set to the same offset so the two agree.
            SkillSpringPanel.enabled = true;
            SliderIndex.SetCurrentIndex(index);
            SliderView.SetCurrentSrollValue(targetOffsetX);

        }

        private void OnSliderViewInitFinished(List<Transform> curTransList)
        {
            if (!SkillMainData.GroupIDToSkillIDList.ContainsKey(_curSkillGroupID))
            {
                Zenlebex.Framework.Logging.CommonLogger.Error("[UIAwakeSkillInfo.OnSliderViewInitFinished] SkillMainData.GroupIDToSkillIDList not contain key [" + _curSkillGroupID + "]");
                return;
            }
            var curSkillIDList = SkillMainData.GroupIDToSkillIDList[_curSkillGroupID];

            // Banners are paired with skill IDs by index, so the group's list needs at least as
            // many entries as there are banners.
            for (int i = 0; i < curTransList.Count; i++)
            {
                var curCell = curTransList[i].GetComponent<UIAwakeSkillCell>();
                if (curCell == null)
                {
                    Zenlebex.Framework.Logging.CommonLogger.Error("[UIAwakeSkillInfo.OnSliderViewInitFinished] SkillCell is null");
                    continue;
                }
                curCell.Init(curSkillIDList[i]);
            }
        }

        private void SetSkillIcon(string skillID)
        {
            if (!Icontable.Data.ContainsKey(skillID))
            {
                Zenlebex.Framework.Logging.CommonLogger.Error("[UIAwakeSkillInfo.TurnOn] Icontable not contain key [" + skillID + "]");
                return;
            }
            SkillIcon.spriteName = Icontable.Data[skillID].IconID;

            // The atlas is loaded after spriteName is set, and only when the icon table has the
            // skill.
            UIAtlasLoader.LoadAtlas("UIicon_03", this.SkillIcon, this);
        }

        private void SetSkillLevelCellColor(int curSkillLevel)
        {
            //索引值以及技能索引對照
            curSkillLevel = curSkillLevel - 1;
            for (int i = 0; i < CellLevelIcons.Length; i++)
            {
                // At level 2, cells 0 and 1 get the enabled colors and the rest get the disabled
                // ones. CellLevelLabels must be at least as long as CellLevelIcons.
                CellLevelIcons[i].color = (i < curSkillLevel) ? ColorEnable : ColorDisable;
                CellLevelLabels[i].gradientBottom = (i < curSkillLevel) ? ColorEnableGradiant : ColorDisableGradiant;
            }
        }
    }
}
