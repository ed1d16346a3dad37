/*
 * Shows one billboard model as a window and closes it again. TurnOn stores the model and the
 * caller's state controller, rewires the four buttons, fills the title, refresh time and both side
 * panels, plays the opening tweens and registers TurnOff with UIStateRecorder. TurnOff releases
 * the model at once, then plays the tweens backwards and leaves the rest to Release, which runs
 * when the tweens finish and destroys the window.
 */
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.ClientPlugin;

namespace OBDATEC
{
    public class BillboardViewer : MonoBehaviour
    {
        #region Set from window editor

        public PlayTweenController TweenController;

        public UILabel BillboardTitle;

        public UILabel NextRefreshTime;

        public UIButton ReturnButton;

        public UIButton CloseButton;

        public UIButton RuleButton;

        public UIButton RewardButton;

        public GameObject TopSet;

        public GameObject BackgroundSet;

        public BillboardViewerLeft ViewerLeft;

        public BillboardViewerRight VierwerRight;
        #endregion

        #region Private variables
        private UIStateController _stateController;

        private BillboardModel _billboardModel;

        #endregion

        public void OnRuleBtnClicked()
        {
            RuleController.TurnOn(_billboardModel.RuleTitleID, _billboardModel.RuleContentID);
        }

        public void OnRewardBtnClicked()
        {
            // The board's reward type is cast to the reward UI enum, and the new state controller
            // is built around this window's tween controller and the stored state controller.
            RewardController.TurnOn((RewardModel.RewardUIType)_billboardModel.BillboardRewardType, new UIStateController(BillboardEntryPoint.PlayTweenController, TweenController, null, null, _stateController));
        }

        public void OnCloseBtnClicked()
        {
            UIStateRecorder.Instance.TurnOffAllOpenedUI();
        }

        public void OnReturnBtnClicked()
        {
            // Plays the stored state controller with true before TurnOff, since Release later
            // nulls it.
            _stateController.Play(true);
            TurnOff();
        }

        public void TurnOn(BillboardModel model, UIStateController stateController)
        {
            _billboardModel = model;
            _stateController = stateController;

            #region 設定按鈕的事件
            // Each button is cleared before adding, so repeated TurnOn calls leave exactly one
            // handler per button.
            CloseButton.onClick.Clear();
            CloseButton.onClick.Add(new EventDelegate(OnCloseBtnClicked));

            ReturnButton.onClick.Clear();
            ReturnButton.onClick.Add(new EventDelegate(OnReturnBtnClicked));

            RuleButton.onClick.Clear();
            RuleButton.onClick.Add(new EventDelegate(OnRuleBtnClicked));

            RewardButton.onClick.Clear();
            RewardButton.onClick.Add(new EventDelegate(OnRewardBtnClicked));
            #endregion

            #region 設定 左邊列表 及 右邊資訊
            BillboardTitle.text = model.BillboardTitle;
            NextRefreshTime.text = BillboardController.GetNextRefreshTime(model.BillboardCronJobKey);
            ViewerLeft.TurnOn(model.ModelCellList);
            VierwerRight.TurnOn(model.BillboardViewerRightTitle, model.RuleTitleID, model.RuleContentID, model.PreviosInfo, model.CurrentInfo);
            #endregion
            TweenController.PlayTweeners(true);
            // Registered under the object name with TurnOff as the callback; TurnOff removes the
            // record by the same name.
            UIStateRecorder.Instance.Add(new UIStateRecord(gameObject.name, TurnOff));
        }

        public void TurnOff()
        {
            _billboardModel.Release();
            _billboardModel = null;

            // The finished callback is set before playing, so Release runs only once the closing
            // tweens end.
            TweenController.SetOnFinishedEvent(Release);
            TweenController.PlayTweeners(false);
            UIStateRecorder.Instance.Remove(gameObject.name);
        }

        private void Release()
        {
            _stateController.Release();
            _stateController = null;

            TopSet.SetActive(false);
            BackgroundSet.SetActive(false);
            ViewerLeft.gameObject.SetActive(false);
            VierwerRight.gameObject.SetActive(false);
            Destroy(gameObject);
        }
    }
}
