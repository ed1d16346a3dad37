/*
 * Drives a level panel and its unlock animations. Init runs on turn-on and fills the labels from a
 * level list held by the mediator, hides pieces at level 10 or above, and sets piece sprites from
 * the group data of the player's class. A piece click opens a confirm box and limits camera input
 * to the InfoUI layer. On confirm, if enough fragments are held, a piece animation plays and the
 * chosen piece is then sent through an RPC. The success event decodes the new list and updates the
 * labels. When the overall level rose, it chains magic ring, level-up and, at some levels, weapon
 * change animations, each loaded asynchronously, ended by a timed Invoke and covered by a blocking
 * panel.
 */
using System.Collections;
using System.Collections.Generic;
using Zenlebex.Framework;
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;
using System;
using Protocol;

public class UIExmemoryLeft : UIObject
{
    private enum ExmemoryMessageType
    {
        AdditionalAbility,
        WeaponChanged
    }

    //状态面板
    public UILabel LeftTitle;
    public UILabel[] StatusLevel;
    public UISprite[] StatusSprite;
    public GameObject[] StatusPiece;

    //确认框
    public GameObject CheckBox;
    public UILabel[] CheckBoxLabel;
    public UILabel CheckBoxTitle;
    public UILabel CheckBoxYes;
    public UILabel CheckBoxNo;

    public UICamera Camera;

    //MagicCircle
    private GameObject _magicCircleContainer;
    /// <summary>
    /// Event mask the camera had at Init; restored whenever the confirm box closes.
    /// </summary>
    private int _originalCameraMask;

    #region 动画

    /// <summary>
    /// Single animation slot: each new load overwrites it, and IfAnimationNotNullThenDestroy
    /// removes it.
    /// </summary>
    private GameObject _animation;

    /// <summary>
    /// Level list shared with the mediator. Index 0 is shown and compared as the overall level, and
    /// each index i from 1 drives StatusLevel[i] and StatusPiece[i - 1].
    /// </summary>
    private List<int> _exmemoryLevelList;
    /// <summary>
    /// Seconds OnStatusChanged waits before calling CheckAllPieceUnlock.
    /// </summary>
    private float _callCheckAllPieceUnlockDelay = 0.1f;
    private Dictionary<ExmemoryAbilityType, string> _spriteDict;
    private Dictionary<ExmemoryAbilityType, string> _abilityNameDict;
    private Protocol.ExmemoryData _updateData;
    private ExmemoryGroupData _groupData;
    private ExmemoryGroupData.ExmemoryData _exmemoryData;
    /// <summary>
    /// Seconds each animation stays up before its finish method runs through Invoke.
    /// </summary>
    private float _magicCircleLength = 3f;
    private float _weaponChangeLength = 5f;
    private float _levelUpLength = 5f;
    private float _pieceAnimationLength = 1.514f;
    /// <summary>
    /// Set in CheckAllPieceUnlock to one less than _exmemoryLevel; the level-up panel shows both.
    /// </summary>
    private int _originalLevel;
    private int _exmemoryLevel;
    /// <summary>
    /// Clicked piece number, counted from 1; ability lists are indexed by this minus one.
    /// </summary>
    private int _clikcPieceType;

    #endregion

    #region Public Method

    public void OnCheckBoxClickYes()
    {
        CheckBox.SetActive(false);
        Camera.eventReceiverMask.value = _originalCameraMask;
        ExmemoryGroupData groupData = BaseData<int, ExmemoryGroupData>.Data[(int)CurrentPlayer.PlayerClass];
        // Costs are read for the current overall level, and the piece number picks its ability, so
        // piece 2 reads entry 1.
        List<ExmemoryGroupData.AbilityData> list = groupData.MemoryList[_exmemoryLevelList[0]].AbilityList;
        int consumeMaterial = list[_clikcPieceType - 1].ConsumeMaterial;
        // The fragments held must cover the cost. With cost 5 and 4 fragments, MemoryFragmentNotEnough is
        // shown.
        if (consumeMaterial <= BasePlayerInfoMediator<MainUIMediator>.Instance.Fragment)
        {
            GameObject container = StatusPiece[_clikcPieceType - 1];
            // The animation is anchored on the clicked piece; after _pieceAnimationLength seconds
            // OnPieceAnimationFinished sends the RPC.
            InvokeAnimation("Exmemory_bt_LvUp", "OnPieceAnimationFinished", _pieceAnimationLength, container);
        }
        else
        {
            MessageManager.Instance.SendMessage(SystemMessageType.MemoryFragmentNotEnough);
        }
    }

