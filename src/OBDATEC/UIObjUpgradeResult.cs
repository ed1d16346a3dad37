/*
 * Plays the after-upgrade animation for an equip item. The exp bar fills from the exp and level
 * saved on MainUIMediator before the request up to the item's new exp, pausing at each level
 * boundary to play a tween and sound and to show the stats of the level just reached. Init reads
 * the old values and the mediator's SelectItem, then ExpTextInit sets the first level's thresholds
 * and CountFinalLevel sets the target. Update advances the bar each frame, LevelUpSetText moves
 * the thresholds to the next level, and SetUpFinalText jumps to the end state when the bar arrives
 * or the player skips. Stat gains are computed by parsing the label texts.
 */
using UnityEngine;
using System.Collections.Generic;
using OBDATEC;
using OBDATEC.Protocol;
using OBDATEC.Common;

namespace OBDATEC
{
public class UIObjUpgradeResult : MonoBehaviour
{
    /// <summary>
    /// Seconds to fill one level's span when BarFinalType is ByTime.
    /// </summary>
    public float FinalTime = 1.0f;
    /// <summary>
    /// Exp added per second when BarFinalType is ByValue.
    /// </summary>
    public float FinalValue = 10.0f;
    public BarMoveType BarFinalType;
    /// <summary>
    /// Seconds the animation pauses at each level boundary.
    /// </summary>
    public float WaitLevelUpTime = 1.0f;
    public string LevelUpSound = "S_UI_LVUP";

    public UIObjUpgradeRoot UpgradeRoot;
    public UISprite[] ItemIcons;
    public UILabel[] ItemNames;
    public UISprite[] IsEquipeds;
    public UILabel[] CurrentLevels;
    public UILabel[] AfterLevels;
    public UISprite[] StarsFirst;
    public UISprite[] StarsSecond;
    public UISprite[] ExpBars;
    public UILabel[] AfterExps;
    public UILabel[] NextLavelNeedExps;
    public UILabel[] AttrName;
    public UILabel[] AttrNumOriginal;
    public UILabel[] AttrNumChanged;
    public UILabel[] AttrNumAdd;

    public UILabel[] SecondAttrName;
    public UILabel[] SecondAttrNumOriginal;
    public UILabel[] SecondAttrNumChanged;
    public UILabel[] SecondAttrNumAdd;

    public UILabel[] ExpChangeValue;
    public UILabel[] ExpMaxValue;
    public UILabel[] MaxLevelLabel;
    public UILabel[] ResultLevelRatio;

    public UnityEngine.GameObject SkipPanel;
    public UnityEngine.GameObject BlackButton;

    [SerializeField]
    private UIPlayTween _levelTween;

    private bool _isPlayable = true;
    private ItemBase _finalItem;
    private Equip _finalEquip;
    private ItemBase _originalItem;
    private Equip _originalEquip;
    private int _totalGetExp;
    private int _finalLevel;
    private long _finalExp;
    /// <summary>
    /// Exp still missing to the end of the shown level, and that level's full span; together they
    /// give the bar fill.
    /// </summary>
    private int _needToNextLevelExp;
    private int _thisLevelNeedExp;
    /// <summary>
    /// Stops all work in Update once set by OnClickSkip.
    /// </summary>
    private bool _isFinish;
    private long _origanlExp;
    private int _originalLevel;
    /// <summary>
    /// True while the animation is paused at a level boundary.
    /// </summary>
    private bool _isLevelUp;
    private float _waitLevelUpTimer;
    /// <summary>
    /// _oldLevel is the last level the animation has passed and _newLevel the one being shown;
    /// LevelUpSetText sets _newLevel to _oldLevel + 1.
    /// </summary>
    private int _oldLevel;
    private int _newLevel;
    /// <summary>
    /// Animated exp total in the same absolute units as EnhanceExp, and the absolute threshold
    /// where the shown level ends.
    /// </summary>
    private float _currentHaveExp;
    private float _thisLevelTotalNeedExp;

