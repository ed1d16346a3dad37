/*
 * Drives one vertex of the awakening graph. Initialize sets its IDs, type and icon,
 * AddNextVertexDataAndEdgeSprite attaches outgoing edge sprites and successor vertices, and
 * CheckCurrentVertexState picks the lit or glowing look from the mediator's open-vertex keys.
 * StartDemo plays the unlock, where Update fills the line glow and then every edge; inside
 * vertices first play a piece level-up animation. When the fill ends, successors are told through
 * a static delegate shared by every instance; each instance subscribes in Initialize and
 * unsubscribes in OnDestroy. Inside vertices may then chain a magic ring or a skill or weapon
 * animation through SetAnimationSetting and StartAnimationCounter. The full blocking panel is
 * switched on during these steps and off at several exit points.
 */
using UnityEngine;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;

namespace OBDATEC
{
    public class UIAwakeVertex : MonoBehaviour
    {
        /// <summary>
        /// VertexIcon values above this are used as sprite names as they are; values up to it are
        /// read as weapon levels in Initialize.
        /// </summary>
        private const int _maxWeaponLevel = 10;
        /// <summary>
        /// Used two ways: appended as text to an outside vertex's UID to form its open key, so UID
        /// 4 gives "410", and compared with _awakeUID to pick the vertex that plays the magic ring.
        /// </summary>
        private const int _openNextVertexUID = 10;
        private const int _displayVertexSpeed = 5;

        /// <summary>
        /// Step length in seconds of StartAnimationCounter.
        /// </summary>
        private const float _gapTime = 0.15f;
        /// <summary>
        /// _aniDuration / _aniDivisor gives the 0.01 s tick of the fill demo. Each tick adds (1 /
        /// 50) * 5 = 0.1 fill, so a line or edge fills in ten ticks.
        /// </summary>
        private float _aniDuration = 0.5f;
        private float _aniDivisor = 50;
        private const float _maxFillAmount = 1;
        private const float _weaponChangeLength = 5;
        /// <summary>
        /// Used as the play time of both the learn-skill prefab and the weapon-change prefab.
        /// </summary>
        private const float _learnSkillDuration = 5;
        private const float _magicCircleLength = 3;
        private const float _pieceAnimationLength = 1.514f;

        private const string _animationPrefabPath = "ResourcesAB/AnimationUI/";
        private const string _pieceLevelUpAniName = "Exmemory_bt_LvUp";
        private const string _magicRingPrefabName = "Exmemory_MagicRing";
        private const string _weaponChangePrefabName = "WeaponChange";
        private const string _learnSkillPrefabName = "AnimationUI_LearnSkill";
        private const string _pieceCallbackName = "OnPieceAnimationFinished";
        private const string _magicRingCallbackName = "OnMagicRingAnimationFinished";
        private const string _skillAndWeaponAnimationCallback = "OnSkillAndWeaponAnimationFinished";

        public TweenScale ScaleTweener;
        public TweenAlpha AlphaTweener;
        public TweenColor ColorTweener;
        public UISprite VertexIcon;
        public UISprite IconGlow;
        public UISprite LineGlow;
        public UILabel TotalCount;        
        public BoxCollider VertexCollider;

        /// <summary>
        /// Starts as a no-op lambda, so invoking it needs no null check even when no vertex has
        /// subscribed.
        /// </summary>
        private static Action<string> _onDemoFinishedCallback = new Action<string>((a) => { return; });

        /// <summary>
        /// Length of a fill tick, set by StartDemo and OnPieceAnimationFinished.
        /// </summary>
        private float _timcTick;
        /// <summary>
        /// Shared by Update's fill timing and StartAnimationCounter; the counter resets it to 0
        /// when an animation ends.
        /// </summary>
        private float _timeCounter;
        private float _awakeAnimationDuration;

        private int _curCareer;
        private int _awakeGroup;
        private int _awakeUID;
        /// <summary>
        /// Number of edges found full in the current second-stage tick; Update resets it every
        /// frame.
        /// </summary>
        private int _aniFinishedIndex;