    public void OnCheckBoxClickNo()
    {
        CheckBox.SetActive(false);
        Camera.eventReceiverMask.value = _originalCameraMask;
    }

    #endregion

    #region 继承

    protected override void OnTurnOn()
    {
        Init();
        BasePlayerInfoMediator<MainUIMediator>.Instance.OnMemoryPieceClicked += OnPieceClickedEvent;
        BasePlayerInfoMediator<MainUIMediator>.Instance.OnExmemorySuccess += OnStatusChanged;
    }

    protected override void OnTurnOff()
    {
        BasePlayerInfoMediator<MainUIMediator>.Instance.OnMemoryPieceClicked -= OnPieceClickedEvent;
        BasePlayerInfoMediator<MainUIMediator>.Instance.OnExmemorySuccess -= OnStatusChanged;
    }

    #endregion

    #region Private Method

    private void IfAnimationNotNullThenDestroy()
    {
        if (_animation != null)
        {
            UIPrefabManager.Instance.DestroyPrefabObj(_animation);
            _animation = null;
        }
    }

    /// <summary>
    /// Input is blocked before the load, and the block stays up after the piece animation until
    /// CheckAllPieceUnlock turns it off. invokeMethodName is called by name through Invoke, so it
    /// must match a method of this class.
    /// </summary>
    private void InvokeAnimation(string animationName, string invokeMethodName,
        float animationLength, GameObject container)
    {
        BlockingPanel.Instance.TurnOn(BlockingPanel.BlockingType.ALLType, 50);
        StartCoroutine(InvokeAnimationAsync(animationName, invokeMethodName,
            animationLength, container));
    }