    private int _orignalLevel;
    private int _attrNumOrignalOne;
    private int _attrNumChangedOne;
    private int _attrNumAddOne;
    private int _attrNumOrignalTwo;
    private int _attrNumChangedTwo;
    private int _attrNumAddTwo;
    private byte _quality;
    private List<long> _expRef;


    /// <summary>
    /// The final state comes from the mediator's SelectItem, and the starting point from OrigExp
    /// and OrigLevel, which ConfrimUpgarade stores before sending the request.
    /// </summary>
    public void Init(ItemBase originalItem)
    {
        _finalItem = BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem;
        _finalEquip = _finalItem as Equip;
        int itemID = _finalItem.ItemID;
        _originalItem = originalItem;        
        _originalEquip=_originalItem as Equip;
        _origanlExp = BasePlayerInfoMediator<MainUIMediator>.Instance.OrigExp;
        _originalLevel = BasePlayerInfoMediator<MainUIMediator>.Instance.OrigLevel;
        _totalGetExp = (int)(_finalEquip.EnhanceExp - _origanlExp);

        foreach (UILabel itemName in ItemNames)
        {
            itemName.text = ItemDataUtility.GetItemName(itemID);
        }
        foreach (UISprite itemIcon in ItemIcons)
        {
            itemIcon.spriteName = ItemDataUtility.GetIconSpriteName(itemID);
        }

        foreach (UISprite isEquiped in IsEquipeds)
        {
            isEquiped.gameObject.SetActive(_finalEquip.IsEquiping());
        }
        foreach (UILabel currentLevel in CurrentLevels)
        {
            currentLevel.text = "Lv." + _originalLevel.ToString();
            _orignalLevel = _originalLevel;
        }
        // _newLevel and _oldLevel are only seeded inside this loop, so AfterLevels needs at least
        // one label.
        foreach (UILabel afterLevel in AfterLevels)
        {
            afterLevel.text = "Lv." + _originalLevel.ToString();
            _newLevel = _originalLevel;
            _oldLevel = _originalLevel;
        }
        ItemDataUtility.SetStar(StarsFirst, ItemDataUtility.GetItemQuality(_finalItem.SrcType, itemID));
        ItemDataUtility.SetStar(StarsSecond, ItemDataUtility.GetItemQuality(_finalItem.SrcType, itemID));
        // Old stats are written into both the original and changed columns so the shown gain
        // starts at 0.
        ItemDataUtility.SetCombatAttrData(_originalEquip, AttrName, AttrNumOriginal);
        ItemDataUtility.SetCombatAttrData(_originalEquip, AttrName, AttrNumChanged);
        ItemDataUtility.SetCombatAttrData(_originalEquip, SecondAttrName, SecondAttrNumOriginal);
        ItemDataUtility.SetCombatAttrData(_originalEquip, SecondAttrName, SecondAttrNumChanged);

        // Baselines for the gains: the first two original labels must hold integer text, or
        // int.Parse throws.
        _attrNumOrignalOne = int.Parse(AttrNumOriginal[0].text.ToString());
        _attrNumOrignalTwo = int.Parse(AttrNumOriginal[1].text.ToString());
        _attrNumAddOne = 0;
        _attrNumAddTwo = 0;

        foreach (UILabel attrAdd in AttrNumAdd)
        {
            attrAdd.text = _attrNumAddOne.ToString();
        }
        foreach (UILabel secondAttrAdd in SecondAttrNumAdd)
        {
            secondAttrAdd.text = _attrNumAddTwo.ToString();
        }
		LabelArraySetUp (ResultLevelRatio, "Lv." + _oldLevel.ToString ()+" / "+BaseData<int, ReforgeData>.Data[_finalEquip.ReforgeNum + 1].LevelLimit.ToString ());

        ExpTextInit();
        _waitLevelUpTimer = WaitLevelUpTime;
        _isFinish = false;
        _isLevelUp = false;
        if (SkipPanel != null)
        {
            SkipPanel.SetActive(true);
        }
        gameObject.SetActive(true);

        foreach (UISprite tempIcon in ItemIcons)
        {
            UIAtlasLoader.LoadAtlas(itemID, tempIcon, this);
        }

        // Hides the tween when it ends and rearms it to replay from the start at the next
        // boundary.
        _levelTween.onFinished.Add(new EventDelegate(()=>{
            _levelTween.gameObject.SetActive(false);
            _levelTween.resetOnPlay = true;
        }));
        _levelTween.gameObject.SetActive(false);

        if(BlackButton != null)
        {
            UIEventListener.Get(BlackButton).onClick = delegate(GameObject blackButton) {
                OnClickCloseButtom();
            };   
        }

    }
    public void OnClickCloseButtom()
    {
        UpgradeRoot.ReturnToBase();
    }

