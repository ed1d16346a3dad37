/*
 * Runs a timed minigame in which a thumb sweeps across PowerBar and each hit scores only while the
 * thumb sits inside an active SuccessArea. Start reads the duration from a BaitoData entry, hides
 * every panel and calls StartFireControl. OpeningAnimeStart, CountDownStart and GameStart then
 * bring the game up in stages. Each frame, Update moves the thumb, counts down the clock and
 * returns finished animations to cooking. Hits count toward items and a combo and fill BonusBar. A
 * full BonusBar starts a bonus sweep, and its end shrinks the areas and speeds up the thumb. When
 * time runs out or the player quits from pause, the finish panel appears, TryToSendBaitoResult
 * reports the results and QuitGame tears everything down.
 */
using UnityEngine;
using Zenlebex.Framework;

namespace Zenlebex.WB
{
    public class BaitoUIMain : UnityEngine.MonoBehaviour
    {

        /// <summary>
        /// Music key played while the game runs; QuitGame switches back to the track named after
        /// the loaded scene.
        /// </summary>
        private const string _bgmName = "Partime";
		#region Findme-Attirbute
		public GameObject OpeningAnimation;
		public GameObject UITopGroup;
		public GameObject UICenterGroup;
		public GameObject UIBottomGroup;
		public GameObject UIPauseGroup;
		public GameObject UIPauseBackground;
		public UISlider RemainTimeBar;
		public UILabel MeatLabel;
		public UISlider PowerBar;
		public UISlider BonusBar;
        public UISprite PowerThumb;
        public UISprite BonusThumb;
		public UISprite[] SuccessArea;
		public UILabel ItemFinish;
		public UILabel ItemTotal;
		public GameObject AnimeBackground;
		public GameObject CookingAnime;
		public GameObject SuccessAnime;
		public GameObject LoseAnime;
		public GameObject BonusTimeAnime;
		public GameObject BaitoFinishGroup;
		public GameObject BaitoFinish;
        public GameObject BaitoWaitServerResult;
        public GameObject BaitoResendResult;
		public GameObject BaitoResult;
		public UILabel ItemText;
		public UILabel ComboText;
		public UILabel ComboMultiplierText;
		public UILabel CoinText;
		public GameObject ComboGroup;
		public UILabel ComboValue;

        #endregion

        #region Game-Attribute
        /// <summary>
        /// When true, BaitoRobot calls PlayerHit on every frame the thumb is over an active area,
        /// so hits happen with no input.
        /// </summary>
        public bool EnableBaitoRobot = true;
		/// <summary>
		/// Start overwrites this with the data entry's GameDuration; it is also the divisor for the
		/// RemainTimeBar fill.
		/// </summary>
		public float InitGameTime = 120f;
		/// <summary>
		/// The move rate is seconds per full sweep: the bar value changes by deltaTime / rate each
		/// frame, so 3 means 3 s from 0 to 1. The rate starts at Max and drops toward Min after
		/// each bonus, so the thumb gets faster.
		/// </summary>
		public float MaxPowerThumbMoveRate = 3f;
		public float MinPowerThumbMoveRate = 1f;
		public float PowerRateDecreaseAmount = 0.4f;
		public int BonusFrequency = 10;
		/// <summary>
		/// Minimum seconds between accepted normal hits, and how long the thumb freezes after one;
		/// Start also copies it into AnimeDuration.
		/// </summary>
		public float HitDelayTime = 0.5f;
		public float BonusTimeHitDelay = 0.1f;
        /// <summary>
        /// Added to BonusBar on every accepted normal hit, scored or missed; with 0.1, about ten
        /// accepted hits fill the bar.
        /// </summary>
        public float BonusIncreaseAmount = 0.1f;
        public float BonusDuration = 5f;
        /// <summary>
        /// Successful hits needed to complete one item; they need not be consecutive.
        /// </summary>
        public int ItemFinishTimes = 3;
		public float AnimeDuration = 3f;
        /// <summary>
        /// Combo count from which ComboGroup is shown.
        /// </summary>
        public int ShowComboTimes = 3;
        [Range(0.0f, 1.0f)]
        public float AreaRangeOffset = 1f;
		[Range(0.0f, 1.0f)]
		public float AreaWidthReduceRate = 0.15f;
        [Range(0.0f, 1.0f)]
        public float AreaWidthMinRate = 0.25f;
        #endregion