        private byte _awakeDataType;

        private bool _isOpen;
        private bool _isDemo;
        /// <summary>
        /// Set by clicks on the skip panel; StartAnimationCounter ends early on it and then resets
        /// it.
        /// </summary>
        private bool _isSkip;
        private bool _isSecondStage;

        /// <summary>
        /// Together with _animationRootName and _awakeAnimationDuration, holds the one animation in
        /// progress; each SetAnimationSetting call overwrites them.
        /// </summary>
        private Action _animatinCallback;

        private string _animationRootName;

        private UIExmemoryWeaponAniInfo _awakeWeaponHelper;

        private GameObject _curBlockingPanel;

        private Transform _curAnimationTrans;

        private AwakeInsideData _curAwakeInsideData;

        private List<UISprite> _edgeList;
        private List<AwakeData> _nextVertexDataList;

        /// <summary>
        /// Edge index mapped to its sprite and invert flag, applied to the sprites when an inside
        /// vertex starts its demo.
        /// </summary>
        private Dictionary<int, SpriteInvertData> _edgeIndexToSpriteInvertDataDict;
        /// <summary>
        /// Maps an upgrade property to the setup step for skill and weapon prefabs loaded under a
        /// named root; only inside vertices fill it.
        /// </summary>
        private Dictionary<int, Action<GameObject>> _curAwakeTypeToAnimationActionDict;

        public int AwakeUID { get { return _awakeUID; } }
        public bool IsOpen { get { return _isOpen; } }

        /// <summary>
        /// 跳過演出
        /// </summary>
        public void OnAnimationSkipClicked()
        {
            _isSkip = true;
        }

        /// <summary>
        /// 啟醒點圖示Onclick
        /// </summary>
        public void OnIconClicked()
        {
            // Clicks are ignored while the mediator's IsAwakeButtonClicked is true.
            if (BasePlayerInfoMediator<MainUIMediator>.Instance.IsAwakeButtonClicked)
            {
                return;
            }

            BasePlayerInfoMediator<MainUIMediator>.Instance.OnAwakeIconClicked(_awakeGroup, _awakeUID);
        }

        /// <summary>
        /// 點亮啟醒點(有演出)
        /// </summary>
        public void StartDemo()
        {
            // Non-inside vertices start the fill at once under the full blocking panel. Inside
            // ones first set each edge's invert flag and play the piece level-up animation, whose
            // end starts the fill.
            if (_awakeDataType != (byte)AwakeData.Type.InSide)
            {
                _timcTick = _aniDuration / _aniDivisor;
                _isDemo = true;
                Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.ALLType, 50);
            }
            else
            {
                using (var enterator = _edgeIndexToSpriteInvertDataDict.GetEnumerator())
                {
                    while (enterator.MoveNext())
                    {
                        enterator.Current.Value.SpriteInstance.invert = enterator.Current.Value.IsInvert;
                    }
                }

                SetAnimationSetting(_pieceAnimationLength, OnPieceAnimationFinished, _pieceLevelUpAniName, string.Empty);
            }

            _isOpen = true;
            IconGlow.gameObject.SetActive(false);
            // The color tween plays once here, while StartSearchingEffect loops it ping-pong.
            ColorTweener.style = UITweener.Style.Once;
            ColorTweener.ResetToBeginning();
            ColorTweener.enabled = true;
        }

        /// <summary>
        /// 探索階段外觀處理
        /// </summary>
        public void StartSearchingEffect()
        {
            ColorTweener.style = UITweener.Style.PingPong;
            ColorTweener.ResetToBeginning();
            ColorTweener.enabled = true;
        }