    /// <summary>
    /// Hiding the skip panel and setting _isFinish stops Update before jumping to the final values.
    /// </summary>
    public void OnClickSkip()
    {
        if (SkipPanel != null)
        {
            SkipPanel.SetActive(false);
        }
        _isFinish = true;
        SetUpFinalText();

    }

    /// <summary>
    /// Runs each frame until finished. It either fills the bar toward the current level's end, or,
    /// once paused at a boundary, shows the next level and waits WaitLevelUpTime before resuming.
    /// </summary>
    void Update()
    {
        if (!_isFinish)
        { 
            if (!_isLevelUp)
            {
                float deltaValue = 0.0f;
                switch (BarFinalType)
                {
                    case BarMoveType.ByTime:
                        // ByTime scales the speed by the level span so each level takes FinalTime
                        // seconds: with a 150 span, FinalTime 1 and 60 fps, that is about 2.5 exp
                        // per frame. Any other BarMoveType leaves the delta at 0.
                        deltaValue = (1.0f / FinalTime) * Time.deltaTime * _thisLevelNeedExp;
                        break;
                    case BarMoveType.ByValue:
                        deltaValue = FinalValue * Time.deltaTime;
                        break;
                }
                _currentHaveExp += deltaValue;
                _needToNextLevelExp = (int)(_thisLevelTotalNeedExp - _currentHaveExp);
                // Reaching the level end pauses filling for a level-up; reaching the final exp
                // ends the animation. Both can happen in the same frame.
                if (_currentHaveExp >= _thisLevelTotalNeedExp)
                {
                    _currentHaveExp = _thisLevelTotalNeedExp;
                    _isLevelUp = true;
                }
                if (_currentHaveExp >= _finalExp)
                {
                    _currentHaveExp = _finalExp;
                    OnClickSkip();
                }
                UpdateSetText();

            }
            else if(_oldLevel < _finalLevel)
            {
                // The tween and sound start at most once per second, gated by _isPlayable, which
                // the coroutine resets.
                if (_isPlayable)
                {
                    _levelTween.gameObject.SetActive(true);
                    _levelTween.Play (true);
                    _isPlayable = false;
                    AudioPrefabController.Instance.PlayAudio(LevelUpSound, AudioPrefabController.AudioType.Sound, false);

                    StartCoroutine(FpsChecker.WaitTimeThenExecute(this, 1.0f, delegate() {
                        _isPlayable = true;
                    }));
                }
                // Runs every frame of the pause; it depends only on _oldLevel, which changes when
                // the wait ends, so repeated calls give the same result.
                LevelUpSetText();
                if (_waitLevelUpTimer > 0)
                {
                    _waitLevelUpTimer -= Time.deltaTime;                    
                }
                else
                {
                    // On the next frame filling resumes, now against the thresholds LevelUpSetText
                    // set for the new level.
                    _isLevelUp = false;
                    _waitLevelUpTimer = WaitLevelUpTime;
                    _oldLevel += 1;
                }                
            }
            else
            {
                // A boundary reached at the final level means nothing is left to animate.
                OnClickSkip();
            }
            if (_currentHaveExp >= _finalExp)
            {
                SetUpFinalText();
            }
        }
    }