        /// <summary>
        /// PlayAnime turns on one animation object per mode; Stop hides the background and leaves
        /// no animation on.
        /// </summary>
        private enum AnimeMode
		{
			Cooking = 0,
			Success = 1,
			Lose = 2,
			BonusTime = 3,
			Stop = 4
		}

		/// <summary>
		/// Set in Start and cleared in QuitGame.
		/// </summary>
		private static BaitoUIMain _instance = null;
		public static BaitoUIMain Instance
		{
			get
			{
				return _instance;
			}
		}

		/// <summary>
		/// Walks only the active areas and treats each area's local x as its left edge; the thumb
		/// must lie strictly between x and x + width. The first match is cached in
		/// _currentAreaUnderPowerThumb, and a miss caches null, so reading this property changes
		/// state.
		/// </summary>
		public bool IsPowerThumbWithinSuccessArea
		{
			get
			{
				for (int i = 0; i < SuccessArea.Length; i++)
				{
					if (!SuccessArea[i].gameObject.activeSelf)
					{
						continue;
					}

					if (this.PowerThumb.transform.localPosition.x > SuccessArea[i].transform.localPosition.x)
					{
						if (this.PowerThumb.transform.localPosition.x < SuccessArea[i].transform.localPosition.x + SuccessArea[i].width)
						{
							_currentAreaUnderPowerThumb = SuccessArea[i];
							return true;
						}
					}
				}

				_currentAreaUnderPowerThumb = null;
				return false;
			}
		}

		/// <summary>
		/// Holds whatever the last read of IsPowerThumbWithinSuccessArea found; NormalPlayerHit
		/// reads that property just before using this one.
		/// </summary>
		public UISprite CurrentAreaUnderPowerThumb
		{
			get
			{
				return _currentAreaUnderPowerThumb;
			}
		}

		/// <summary>
		/// Loaded in Start from a fixed key; supplies GameDuration and the combo multiplier text.
		/// </summary>
		private global::OBDATEC.Common.BaitoData _baitoInfo;

		private bool _isBonusTime;
		
		private float _currentGameTime;
		
		/// <summary>
		/// Completed item count; saved to PlayerPrefs and sent to the server.
		/// </summary>
		private int _finishItemAmount;
		
		private bool _isPowerThumbMoveForward;
		private float _currentThumbMoveRate;
		/// <summary>
		/// Seconds since the last accepted hit; Update adds deltaTime and accepted hits reset it to
		/// 0.
		/// </summary>
		private float _currentHitDelayTime;
		private int _currentItemFinishTimes;
		private AnimeMode _currentAnimeMode;
		/// <summary>
		/// Seconds spent in the current non-cooking animation.
		/// </summary>
		private float _animeDuration;
		private int _currentComboTimes;
		private int _maxComboTimes;

		
		private UISprite _currentAreaUnderPowerThumb;
		/// <summary>
		/// Width of SuccessArea[0] at Start; every later area width is this times
		/// _currentAreaWidthRate.
		/// </summary>
		private float _originalWidth;
		private float _currentAreaWidthRate;

        /// <summary>
        /// Reports the game start by RPC, hides UI layer 0, deactivates the shared UI event
        /// mediator so input stays in this game, and starts the music.
        /// </summary>
        public void StartFireControl()
        {
            global::OBDATEC.ClientPlugin.PlayerInfo playerInfo = (global::OBDATEC.MainPlayerInfoComponent.Current.Info as global::OBDATEC.ClientPlugin.PlayerInfo);
            playerInfo.SendRPCBaitoStart();

			Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, false, "BaitoUIMain.StartFireControl");
			((BaseUIEventMeditaor)Singleton<UserInputManager>.Instance.UIEvent).IsActive = false;
			AudioPrefabController.Instance.PlayAudio(_bgmName, AudioPrefabController.AudioType.Music, true);
        }