        /// <summary>
        /// 取顯示數字
        /// </summary>
        public void CheckCurrnetTotalCount()
        {
            if (BasePlayerInfoMediator<MainUIMediator>.Instance == null)
            {
                return;
            }

            // Shows opened over total, so 3 opened of 8 gives "3/8"; a UID missing from the
            // mediator's count table counts as 0.
            int currentOpenCount = BasePlayerInfoMediator<MainUIMediator>.Instance.AwakeLevelGroupOpenVertexCountDict.ContainsKey(_awakeUID.ToString())
                                 ? BasePlayerInfoMediator<MainUIMediator>.Instance.AwakeLevelGroupOpenVertexCountDict[_awakeUID.ToString()]
                                 : 0;

            TotalCount.text = currentOpenCount + "/" + AwakeUpgradeData.GetInsidePointTotalCount(_curCareer, _awakeUID);
        }

        /// <summary>
        /// 確認點綠光，並加亮邊
        /// </summary>
        /// <param name="awakeData"></param>
        public void CheckCurrentVertexState(AwakeData awakeData)
        {
            // Open keys are the UID text followed by "10" for outside vertices, and the group text
            // followed by the UID text for inside ones; UID 4 in group 2 gives "410" or "24".
            if (BasePlayerInfoMediator<MainUIMediator>.Instance.AwakeOpenVertexDict.
                ContainsKey(awakeData.DataType == AwakeData.Type.OutSide ? _awakeUID.ToString() + _openNextVertexUID.ToString(): _awakeGroup.ToString() + _awakeUID.ToString()))
            {
                // Already open: every edge and the line show full, the icon turns white and the
                // glow is hidden.
                for (int i = 0; i < _edgeList.Count; i++)
                {
                    _edgeList[i].fillAmount = _maxFillAmount;
                }

                _isOpen = true;
                LineGlow.fillAmount = _maxFillAmount;
                IconGlow.gameObject.SetActive(false);
                VertexIcon.color = Color.white;
                return;
            }

            // With no predecessors the vertex glows; otherwise it glows once any predecessor's key
            // is open.
            if (awakeData.LastVertextList.Count == 0)
            {
                IconGlow.gameObject.SetActive(true);
                return;
            }

            for (int j = 0; j < awakeData.LastVertextList.Count; j++)
            {
                if (BasePlayerInfoMediator<MainUIMediator>.Instance.AwakeOpenVertexDict
                    .ContainsKey(awakeData.DataType == AwakeData.Type.OutSide ? awakeData.LastVertextList[j].ToString() + _openNextVertexUID.ToString() : _awakeGroup.ToString() + awakeData.LastVertextList[j].ToString()))
                {
                    IconGlow.gameObject.SetActive(true);
                    break;
                }
            }
        }

        public void AddNextVertexDataAndEdgeSprite(AwakeData nextVertexData, UISprite sprite, int edgeIndex, int isInvert)
        {
            _edgeList.Add(sprite);
            _nextVertexDataList.Add(nextVertexData);
            // Only 1 sets the invert flag, and any other value clears it. The edge index must be
            // new to this vertex, since Dictionary.Add throws on a duplicate key.
            _edgeIndexToSpriteInvertDataDict.Add(edgeIndex, new SpriteInvertData(sprite, isInvert == 1 ? true : false));
        }