    /// <summary>
    /// Clamps the animated exp to the level end, then shows the absolute exp, the exp inside the
    /// level relative to its start threshold, the span, and the remaining exp floored at 0.
    /// </summary>
    private void UpdateSetText()
    {
        long tempNeedNextExpLv = (long)(_thisLevelTotalNeedExp - _currentHaveExp);
        if (_currentHaveExp > _thisLevelTotalNeedExp)
        {
            _currentHaveExp = _thisLevelTotalNeedExp;
        }
        long orignalNeedToNextLevelExp = _newLevel > 0 ? _expRef[_newLevel - 1] : 0;
        LabelArraySetUp(AfterExps, ((int)_currentHaveExp).ToString());
        LabelArraySetUp(ExpChangeValue, ((int)_currentHaveExp - orignalNeedToNextLevelExp).ToString());
        LabelArraySetUp(ExpMaxValue, " / " + (((int)_thisLevelTotalNeedExp) - orignalNeedToNextLevelExp).ToString());
        if (tempNeedNextExpLv < 0)
        {
            tempNeedNextExpLv = 0;
        }
        LabelArraySetUp(NextLavelNeedExps, ((int)tempNeedNextExpLv).ToString());       
        foreach (UISprite expBar in ExpBars)
        {
            expBar.fillAmount = 1 - ((float)_needToNextLevelExp / (float)_thisLevelNeedExp);
        }
    }

    /// <summary>
    /// Moves the display to _oldLevel + 1, whose end threshold _expRef[_newLevel] must exist in the
    /// table. Stats for that level go into the changed columns and the gains are recomputed.
    /// </summary>
    private void LevelUpSetText()
    {
        _newLevel = _oldLevel + 1;
        LabelArraySetUp(AfterLevels, "Lv." + _newLevel.ToString());
		LabelArraySetUp (ResultLevelRatio, "Lv." + _newLevel.ToString ()+" / "+BaseData<int, ReforgeData>.Data[_finalEquip.ReforgeNum + 1].LevelLimit.ToString ());
        _thisLevelTotalNeedExp = _expRef[_newLevel];
        long orignalNeedToNextLevelExp = _newLevel > 0 ? _expRef[_newLevel - 1] : 0;
        _needToNextLevelExp = (int)(_thisLevelTotalNeedExp - _currentHaveExp);
        _thisLevelNeedExp = (int)(_thisLevelTotalNeedExp - orignalNeedToNextLevelExp);
        ItemDataUtility.SetCombatAttrDataByLevel(_finalEquip, _newLevel, AttrNumChanged);
        ItemDataUtility.SetCombatAttrDataByLevel(_finalEquip, _newLevel, SecondAttrNumChanged);        
        SetUpDifferentValue();

    }

    /// <summary>
    /// Loads the exp table for the item's quality and sets the first level's span, starting
    /// _currentHaveExp at the old exp. Example: table [100, 250, 450], old level 1 and old exp 180
    /// give an end of 250, 70 missing and a fill of about 0.53.
    /// </summary>
    private void ExpTextInit()
    {
        _quality = (byte)BaseData<int, EquipData>.Data[_finalEquip.ItemID].Quality;
        _expRef = EquipExpData.DataDictExp[_quality];
        _thisLevelTotalNeedExp = _expRef[_originalLevel];
        long orignalNeedToNextLevelExp = _originalLevel > 0 ? _expRef[_originalLevel - 1] : 0;
        _currentHaveExp = (int)_origanlExp;
        _needToNextLevelExp = (int)(_thisLevelTotalNeedExp - _currentHaveExp);
        _thisLevelNeedExp = (int)(_thisLevelTotalNeedExp - orignalNeedToNextLevelExp);
        LabelArraySetUp(AfterExps, _currentHaveExp.ToString());
        LabelArraySetUp(NextLavelNeedExps, _needToNextLevelExp.ToString());        
        foreach (UISprite expBar in ExpBars)
        {
            expBar.fillAmount = 1 - ((float)_needToNextLevelExp / _thisLevelNeedExp);
        }
        CountFinalLevel();
        SetUpDifferentValue();

    }

