/*
 * Copies the scene-loading progress to a slider and the state's name to a label every frame,
 * skipping either one when it is unassigned.
 */
using UnityEngine;

namespace Zenlebex.Framework
{
	/// <summary>
	/// loading player.
	/// </summary>
	public class LoadingPlayer : MonoBehaviour 
	{
		public UISlider ProgressBar;
        public UILabel LoadingState;

		private void Update()
		{
			if (ProgressBar != null)
			{
				ProgressBar.value = SceneManager.Progress;
			}

			if (LoadingState != null)
			{
				LoadingState.text = SceneManager.State.ToString();
			}
		}
	}
}
