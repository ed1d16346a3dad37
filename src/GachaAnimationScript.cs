/*
 * Plays one gacha reveal animation per drawn item, then shows a result screen. Init, or CmdInit
 * for a fixed-quality test run, fills parallel per-item arrays of item id, quality and
 * weighted-random animation set, and loads one light ball per item when more than one item was
 * drawn. Update runs a state machine that starts each item on GachaIntroScript, polls until its
 * animation is over, and after the last item shows GachaResultControl or, in test runs, tears
 * itself down. A draggable ring, enabled through SetRollable, skips the intro when turned
 * clockwise past a threshold and springs back on release.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenlebex.Framework;
using OBDATEC;
using WB.ResourceManager;
using OBDATEC.Common;

public class GachaAnimationScript : MonoBehaviour
{
    /// <summary>
    /// Full-screen tap target; it is active exactly when the ring is not, and a null value makes
    /// Init tear the draw down.
    /// </summary>
    public GameObject InvisableBtn;
    /// <summary>
    /// Skip control, shown after a ring turn when more than one item was drawn and hidden before
    /// the result appears.
    /// </summary>
    public GameObject SkipObj;
    /// <summary>
    /// Degrees the ring must be turned clockwise before the turn counts: with 20, the trigger line
    /// is eulerAngles.z of 340.
    /// </summary>
    public float RotationAngle = 20.0f;
    public float MaxAngle = 90.0f;
    /// <summary>
    /// Spring-back rate on release; each frame's return step is the angle from the rest rotation
    /// times Time.deltaTime times this value.
    /// </summary>
    public float SpringValue = 10.0f;
    public GameObject ControlRing;
    public float PlaySpeed = 1;
    [HideInInspector]
    public bool IsFirst;
    [HideInInspector]
    public bool IsRolled;
    [HideInInspector]
    public bool IsWaitEnd;
    [HideInInspector]
    public bool IsRollable;
    [HideInInspector]
    public bool IsPlayLightBall;
    [HideInInspector]
    public GameObject Stage;
    /// <summary>
    /// One light ball per item, placed evenly around a circle; slots are filled by index from the
    /// async loader callback.
    /// </summary>
    public GameObject[] Lightball;

    /// <summary>
    /// _itemList, _rareList and _gachaAnimationSetList are parallel arrays indexed by item position
    /// and sized to _toatlBuyCount.
    /// </summary>
    private long[] _itemList;
    private int _toatlBuyCount;
    private Action _act;
    private int _machineNum;
    private int _groupNum;
    private int[] _rareList;
    /// <summary>
    /// Number of items already started, which is also the index of the next item Update will play.
    /// </summary>
    private int _currentItmeNum;
    /// <summary>
    /// True once the previous item's animation has reported over, and before any item has started.
    /// </summary>
    private bool _isLastPlayOver;
    /// <summary>
    /// Set by SelfDestory; stops animation-set picking and light-ball setup from then on.
    /// </summary>
    private bool _isDestroyed;
    private bool _isShowingResult;
    private GachaResultControl _gachaResultControl;
    private GachaIntroScript _gachaIntroScript;
    private GachaAnimationSet[] _gachaAnimationSetList;
    private float _screenScale = 320;
    private float _lightBallPlayTime;
    /// <summary>
    /// Counts down from _toatlBuyCount as items advance; _toatlBuyCount minus this is the index of
    /// the ball in play, and -1 marks all balls destroyed.
    /// </summary>
    private int _lightBallNum;
    /// <summary>
    /// Angular spacing between balls in radians, 2π divided by the item count: four items give π/2.
    /// </summary>
    private float _disAngle;
    private bool _isAllBallDestroyed;
    private bool _isTest;
    private Quaternion _originRingRotation;
    private float _rotationToTransformMap;
    private Vector2 _ringCenter;
    /// <summary>
    /// Vector2.zero means no drag sample exists yet, so the first frame of a press does not rotate
    /// the ring.
    /// </summary>
    private Vector2 _prevMousePos;

    public const string GachaAnimationPath = "ResourcesAB/GachaUI/GachaAnimation";
    private const string PathPrefix = "ResourcesAB/GachaUI/";
    private const string LightBallPath = "ResourcesAB/AnimationUI/Lightball_01";
    /// <summary>
    /// Animation-set weights are compared against a random integer in 0..9999.
    /// </summary>
    private const int _randomRangeBase = 10000;
    /// <summary>
    /// Radius, in local units, at which light balls start before sliding toward the center.
    /// </summary>
    private const int _len = 150;
    private const float _lightBallTotalPlayTime = 0.5f;

    /// <summary>
    /// Sets up a real draw. The item count comes from itemList's length, not buyCount. Order
    /// matters: SetRareList needs _itemList, and SetPlayList needs _rareList plus the _groupNum
    /// found by SetGroupNum.
    /// </summary>
    public void Init(int buyCount, long[] itemList, int machineNum, Action act)
    {
        _itemList = itemList;
        _toatlBuyCount = _itemList.Length;
        _act = act;
        _machineNum = machineNum;
        _currentItmeNum = 0;
        _isLastPlayOver = true;
        IsRolled = false;
        IsFirst = true;
        _isShowingResult = false;
        IsWaitEnd = false;
        _gachaResultControl = GetComponent<GachaResultControl>();
        _gachaResultControl.Init(_itemList);
        _gachaIntroScript = GetComponent<GachaIntroScript>();
        if (!_gachaIntroScript)
        {
            _gachaIntroScript = gameObject.AddComponent<GachaIntroScript>();
        }
        if (InvisableBtn == null)
        {
            SelfDestory();
        }
        SetUpRing();
        SetRollable(false);
        SetGroupNum();
        SetRareList();
        SetPlayList();

        // A single item plays without light balls; a draw already torn down during setup skips
        // them too.
        if (_toatlBuyCount != 1 && !_isDestroyed)
        {
            _lightBallPlayTime = _lightBallTotalPlayTime;
            _disAngle = 2 * Mathf.PI / _toatlBuyCount;
            Lightball = new GameObject[_toatlBuyCount];
            _lightBallNum = _toatlBuyCount;
            StartCoroutine(_onLightballLoadingAsync());
            _isAllBallDestroyed = false;
        }
        // ScrollTest measures drag angles around this screen center.
        _ringCenter = new Vector2(Screen.width / 2, Screen.height / 2);
        _prevMousePos = Vector2.zero;
        _screenScale = Screen.height / 2;
    }

    /// <summary>
    /// Test entry: every item uses rareNum and the same weight roll prob, so all items play one
    /// animation set. speed is scaled by 10000, so 15000 gives PlaySpeed 1.5. No GachaResultControl
    /// is fetched, so Update ends the run through SelfDestory instead of a result screen.
    /// </summary>
    public void CmdInit(int groupNum, int rareNum, int prob, int buyCount, int speed)
    {
        _toatlBuyCount = buyCount;
        _itemList = new long[_toatlBuyCount];
        _rareList = new int[_toatlBuyCount];
        PlaySpeed = speed / 10000.0f;
        _gachaAnimationSetList = new GachaAnimationSet[_toatlBuyCount];
        _currentItmeNum = 0;
        _isLastPlayOver = true;
        IsRolled = false;
        IsFirst = true;
        _isShowingResult = false;
        IsWaitEnd = false;
        // On teardown a test run only destroys its own prefab.
        _act = () => { Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(gameObject); };
        _groupNum = groupNum;
        _rareList[0]= rareNum;
        _isTest = true;

        _gachaIntroScript = GetComponent<GachaIntroScript>();
        if (!_gachaIntroScript)
        {
            _gachaIntroScript = gameObject.AddComponent<GachaIntroScript>();
        }
        if (InvisableBtn == null)
        {
            SelfDestory();
        }
        SetUpRing();
        SetRollable(false);

        if (_toatlBuyCount != 1 && !_isDestroyed)
        {
            _lightBallPlayTime = _lightBallTotalPlayTime;
            _disAngle = 2 * Mathf.PI / _toatlBuyCount;
            Lightball = new GameObject[_toatlBuyCount];
            _lightBallNum = _toatlBuyCount;
            StartCoroutine(_onLightballLoadingAsync());
            _isAllBallDestroyed = false;   
        }

        for (int i = 0; i < _toatlBuyCount; i++)
        {
            _rareList[i] = rareNum;
            RandomPlayOrder(_rareList[0], prob, ref _gachaAnimationSetList[i]);
        }

        _ringCenter = new Vector2(Screen.width / 2, Screen.height / 2);
        _prevMousePos = Vector2.zero;
        _screenScale = Screen.height / 2;
    }

    /// <summary>
    /// Marks the draw destroyed, runs the completion callback, then destroys this prefab; test runs
    /// close the main UI first. Callers keep running after it returns, which is why later steps
    /// check _isDestroyed.
    /// </summary>
    public void SelfDestory()
    {
        _isDestroyed = true;
        if (_isTest)
        {
            UIMgrMainUI.Instance.Close();
        }
        if (_act != null)
        {
            _act();
        }
        if (gameObject != null)
        {
            Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(gameObject);
        }
    }

    /// <summary>
    /// The ring and the tap button are never active together.
    /// </summary>
    public void SetRollable(bool boolen)
    {
        IsRollable = boolen;
        if (boolen)
        {
            ControlRing.SetActive(true);
            InvisableBtn.SetActive(false);
        }
        else
        {
            ControlRing.SetActive(false);
            InvisableBtn.SetActive(true);
        }
    }

    /// <summary>
    /// Jumps the counter to the end so the next Update takes the finished branch; clearing
    /// IsWaitEnd and setting _isLastPlayOver lets that branch show the result without waiting.
    /// </summary>
    public void OnClickSkip()
    {
        if (_currentItmeNum <= _toatlBuyCount)
        {
            DeleteLastPlay();
            _currentItmeNum = _toatlBuyCount;
            IsWaitEnd = false;
            _isLastPlayOver = true;
        }
        DestroyAllBall();
    }

    /// <summary>
    /// A tap releases the wait once the current animation is over; while the ring is not draggable
    /// the tap also skips the intro.
    /// </summary>
    public void OnTapScreen()
    {
        if (_isLastPlayOver && IsWaitEnd)
        {
            IsWaitEnd = false;
        }
        if (!IsRollable && _gachaIntroScript != null)
        {
            _gachaIntroScript.OnSkip();
        }
    }

    /// <summary>
    /// Stage is the parent under which light balls are instantiated.
    /// </summary>
    private void Awake()
    {
        Stage = new GameObject("Stage");
        Stage.transform.SetParent(gameObject.transform);
    }

    /// <summary>
    /// State machine with three branches: start the next item, finish the draw, or poll the running
    /// animation. Ring input and the optional light ball run every frame after it.
    /// </summary>
    private void Update()
    {
        if (_isLastPlayOver && _currentItmeNum < _toatlBuyCount)
        {
            // Starting an item clears the previous item's objects first; the first item has
            // nothing to clear.
            if (!IsWaitEnd)
            {
                _isLastPlayOver = false;
                if (_currentItmeNum != 0)
                {
                    DeleteLastPlay();
                }
                _gachaIntroScript.Init(_itemList[_currentItmeNum], _rareList[_currentItmeNum],
                                       _gachaAnimationSetList[_currentItmeNum]);
                if (_currentItmeNum != 0)
                {
                    // The counter drops from the second item on, so ball k belongs to item k: with
                    // 5 items, starting item 1 takes _lightBallNum from 5 to 4 and play moves to
                    // ball 1, after DeleteLastPlay removed ball 0.
                    _lightBallNum--;
                }
                _currentItmeNum++;
                IsWaitEnd = true;
                IsFirst = false;
                IsPlayLightBall = false;
                // Each item restarts its ball's inward travel from full radius.
                _lightBallPlayTime = _lightBallTotalPlayTime;
            }
        }
        else if (_isLastPlayOver && _currentItmeNum >= _toatlBuyCount)
        {
            // After the last item starts, its ball keeps playing until DestroyAllBall sets the
            // counter to -1.
            if (_lightBallNum >= 0 && _toatlBuyCount != 1)
            {
                LightBallPlay();   
            }
            if (!IsWaitEnd)
            {
                // _isShowingResult makes this run once; test runs have no result control and fall
                // through to the teardown below.
                if (_gachaResultControl && !_isShowingResult)
                {
                    if (SkipObj)
                        SkipObj.SetActive(false);
                    else
                    {
                        Debug.LogWarning("SkipObj is null");
                        SelfDestory();
                    }
                    if (InvisableBtn)
                        InvisableBtn.SetActive(false);
                    else
                    {
                        Debug.LogWarning("InvisableBtn is null");
                        SelfDestory();
                    }
                    // The last item's objects are removed before the result screen appears.
                    DeleteLastPlay();
                    _gachaResultControl.ShowResult();
                    _isShowingResult = true;
                    DestroyAllBall();
                }
                if (_isTest)
                {
                    if (SkipObj)
                        SkipObj.SetActive(false);
                    else
                    {
                        Debug.LogWarning("SkipObj is null");
                        SelfDestory();
                    }
                    if (InvisableBtn)
                        InvisableBtn.SetActive(false);
                    else
                    {
                        Debug.LogWarning("InvisableBtn is null");
                        SelfDestory();
                    }
                    _isShowingResult = true;
                    SelfDestory();
                }
            }
        }
        else if (!_isLastPlayOver)
        {
            CheckLastPlay();
        }
            
        ScrollTest();
        if (IsPlayLightBall && _toatlBuyCount > 1)
        {
            LightBallPlay();   
        }
    }
    
    /// <summary>
    /// Textures on child UITexture widgets are detached before unloading so no widget still points
    /// at them; only textures whose names start with GachaUI are unloaded. Resource-store entries
    /// are then cleared, unused assets swept and a collection forced.
    /// </summary>
    private void OnDestroy()
    {
        UITexture[] uiTexture = gameObject.GetComponentsInChildren<UITexture>(true);
        for (int i = 0; i < uiTexture.Length; i++)
        {
            Texture2D mTexture = uiTexture[i].mainTexture as Texture2D;
            uiTexture[i].mainTexture = null;
            if (mTexture != null && mTexture.name.StartsWith("GachaUI"))
            {
                Resources.UnloadAsset(mTexture);
            }
        }
        ReleaseFromResourceStore();
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    /// <summary>
    /// Maps the machine number to its play group through MallTable; an unknown machine tears the
    /// draw down.
    /// </summary>
    private void SetGroupNum()
    {
        if (BaseData<int, MallTable>.Data.ContainsKey(_machineNum))
        {
            _groupNum = BaseData<int, MallTable>.Data[_machineNum].GroupNum;
        }
        else
        {
            Debug.LogError("Invalid MachineNum " + _machineNum);
            SelfDestory();
        }
    }

    /// <summary>
    /// Each item's quality comes from the first table holding its id, searched as equipment, usable
    /// item, unusable item, then avatar group; ids found in none get quality 1. Ids are narrowed
    /// from long to int for the lookups.
    /// </summary>
    private void SetRareList()
    {
        _rareList = new int[_toatlBuyCount];
        for (int i = 0; i < _toatlBuyCount; i++)
        {
            if (BaseData<int, EquipData>.Data.ContainsKey((int) _itemList[i]))
            {
                _rareList[i] = BaseData<int, EquipData>.Data[(int) _itemList[i]].Quality;
            }
            else if (BaseData<int, UsableItemData>.Data.ContainsKey((int) _itemList[i]))
            {
                _rareList[i] = BaseData<int, UsableItemData>.Data[(int) _itemList[i]].Quality;
            }
            else if (BaseData<int, UnUsableItemData>.Data.ContainsKey((int) _itemList[i]))
            {
                _rareList[i] = BaseData<int, UnUsableItemData>.Data[(int) _itemList[i]].Quality;
            }
            else if (BaseData<int, AvatarGroupData>.Data.ContainsKey((int) _itemList[i]))
            {
                _rareList[i] = BaseData<int, AvatarGroupData>.Data[(int) _itemList[i]].Quality;
            }
            else
            {
                _rareList[i] = 1;
            }
        }
    }

    /// <summary>
    /// Rolls one weight value per item; Random.Range with int bounds excludes 10000, so rolls fall
    /// in 0..9999.
    /// </summary>
    private void SetPlayList()
    {
        _gachaAnimationSetList = new GachaAnimationSet[_toatlBuyCount];
        for (int i = 0; i < _toatlBuyCount; i++)
        {
            int randomRange = UnityEngine.Random.Range(0, _randomRangeBase);
            RandomPlayOrder(_rareList[i], randomRange, ref _gachaAnimationSetList[i]);
        }
    }

    /// <summary>
    /// Weighted pick from the group's list for this quality: prob is reduced by each set's
    /// HappenProbability until it falls below one. With weights 5000, 3000, 2000 and prob 6500, the
    /// first set leaves 1500, which is below 3000, so the second set is chosen. A prob at or above
    /// the total lands on the last set; an empty list leaves animationList unchanged. A missing
    /// group or quality tears the draw down.
    /// </summary>
    private void RandomPlayOrder(int rare, int prob, ref GachaAnimationSet animationList)
    {
        if (!_isDestroyed)
        {
            if (BaseData<int, GachaPlayData>.Data.ContainsKey(_groupNum))
            {
                if (BaseData<int, GachaPlayData>.Data[_groupNum].PlayListDictionary.ContainsKey(rare))
                {
                    List<GachaAnimationSet> list = BaseData<int, GachaPlayData>.Data[_groupNum]
                                                                               .PlayListDictionary[rare];
                    foreach (GachaAnimationSet set in list)
                    {
                        if (prob - set.HappenProbability < 0)
                        {
                            animationList = set;
                            break;
                        }
                        else
                        {
                            prob -= set.HappenProbability;
                            animationList = set;
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("rare_" + rare + " doesn't excit");
                    SelfDestory();
                }
            }
            else
            {
                Debug.LogWarning("Group_" + _groupNum + " doesn't excit");
                SelfDestory();
            }
        }
    }

    /// <summary>
    /// Clears the intro's objects and, with several items, the ball at _toatlBuyCount minus
    /// _lightBallNum. Update calls this before decrementing the counter, so it removes the previous
    /// item's ball; after DestroyAllBall the index lies past the array and nothing is destroyed.
    /// </summary>
    private void DeleteLastPlay()
    {
        if (_gachaIntroScript)
        {
            _gachaIntroScript.DestroyObj();
        }
        if (_toatlBuyCount > 1)
        {
            int index = _toatlBuyCount - _lightBallNum;
            if (Lightball.Length > index)
            {
                Destroy(Lightball[index]);
            }
        }
    }

    /// <summary>
    /// Moves the current ball inward along its spoke: radius is remaining time over 0.5 seconds
    /// times 150, so halfway through it sits at 75. The spoke angle runs clockwise from up, with
    /// cos on the up axis and sin on the right. Its TweenAlpha starts once with the same duration.
    /// Nothing happens once the index reaches the item count.
    /// </summary>
    private void LightBallPlay()
    {
        float realLocation = _lightBallPlayTime / _lightBallTotalPlayTime * _len;
        int currentNum = _toatlBuyCount - _lightBallNum;
        if (currentNum < _toatlBuyCount)
        {
            Lightball[currentNum].transform.localPosition = realLocation
                                                            * (Vector3.up * Mathf.Cos(currentNum * _disAngle) +
                                                               Vector3.right * Mathf.Sin(currentNum * _disAngle));
            TweenAlpha tmp = Lightball[currentNum].GetComponent<TweenAlpha>();
            if (!tmp.enabled)
            {
                tmp.enabled = true;
                tmp.duration = _lightBallTotalPlayTime;
            }
            if (_lightBallPlayTime > 0)
            {
                _lightBallPlayTime -= Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Destroys every ball once; the flag stops later calls, and the -1 counter puts the ball index
    /// out of range for LightBallPlay and DeleteLastPlay.
    /// </summary>
    private void DestroyAllBall()
    {
        if (_toatlBuyCount != 1)
        {
            for (int i = 0; i < _toatlBuyCount && !_isAllBallDestroyed; i++)
            {
                if (Lightball.Length > i && Lightball[i] != null)
                    Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(Lightball[i]);
            }
            _lightBallNum = -1;
            _isAllBallDestroyed = true;
        }
    }

    /// <summary>
    /// Drives the ring while it is draggable: a held button turns it with the pointer, and a
    /// release springs it back.
    /// </summary>
    private void ScrollTest()
    {
        if (IsRollable)
        {
            float preZ = ControlRing.transform.eulerAngles.z;
            if (Input.GetMouseButton(0))
            {
                Vector2 mousePos = Input.mousePosition;
                if (_prevMousePos != Vector2.zero)
                {
                    // Both samples are taken relative to screen center; the unsigned angle between
                    // them is applied around z, with the cross product's z sign giving the
                    // direction, so counterclockwise drags turn the ring positively.
                    Vector2 realPreMousePos = _prevMousePos - _ringCenter;
                    Vector2 realMousePos = mousePos - _ringCenter;
                    float moveAngle = Vector2.Angle(realPreMousePos, realMousePos);
                    ControlRing.transform.localRotation *= Quaternion.AngleAxis(moveAngle,
                                                                                new Vector3(0, 0,
                                                                                            Vector3.Cross(
                                                                                                realPreMousePos,
                                                                                                realMousePos).z));
                    // A step that moves eulerAngles.z from below 180 to 180 or above, but stops
                    // short of 360 minus RotationAngle, is undone. With RotationAngle 20, a step
                    // from 170 to 190 or from 5 to 330 is reversed, while a step from 5 to 350
                    // stays.
                    if (ControlRing.transform.eulerAngles.z >= 180 && preZ < 180)
                    {
                        if (ControlRing.transform.eulerAngles.z < 360 - RotationAngle)
                        {
                            ControlRing.transform.localRotation *= Quaternion.AngleAxis(moveAngle,
                                                                                        new Vector3(0, 0,
                                                                                                    -Vector3.Cross(
                                                                                                        realPreMousePos,
                                                                                                        realMousePos).z));
                        }
                    }
                    // Crossing the 360 minus RotationAngle line clockwise from above it, say 345
                    // to 338 with RotationAngle 20, ends dragging, shows the skip control for
                    // multi-item draws and skips the intro.
                    if (preZ > 360 - RotationAngle)
                    {
                        if (ControlRing.transform.eulerAngles.z <= 360 - RotationAngle)
                        {
                            if (ControlRing.transform.eulerAngles.z >= 180)
                            {
                                SetRollable(false);
                                if (_toatlBuyCount > 1)
                                {
                                    if (SkipObj)
                                        SkipObj.SetActive(true);
                                    else
                                    {
                                        Debug.LogWarning("SkipObj is null");
                                        SelfDestory();
                                    }
                                }
                                _gachaIntroScript.OnSkip();
                            }
                        }
                    }
                }
                _prevMousePos = mousePos;
            }
            else
            {
                // Quaternion.Angle is unsigned, so it is negated while z is below 180 to turn back
                // toward rest. With 10 degrees off, SpringValue 10 and a 0.016 second frame, the
                // step is 1.6 degrees.
                float angle = Quaternion.Angle(_originRingRotation, ControlRing.transform.localRotation);
                if (ControlRing.transform.eulerAngles.z < 180)
                {
                    angle *= -1;
                }
                ControlRing.transform.localRotation *= Quaternion.AngleAxis(angle * Time.deltaTime * SpringValue,
                    new Vector3(0, 0, 1));
                _prevMousePos = Vector2.zero;
            }
        }
    }

    /// <summary>
    /// Mirrors the intro's IsAnimationOver into both flags, so once it reports over, the next
    /// Update starts the following item without a tap.
    /// </summary>
    private void CheckLastPlay()
    {
        _isLastPlayOver = _gachaIntroScript.IsAnimationOver;
        IsWaitEnd = !_gachaIntroScript.IsAnimationOver;
    }

    /// <summary>
    /// Caches the rest rotation used by the spring. _rotationToTransformMap uses _screenScale as it
    /// stands here; Init and CmdInit set _screenScale afterwards, so with defaults this is 90
    /// divided by 320.
    /// </summary>
    private void SetUpRing()
    {
        if (ControlRing)
        {
            _originRingRotation = ControlRing.transform.localRotation;
        }
        else
        {
            Debug.LogError("[GachaAnimationScript.SetUpRing]ControlRing is null");
            SelfDestory();
        }
        _rotationToTransformMap = MaxAngle / _screenScale;
    }

    /// <summary>
    /// Loads balls one after another, passing each index through the parameter list so the callback
    /// fills the right slot; all are shown together only after every load has finished.
    /// </summary>
    private IEnumerator _onLightballLoadingAsync()
    {
        for (int i = 0; i < _toatlBuyCount; i++)
        {
            var paraObj = new List<object>();
            paraObj.Add(i);
            yield return StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(gameObject, _onLightballLoadingAsyncCallback, paraObj, LightBallPath, Stage));
        }
        for (int i = 0; i < _toatlBuyCount; i++)
        {
            Lightball[i].SetActive(true);
        }
    }

    /// <summary>
    /// Places ball i at radius 150 on its spoke and hides it until the loader enables all; a failed
    /// load tears the draw down.
    /// </summary>
    private void _onLightballLoadingAsyncCallback(GameObject downloadedGameObject, List<object> paraObj)
    {
        if (downloadedGameObject != null)
        {
            int tmpI = (int)paraObj[0];
            Lightball[tmpI] = downloadedGameObject;
            Lightball[tmpI].transform.localPosition = _len
                                                      * (Vector3.up * Mathf.Cos(tmpI * _disAngle) +
                                                         Vector3.right * Mathf.Sin(tmpI * _disAngle));
            Lightball[tmpI].SetActive(false);
        }
        else
        {
            SelfDestory();
        }
    }
    
    /// <summary>
    /// Clears every scene animation from testAnimation1 to specialAnimationFinal for each item's
    /// set, plus the light-ball and root animation prefabs. An item whose set was never picked
    /// (the draw torn down by SelfDestory first) has nothing to clear.
    /// </summary>
    private void ReleaseFromResourceStore()
    {
        foreach (GachaAnimationSet animationSet in _gachaAnimationSetList)
        {
            if (animationSet == null)
            {
                continue;
            }
            for (int i = (int)GachaScene.testAnimation1; i <= (int)GachaScene.specialAnimationFinal; i++)
            {
                string animationName = animationSet.GachaAnimationName[i];
                Singleton<ResourceManager>.Instance.ClearResourceStoreSpec(PathPrefix + animationName);
            }
        }
        // These two paths are cleared even when no item set was picked.
        Singleton<ResourceManager>.Instance.ClearResourceStoreSpec(LightBallPath);
        Singleton<ResourceManager>.Instance.ClearResourceStoreSpec(GachaAnimationPath);
    }
}