        /// <summary>
        /// 啟醒點註冊
        /// </summary>
        /// <param name="career"></param>
        /// <param name="awakeData"></param>
        public void Initialize(int career, AwakeData awakeData)
        {
            _isDemo = false;
            _curCareer = career;
            _awakeGroup = awakeData.VertexGroup;
            _awakeUID = awakeData.VertexID;
            _awakeDataType = (byte)awakeData.DataType;
            _edgeList = new List<UISprite>();
            _nextVertexDataList = new List<AwakeData>();
            _edgeIndexToSpriteInvertDataDict = new Dictionary<int, SpriteInvertData>();
            // Each Initialize call adds one subscription to the shared callback, and OnDestroy
            // removes one.
            _onDemoFinishedCallback += OnOtherVertexDemoFinished;

            // Runs once the icon name is settled: it loads the atlas, then inside vertices
            // register their skill and weapon setup steps and hide the count, while other vertices
            // show the count.
            Action onExecuteCallback = () =>
            {
                UIAtlasLoader.LoadAtlas(awakeData.VertexAtlas, VertexIcon, this);
                
                if (awakeData.DataType == AwakeData.Type.InSide)
                {
                    if (_curAwakeTypeToAnimationActionDict == null)
                    {
                        _curAwakeTypeToAnimationActionDict = new Dictionary<int, Action<GameObject>>();
                    }

                    _curAwakeTypeToAnimationActionDict.Clear();
                    _curAwakeTypeToAnimationActionDict.Add((int)AwakeUpgradeProperty.Skill, SetSkillAnimation);
                    _curAwakeTypeToAnimationActionDict.Add((int)AwakeUpgradeProperty.Weapon, SetWeaponAnimation);
                    _curAwakeInsideData = awakeData as AwakeInsideData;
                    TotalCount.gameObject.SetActive(false);
                    return;
                }
                
                CheckCurrnetTotalCount();                
            };

            // The object name is the group text followed by the ID text, the same key successors
            // receive in OnOtherVertexDemoFinished.
            name = awakeData.VertexGroup.ToString() + awakeData.VertexID.ToString();
            VertexIcon.spriteName = awakeData.VertexIcon.ToString();
            VertexIcon.color = Color.gray;
            if (awakeData.VertexIcon > _maxWeaponLevel)
            {
                onExecuteCallback();
                return;
            }

            if (MainPlayerInfoComponent.IsCurrentNull())
            {
                onExecuteCallback();
                return;
            }

            PlayerInfo playerInfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;
            // The current weapon is used if AwakeWeaponSet lists it, otherwise the awake weapon.
            // Its index and this vertex's icon level then pick the sprite from AwakeIconGroup,
            // which UIAwakeWeaponData.LoadList must already have built.
            int weaponToConvert = UIAwakeWeaponData.AwakeWeaponSet.Contains(playerInfo.PlayerWeapon) ? playerInfo.PlayerWeapon : playerInfo.AwakeWeapon;
            int weaponIndex = WeaponUtility.GetWeaponIndex(weaponToConvert);
            int weaponLevel = awakeData.VertexIcon;
            if (!UIAwakeWeaponData.AwakeIconGroup.ContainsKey(weaponIndex))
            {
                onExecuteCallback();
                return;
            }

            if (!UIAwakeWeaponData.AwakeIconGroup[weaponIndex].ContainsKey(weaponLevel))
            {
                onExecuteCallback();
                return;
            }

            VertexIcon.spriteName = UIAwakeWeaponData.AwakeIconGroup[weaponIndex][weaponLevel].ToString();
            onExecuteCallback();
        }

        private void OnDisable()
        {
            // Removes the skip panel and the animation object so neither outlives the hidden
            // vertex.
            DestroyBlockPanel();
            DestroyAnimation();
        }

        private void OnDestroy()
        {
            _onDemoFinishedCallback -= OnOtherVertexDemoFinished;
        }

        private void Update()
        {
            if (_isDemo)
            {
                _aniFinishedIndex = 0;
                // Each time more than one tick has passed, one step of the current stage runs and
                // the timer restarts.
                _timeCounter += Time.deltaTime;
                if (_timeCounter > _timcTick)
                {
                    if (!_isSecondStage)
                    {
                        OnFirstStage();
                    }
                    else if (_isSecondStage == true)
                    {
                        OnSecondStage();
                    }

                    _timeCounter = 0;
                }
            }
        }

        /// <summary>
        /// 啟醒點展開邊緣光亮第一階段演出
        /// </summary>
        private void OnFirstStage()
        {
            // The line glow fills first, and once it is full the second stage fills the edges.
            LineGlow.fillAmount += (_maxFillAmount / _aniDivisor) * _displayVertexSpeed;
            if (LineGlow.fillAmount == _maxFillAmount)
            {
                _isSecondStage = true;
            }
        }

