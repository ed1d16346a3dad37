/*
 * Shows a RewardModel on screen and lets the player switch between tabs of the same group. TurnOn
 * fills the labels, tab buttons and list from a model, registers the viewer with UIStateRecorder,
 * and hooks the buttons and the tab-click event. TurnOff undoes the registration and plays the
 * close tween, whose finish runs Release to free the model and state controller and destroy the
 * object. A tab click plays the scroll view out, builds a fresh model for the tab's type, then
 * plays it back in.
 */
using System.Collections;
using Zenlebex.Framework;
using UnityEngine;
using OBDATEC.ClientPlugin;

namespace OBDATEC
{
    public class RewardViewer : MonoBehaviour
    {
        public PlayTweenController TweenController;
        public InfiniteListPopulator ItemPopulator;
        public UIPlayTween ScrollViewTweener;
        public UILabel Title;
        public UILabel Content;
        public UILabel NextRefresTime;
        public UIButton ReturnButton;
        public UIButton CloseButton;
        public UILabel[] BottomLabel;
        public UIButton[] BottomButtons;
        public UIToggle[] BottomToggles;

        /// <summary>
        /// Tab index from the last click, read when the scroll view tween finishes.
        /// </summary>
        private int _btnClickedIndex;
        private RewardModel _rewardModel;
        private UIStateController _stateController;

        public void OnCloseBtnClicked()
        {
            UIStateRecorder.Instance.TurnOffAllOpenedUI();
        }

        public void OnReturnBtnClicked()
        {
            // The previous screen's controller is played forward before this viewer closes, so the
            // player returns to that screen.
            _stateController.Play(true);
            TurnOff();
        }

        public void TurnOn(RewardModel model, UIStateController lastController)
        {
            // A null model skips filling the view, but the rest of the setup still runs.
            if (model != null)
            {
                this.RefreshViewerInfo(model, lastController);
            }
            UIStateRecorder.Instance.Add(new UIStateRecord(gameObject.name, TurnOff));
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMemoryPieceClicked += this.OnBottomBtnClicked;
            // Clearing before adding keeps repeated TurnOn calls from stacking handlers.
            CloseButton.onClick.Clear();
            CloseButton.onClick.Add(new EventDelegate(OnCloseBtnClicked));
            ReturnButton.onClick.Clear();
            ReturnButton.onClick.Add(new EventDelegate(OnReturnBtnClicked));
            TweenController.PlayTweeners(true);
        }

        public void TurnOff()
        {
            UIStateRecorder.Instance.Remove(gameObject.name);
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMemoryPieceClicked -= this.OnBottomBtnClicked;
            // Release is deferred until the close tween ends, so the model stays in place while
            // the view animates out.
            TweenController.SetOnFinishedEvent(Release);
            TweenController.PlayTweeners(false);
        }

        private void OnDestroy()
        {
            // Unsubscribing here covers a viewer destroyed without TurnOff; removing a handler
            // that is not attached does nothing.
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMemoryPieceClicked -= this.OnBottomBtnClicked;
        }

        private void OnBottomBtnClicked(int btnIndex)
        {
            _btnClickedIndex = btnIndex;
            ScrollViewTweener.onFinished.Add(new EventDelegate(OnScrollViewTweenerFinished));
            ScrollViewTweener.Play(false);
        }

        private void OnScrollViewTweenerFinished()
        {
            // The clicked index selects the tab's model type from the current model's list. The
            // handler is cleared before the forward play, so it runs once per click.
            RefreshViewer((RewardModel.RewardUIType)_rewardModel.RewardBottomBtnModelTypeList[_btnClickedIndex].BottomBtnModelType, _stateController);
            ScrollViewTweener.onFinished.Clear();
            ScrollViewTweener.Play(true);
        }

        private void Release()
        {
            _rewardModel.Release();
            _rewardModel = null;
            _stateController.Release();
            _stateController = null;
            Destroy(gameObject);
        }

        /// <summary>
        /// The blocking panel is on while the new model is created and applied, and is turned off
        /// right after.
        /// </summary>
        private void RefreshViewer(RewardModel.RewardUIType type, UIStateController stateController)
        {
            // blocking on
            Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.RewardViewer, 50);

            this.RefreshViewerInfo(RewardModel.CreateRewardModel(type), stateController);

            // blocking off
            Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.RewardViewer);
        }

        private void RefreshViewerInfo(RewardModel model, UIStateController lastController)
        {
            // BottomLabel, BottomToggles and BottomButtons are indexed together, so the other two
            // arrays must be at least as long as BottomLabel. Slots past the model's tab count are
            // hidden; for example, two train tabs with three slots hide the third button. The
            // toggle whose type equals the model's RewardType starts active.
            for (int i = 0; i < BottomLabel.Length; i++)
            {
                if (i < model.RewardBottomBtnModelTypeList.Count)
                {
                    BottomToggles[i].startsActive = model.RewardBottomBtnModelTypeList[i].BottomBtnModelType == model.RewardType ? true : false;
                    BottomLabel[i].text = model.RewardBottomBtnModelTypeList[i].BottomBtnName;
                }
                BottomButtons[i].gameObject.SetActive(i < model.RewardBottomBtnModelTypeList.Count ? true : false);
            }

            _rewardModel = model;
            _stateController = lastController;
            Title.text = model.RewardTitle;
            Content.text = model.RewardContent;
            NextRefresTime.text = BillboardController.GetNextRefreshTime(model.RewardCronJobKey);
            ItemPopulator.InitTableView(new ArrayList(model.ModelCellList));
        }
    }
}