    /// <summary>
    /// Jumps to the end state. When the final level is past the table's last entry, the end
    /// threshold falls back to _expRef[_finalLevel - 1].
    /// </summary>
    private void SetUpFinalText()
    {
        LabelArraySetUp(AfterLevels, "Lv." + _finalLevel.ToString());
		LabelArraySetUp (ResultLevelRatio, "Lv." + _finalLevel.ToString ()+" / "+BaseData<int, ReforgeData>.Data[_finalEquip.ReforgeNum + 1].LevelLimit.ToString ());
        LabelArraySetUp(AfterExps, _finalExp.ToString());
        if (_finalLevel >= _expRef.Count)
        {
            _thisLevelTotalNeedExp = _expRef[_finalLevel - 1];
        }
        else
        {
            _thisLevelTotalNeedExp = _expRef[_finalLevel];
        }
        long orignalNeedToNextLevelExp = _finalLevel > 0 ? _expRef[_finalLevel - 1] : 0;
        _currentHaveExp =((int)_finalExp);
        _needToNextLevelExp = (int)(_thisLevelTotalNeedExp - _currentHaveExp);
        _thisLevelNeedExp = (int)(_thisLevelTotalNeedExp - orignalNeedToNextLevelExp);
        foreach (UISprite expBar in ExpBars)
        {
            expBar.fillAmount = (_currentHaveExp-orignalNeedToNextLevelExp)/ _thisLevelNeedExp;
        }
        // If the level reached cannot advance, the bar is shown full; the check uses _newLevel.
        if (!BasePlayerInfoMediator<MainUIMediator>.Instance.CanEquipLevelUp(_newLevel-1))
        {
            foreach (UISprite expBar in ExpBars)
            {
                expBar.fillAmount = 1;
            }
        }
        LabelArraySetUp(NextLavelNeedExps, _needToNextLevelExp.ToString());
        LabelArraySetUp(ExpChangeValue, ((int)_currentHaveExp - orignalNeedToNextLevelExp).ToString());
        LabelArraySetUp(ExpMaxValue, " / " + _thisLevelNeedExp.ToString());
        // Stats here come from the final equip's own data rather than from a per-level lookup.
        ItemDataUtility.SetCombatAttrData(_finalEquip, AttrName, AttrNumChanged);
        ItemDataUtility.SetCombatAttrData(_finalEquip, SecondAttrName, SecondAttrNumChanged);        
        SetUpDifferentValue();

    }

    /// <summary>
    /// Gains are the parsed first two changed labels minus the baselines from Init; for example,
    /// 135 - 120 shows 15. Non-integer label text throws.
    /// </summary>
    private void SetUpDifferentValue()
    {
        _attrNumChangedOne = int.Parse(AttrNumChanged[0].text.ToString());
        _attrNumChangedTwo = int.Parse(AttrNumChanged[1].text.ToString());
        _attrNumAddOne = _attrNumChangedOne - _attrNumOrignalOne;
        _attrNumAddTwo = _attrNumChangedTwo - _attrNumOrignalTwo;
        LabelArraySetUp(AttrNumAdd, _attrNumAddOne.ToString());
        LabelArraySetUp(SecondAttrNumAdd, _attrNumAddTwo.ToString());        
    }

    /// <summary>
    /// Target level from the final exp, stepped back while the mediator rejects levelling from
    /// _finalLevel - 1. This is the same cap rule the confirm panel's preview uses.
    /// </summary>
    private void CountFinalLevel()
    {
        _finalExp = _finalEquip.EnhanceExp;
        _finalLevel = BasePlayerInfoMediator<MainUIMediator>.Instance.ExpToEnLv(_finalExp);
		while (!BasePlayerInfoMediator<MainUIMediator>.Instance.CanEquipLevelUp (_finalLevel - 1)) {
			_finalLevel --;
		}
    }
    /// <summary>
    /// Writes one text to every label; a null array throws.
    /// </summary>
    private void LabelArraySetUp(UILabel[] labels,string text)
    {
        for (int i = 0; i < labels.Length; i++)
        {
            labels[i].text = text;
        }
    }
}
}
