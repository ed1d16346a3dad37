/*
 * Animates a loading caption and a row of child sprites. Update adds one dot to the caption per
 * DelayTime step and clears the dots every sixth step. Reset runs when the object is spawned and
 * staggers each sprite's scale and alpha tweens in sequence. Start shows the localized name of the
 * next scene.
 */
using UnityEngine;

public class LoadingAniPlayer : MonoBehaviour {
	public float DelayTime = 0.15f;
	public string LoadingWord = "Now Loading";
	public UILabel NextSceneLabel;

	private UISprite[] _sprite;
	private TweenAlpha[] _alphas;
	private TweenScale[] _scales;
	private int _current;
	private float _time;
	private int page;
	private UILabel _lable;
	private string _curProgress;

	//anilength = 0.75s
	private float _scaleDuration = 0.5f;
	private float _alphaDuration = 0.25f;

	// Use this for initialization
	void Start () {
		_sprite = GetComponentsInChildren<UISprite>();
		_alphas = GetComponentsInChildren<TweenAlpha>();
		_scales = GetComponentsInChildren<TweenScale>();
		_lable = GetComponentInChildren<UILabel>();

		_sprite[_current].enabled = true;
		_curProgress = string.Empty;
		_lable.text = LoadingWord + _curProgress;

		NextSceneLabel.text = string.Empty;
		if (!string.IsNullOrEmpty(Zenlebex.Framework.SceneManager.NextSceneName))
        {
			// The localization key is "SCE" followed by the next scene's name.
			NextSceneLabel.text = Localization.Get("SCE" + Zenlebex.Framework.SceneManager.NextSceneName);
		}
	}
	
	// Update is called once per frame
	void Update () {
		 
		_time += Time.deltaTime;

		if (_time >= DelayTime) {
			// Subtracting DelayTime keeps the leftover time, so the cadence holds on slow frames:
			// with 0.15, a _time of 0.2 leaves 0.05.
			_time -= DelayTime;
			// Page 0 clears the dots and pages 1 to 5 add one each, so the caption runs from no
			// dots up to five.
			page = (page + 1) % 6;

			if(page == 0)
			{
					_curProgress = string.Empty;		
			}
			else
			{
				_curProgress +=".";	
			}

			_lable.text = LoadingWord + _curProgress;
		}
	}

	public void Finished()
	{
	} 

	private void OnSpawned()
	{
		Reset();
	}

	private void Reset()
	{
		float delay = 0;
		for (int i = 0; i < _sprite.Length; i++) {
			_sprite[i].enabled = false;

			// The delay accumulates across sprites: sprite 0 scales at 0 and fades at 0.5, and
			// sprite 1 scales at 0.75 and fades at 1.25.
			_scales[i].delay = delay;
			_scales[i].duration = _scaleDuration;
			_scales[i].ResetToBeginning();
			_scales[i].enabled = true;
			delay += _scaleDuration;

			_alphas[i].delay = delay;
			_alphas[i].duration = _alphaDuration;
			_alphas[i].ResetToBeginning();
			_alphas[i].enabled = true;
			delay += _alphaDuration;
		}

		_current = 0;
	}

}
