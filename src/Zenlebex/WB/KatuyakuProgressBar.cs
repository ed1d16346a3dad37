/*
 * A progress bar that shows "current/required" labels and fills the slider by their ratio. The
 * labels are hidden once current equals required.
 */
using UnityEngine;

namespace Zenlebex.WB
{
	public class KatuyakuProgressBar : MonoBehaviour {
		public UISlider ProgressSlider;
		public GameObject ProgressRatioLabel;
		public UILabel CurrentProgress;
		public UILabel CompleteValue;
		int _currentProgress = 0;
		int _requiredValue = 1;
		
		public int CurrentValue { get { return _currentProgress; } }
		public int RequiredValue { get { return _requiredValue;}}
		public bool IsComplete { get { return _currentProgress == _requiredValue; }}
		
		public void SetProgressRatio(int progress, int total)
		{
			_currentProgress = progress;
			_requiredValue = total;
			
			CurrentProgress.text = "" + _currentProgress;
			CompleteValue.text = "/" + _requiredValue;
			// Float division, so 3 of 5 gives 0.6.
			ProgressSlider.value = (float)_currentProgress / (float)_requiredValue;
			
			CurrentProgress.gameObject.SetActive(!IsComplete);
			CompleteValue.gameObject.SetActive(!IsComplete);
			ProgressRatioLabel.SetActive(!IsComplete);
		}
	}
}