        /// <summary>
        /// 啟醒點展開邊緣光亮第二階段演出
        /// </summary>
        private void OnSecondStage()
        {
            // All edges fill side by side at 0.1 per tick. The demo ends when every edge is full
            // in the same tick, which happens on the first tick when there are no edges.
            for (int i = 0; i < _edgeList.Count; i++)
            {
                if (_edgeList[i].fillAmount == _maxFillAmount)
                {
                    _aniFinishedIndex++;
                }
                else
                {
                    _edgeList[i].fillAmount += (_maxFillAmount / _aniDivisor) * _displayVertexSpeed;
                }
            }

            if (_aniFinishedIndex == _edgeList.Count)
            {
                _isDemo = false;
                OnCurrentVertexDemoFinished();
            }
        }

        private void OnCurrentVertexDemoFinished()
        {
            // Each successor receives its group-plus-ID key, and every subscribed vertex checks
            // that key against its own.
            for (int i = 0; i < _nextVertexDataList.Count; i++)
            {
                _onDemoFinishedCallback(_nextVertexDataList[i].VertexGroup.ToString() + _nextVertexDataList[i].VertexID.ToString());
            }

            if (_awakeDataType == (byte)AwakeData.Type.InSide)
            {
                switch (_curAwakeInsideData.UpgradeProperty)
                {
                    // Attribute and element pieces play nothing themselves; only the center vertex
                    // adds the magic ring.
                    case (int)AwakeUpgradeProperty.Elements:
                    case (int)AwakeUpgradeProperty.Attr:

                        Action<Action> attributePieceCallback = (nextCallback) =>
                        {
                        };

                        CheckOpenCenterVertexUID(attributePieceCallback, _curAwakeInsideData.UpgradeProperty);
                        break;

                    case (int)AwakeUpgradeProperty.Skill:
                    case (int)AwakeUpgradeProperty.Weapon:

                        // Plays the learn-skill or weapon-change prefab under UI Root; when it
                        // ends, its object is cleaned up and the caller's next step runs.
                        Action<Action> skillAndWeaponPieceCallback = (nextCallback) =>
                        {
                            Action callback = () =>
                            {
                                OnSkillAndWeaponAnimationFinished();

                                if (nextCallback != null)
                                {
                                    nextCallback();
                                }
                            };

                            SetAnimationSetting(_learnSkillDuration, callback, _curAwakeInsideData.UpgradeProperty == (int)AwakeUpgradeProperty.Skill ? _learnSkillPrefabName : _weaponChangePrefabName, "UI Root");
                        };

                        CheckOpenCenterVertexUID(skillAndWeaponPieceCallback, _curAwakeInsideData.UpgradeProperty);
                        break;

                    default:
                        // Other properties only release the blocking panel.
                        Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.ALLType);
                        break;
                }
            }
        }

        private void OnOtherVertexDemoFinished(string key)
        {
            // Only an unopened vertex whose glow is off reacts to its own key; it then shows the
            // glow and replays the alpha tween.
            if (_awakeGroup.ToString() + _awakeUID.ToString() != key || _isOpen || IconGlow.gameObject.activeInHierarchy)
            {
                return;
            }

            IconGlow.gameObject.SetActive(true);
            AlphaTweener.ResetToBeginning();
            AlphaTweener.enabled = true;
        }

        private void SetAnimationSetting(float duration, Action curCallback, string curPrefabName, string rootName = "")
        {
            _animationRootName = rootName;
            _awakeAnimationDuration = duration;
            _animatinCallback = curCallback;

            // Runs when the prefab has loaded. With no root name the object is parented to this
            // vertex; otherwise the property's setup step configures it. Then setAction places it,
            // adds the skip panel and starts the timer.
            ResourceManager.GameObjectCallback actionCallback = (downloadedGameObject, listParam) =>
            {
                if (downloadedGameObject == null)
                {
                    Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.ALLType);
                    CommonLogger.Error("[UIAwakeVertex.SetAnimationSetting] DownloadedGameObject is null");
                    return;
                }

                Action setAction = () =>
                {
                    _curAnimationTrans.localScale = new Vector3(1, 1, 1);
                    _curAnimationTrans.localPosition = new Vector3(0, 0, -600);

                    // A nearly invisible panel at depth 101 catches clicks and turns them into a
                    // skip, and the full blocking panel is released so those clicks reach it.
                    _curBlockingPanel = Singleton<UIPrefabManager>.Instance.InstancePrefab("ResourcesAB/CommonUINew/BlockingUIPanel", "UI Root");
                    _curBlockingPanel.GetComponent<UISprite>().alpha = 0.01f;
                    _curBlockingPanel.GetComponent<UIPanel>().depth = 101;
                    UIEventTrigger.current = _curBlockingPanel.AddComponent<UIEventTrigger>();
                    UIEventTrigger.current.onClick.Add(new EventDelegate(OnAnimationSkipClicked));

                    StartCoroutine(StartAnimationCounter());
                    Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.ALLType);
                };

                _curAnimationTrans = downloadedGameObject.transform;
                if (string.IsNullOrEmpty(_animationRootName))
                {
                    _curAnimationTrans.SetParent(gameObject.transform);
                    setAction();
                    return;
                }

                // Only skill and weapon properties have a setup step; any other key is logged and
                // the object is left as loaded.
                if (!_curAwakeTypeToAnimationActionDict.ContainsKey(_curAwakeInsideData.UpgradeProperty))
                {
                    CommonLogger.Error("[UIAwakeVertex.SetAnimationSetting] AwakeTypeToAnimationActionDict not contain key [" + _curAwakeInsideData.UpgradeProperty + "]");
                    return;
                }

                _curAwakeTypeToAnimationActionDict[_curAwakeInsideData.UpgradeProperty](downloadedGameObject);
                setAction();
            };

            // Input stays blocked while the prefab loads.
            Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.ALLType, 50);
            StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(gameObject, actionCallback, _animationPrefabPath + curPrefabName, _animationRootName, true));
        }

        private void CheckOpenCenterVertexUID(Action<Action> callback, int attrType)
        {
            // The vertex with UID 10 plays the magic ring first and then passes the piece callback
            // to the mediator. Others run the skill or weapon callback with TurnALLOff as its next
            // step, or just release the blocking panel.
            if (_awakeUID == _openNextVertexUID)
            {
                Action magicCircleFinishCallback = () =>
                {
                    DestroyAnimation();
                    BasePlayerInfoMediator<MainUIMediator>.Instance.OnAwakeVertexDemoFinished(callback);
                };

                SetAnimationSetting(_magicCircleLength, magicCircleFinishCallback, _magicRingPrefabName);
                return;
            }

            if (attrType == (int)AwakeUpgradeProperty.Weapon || attrType == (int)AwakeUpgradeProperty.Skill)
            {
                callback(Singleton<BlockingPanel>.Instance.TurnALLOff);
                return;
            }

            Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.ALLType);
        }

        private void DestroyBlockPanel()
        {
            if (_curBlockingPanel == null)
            {
                return;
            }

            Destroy(_curBlockingPanel);
            _curBlockingPanel = null;
        }

        private void DestroyAnimation()
        {
            if (_curAnimationTrans == null)
            {
                return;
            }

            Destroy(_curAnimationTrans.gameObject);
            _curAnimationTrans = null;
        }

        private void SetSkillAnimation(GameObject curAnimation)
        {
            AbilityDisplayer displayer = curAnimation.GetComponent<AbilityDisplayer>();
            if (displayer == null)
            {
                return;
            }

            // UpgradeParam1 holds the skill ID as text, and int.Parse throws if it is not a
            // number.
            int skillID = int.Parse(_curAwakeInsideData.UpgradeParam1);
            if (!BaseData<int, SkillMainData>.Data.ContainsKey(skillID))
            {
                CommonLogger.Error("[UIAwakeVertex.SetSkillAnimation] SkillMainData not contain key [" + skillID + "]");
                return;
            }

            SkillMainData skillMainData = BaseData<int, SkillMainData>.Data[skillID];
            if (!BasePlayerInfoMediator<SkillMediator>.Instance.SkillGroupIDToCurrentLevel.ContainsKey(skillMainData.GroupID))
            {
                CommonLogger.Error("[UIAwakeVertex.SetSkillAnimation] SkillMediator.SkillGroupIDToCurrentLevel not contain key [" + skillMainData.GroupID + "]");
                return;
            }

            // The text is localization 792 filled with the skill's name entry, "N" plus its ID,
            // and the current level of its group.
            string text = string.Format(Localization.Get("792"), Localization.Get("N" + skillID), BasePlayerInfoMediator<SkillMediator>.Instance.SkillGroupIDToCurrentLevel[skillMainData.GroupID]);
            displayer.Show(text);
        }

        private void SetWeaponAnimation(GameObject curAnimation)
        {
            // Looks up the scene object named WeaponRoot. Without it no helper is added, and
            // OnSkillAndWeaponAnimationFinished then has no weapon to destroy.
            GameObject go = GameObject.Find("WeaponRoot");
            if (go == null)
            {
                CommonLogger.Error("[UIAwakeVertex.SetWeaponAnimation] WeaponRoot is null");
                return;
            }

            _awakeWeaponHelper = curAnimation.AddComponent<UIExmemoryWeaponAniInfo>();
            _awakeWeaponHelper.Init((MainPlayerInfoComponent.Current.Info as PlayerInfo).PlayerWeapon, 0, false, go.transform);
        }

        private IEnumerator StartAnimationCounter()
        {
            // Waits one step, then adds 0.15 s per step until the duration is reached or a skip
            // arrives; for 5 s that is about 35 steps, or 5.25 s.
            WaitForSeconds delay = new WaitForSeconds(_gapTime);
            yield return delay;
            while (_timeCounter < _awakeAnimationDuration && !_isSkip)
            {
                _timeCounter += _gapTime;
                yield return delay;
            }

            if (_animatinCallback == null)
            {
                CommonLogger.Error("[UIAwakeVertex.StartAnimationCounter] AnimatinCallback is null");
                yield break;
            }

            _isSkip = false;
            _timeCounter = 0;
            // The skip panel is hidden at once because Destroy only takes effect at the end of the
            // frame. The full blocking panel goes back on so the callback's next step starts
            // blocked.
            _curBlockingPanel.gameObject.SetActive(false);
            Destroy(_curBlockingPanel);
            Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.ALLType, 50);
            _animatinCallback();
        }

        /// <summary>
        /// 圖騰解鎖演出完成
        /// </summary>
        private void OnPieceAnimationFinished()
        {
            // After the piece level-up animation, the same fill demo as for outside vertices
            // starts.
            _timcTick = _aniDuration / _aniDivisor;
            _isDemo = true;
            DestroyAnimation();
            Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.ALLType, 50);
        }

        /// <summary>
        /// 技能&武器解鎖演出完成
        /// </summary>
        private void OnSkillAndWeaponAnimationFinished()
        {
            if (_curAwakeInsideData.UpgradeProperty == (int)AwakeUpgradeProperty.Weapon && _awakeWeaponHelper != null)
            {
                // The weapon helper only exists for weapon nodes that found a WeaponRoot, so its
                // weapon is destroyed only there.
                _awakeWeaponHelper.DestroyWeapon();
            }

            DestroyAnimation();
        }

        /// <summary>
        /// Pairs an edge sprite with the invert flag that StartDemo applies to it.
        /// </summary>
        private class SpriteInvertData
        {
            public UISprite SpriteInstance;
            public bool IsInvert;

            public SpriteInvertData(UISprite sprite, bool isInvert)
            {
                SpriteInstance = sprite;
                IsInvert = isInvert;
            }
        }
    }
}