		public void OpeningAnimeStart()
		{
			OpeningAnimation.SetActive(true);
		}

		/// <summary>
		/// Keeps the component disabled so Update (timer, thumb) does not run during the countdown,
		/// and resets bars and labels; GameStart enables it.
		/// </summary>
		public void CountDownStart()
		{
			enabled = false;
			
			UITopGroup.SetActive(true);
			RemainTimeBar.value = 1f;
			PowerBar.value = 0f;
			BonusBar.value = 0f;
			MeatLabel.text = _finishItemAmount.ToString();
			
			UICenterGroup.SetActive(true);
			ItemFinish.text = _currentItemFinishTimes.ToString();
			ItemTotal.text = ItemFinishTimes.ToString();
			
			UIBottomGroup.SetActive(true);

			ComboGroup.SetActive(false);
		}

		/// <summary>
		/// Saves the item count and max combo to PlayerPrefs on every call, including calls the hit
		/// delay rejects.
		/// </summary>
		public void PlayerHit()
		{
			if (_isBonusTime)
			{
				BonusTimePlayerHit();
			}
			else
			{
				NormalPlayerHit();
			}

			global::OBDATEC.PlayerPrefsAdapter.SetInt(global::OBDATEC.PlayerPrefsAdapter.BaitoItemFinishAmount, _finishItemAmount);
			global::OBDATEC.PlayerPrefsAdapter.SetInt(global::OBDATEC.PlayerPrefsAdapter.BaitoMaxComboAmount, _maxComboTimes);
		}

		public void GameStart()
		{
			enabled = true;
			PlayAnime(AnimeMode.Cooking);
		}

		/// <summary>
		/// Acts only while running: disabling the component freezes the timer and thumb. The
		/// two-button dialog reports back through PauseEventsHandler.
		/// </summary>
		public void GamePause()
		{
			if (enabled)
			{
				enabled = false;
				UIPauseBackground.SetActive(true);
				global::OBDATEC.Message2ButtonManager.Instance.Init("765", "764", new global::OBDATEC.OnClickEvt(this.PauseEventsHandler), new object[] { string.Empty });
				UIPauseBackground.GetComponent<TweenAlpha>().ResetToBeginning();
				UIPauseBackground.GetComponent<TweenAlpha>().PlayForward();
			}
		}

		/// <summary>
		/// True ends the game through the finish panel; false resumes play.
		/// </summary>
		public void PauseEventsHandler(bool isContinue)
		{
			if (isContinue)
			{
				ShowGameFinish();
			}
			else
			{
				GameContinue();
			}
		}

		public void GameContinue()
		{
			enabled = true;
			UIPauseGroup.SetActive(false);
			UIPauseBackground.SetActive(false);
		}

		public void HideComboGroup()
		{
			ComboGroup.SetActive(false);
		}

		/// <summary>
		/// Sends the item count and max combo, then switches the finish panel to its waiting state.
		/// </summary>
		public void TryToSendBaitoResult()
		{
			global::OBDATEC.ClientPlugin.PlayerInfo playerInfo = (global::OBDATEC.MainPlayerInfoComponent.Current.Info as global::OBDATEC.ClientPlugin.PlayerInfo);
			playerInfo.SendRPCBaitoResult(_finishItemAmount, _maxComboTimes);

            ShowWaitServerResult();
        }

		/// <summary>
		/// Replaces the finish group with the result panel and fades it in; the multiplier text is
		/// the data entry's OtherCondition value under key "0".
		/// </summary>
		public void ShowGameFinishInfo(int coinAmount, int comboAmount, int itemAmount)
		{
			BaitoFinishGroup.SetActive(false);
			
			BaitoResult.SetActive(true);
			BaitoResult.GetComponent<TweenAlpha>().ResetToBeginning();
			BaitoResult.GetComponent<TweenAlpha>().PlayForward();
			
			CoinText.text = coinAmount.ToString();
			ComboText.text = comboAmount.ToString();
			ComboMultiplierText.text = _baitoInfo.OtherCondition["0"].Value;
			ItemText.text = itemAmount.ToString();
		}