    private IEnumerator InvokeAnimationAsync(string animationName, string invokeMethodName, float animationLength, GameObject container)
    {
        // Order matters: InvokeAnimationAsyncCallback reads these back by index as name, method
        // name, length and container.
        List<object> paraObj = new List<object>();
        paraObj.Add(animationName);
        paraObj.Add(invokeMethodName);
        paraObj.Add(animationLength);
        paraObj.Add(container);
        yield return StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(this.gameObject,
            InvokeAnimationAsyncCallback, paraObj,
            "ResourcesAB/AnimationUI/" + animationName, "UI Root"));
    }

    private void InvokeAnimationAsyncCallback(GameObject downloadedGameObject, List<object> paraObj)
    {
        var invokeMethodName = (string) paraObj[1];
        var animationLength = (float) paraObj[2];
        GameObject container = (GameObject) paraObj[3];
        // When the load returns null, nothing is invoked.
        if (downloadedGameObject != null)
        {
            _animation = downloadedGameObject;
            if (container != null && _animation != null)
            {
                _animation.GetComponent<UIAnchor>().container = container;
            }
            Invoke(invokeMethodName, animationLength);
        }
    }

    private void OnPieceAnimationFinished()
    {
        IfAnimationNotNullThenDestroy();
        CurrentPlayer.SendRPCExmemory(_clikcPieceType);
    }

    private IEnumerator ExmemoryMagicRingAsync()
    {
        yield return StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(this.gameObject,
            ExmemoryMagicRingAsyncCallback,
            "ResourcesAB/AnimationUI/Exmemory_MagicRing", "UI Root"));
    }

    private void ExmemoryMagicRingAsyncCallback(GameObject downloadedGameObject, List<object> paraObj)
    {
        if (downloadedGameObject != null)
        {
            _animation = downloadedGameObject;
            // Placed where the spinning child found in Init sits.
            _animation.transform.localPosition = _magicCircleContainer.transform.localPosition;
            Invoke("OnMagicCircleFinished", _magicCircleLength);
            //临时更新
            _exmemoryLevelList.Clear();
            // From here the list is the decoded one, so later reads of index 0 return the new
            // level.
            _exmemoryLevelList = _updateData.MemberList;
        }
    }

    private void OnMagicCircleFinished()
    {
        IfAnimationNotNullThenDestroy();
        // With the list replaced, SetStatusSprite picks up the sprites for the new level.
        SetStatusSprite();
        BlockingPanel.Instance.TurnOff(BlockingPanel.BlockingType.ALLType);
        // The block is dropped and raised again for the level-up animation.
        OnExmemoryLevelUP();
    }

    private void OnExmemoryLevelUP()
    {
        BlockingPanel.Instance.TurnOn(BlockingPanel.BlockingType.ALLType, 50);
        StartCoroutine(ExmemoryLevelUpAsync());
    }

    private IEnumerator ExmemoryLevelUpAsync()
    {
        yield return StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(this.gameObject,
            ExmemoryLevelUpAsyncCallback,
            "ResourcesAB/AnimationUI/ExmemoryLevelUp", "UI Root"));
    }

    private void ExmemoryLevelUpAsyncCallback(GameObject downloadedGameObject, List<object> paraObj)
    {
        if (downloadedGameObject != null)
        {
            _animation = downloadedGameObject;
            // Reads the previous level's entry, so a new level of 4 reads MemoryList[3]; its first
            // two additional abilities fill the panel, so the list needs at least two.
            List<ExmemoryGroupData.AdditionalAbility> additionalList = _groupData.MemoryList[_exmemoryLevelList[0] - 1].AdditionalAbilityList;
            _animation.GetComponentInChildren<UIExmemoryAniInfo>().Init(GetSpriteName((ExmemoryAbilityType)additionalList[0].Type),
                GetSpriteName((ExmemoryAbilityType)additionalList[1].Type), additionalList[0].IncreaseAbility.ToString(),
                additionalList[1].IncreaseAbility.ToString(), _originalLevel.ToString(), _exmemoryLevel.ToString());
            Invoke("OnExmemoryLevelUpAnimationFinished", _levelUpLength);
            // Below level 10 the pieces are shown again; at 10 they stay hidden.
            if (_exmemoryLevelList[0] < 10)
            {
                SetPieceActive();
            }
        }
    }

    private void OnExmemoryLevelUpAnimationFinished()
    {
        IfAnimationNotNullThenDestroy();
        // The weapon change follows only at odd levels from 3 upward: 3, 5, 7 and 9 trigger it,
        // while 2 or 4 just drop the block.
        if (_exmemoryLevel >= 3 && _exmemoryLevel % 2 != 0)
        {
            StartCoroutine(WeaponChangeAsync());
        }
        else
        {
            BlockingPanel.Instance.TurnOff(BlockingPanel.BlockingType.ALLType);
        }
    }

    private IEnumerator WeaponChangeAsync()
    {
        yield return StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(this.gameObject,
            WeaponChangeAsyncCallback,
            "ResourcesAB/AnimationUI/WeaponChange", "UI Root"));
    }

    private void WeaponChangeAsyncCallback(GameObject downloadedGameObject, List<object> paraObj)
    {
        if (downloadedGameObject != null)
        {
            _animation = downloadedGameObject;
            _animation.GetComponentInChildren<UIExmemoryWeaponAniInfo>().Init(CurrentPlayer.PlayerWeapon, 0, false, null);
            Invoke("OnWeaponChangeAnimationFinished", _weaponChangeLength);
        }
    }

    private void OnWeaponChangeAnimationFinished()
    {
        IfAnimationNotNullThenDestroy();
        BlockingPanel.Instance.TurnOff(BlockingPanel.BlockingType.ALLType);
    }

    private void OnPieceClickedEvent(int pieceType)
    {
        _clikcPieceType = pieceType;
        int levelIndex = pieceType - 1;
        // Uses the level data chosen in SetStatusSprite, so piece 1 reads entry 0.
        int consumeMaterial = _exmemoryData.AbilityList[levelIndex].ConsumeMaterial;
        int addtionalAbility = _exmemoryData.AbilityList[levelIndex].IncreaseAbility;
        string ability = _abilityNameDict[(ExmemoryAbilityType)_exmemoryData.AbilityList[levelIndex].Type];
        CheckBoxLabel[0].text = string.Format(Localization.Get("527"), consumeMaterial);
        CheckBoxLabel[1].text = string.Format(Localization.Get("528"), ability, addtionalAbility);
        CheckBox.SetActive(true);
        SetBoxLayer(CheckBox);
        // While the box is open only the InfoUI layer gets input, and SetBoxLayer has just moved
        // the box onto it.
        Camera.eventReceiverMask.value = 1 << LayerMask.NameToLayer("InfoUI");
    }

    private void OnStatusChanged(string levelList)
    {
        // The old list is kept for comparison until CheckAllPieceUnlock or the magic ring callback
        // replaces it.
        _updateData = Protocol.ExmemoryData.Decode(levelList);
        for (int i = 1; i < StatusLevel.Length; i++)
        {
            if (_exmemoryLevelList[i] != _updateData.MemberList[i] || _exmemoryLevelList[0] != _updateData.MemberList[0])
            {
                StatusLevel[i].text = _updateData.MemberList[i].ToString();

                //类型未解锁 || 封印未解锁
                if (int.Parse(StatusLevel[i].text) >= 10 || _exmemoryLevelList[0] != _updateData.MemberList[0])
                {
                    // SetPieceActive shows all pieces again after a level-up below 10.
                    StatusPiece[i - 1].SetActive(false);
                }
            }
        }
        // The overall label and the unlock check run after a short delay.
        Invoke("CheckAllPieceUnlock", _callCheckAllPieceUnlockDelay);
    }

    private void CheckAllPieceUnlock()
    {
        StatusLevel[0].text = _updateData.MemberList[0].ToString();
        BlockingPanel.Instance.TurnOff(BlockingPanel.BlockingType.ALLType);
        // A rise that stays at or below 10 starts the magic ring chain; going from 3 to 4 gives
        // _exmemoryLevel 4 and _originalLevel 3. At 10 or more without a rise, the pieces are
        // hidden and the list is replaced directly.
        if (_exmemoryLevelList[0] != _updateData.MemberList[0] && _updateData.MemberList[0] <= 10)
        {
            _exmemoryLevel = _updateData.MemberList[0];
            _originalLevel = _exmemoryLevel - 1;
            BlockingPanel.Instance.TurnOn(BlockingPanel.BlockingType.ALLType, 50);
            StartCoroutine(ExmemoryMagicRingAsync());
        }
        else if (_updateData.MemberList[0] >= 10)
        {
            SetPieceInactive();
            _exmemoryLevelList.Clear();
            _exmemoryLevelList = _updateData.MemberList;
        }
    }

    private void Init()
    {
        LeftTitle.text = Localization.Get("236");
        CheckBoxTitle.text = Localization.Get("236");
        CheckBoxYes.text = Localization.Get("407");
        CheckBoxNo.text = Localization.Get("408");
        // The camera rendering the parent's layer; its mask is saved so the confirm box can
        // restore it.
        Camera = NGUITools.FindCameraForLayer(this.gameObject.transform.parent.gameObject.layer).GetComponent<UICamera>();
        _originalCameraMask = (int)Camera.eventReceiverMask;
        // The magic ring is later placed at this child with a Spin component.
        _magicCircleContainer = this.gameObject.GetComponentInChildren<Spin>().gameObject;
        SetSpriteDict();
        SetAbilityNameDict();
        InitLevelList();
        DisableMaxLevelPiece();
        _groupData = BaseData<int, ExmemoryGroupData>.Data[(int)CurrentPlayer.PlayerClass];
        SetStatusSprite();
    }

    private void InitLevelList()
    {
        // This is the mediator's own list object, so entries added here are shared with it.
        _exmemoryLevelList = BasePlayerInfoMediator<MainUIMediator>.Instance.PlayerExmemoryLV;
        // An empty list is padded with 10 zeros: one overall level and nine pieces.
        if (_exmemoryLevelList.Count == 0)
        {
            for (int i = 0; i < 10; i++)
            {
                _exmemoryLevelList.Add(0);
            }
        }
    }

    private void DisableMaxLevelPiece()
    {
        for (int i = 0; i < StatusLevel.Length; i++)
        {
            StatusLevel[i].text = _exmemoryLevelList[i].ToString();
            // Piece i-1 is hidden when its own level is 10 or more, or when the overall level is;
            // an overall level of 10 hides every piece.
            if (i != 0 && _exmemoryLevelList[i] >= 10)
            {
                StatusPiece[i - 1].SetActive(false);
            }
            else if (i != 0 && _exmemoryLevelList[0] >= 10)
            {
                StatusPiece[i - 1].SetActive(false);
            }
        }
    }

    private string GetSpriteName(ExmemoryAbilityType type)
    {
        if (_spriteDict.ContainsKey(type))
        {
            return _spriteDict[type];
        }
        else
        {
            // Types without an entry get an empty sprite name.
            return string.Empty;
        }
    }

    private void SetStatusSprite()
    {
        _exmemoryLevel = _exmemoryLevelList[0];
        // At level 10 or more there is no entry to read, so the sprites stay as they were.
        if (_exmemoryLevel < 10)
        {
            _exmemoryData = _groupData.MemoryList[_exmemoryLevel];
            for (int i = 0; i < _exmemoryData.AbilityList.Count; i++)
            {
                StatusSprite[i].spriteName = GetSpriteName((ExmemoryAbilityType)_exmemoryData.AbilityList[i].Type);
            }
        }
    }

    private void SetBoxLayer(GameObject box)
    {
        UIlayerSettingHelper.SettingLayer(box, "InfoUI", true);
    }

    private void SetPieceInactive()
    {
        // Nine pieces are assumed, so StatusPiece must hold at least nine.
        for (int i = 0; i < 9; i++)
        {
            if (StatusPiece[i].activeInHierarchy)
            {
                StatusPiece[i].SetActive(false);
            }
        }
    }

    private void SetPieceActive()
    {
        for (int i = 0; i < 9; i++)
        {
            StatusPiece[i].SetActive(true);
        }
    }

    private void SetSpriteDict()
    {
        if (_spriteDict == null)
        {
            _spriteDict = new Dictionary<ExmemoryAbilityType, string>();
            _spriteDict.Add(ExmemoryAbilityType.HP, "outputUI_HP_bk01");
            _spriteDict.Add(ExmemoryAbilityType.SP, "outputUI_SP_bk01");
            _spriteDict.Add(ExmemoryAbilityType.DATK, "outputUI_ATK_bk01");
            // DATK and LATK share one sprite here and one name in SetAbilityNameDict.
            _spriteDict.Add(ExmemoryAbilityType.LATK, "outputUI_ATK_bk01");
            _spriteDict.Add(ExmemoryAbilityType.LDEF, "outputUI_LDEF_bk01");
            _spriteDict.Add(ExmemoryAbilityType.DDEF, "outputUI_DDEF_bk01");
        }
    }

    private void SetAbilityNameDict()
    {
        if (_abilityNameDict == null)
        {
            _abilityNameDict = new Dictionary<ExmemoryAbilityType, string>();
            _abilityNameDict.Add(ExmemoryAbilityType.HP, "HP");
            _abilityNameDict.Add(ExmemoryAbilityType.SP, "SP");
            _abilityNameDict.Add(ExmemoryAbilityType.DATK, "ATK");
            _abilityNameDict.Add(ExmemoryAbilityType.LATK, "ATK");
            _abilityNameDict.Add(ExmemoryAbilityType.LDEF, "LDEF");
            _abilityNameDict.Add(ExmemoryAbilityType.DDEF, "DDEF");
        }
    }

    #endregion
}
