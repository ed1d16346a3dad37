/*
 * Rule popup view. TurnOn fills localized texts, wires the close button, plays the open tween and
 * registers TurnOff with UIStateRecorder. TurnOff plays the tween backwards, and once it finishes,
 * Release resets RuleController and destroys the popup.
 */
using UnityEngine;

namespace OBDATEC
{
    public class RuleViewer : MonoBehaviour
    {
        #region Property

        public PlayTweenController TweenController;
        public UILabel RuleTitle;
        public UILabel RuleContent;
        public UIButton CloseButton;

        #endregion

        #region Private Methods

        public void OnCloseBtnClicked()
        {
            TurnOff();
        }

        #endregion

        #region Public Methods

        public void TurnOn(string titleID, string contentID)
        {
            RuleTitle.text = Localization.Get(titleID);
            RuleContent.text = Localization.Get(contentID);
            // Clearing first keeps a reused popup from collecting several close handlers.
            CloseButton.onClick.Clear();
            CloseButton.onClick.Add(new EventDelegate(OnCloseBtnClicked));
            TweenController.PlayTweeners(true);
            UIStateRecorder.Instance.Add(new UIStateRecord(gameObject.name, TurnOff));
        }

        public void TurnOff()
        {
            // The finish event is set before the reverse tween plays, so destruction waits for the
            // close animation.
            TweenController.SetOnFinishedEvent(Release);
            TweenController.PlayTweeners(false);
            UIStateRecorder.Instance.Remove(gameObject.name);
        }
        #endregion

        #region Private Methods

        private void Release()
        {
            RuleController.TurnOff();
            Destroy(gameObject);
        }
        #endregion
    }
}