		/// <summary>
		/// Reverses StartFireControl, then destroys this object, clears the singleton and closes
		/// BusinessMenu.
		/// </summary>
		public void QuitGame()
		{
			((BaseUIEventMeditaor)Singleton<UserInputManager>.Instance.UIEvent).IsActive = true;
			Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, true, "BaitoUIMain.QuitGame");
			AudioPrefabController.Instance.PlayAudio(Application.loadedLevelName, AudioPrefabController.AudioType.Music, true);
			Object.Destroy(this.gameObject);
			_instance = null;
			BusinessMenu.Close();
		}

		#region Custom-Event
		/// <summary>
		/// Hides every area and reuses SuccessArea[0] stretched to the full power bar width, placed
		/// at -width/2. For example, a 600-wide bar gives an area at x = -300 that is 600 wide. The
		/// thumb restarts from 0.
		/// </summary>
		private void BonusStart()
		{
			_isBonusTime = true;
			PlayAnime(AnimeMode.BonusTime);

			float successAreaWidth = this.PowerBar.GetComponent<UISprite>().width;
			float successAreaPosition = -(successAreaWidth / 2);
			var position = Vector3.zero;
			
			for (int i = 0; i < SuccessArea.Length; i++)
			{
				SuccessArea[i].gameObject.SetActive(false);
			}
			
			SuccessArea[0].gameObject.SetActive(true);
			position.x = successAreaPosition;
			SuccessArea[0].transform.localPosition = position;
			SuccessArea[0].width = (int)successAreaWidth;

			SetPowerBarToBegin();
		}

		/// <summary>
		/// Called when the bonus sweep returns to 0. The rate and width are reduced first, so the
		/// loop reactivates every area at the new width, which also restores SuccessArea[0] from
		/// its full-bar stretch. The areas are then reshuffled.
		/// </summary>
		private void BonusStop()
		{
			_isBonusTime = false;
			ReducePowerThumbMoveRate();
			ReduceSuccessAreaWidth();
			PlayAnime(AnimeMode.Cooking);
			
			for (int i = 0; i < SuccessArea.Length; i++)
			{
				SuccessArea[i].gameObject.SetActive(true);
				SuccessArea[i].width = (int)(_originalWidth * _currentAreaWidthRate);
			}
			
			ShuffleSuccessArea();
			BonusBar.value = 0f;
		}

		/// <summary>
		/// When no time is left, ShowGameFinish disables the component, so no further Update calls
		/// run.
		/// </summary>
		private void UpdateRemainTime()
		{
			if (_currentGameTime > 0f)
			{
				_currentGameTime -= Time.deltaTime;
				RemainTimeBar.value = _currentGameTime / InitGameTime;
			}
			else
			{
				ShowGameFinish();
			}
		}

		private void UpdatePowerBar()
		{
			if (_isBonusTime)
			{
				BonusTimeUpdatePowerBar();
			}
			else
			{
				NormalUpdatePowerBar();
			}
		}

		/// <summary>
		/// The thumb holds still until HitDelayTime has passed since the last accepted hit. It
		/// reverses at 1 and restarts forward at 0. With rate 3 and deltaTime 0.02, it moves about
		/// 0.0067 per frame.
		/// </summary>
		private void NormalUpdatePowerBar()
		{
			if (_currentHitDelayTime < HitDelayTime)
			{
				return;
			}
			
			if (_isPowerThumbMoveForward)
			{
				PowerBar.value += Time.deltaTime * (1 / _currentThumbMoveRate);
			}
			else
			{
				PowerBar.value -= Time.deltaTime * (1 / _currentThumbMoveRate);
			}
			
			if (PowerBar.value >= 1f)
			{
				_isPowerThumbMoveForward = false;
			}
			else if (PowerBar.value <= 0f)
			{
				SetPowerBarToBegin();
			}
		}

		/// <summary>
		/// No hit-delay freeze here; the bonus lasts one out-and-back sweep and ends when the value
		/// returns to 0.
		/// </summary>
		private void BonusTimeUpdatePowerBar()
		{
			if (_isPowerThumbMoveForward)
			{
				PowerBar.value += Time.deltaTime * (1 / _currentThumbMoveRate);
			}
			else
			{
				PowerBar.value -= Time.deltaTime * (1 / _currentThumbMoveRate);
			}
			
			if (PowerBar.value >= 1f)
			{
				_isPowerThumbMoveForward = false;
			}
			else if (PowerBar.value <= 0f)
			{
				BonusStop();
				SetPowerBarToBegin();
			}
		}

		/// <summary>
		/// Success and Lose animations revert to cooking after AnimeDuration seconds. The BonusTime
		/// animation stays until BonusStop replaces it.
		/// </summary>
		private void UpdateAnimeState()
		{
			if (_currentAnimeMode != AnimeMode.Cooking)
			{
				_animeDuration += Time.deltaTime;
				if (_animeDuration > AnimeDuration)
				{
					if (!_isBonusTime)
					{
						PlayAnime(AnimeMode.Cooking);
					}
				}
			}
			else
			{
				_animeDuration = 0f;
			}
		}

		/// <summary>
		/// A lower rate means a faster thumb; with the defaults it goes 3 → 2.6 → 2.2 … and is
		/// clamped at 1.
		/// </summary>
		private void ReducePowerThumbMoveRate()
		{
			_currentThumbMoveRate = Mathf.Clamp(_currentThumbMoveRate - PowerRateDecreaseAmount,
			                                    MinPowerThumbMoveRate, MaxPowerThumbMoveRate);
		}

        /// <summary>
        /// The candidate width is the current rate minus one step, truncated to int. With
        /// _originalWidth 200 and the defaults: 200 × 0.85 = 170 &gt; 50, so the width becomes 170
        /// and the rate 0.85. Once the candidate is not above the floor (200 × 0.25 = 50), the
        /// width is set to the floor and the rate pins there.
        /// </summary>
        private void ReduceSuccessAreaWidth()
        {
            int successAreaWidth = (int)(_originalWidth * (_currentAreaWidthRate - AreaWidthReduceRate));

            for (int i = 0; i < SuccessArea.Length; i++)
            {
                if (successAreaWidth > _originalWidth * AreaWidthMinRate)
                {
                    SuccessArea[i].width = successAreaWidth;
                }
                else
                {
                    SuccessArea[i].width = (int)(_originalWidth * AreaWidthMinRate);
                }
            }

            if (successAreaWidth > _originalWidth * AreaWidthMinRate)
            {
                _currentAreaWidthRate -= AreaWidthReduceRate;
            }
            else
            {
                _currentAreaWidthRate = AreaWidthMinRate;
            }
        }

		/// <summary>
		/// The bonus meter grows only outside bonus time.
		/// </summary>
		private void IncreaseBonus()
		{
			if (!_isBonusTime)
			{
				BonusBar.value += BonusIncreaseAmount;
				if (BonusBar.value >= 1f)
				{
					BonusStart();
				}
			}
		}

		/// <summary>
		/// The combo display appears from the ShowComboTimes-th consecutive success on; the max is
		/// kept for reporting.
		/// </summary>
		private void IncreaseComboTimes()
		{
			_currentComboTimes++;
			if (_currentComboTimes >= ShowComboTimes)
			{
				ShowCombo(_currentComboTimes);
			}

			if (_currentComboTimes > _maxComboTimes)
			{
				_maxComboTimes = _currentComboTimes;
			}
		}

		private void ResetComboTimes()
		{
			_currentComboTimes = 0;
		}

		/// <summary>
		/// Resets _animeDuration so UpdateAnimeState times the new animation from zero.
		/// </summary>
		private void PlayAnime(AnimeMode mode)
		{
			CookingAnime.SetActive(false);
			SuccessAnime.SetActive(false);
			LoseAnime.SetActive(false);
			BonusTimeAnime.SetActive(false);
			AnimeBackground.SetActive(true);
			
			_currentAnimeMode = mode;
			_animeDuration = 0f;
			
			switch (mode)
			{
				case AnimeMode.Cooking:
					CookingAnime.SetActive(true);
					break;
				case AnimeMode.Success:
					SuccessAnime.SetActive(true);
					break;
				case AnimeMode.Lose:
					LoseAnime.SetActive(true);
					break;
				case AnimeMode.BonusTime:
					BonusTimeAnime.SetActive(true);
					break;
				case AnimeMode.Stop:
					AnimeBackground.SetActive(false);
					break;
			}
		}

		/// <summary>
		/// Hits within HitDelayTime are ignored, and resetting the delay clock also freezes the
		/// thumb. A scored area is deactivated so it can't score again for this item. After
		/// ItemFinishTimes successes the item count rises, all areas come back, they are reshuffled
		/// and the thumb restarts. A miss clears the combo.
		/// </summary>
		private void NormalPlayerHit()
		{
			if (_currentHitDelayTime < HitDelayTime)
			{
				return;
			}

			_currentHitDelayTime = 0f;

			if (IsPowerThumbWithinSuccessArea)
			{
				_currentItemFinishTimes++;
				ItemFinish.text = _currentItemFinishTimes.ToString();
				
				CurrentAreaUnderPowerThumb.gameObject.SetActive(false);
				IncreaseComboTimes();

				PlayAnime(AnimeMode.Success);
				NGUITools.PlaySound(this.SoundClips.Success);
			}
			else
			{
				HideComboGroup();
				ResetComboTimes();

				PlayAnime(AnimeMode.Lose);
				NGUITools.PlaySound(this.SoundClips.Lose);
			}

			if (_currentItemFinishTimes >= ItemFinishTimes)
			{
				_currentItemFinishTimes = 0;
				ItemFinish.text = "0";
				_finishItemAmount++;
				MeatLabel.text = _finishItemAmount.ToString();

				for (int i = 0; i < SuccessArea.Length; i++)
				{
					SuccessArea[i].gameObject.SetActive(true);
				}

				ShuffleSuccessArea();
				SetPowerBarToBegin();
			}

			IncreaseBonus();
		}

		/// <summary>
		/// Every accepted bonus hit scores, with the shorter BonusTimeHitDelay; the areas are left
		/// unchanged.
		/// </summary>
		private void BonusTimePlayerHit()
		{
			if (_currentHitDelayTime < BonusTimeHitDelay)
			{
				return;
			}
			
			_currentHitDelayTime = 0f;

			_currentItemFinishTimes++;
			ItemFinish.text = _currentItemFinishTimes.ToString();
			
			IncreaseComboTimes();
			
			NGUITools.PlaySound(this.SoundClips.Success);
			
			if (_currentItemFinishTimes >= ItemFinishTimes)
			{
				_currentItemFinishTimes = 0;
				ItemFinish.text = "0";
				_finishItemAmount++;
				MeatLabel.text = _finishItemAmount.ToString();
			}
		}

		#endregion


		#region Custom-Method
		private void SetPowerBarToBegin()
		{
			PowerBar.value = 0f;
			_isPowerThumbMoveForward = true;
		}

		/// <summary>
		/// Splits the spread range into equal slots, one per area in array order, and puts each
		/// area at a random x within its slot. For example, bar 600, offset 1 and 3 areas give
		/// slots of 200 starting at -300; a 100-wide area lands in [-300,-200], then [-100,0], then
		/// [100,200].
		/// </summary>
		private void ShuffleSuccessArea()
		{
			float successAreaWidth;
			float powerBarWidth = this.PowerBar.GetComponent<UISprite>().width;
			float maxOffset = powerBarWidth * AreaRangeOffset;
			float individualOffset = maxOffset / SuccessArea.Length;
			float areaPosition = (powerBarWidth / 2) - maxOffset;
			var outputPosition = Vector3.zero;

			for (int i = 0; i < SuccessArea.Length; i++)
			{
				successAreaWidth = SuccessArea[i].GetComponent<UISprite>().width;
				outputPosition.x = Random.Range(areaPosition, areaPosition + individualOffset - successAreaWidth);
				SuccessArea[i].transform.localPosition = outputPosition;
				
				areaPosition += individualOffset;
			}
		}

		/// <summary>
		/// Disabling the component stops the timer, the thumb and robot hits.
		/// </summary>
		private void ShowGameFinish()
		{
			enabled = false;
            BaitoFinishGroup.SetActive(true);
			BaitoFinish.SetActive(true);
            NGUITools.PlaySound(this.SoundClips.Finish);
            
			BaitoFinishGroup.GetComponent<TweenAlpha>().ResetToBeginning();
			BaitoFinishGroup.GetComponent<TweenAlpha>().enabled = true;		
		}

		/// <summary>
		/// The finish, waiting and resend panels are shown one at a time.
		/// </summary>
		private void ShowWaitServerResult()
		{
			BaitoFinish.SetActive(false);
            BaitoResendResult.SetActive(false);
            BaitoWaitServerResult.SetActive(true);
		}

        private void ShowResendBaitoResult()
        {
            BaitoFinish.SetActive(false);
            BaitoWaitServerResult.SetActive(false);
            BaitoResendResult.SetActive(true);
        }

		/// <summary>
		/// Restarts the scale tween each time the combo grows.
		/// </summary>
		private void ShowCombo(int comboValue)
		{
			ComboGroup.SetActive(true);
			ComboValue.GetComponent<TweenScale>().ResetToBeginning();
			ComboValue.GetComponent<TweenScale>().PlayForward();
			ComboValue.text = comboValue.ToString();
		}

		/// <summary>
		/// Uses the same strict left-edge test as IsPowerThumbWithinSuccessArea and stops at the
		/// first match.
		/// </summary>
		private void BaitoRobot()
		{
			if (!EnableBaitoRobot)
			{
				return;
			}

			for (int i = 0; i < SuccessArea.Length; i++)
			{
				if (!SuccessArea[i].gameObject.activeSelf)
				{
					continue;
				}
				
				if (this.PowerThumb.transform.localPosition.x > SuccessArea[i].transform.localPosition.x)
				{
					if (this.PowerThumb.transform.localPosition.x < SuccessArea[i].transform.localPosition.x + SuccessArea[i].width)
					{
						PlayerHit();
						break;
					}
				}
			}
		}
		#endregion

		[System.Serializable]
		public class BaitoSoundClips
		{
			public AudioClip Success;
			public AudioClip Lose;
			public AudioClip Finish;
			public AudioClip BackgroundMusic;
		}

        /// <summary>
        /// Success, Lose and Finish are played through NGUITools.
        /// </summary>
        public BaitoSoundClips SoundClips;

        #region MonoBehaviour
        /// <summary>
        /// Deactivating its own gameObject stops Update until the object is activated again. The
        /// remaining lines still run, and _originalWidth is captured before any shrinking.
        /// </summary>
        void Start()
		{
			_instance = this.GetComponent<BaitoUIMain>();
			_baitoInfo = global::OBDATEC.Common.BaseData<string, global::OBDATEC.Common.BaitoData>.Data["10700000"];

			enabled = false;
			gameObject.SetActive(false);
			OpeningAnimation.SetActive(false);
			UITopGroup.SetActive(false);
			UICenterGroup.SetActive(false);
			UIBottomGroup.SetActive(false);
			UIPauseGroup.SetActive(false);
			UIPauseBackground.SetActive(false);

			_finishItemAmount = 0;
			InitGameTime = _baitoInfo.GameDuration;
			_currentGameTime = InitGameTime;
			
			_isPowerThumbMoveForward = true;
			_currentThumbMoveRate = MaxPowerThumbMoveRate;
			_currentItemFinishTimes = 0;
			_currentComboTimes = 0;
			_maxComboTimes = 0;

			_originalWidth = SuccessArea[0].width;
			_currentAreaWidthRate = 1f;
			AnimeDuration = HitDelayTime;

            StartFireControl();
		}
		
        /// <summary>
        /// _currentHitDelayTime grows after the hit checks, so a hit this frame is measured against
        /// the time since the previous frame.
        /// </summary>
        void Update()
		{
			BaitoRobot();
			UpdateRemainTime();
			UpdateAnimeState();
			UpdatePowerBar();

            _currentHitDelayTime += Time.deltaTime;
		}

		void OnDestroy()
		{

		}
		#endregion
    }
}
