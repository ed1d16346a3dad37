/*
 * Plays a gacha intro as a chain of animation prefabs that are loaded one at a time, with names
 * and durations read from a GachaAnimationSet. Init clears earlier instances and then picks 9
 * steps on a first play or 2 steps otherwise; the 2-step path reads set entries from index 7 on.
 * When loading ends, SetUp fills in stars, rarity text and item icons on the last two animations.
 * Update then shows each step for its duration divided by PlaySpeed. Some steps hold in
 * _waitContinue until OnSkip releases them, and IsAnimationOver turns true once every step has
 * started and the last timer has run out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GachaIntroScript : MonoBehaviour
{
    private const int _lastAnimation = 2;
    /// <summary>
    /// Number of steps on a first play, and so the number of names and times read from the set on
    /// that path.
    /// </summary>
    private const int _animationMaxCount = 9;

    [HideInInspector]
    public bool IsAnimationOver = false;

    private long _itemID;
    private int _rareNum;
    private GachaAnimationScript _gachaAnimationScript;
    private OBDATEC.Common.GachaAnimationSet _currentAnimationSet;
    private GameObject[] _animationArray;
    private int _currentAnimationIndex;
    private bool _isRolled;
    private bool _isFirst;
    private bool _isAllAnimationLoaded;
    /// <summary>
    /// While true, Update neither starts the next step nor counts the timer down; only OnSkip
    /// clears it once a step has set it.
    /// </summary>
    private bool _waitContinue;
    /// <summary>
    /// Seconds left for the current step, already divided by PlaySpeed.
    /// </summary>
    private float _playTimer;
	/// <summary>
	/// Index 0 holds the sprite found in the last animation and index 1 the sprite found in the
	/// second-to-last one, as SetUp fills them.
	/// </summary>
	private UISprite[] _icon00Sprite = new UISprite[2];
	private UISprite[] _icon01Sprite = new UISprite[2];
	private GameObject _stage;
    private int _animationCount;
    /// <summary>
    /// Steps of a first play that halt for input: step 1 enables rolling and step 7 plays the light
    /// ball.
    /// </summary>
    private List<int> _spcialCase = new List<int>() { 1, 7 };


    public void Init(long itemNum, int rareNum, OBDATEC.Common.GachaAnimationSet playList)
    {
        _itemID = itemNum;
        _rareNum = rareNum;
        _currentAnimationSet = playList;
        _playTimer = 0;
        _gachaAnimationScript = GetComponent<GachaAnimationScript>();

        // Runs before the array is reallocated so the previous instances are released; it uses
        // _stage, which Awake sets.
        DestroyObj();
        _isRolled = _gachaAnimationScript.IsRolled;
        _isFirst = _gachaAnimationScript.IsFirst;
        // A repeat play uses only two steps, taken from set entries 7 and 8, so loader index 0
        // maps to GachaAnimationName[7] and GachaAnimationTime[7].
        if (!_isFirst)
        {
            _animationCount = 2;
            _animationArray = new GameObject[_animationCount];
        }
        else
        {
            _animationCount = _animationMaxCount;
            _animationArray = new GameObject[_animationCount];
        }
        _currentAnimationIndex = 0;
        _isAllAnimationLoaded = false;
        IsAnimationOver = false;
        _waitContinue = false;

		// Update does nothing until this coroutine sets _isAllAnimationLoaded.
		StartCoroutine( OnLoadedAnimationAsync ());
    }

    public void OnSkip()
    {
        _playTimer = 0;
        // Update raises the index right after starting a step, so the waiting step sits at index -
        // 1; hiding it and clearing the flag with the timer at 0 lets the next step start on the
        // next frame.
        if (_waitContinue)
        {
            _animationArray[_currentAnimationIndex - 1].SetActive(false);
            _waitContinue = false;
        }
        else
        {
            // If no step is waiting, the index jumps ahead and the zeroed timer starts that step
            // at once.
            _currentAnimationIndex = AnimationSkipIndex();
        }
    }

    public void DestroyObj()
    {
		// Walks every UITexture under the stage, inactive ones included, and detaches its texture;
		// only textures whose names start with GachaUI (ordinal comparison) are unloaded.
		UITexture[] uiTextures = _stage.GetComponentsInChildren<UITexture>(true);
		foreach (UITexture uiTexture in uiTextures)
		{ 
			Texture2D tempTexture = uiTexture.mainTexture as Texture2D;
			uiTexture.mainTexture = null ;
			if (tempTexture && tempTexture.name.StartsWith("GachaUI", System.StringComparison.Ordinal))
			{
				Resources.UnloadAsset(tempTexture);
			}
		}
        // On the first Init the array was never allocated; a slot can be null when its load
        // failed.
        if (_animationArray != null)
        {
            for (int i = 0; i < _animationArray.Length; i++)
            {
                if (_animationArray[i] != null)
                {
                    Zenlebex.Framework.Singleton<OBDATEC.UIPrefabManager>.Instance.DestroyPrefabObj(_animationArray[i],false);
                }
            }
        }
    }
    void Awake()
    {
        _stage = GetComponent<GachaAnimationScript>().Stage;
    }
    void Update()
    {        
        if (_isAllAnimationLoaded)
        {
            if (_currentAnimationIndex < _animationCount)
            {
                // A new step starts only when the previous timer has run out and no step is
                // waiting.
                if (_playTimer <= 0 &&
                    !_waitContinue)
                {
                    // If the slot is null, the index does not advance on this frame.
                    if (_animationArray[_currentAnimationIndex] != null)
                    {
                        SetAllAnimationFalse();
                        _animationArray[_currentAnimationIndex].SetActive(true);
                        if (_isFirst)
                        {
                            // Example: a set time of 3.0 with PlaySpeed 1.5 gives a 2.0-second
                            // step.
                            _playTimer =
                                _currentAnimationSet.GachaAnimationTime[_currentAnimationIndex] / _gachaAnimationScript.PlaySpeed;
                        }
                        else
                        {
                            // Same offset of 7 that the loader used for repeat plays.
                            _playTimer =
                                _currentAnimationSet.GachaAnimationTime[_currentAnimationIndex + 7] / _gachaAnimationScript.PlaySpeed;
                        }
                        _gachaAnimationScript.IsPlayLightBall = false;

                        if (_isFirst && _spcialCase.Contains(_currentAnimationIndex))
                        {
                            _waitContinue = true;
                            if (_currentAnimationIndex == 1)
                            {
                                _gachaAnimationScript.SetRollable(true);
                            }
                            else if (_currentAnimationIndex == 7)
                            {
                                _gachaAnimationScript.IsPlayLightBall = true;
                                _gachaAnimationScript.SetRollable(false);
                                _waitContinue = true;
                            }
                        }
                        else if (!_isFirst)
                        {
                            if (_currentAnimationIndex == 0)
                            {
                                _gachaAnimationScript.IsPlayLightBall = true;
                                _waitContinue = true;
                            }
                            else
                            {
                                _waitContinue = false;
                                _playTimer = 0;
                            }
                            _gachaAnimationScript.SetRollable(false);
                        }
                        _currentAnimationIndex += 1;
                    }
                }
                else if (_playTimer <= 0 && _waitContinue)
                {
                    SetAllAnimationFalse();
                }
            }
            else if (_playTimer <= 0)
            {
                IsAnimationOver = true;
            }
            // The countdown pauses while waiting, so a waiting step stays up until OnSkip.
            if (_playTimer > 0 && !_waitContinue)
            {
                _playTimer -= Time.deltaTime;
            }
        }
    }

    private void SetAllAnimationFalse()
    {
        for (int i = 0; i < _animationCount; i++)
        {
            if (_animationArray[i] != null)
            {
                _animationArray[i].SetActive(false);
            }
        }
    }

    private void SetUp()
    {
        // i = 1 and 2 visit the last and second-to-last animations, indices 8 and 7 on a first
        // play or 1 and 0 on a repeat. Sprites go to slot i - 1.
        for (int i = 1; i <= 2; i++)
        {
            Transform child = _animationArray[_animationCount - i].transform;
            if (child.FindChild("Star"))
            {
                Transform star = child.FindChild("Star");
                GameObject[] starGroup = new GameObject[5];
                // Stars are applied only when all five groups StarGroup_1 to StarGroup_5 exist.
                bool isGroupFind = true;
                for (int j = 1; j < 6; j++)
                {
                    if (star.FindChild("StarGroup_" + j))
                    {
                        starGroup[j - 1] = star.FindChild("StarGroup_" + j).gameObject;
                    }
                    else
                    {
                        isGroupFind = false;
                    }
                }
                if (isGroupFind)
                {
                    SetStars(starGroup);
                }
            }
            if (child.FindChild("Rarity_Texture"))
            {
                Transform rareTextures = child.FindChild("Rarity_Texture");
                Transform[] rareTexture = new Transform[4];
                // Rarity text is applied only when all four textures Rarity_Texture_00 to
                // Rarity_Texture_03 exist.
                bool isRareTextureFind = true;
                for (int j = 0; j < 4; j++)
                {
                    if (rareTextures.FindChild("Rarity_Texture_0" + j))
                    {
                        rareTexture[j] = rareTextures.FindChild("Rarity_Texture_0" + j);
                    }
                    else
                    {
                        isRareTextureFind = false;
                    }
                }
                if (isRareTextureFind)
                {
                    SetRareText(rareTexture);
                }
            }
            if (child.FindChild("Icon_00"))
            {
                _icon00Sprite[i - 1] = child.FindChild("Icon_00").GetComponent<UISprite>();
            }
            if (child.FindChild("Icon_01"))
            {
                _icon01Sprite[i - 1] = child.FindChild("Icon_01").GetComponent<UISprite>();
            }

        }
        // Icons are set once, after both animations have been scanned, and SetIcon reads both
        // slots of each sprite array.
        SetIcon();
    }

    private void SetRareText(Transform[] texts)
    {
        // Rarity below 3 shares texture 0; rarity 3 maps to texture 1, 4 to 2 and 5 to 3.
        if (_rareNum < 3)
        {
            texts[0].gameObject.SetActive(true);
        }
        else if (_rareNum >= 3)
        {
            texts[_rareNum - 2].gameObject.SetActive(true);
        }

    }

    private void SetStars(GameObject[] stars)
    {
        // Rarity n turns on StarGroup_n, so rarity 3 shows StarGroup_3.
        OBDATEC.UIUtility.ObjectSetActive(stars[_rareNum - 1].gameObject, true, this);
    }

    private void SetIcon()
    {
        // The icon table is keyed by the item id as a string. Each of the four sprites gets the
        // same IconID and loads the atlas for the id cast to int; a missing id only logs.
        if (OBDATEC.Common.BaseData<string, OBDATEC.Common.Icontable>.Data.ContainsKey(_itemID.ToString()))
        {
            for (int i = 0; i < 2; i++)
            {
                _icon00Sprite[i].spriteName = OBDATEC.Common.BaseData<string, OBDATEC.Common.Icontable>.Data[_itemID.ToString()].IconID;
                _icon01Sprite[i].spriteName = OBDATEC.Common.BaseData<string, OBDATEC.Common.Icontable>.Data[_itemID.ToString()].IconID;

                OBDATEC.UIAtlasLoader.LoadAtlas((int)_itemID, _icon00Sprite[i], this);
                OBDATEC.UIAtlasLoader.LoadAtlas((int)_itemID, _icon01Sprite[i], this);
            }
        }
        else
        {
            Debug.Log("[Icon not Found] Item ID :" + _itemID);
        }

    }
        
    private void DisableMusic( int index)
    {
        // Stops the sounds of steps 0 to index - 2 that have an enabled BehaviourAudioPlayer; with
        // index 7 that is steps 0 to 5.
        for (int i = 0; i < index-1  ; ++i)
        {
            BehaviourAudioPlayer bap = _animationArray[i].GetComponent<BehaviourAudioPlayer>();
            if (bap != null && bap.enabled)
            {
				AudioPrefabController.Instance.StopAudio(bap.SoundName);
            }
        }
	}

    private int AnimationSkipIndex()
    {
        // The value is one past the step on screen. Index 0 becomes 1 on either play type, and 2
        // to 6 becomes 7 after those steps' sounds are stopped; 1 and anything from 7 on stay
        // unchanged, so waiting steps are not jumped past.
        int skipIndex = _currentAnimationIndex;
        if (!_isFirst && _currentAnimationIndex < 1)
        {
            skipIndex = 1;
        }
        else if (_currentAnimationIndex < 1)
        {
            skipIndex = 1;
        }
        else if (_currentAnimationIndex > 1 && _currentAnimationIndex < 7)
        {
            skipIndex = 7;
            //キャンセルされる音楽を切る。
            DisableMusic(skipIndex);
        }
        return skipIndex;
    }

	IEnumerator OnLoadedAnimationAsync()
	{
		int i;
		// Each load is awaited before the next one starts, so slots fill in order; the blocking
		// panel goes on for each load and the callback turns it off when a load succeeds.
		for (i = 0; i<_animationCount; ++i)
		{
			string animationName;
			if (_isFirst)
			{
				animationName = _currentAnimationSet.GachaAnimationName[i];
			}
			else
			{
				animationName = _currentAnimationSet.GachaAnimationName[7 + i];
			}

			// The callback reads the slot index from element 0 and the name from element 1.
			List<object> paraObj = new List<object>();
			paraObj.Add(i);
			paraObj.Add(animationName);
			OBDATEC.BlockingPanel.Instance.TurnOn(OBDATEC.BlockingPanel.BlockingType.GachaLoading,50);
			yield return StartCoroutine( OBDATEC.UIPrefabManager.Instance.InstancePrefabAsync(gameObject, OnLoadedAnimationAsyncCallback, paraObj, "ResourcesAB/GachaUI/" + animationName, _stage, true));
		
		}
		
		// Runs after every load has returned, and only then does Update start playback.
		SetUp();
		_isAllAnimationLoaded = true;

	}

	private void OnLoadedAnimationAsyncCallback(GameObject downloadedGameObject, List<object> paraObj)
	{
		// A loaded animation is stored hidden, with its Animator enabled and a
		// GachaSpeedController that matches PlaySpeed.
		if (downloadedGameObject != null)
		{
			int i = (int)paraObj[0];
			_animationArray[i] = downloadedGameObject;
			_animationArray[i].SetActive(false);
			_animationArray[i].GetComponent<Animator>().enabled = true;
			_animationArray[i].AddComponent<OBDATEC.GachaSpeedController>().SetUpSpeedControll(_gachaAnimationScript.PlaySpeed);
			OBDATEC.BlockingPanel.Instance.TurnOff(OBDATEC.BlockingPanel.BlockingType.GachaLoading);
		}
		else
		{
			Debug.LogError("[GachaIntroScript.OnLoadedAnimationAsyncCallback] ResourcesAB/AnimationUI/" + (string)paraObj[1] + " doesn't excit");
			// A missing prefab tears down the whole gacha animation, or this object if no
			// GachaAnimationScript was found.
			if(_gachaAnimationScript)
			{
				_gachaAnimationScript.SelfDestory();
			}
			else
			{
				OBDATEC.UIPrefabManager.Instance.DestroyPrefabObj(gameObject);
			}
		}

	}


}
