/*
 * Drives the awakening tree screen: outer vertices and edges are built in a scroll view from
 * AwakeGroupData, and inner ones under InfoParentTrans from AwakeUpgradeData when an outer icon is
 * clicked, both keyed by the player's class. OnTurnOn caches the icon prefabs in a static
 * dictionary, builds the outer tree and subscribes to the mediator's events, and OnTurnOff undoes
 * this. An update event plays an inner vertex demo. When that demo ends on UID 10, an avatar
 * animation plays, Update times it, and the finish path restores the tree, scrolls it and demos
 * the outer vertex.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;

namespace OBDATEC
{
    /// <summary>
    /// Its state assumes OnTurnOn and OnTurnOff run in pairs: OnTurnOn adds event handlers and
    /// builds the outer tree, and OnTurnOff removes the handlers and destroys that tree, so the
    /// next OnTurnOn starts from empty vertex and edge dictionaries.
    /// </summary>
    public class UIAwakeList : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// Inner UID whose finished demo starts the awakening animation. Demos of any other UID
        /// only lift the blocking panel.
        /// </summary>
        private const int _openNextVertexUID = 10;
        /// <summary>
        /// Field of view set on the avatar camera while it is parented under the animated camera
        /// rig.
        /// </summary>
        private const float _awakeAniCameraFOV = 14f;

        /// <summary>
        /// Joined with _curAnimationPrefabName into the path passed to InstancePrefabAsync in
        /// StartAwakeAnimation.
        /// </summary>
        private const string _curAnimationResourcesPath = "ResourcesAB/AnimationUI/";
        private const string _curAnimationPrefabName = "AnimationUI_Awaken";
        /// <summary>
        /// Joined with each name in _curPrefabNameList, e.g. "ResourcesAB/Awake/" + "IconSet_S", to
        /// form the asset paths loaded in SetIconAssetDict.
        /// </summary>
        private const string _curResourcesPath = "ResourcesAB/Awake/";
        private const string _curAwakeRenderTexture = "AwakeAvatarRenderTexture";

        /// <summary>
        /// Key of the Constant row whose Value09 to Value12 columns fill
        /// _genderToCareerToAwakeEffectNameDict in OnTurnOn.
        /// </summary>
        private const string _awakeEffectConstantKey = "AwakeEffect";
        /// <summary>
        /// These names serve twice: as asset names appended to _curResourcesPath and as the keys
        /// IconCallback matches against the loaded object's name.
        /// </summary>
        private const string _iconSet_S = "IconSet_S";
        private const string _iconSet_M = "IconSet_M";
        private const string _iconSet_L = "IconSet_L";
        private const string _lineSet_Straight = "LineSet_Straight";
        private const string _lineSet_Arc_Up = "LineSet_Arc_Up";
        private const string _lineSet_Arc_Down = "LineSet_Arc_Down";
        private const string _lineSet_Arc_RightUp = "LineSet_Arc_RightUp";
        private const string _lineSet_Arc_RightDown = "LineSet_Arc_RightDown";
        private const string _lineSet_Arc_Inside_3 = "LineSet_Arc_Inside_3";
        private const string _lineSet_Arc_Inside_6 = "LineSet_Arc_Inside_6";
        private const string _lineSet_Arc_Inside_9 = "LineSet_Arc_Inside_9";

        //对应资源tpsheet中Unityobject下的"物体名| ID"
        private readonly Dictionary<string, int> _curIconNameToTypeDict = new Dictionary<string, int>()
        {
            {_iconSet_S, 1},
            {_iconSet_M, 2},
            {_iconSet_L, 3},
            {_lineSet_Straight, 4},
            {_lineSet_Arc_Up, 5},
            {_lineSet_Arc_Down, 6},
            {_lineSet_Arc_RightUp, 7},
            {_lineSet_Arc_RightDown, 8},
            {_lineSet_Arc_Inside_3, 9},
            {_lineSet_Arc_Inside_6, 10},
            {_lineSet_Arc_Inside_9, 11}
        };

        //图片资源名字
        private List<string> _curPrefabNameList = new List<string>()
        {
            _iconSet_S,
            _iconSet_M,
            _iconSet_L,
            _lineSet_Straight,
            _lineSet_Arc_Up,
            _lineSet_Arc_Down,
            _lineSet_Arc_RightUp,
            _lineSet_Arc_RightDown,
            _lineSet_Arc_Inside_3,
            _lineSet_Arc_Inside_6,
            _lineSet_Arc_Inside_9
        };

        /// <summary>
        /// Static, so the loaded icon assets outlive this component and OnTurnOff. The loads run
        /// until every icon has been loaded once in the application session.
        /// </summary>
        private static bool _isInitAssetOnce = false;
        /// <summary>
        /// Maps the icon type ID (1 to 11 from _curIconNameToTypeDict) to its loaded prefab.
        /// AwakeData.VertexType and EdgeData.EdgeType index this dictionary in InstantiateIcon.
        /// </summary>
        private static Dictionary<int, UnityEngine.Object> _curIconAssetDict = new Dictionary<int, UnityEngine.Object>();

        /// <summary>
        /// Parent of the outer vertices and edges, which ClearAllAwakeIconAndData destroys in
        /// OnTurnOff. It is also hidden while the awakening animation plays.
        /// </summary>
        public UIScrollView ScrollView;
        public UITexture AwakeAniTexture;
        public UIAwakeInfo AwakeInfo;
        /// <summary>
        /// Parent of the inner tree built when an outer icon is clicked and cleared when the info
        /// panel turns off.
        /// </summary>
        public Transform InfoParentTrans;
        /// <summary>
        /// Scrolls the outer tree: CorrectSpringPanel uses it to bring the awakened vertex into
        /// view, and SetSearchingSkillVertexState uses it to bring the searched vertex into view.
        /// </summary>
        public SpringPanel AwakeSpringPanel;

        /// <summary>
        /// Seconds Update counts after the animation starts before calling
        /// OnAwakeAnimationFinished, e.g. 5 seconds at 60 frames per second is about 300 frames.
        /// </summary>
        public float AnimationDuration = 5f;//随效果图得出
        /// <summary>
        /// Passed to PlayAwakeVoice as its seconds argument when the animation starts.
        /// </summary>
        public float AwakeDelay = 9.3f;

        /// <summary>
        /// -1 means no skill is being searched, and SetSearchingSkillVertexState then returns at
        /// once.
        /// </summary>
        private int _curSearchingSkillID = -1;

        /// <summary>
        /// After an outer click this holds the outer vertex ID, which is also the group of its
        /// inner vertices. After an inner click it holds the clicked inner group.
        /// </summary>
        private int _curInsideClickedVertexID;
        /// <summary>
        /// UID of the inner vertex last clicked. An outer click resets it to 1, and only the value
        /// 10 leads to the animation.
        /// </summary>
        private int _curInsideClickedUID;
        /// <summary>
        /// Level group of the outer vertex last clicked. Joined with _curInsideClickedVertexID it
        /// forms the _curVertexInsDict key, e.g. level 2 and vertex 5 give "25".
        /// </summary>
        private int _curClickedVertexLevelGroup;

        /// <summary>
        /// Set when the animation starts playing and cleared in OnAwakeAnimationFinished, so the
        /// skip button and the timeout in Update cannot both finish the same run.
        /// </summary>
        private bool _isOpenCounter = false;
        private float _awakeAniCounter = 0;

        /// <summary>
        /// Outer vertex whose demo plays once the animation ends and the scroll correction is done.
        /// OnAwakeAnimationFinished sets it and OnSpringCorrectFinished uses it.
        /// </summary>
        private UIAwakeVertex _curAwakeVertex;

        private PlayerInfo _curPlayerInfo;
        private GameObject _curPlayerModel;
        /// <summary>
        /// _awakeAnimation, _curPlayerModel and _cameraAnimatorObjectCache are the three objects
        /// created for the animation, and ReleaseGameObjects destroys all three.
        /// </summary>
        private GameObject _awakeAnimation;
        private GameObject _cameraAnimatorObjectCache;
        /// <summary>
        /// Set by SetIconAssetDict and called either at once, when the icons are already cached, or
        /// by IconCallback after the last icon arrives.
        /// </summary>
        private Action _assetLoadFinishedCallback;
        /// <summary>
        /// Handed in by OnAwakeVertexDemoFinished. OnAwakeAnimationFinished calls it with the
        /// continuation that closes the info panel and corrects the scroll.
        /// </summary>
        private Action<Action> _awakeVertexAnimationAdapterCallback;
        /// <summary>
        /// Gender, then class, to effect name. OnTurnOn fills it once per component instance, and
        /// AnimationCallback checks both keys before starting the effect.
        /// </summary>
        private Dictionary<int, Dictionary<int, string>> _genderToCareerToAwakeEffectNameDict;

        /// <summary>
        /// Outer vertices keyed by VertexGroup followed by VertexID as strings. The inner
        /// dictionary uses the same format for its own group and UID.
        /// </summary>
        private Dictionary<string, UIAwakeVertex> _curVertexInsDict = new Dictionary<string, UIAwakeVertex>();
        private Dictionary<string, UIAwakeVertex> _curInsideVertexInsDict = new Dictionary<string, UIAwakeVertex>();
        /// <summary>
        /// Edges keyed by their local position, so two edges placed at the same point share a
        /// single instance.
        /// </summary>
        private Dictionary<Vector2, GameObject> _curEdgeInsDict = new Dictionary<Vector2, GameObject>();
        private Dictionary<Vector2, GameObject> _curInsideEdgeInsDict = new Dictionary<Vector2, GameObject>();
        #endregion


        #region Function
        /// <summary>
        /// ContextMenu adds an "Execute" entry to the component's inspector menu so the animation
        /// can be started by hand. In play it is reached from OnAwakeVertexDemoFinished.
        /// </summary>
        [ContextMenu("Execute")]
        public void StartAwakeAnimation()
        {
            // The loaded prefab arrives in AnimationCallback, which builds the avatar and sets up
            // the camera before anything plays.
            StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(gameObject, AnimationCallback,
                        _curAnimationResourcesPath + _curAnimationPrefabName));
        }

        public void SetSearchingSkillID(int skillID)
        {
            _curSearchingSkillID = skillID;
            // The info panel keeps its own copy of the searched skill, so both are reset together
            // when OnTurnOff passes -1.
            AwakeInfo.SetSearchingSkillID(skillID);
        }

        public void OnSkipClicked()
        {
            // Ends the animation early. AnimationCallback also wires this to the animation
            // controller's skip event.
            OnAwakeAnimationFinished();
        }

        public void OnTurnOn()
        {
            if (MainPlayerInfoComponent.Current == null)
            {
                CommonLogger.Error("[UIAwakeList.OnTurnOn] MainPlayerInfoComponent.Current  is null");
                return;
            }

            if (MainPlayerInfoComponent.Current.Info == null)
            {
                CommonLogger.Error("[UIAwakeList.OnTurnOn] MainPlayerInfoComponent.Current.Info is null");
                return;
            }
            // Built only on the first OnTurnOn of this instance, because the Add calls would throw
            // on duplicate keys if run again.
            if (_genderToCareerToAwakeEffectNameDict == null)
            {
                _genderToCareerToAwakeEffectNameDict = new Dictionary<int, Dictionary<int, string>>();
                _genderToCareerToAwakeEffectNameDict.Add((int)Gender.MALE, new Dictionary<int, string>());
                _genderToCareerToAwakeEffectNameDict.Add((int)Gender.FEMALE, new Dictionary<int, string>());

                _genderToCareerToAwakeEffectNameDict[(int)Gender.MALE].Add((int)PlayerClass.Warrior,
                                    BaseData<string, Constant>.Data[_awakeEffectConstantKey].Value09);
                _genderToCareerToAwakeEffectNameDict[(int)Gender.MALE].Add((int)PlayerClass.Mage,
                                    BaseData<string, Constant>.Data[_awakeEffectConstantKey].Value10);
                _genderToCareerToAwakeEffectNameDict[(int)Gender.FEMALE].Add((int)PlayerClass.Warrior,
                                    BaseData<string, Constant>.Data[_awakeEffectConstantKey].Value11);
                _genderToCareerToAwakeEffectNameDict[(int)Gender.FEMALE].Add((int)PlayerClass.Mage,
                                    BaseData<string, Constant>.Data[_awakeEffectConstantKey].Value12);
            }
            // The cast yields null when Info is not a PlayerInfo, and every later lookup by
            // PlayerClass reads this field.
            _curPlayerInfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;
            // Must run after _curPlayerInfo is set, because the tree build it leads to reads the
            // player's class.
            SetIconAssetDict();

            AvatarManager.Instance.Init(AwakeAniTexture, _curPlayerInfo, AvatarManager.RenderTextureAsset.Awake);

            // Each += here is matched by a -= in OnTurnOff and in OnDestroy. Removing a handler
            // that is not subscribed is a no-op for C# events, so running both is harmless.
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnAwakeUpdate += OnAwakeUpdate;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnAwakeVertexDemoFinished += OnAwakeVertexDemoFinished;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnAwakeIconClicked += OnAwakeIconClicked;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnAwakeInfoTurnOff += OnAwakeInfoTurnOff;
        }

        public void OnTurnOff()
        {
            // Destroys any animation objects left over if the screen closes during the animation.
            ReleaseGameObjects();
            SetSearchingSkillID(-1);
            // Only the outer tree is torn down here. The inner tree is cleared by
            // OnAwakeInfoTurnOff when the info panel closes.
            ClearAllAwakeIconAndData(ScrollView.transform, _curEdgeInsDict, _curVertexInsDict);

            AvatarManager.Instance.CleanInstance();

            BasePlayerInfoMediator<MainUIMediator>.Instance.OnAwakeUpdate -= OnAwakeUpdate;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnAwakeVertexDemoFinished -= OnAwakeVertexDemoFinished;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnAwakeIconClicked -= OnAwakeIconClicked;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnAwakeInfoTurnOff -= OnAwakeInfoTurnOff;
        }

        void OnDestroy()
        {
            // Guards against the mediator calling into a destroyed component when OnTurnOff never
            // ran.
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnAwakeUpdate -= OnAwakeUpdate;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnAwakeVertexDemoFinished -= OnAwakeVertexDemoFinished;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnAwakeIconClicked -= OnAwakeIconClicked;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnAwakeInfoTurnOff -= OnAwakeInfoTurnOff;
        }

        void Update()
        {
            // Counts only while the animation plays. Reaching AnimationDuration finishes it just
            // as the skip button would.
            if (_isOpenCounter)
            {
                _awakeAniCounter += Time.deltaTime;
                if (_awakeAniCounter >= AnimationDuration)
                {
                    OnAwakeAnimationFinished();
                }
            }
        }

        /// <summary>
        /// Object.Destroy is deferred until the end of the frame, so childCount stays the same
        /// during the loop and indexing by i visits every child.
        /// </summary>
        private void ClearAllAwakeIconAndData(Transform clearTrans,
            Dictionary<Vector2, GameObject> edgeInsDict, Dictionary<string, UIAwakeVertex> vertexInsDict)
        {
            for (int i = 0; i < clearTrans.childCount; i++)
            {
                Destroy(clearTrans.GetChild(i).gameObject);
            }

            edgeInsDict.Clear();
            vertexInsDict.Clear();
        }

        private void ReleaseGameObjects()
        {
            // The `if (item)` test uses Unity's object truth check, which is false for null and
            // for already destroyed objects. SetActive(false) hides the object at once, since
            // Destroy only acts at the end of the frame.
            Action<GameObject> DestroyGameObject = (item) =>
                {
                    if (item)
                    {
                        item.SetActive(false);
                        Destroy(item);
                    }
                };

            DestroyGameObject(_awakeAnimation);
            DestroyGameObject(_curPlayerModel);
            DestroyGameObject(_cameraAnimatorObjectCache);
        }

        /// <summary>
        /// Runs from the skip button or from the Update timeout, and relies on
        /// OnAwakeVertexDemoFinished having already stored _awakeVertexAnimationAdapterCallback.
        /// </summary>
        private void OnAwakeAnimationFinished()
        {
            Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.ALLType, 50);

            // Switches from the awakening music back to the current scene's music.
            AudioPrefabController.Instance.PlayAudio(Singleton<SceneManager>.Instance.CurrentSceneName, AudioPrefabController.AudioType.Music);
            StopAwakeVoice();

            Camera awakeCamera = AvatarManager.Instance.CurrentCamera;

            // The camera was parented under the camera rig in AnimationCallback. Detaching it
            // first keeps ReleaseGameObjects from destroying it along with the rig.
            if (awakeCamera != null)
            {
                awakeCamera.transform.SetParent(null);
            }

            _isOpenCounter = false;
            _awakeAniCounter = 0;
            // Looks up the outer vertex by its level group and vertex ID, e.g. "2" + "5" gives
            // "25". The lookup throws if that key was never added.
            _curAwakeVertex = _curVertexInsDict[_curClickedVertexLevelGroup.ToString() + _curInsideClickedVertexID.ToString()];
            ReleaseGameObjects();

            ScrollView.gameObject.SetActive(true);
            // Closing the info panel and scrolling wait until the callback supplied by the demo's
            // caller runs the continuation. The panel and weapon alphas that AnimationCallback
            // zeroed are restored after the panel turns off.
            _awakeVertexAnimationAdapterCallback(() =>
            {
                AwakeInfo.TurnOff(() =>
                {
                    AwakeInfo.Panel.alpha = 1;
                    AwakeInfo.WeaponRootWidget.alpha = 1;
                });

                CorrectSpringPanel(_curAwakeVertex);
            });
        }

        /// <summary>
        /// Scrolls only when the gap from the content's right bound to the vertex exceeds half the
        /// clip width and the vertex lies right of zero. For example, with bounds max 1500, vertex
        /// x 600 and clip width 1000, 900 &gt; 500, so the target x becomes -600. Any other case
        /// skips straight to OnSpringCorrectFinished.
        /// </summary>
        private void CorrectSpringPanel(UIAwakeVertex awakeVertex)
        {
            if (ScrollView.bounds.max.x - awakeVertex.transform.localPosition.x
                    > ScrollView.panel.finalClipRegion.z / 2)
            {
                float relativeMoveVal = awakeVertex.transform.localPosition.x;

                if (relativeMoveVal > 0)
                {
                    AwakeSpringPanel.onFinished = OnSpringCorrectFinished;
                    AwakeSpringPanel.target = new Vector3(-relativeMoveVal,
                                    ScrollView.transform.localPosition.y, 0);
                    AwakeSpringPanel.enabled = true;
                    return;
                }
            }

            OnSpringCorrectFinished();
        }

        /// <summary>
        /// Called either directly or as the spring panel's onFinished. Clearing onFinished stops
        /// later spring moves, such as search scrolling, from replaying the demo.
        /// </summary>
        private void OnSpringCorrectFinished()
        {
            _curAwakeVertex.StartDemo();
            Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.ALLType);

            AwakeSpringPanel.onFinished = null;
        }

        /// <summary>
        /// Until every icon is loaded, a call starts one async load per prefab name, and
        /// CheckAwakeGroupContainKey builds the tree once IconCallback has stored them all. Later
        /// calls reuse the static dictionary and build at once.
        /// </summary>
        private void SetIconAssetDict()
        {
            // Later calls find every icon already cached, so they build the tree straight away
            // without loading again.
            if (_isInitAssetOnce)
            {
                _assetLoadFinishedCallback = CheckAwakeGroupContainKey;
                _assetLoadFinishedCallback();//不需要再实例化图标
                return;
            }

            // Set before the loads start, so IconCallback can call it when the last icon is
            // stored.
            _assetLoadFinishedCallback = CheckAwakeGroupContainKey;
            for (int i = 0; i < _curPrefabNameList.Count; i++)
            {
                StartCoroutine(UIPrefabManager.Instance.GetAssetObjectAsync(gameObject, IconCallback,
                            _curResourcesPath + _curPrefabNameList[i]));
            }
        }

        /// <summary>
        /// Builds the outer tree for the player's class, then highlights the searched skill among
        /// outer vertices. A class missing from AwakeGroupData leaves the scroll view empty.
        /// </summary>
        private void CheckAwakeGroupContainKey()
        {
            if (!BaseData<int, AwakeGroupData>.Data.ContainsKey((int)_curPlayerInfo.PlayerClass))
            {
                CommonLogger.Error("[UIAwakeList.CheckAwakeGroupContainKey] AwakeGroupData not contain key [" + _curPlayerInfo.PlayerClass + "]");
                return;
            }
            AwakeGroupData curAwakeGroup = BaseData<int, AwakeGroupData>.Data[(int)_curPlayerInfo.PlayerClass];
            SetVertexAndEdge(ScrollView.transform, curAwakeGroup, curAwakeGroup.GenderAwakeList,
                _curEdgeInsDict, _curVertexInsDict);
            SetSearchingSkillVertexState(AwakeData.Type.OutSide);
        }

        private void OnAwakeInfoTurnOff()
        {
            // Destroys the inner tree and empties both inner dictionaries, so the next outer click
            // rebuilds them from scratch.
            ClearAllAwakeIconAndData(InfoParentTrans, _curInsideEdgeInsDict, _curInsideVertexInsDict);
        }

        /// <summary>
        /// Any UID other than 10 only lifts the blocking panel raised in OnAwakeUpdate. UID 10
        /// keeps it raised and stores the callback that OnAwakeAnimationFinished needs.
        /// </summary>
        private void OnAwakeVertexDemoFinished(Action<Action> callback)
        {
            if (_curInsideClickedUID != _openNextVertexUID)
            {
                Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.ALLType);
                return;
            }

            _awakeVertexAnimationAdapterCallback = callback;
            StartAwakeAnimation();
        }

        private void OnAwakeUpdateDemoFinished()
        {
            if (_curInsideClickedUID != _openNextVertexUID)
            {
                Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.ALLType);
                return;
            }

            StartAwakeAnimation();
        }

        /// <summary>
        /// Plays the demo of the clicked inner vertex, keyed by inner group then UID, e.g. group 3
        /// and UID 10 give "310". An unknown key returns before the blocking panel turns on.
        /// </summary>
        private void OnAwakeUpdate()
        {
            string key = _curInsideClickedVertexID.ToString() + _curInsideClickedUID.ToString();

            if (!_curInsideVertexInsDict.ContainsKey(key))
            {
                return;
            }
            Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.ALLType, 50);

            _curInsideVertexInsDict[key].StartDemo();
            // The outer vertex owning this inner tree is told to recheck its count after the inner
            // change.
            _curVertexInsDict[_curClickedVertexLevelGroup.ToString() + _curInsideClickedVertexID.ToString()].CheckCurrnetTotalCount();
        }

        /// <summary>
        /// While the info panel is shown, a click comes from the inner tree. curGroup and curUID
        /// then name an inner vertex and are only stored for OnAwakeUpdate.
        /// </summary>
        private void OnAwakeIconClicked(int curGroup, int curUID)
        {
            if (AwakeInfo.DisplaySet.activeInHierarchy)
            {
                _curInsideClickedVertexID = curGroup;
                _curInsideClickedUID = curUID;
                return;
            }

            if (!BaseData<int, AwakeUpgradeData>.Data.ContainsKey((int)_curPlayerInfo.PlayerClass))
            {
                CommonLogger.Error("[UIAwakeList.OnAwakeIconClicked] AwakeUpgradeData not contain key [" + _curPlayerInfo.PlayerClass + "]");
                return;
            }

            if (!BaseData<int, AwakeUpgradeData>.Data[(int)_curPlayerInfo.PlayerClass].OutSideVertexKeyToInsideDataGroupDict.ContainsKey(curUID))
            {
                CommonLogger.Error("[UIAwakeList.OnAwakeIconClicked] OutSideVertexKeyToInsideDataGroupDict not contain key [" + curUID + "]");
                return;
            }

            // An outer click: the level group and vertex ID are stored, and the inner UID is reset
            // to 1 so an earlier inner selection cannot carry over.
            _curClickedVertexLevelGroup = curGroup;
            _curInsideClickedVertexID = curUID;
            _curInsideClickedUID = 1;
            AwakeUpgradeData curAwakeGroup = BaseData<int, AwakeUpgradeData>.Data[(int)_curPlayerInfo.PlayerClass];
            List<AwakeData> curAwakeList = curAwakeGroup.OutSideVertexKeyToInsideDataGroupDict[curUID].AwakeInsideDataList;
            // The inner tree is built only in the callback that AwakeInfo.TurnOn receives, and the
            // search highlight runs after the vertices exist.
            AwakeInfo.TurnOn(curUID, () =>
            {
                SetVertexAndEdge(InfoParentTrans, curAwakeGroup, curAwakeList,
                    _curInsideEdgeInsDict, _curInsideVertexInsDict);
                SetSearchingSkillVertexState(AwakeData.Type.InSide);
            });
        }

        /// <summary>
        /// curDataClass is the AwakeGroupData or AwakeUpgradeData that GetNextVertexAwakeData
        /// searches to resolve each edge's far end.
        /// </summary>
        private void SetVertexAndEdge(Transform iconParentTrans, object curDataClass, List<AwakeData> awakeList,
            Dictionary<Vector2, GameObject> edgeInsDict, Dictionary<string, UIAwakeVertex> vertexInsDict)
        {
            for (int i = 0; i < awakeList.Count; i++)
            {
                AwakeData curAwakeData = awakeList[i];
                UIAwakeVertex awakeVertex;
                SetVertex(iconParentTrans, curAwakeData, out awakeVertex,
                    vertexInsDict);
                SetVertexEdge(iconParentTrans, curAwakeData, awakeVertex, curDataClass,
                    edgeInsDict);//init when awakeVertex is finished

                // Runs after the edges are set, since SetVertexEdge registers the edge sprites on
                // this vertex.
                awakeVertex.CheckCurrentVertexState(curAwakeData);
            }
        }


        private void SetVertex(Transform iconParent, AwakeData awakeData, out UIAwakeVertex awakeVertex,
            Dictionary<string, UIAwakeVertex> vertexInsDict)
        {
            GameObject vertexIns = InstantiateIcon(iconParent, awakeData.VertexType,
                            _curIconAssetDict, awakeData.VertexPositionX, awakeData.VertexPositionY);

            awakeVertex = vertexIns.GetComponent<UIAwakeVertex>();
            awakeVertex.Initialize(_curPlayerInfo.PlayerClass, awakeData);
            // Only the first vertex with a given key is stored, while any duplicate still gets
            // instantiated in the hierarchy.
            string key = awakeData.VertexGroup.ToString() + awakeData.VertexID.ToString();
            if (!vertexInsDict.ContainsKey(key))
            {
                vertexInsDict.Add(key, awakeVertex);
            }
        }

        private void SetVertexEdge(Transform iconParent, AwakeData curAwakeData,
            UIAwakeVertex awakeVertex, object group, Dictionary<Vector2, GameObject> edgeInsDict)
        {
            // Entries whose NextVertexID is 0 are skipped and draw no edge.
            for (int j = 0; j < curAwakeData.EdgeDataList.Count; j++)
            {
                if (curAwakeData.EdgeDataList[j].NextVertexID == 0)
                    continue;
                EdgeData curEdgeData = curAwakeData.EdgeDataList[j];
                AwakeData nextVertexData = GetNextVertexAwakeData(curAwakeData.VertexGroup, curEdgeData.NextVertexID, group);

                if (nextVertexData == null)
                {
                    CommonLogger.Error("[UIAwakeList.SetVertexEdge] NextVertexData is null");
                    // A missing next vertex returns rather than continues, so the remaining edges
                    // of this vertex are not drawn.
                    return;
                }

                float edgePosX, edgePosY;
                SetEdgePosition(j, curAwakeData, nextVertexData, out edgePosX, out edgePosY);

                GameObject edgeIns = GetEdgeInstance(iconParent, new Vector2(edgePosX, edgePosY),
                            curEdgeData.EdgeType, edgeInsDict);

                if (edgeIns == null)
                {
                    CommonLogger.Error("[UIAwakeList.SetVertexEdge] EdgeIns is null");
                    return;
                }

                Transform edgeTran = edgeIns.transform;
                if (curEdgeData.EdgeRotation != 0)
                {
                    // Only the z angle is taken from EdgeRotation, and a rotation of 0 leaves the
                    // prefab's rotation unchanged.
                    edgeTran.localRotation = Quaternion.Euler(new Vector3(edgeTran.localRotation.x, edgeTran.localRotation.y, curEdgeData.EdgeRotation));
                }
                // EdgeTime multiplies the x scale, e.g. EdgeTime 3 turns a scale of 1 into 3.
                edgeTran.localScale = new Vector3(edgeTran.localScale.x * curEdgeData.EdgeTime, edgeTran.localScale.y, edgeTran.localScale.z);

                // Prefixes the owning vertex's key to the name, e.g. "25 " plus the prefab's name,
                // to tell edges apart in the hierarchy.
                edgeIns.name = (curAwakeData.VertexGroup.ToString() + curAwakeData.VertexID.ToString()) + " " + edgeIns.name;
                // The true argument includes inactive child sprites as well.
                UISprite[] edgeSpriteChilds = edgeIns.GetComponentsInChildren<UISprite>(true);

                SetSpriteWidthAndCheckType(edgeSpriteChilds, nextVertexData, awakeVertex, j, curEdgeData.IsOpenFillInverse);
            }
        }
        private void SetEdgePosition(int edgeIndex, AwakeData curAwakeData, AwakeData nextVertexData,
            out float edgePosX, out float edgePosY)
        {

            // Inner edges use the position stored on the edge data. Outer edges sit at the
            // midpoint of their two vertices, e.g. (0,0) and (200,100) give (100,50).
            if (curAwakeData is AwakeInsideData)
            {
                edgePosX = (float)curAwakeData.EdgeDataList[edgeIndex].PosX;
                edgePosY = (float)curAwakeData.EdgeDataList[edgeIndex].PosY;
            }
            else
            {
                edgePosX = (curAwakeData.VertexPositionX + nextVertexData.VertexPositionX) / 2;
                edgePosY = (curAwakeData.VertexPositionY + nextVertexData.VertexPositionY) / 2;
            }
        }

        /// <summary>
        /// Only sprites of type Filled are registered on the vertex, together with the next vertex,
        /// the edge index and the inverse flag. Sprites of any other type are left alone.
        /// </summary>
        private void SetSpriteWidthAndCheckType(UISprite[] edgeSpriteChilds, AwakeData nextVertexData, UIAwakeVertex awakeVertex, int edgeIndex, int isInvert)
        {
            for (int i = 0; i < edgeSpriteChilds.Length; i++)
            {
                if (edgeSpriteChilds[i].type == UISprite.Type.Filled)
                {
                    awakeVertex.AddNextVertexDataAndEdgeSprite(nextVertexData, edgeSpriteChilds[i], edgeIndex, isInvert);
                }
            }
        }

        /// <summary>
        /// Highlights the first vertex of the searched skill's group that the player has not
        /// opened. At most one vertex is highlighted per call, because the loop breaks after the
        /// first hit.
        /// </summary>
        private void SetSearchingSkillVertexState(AwakeData.Type curDataType)
        {
            if (_curSearchingSkillID == -1)
            {
                return;
            }

            if (!BaseData<int, SkillMainData>.Data.ContainsKey(_curSearchingSkillID))
            {
                CommonLogger.Error("[UIAwakeList.SetSearchingSkillVertexState] SkillMainData not contain key [" + _curSearchingSkillID + "]");
                return;
            }

            SkillMainData curSkillMainData = BaseData<int, SkillMainData>.Data[_curSearchingSkillID];
            if (!BaseData<int, AwakeUpgradeData>.Data[(int)_curPlayerInfo.PlayerClass]
                    .SkillGroupIDToSkillListDict.ContainsKey(curSkillMainData.GroupID))
            {
                CommonLogger.Error("[UIAwakeList.SetSearchingSkillVertexState] AwakeUpgradeData.SkillGroupIDToSkillListDict not contain key"
                     + " [" + curSkillMainData.GroupID + "]");
                return;
            }
            List<AwakeData> awakeDataList = BaseData<int, AwakeUpgradeData>.Data[(int)_curPlayerInfo.PlayerClass]
                                                            .SkillGroupIDToSkillListDict[curSkillMainData.GroupID];

            for (int i = 0; i < awakeDataList.Count; i++)
            {
                int curDataGroupControlKey = awakeDataList[i].VertexGroup;
                int curDataVertexID = awakeDataList[i].VertexID;

                //已经点亮了此技能
                if (BasePlayerInfoMediator<MainUIMediator>.Instance.AwakeOpenVertexDict.ContainsKey(
                                                curDataGroupControlKey.ToString() + curDataVertexID.ToString()))
                {
                    continue;
                }
                int curLevelGroup = AwakeGroupData.GetLevelGroupByVertexID((int)_curPlayerInfo.PlayerClass, curDataGroupControlKey);

                // In the inner tree the first unopened entry decides the outcome. When it belongs
                // to an outer vertex other than the open one, the method returns without
                // highlighting anything.
                if (curDataType == AwakeData.Type.InSide)
                {
                    //查看行为不是在当前正在查看的外边界内部行为（此时查找没有意义）
                    if (curLevelGroup != _curClickedVertexLevelGroup || curDataGroupControlKey != _curInsideClickedVertexID)
                    {
                        return;
                    }
                }

                // Outer keys pair the level group with the entry's group, which is the owning
                // outer vertex's ID. Inner keys pair the entry's group with its own ID, matching
                // how each dictionary was filled.
                string groupUIDKey = curDataType == AwakeData.Type.OutSide ? curLevelGroup.ToString() + curDataGroupControlKey.ToString()
                                                                : curDataGroupControlKey.ToString() + curDataVertexID.ToString();
                Dictionary<string, UIAwakeVertex> curVertexDict =
                    curDataType == AwakeData.Type.OutSide ? _curVertexInsDict : _curInsideVertexInsDict;
                if (!curVertexDict.ContainsKey(groupUIDKey))
                {
                    CommonLogger.Error("[UIAwakeList.SetSearchingSkillVertexState] CurVertexDict not contain key [" + groupUIDKey + "]");
                    continue;
                }

                UIAwakeVertex curVertex = curVertexDict[groupUIDKey];
                if (curVertex == null)
                {
                    CommonLogger.Error("[UIAwakeList.SetSearchingSkillVertexState] CurVertex is null");
                    continue;
                }

                if (curDataType == AwakeData.Type.OutSide)
                {
                    AwakeData searchAwakeData = BaseData<int, AwakeGroupData>.Data[(int)_curPlayerInfo.PlayerClass]
                                                    .VertexIDToAwakeDataDict[curDataGroupControlKey.ToString()];
                    Transform scrollViewTran = ScrollView.transform;

                    AwakeSpringPanel.strength = 10;
                    // Scrolls the content left by the outer vertex's x when that x is positive,
                    // e.g. x 800 gives target -800. Otherwise it returns to 0.
                    AwakeSpringPanel.target = new Vector3(searchAwakeData.VertexPositionX > 0
                         ? -searchAwakeData.VertexPositionX : 0, scrollViewTran.localPosition.y, scrollViewTran.localPosition.z);
                    AwakeSpringPanel.enabled = true;
                }

                curVertex.StartSearchingEffect();
                break;
            }
        }

        /// <summary>
        /// Returns null when the type has no cached asset or the instance is not a GameObject.
        /// Callers reach this only after every icon has loaded.
        /// </summary>
        private GameObject InstantiateIcon(Transform iconParent, int iconType, Dictionary<int, UnityEngine.Object> assetDict, float posX, float posY)
        {
            if (!assetDict.ContainsKey(iconType))
            {
                CommonLogger.Error("[UIAwakeList.Init] CurIconAssetDict not contain key [" + iconType + "]");
                return null;
            }
            GameObject iconIns = UnityEngine.Object.Instantiate(assetDict[iconType]) as UnityEngine.GameObject;

            if (iconIns == null)
            {
                CommonLogger.Error("[UIAwakeList.Init] Vertex is null");
                return null;
            }

            // SetParent keeps the world transform by default, which alters the local scale, so the
            // scale is reset to 1 after the position is set.
            iconIns.transform.SetParent(iconParent);
            iconIns.transform.localPosition = new Vector3(posX, posY, 0);
            iconIns.transform.localScale = new Vector3(1, 1, 1);

            return iconIns;
        }

        /// <summary>
        /// The first request at a position creates the edge. Later requests at the same position
        /// return that instance, including a null stored when instantiation failed.
        /// </summary>
        private GameObject GetEdgeInstance(Transform iconParent, Vector2 edgePos, int edgeType, Dictionary<Vector2, GameObject> edgeInsDict)
        {
            if (!edgeInsDict.ContainsKey(edgePos))
            {
                edgeInsDict.Add(edgePos, InstantiateIcon(iconParent, edgeType, _curIconAssetDict, edgePos.x, edgePos.y));
            }

            return edgeInsDict[edgePos];
        }

        private AwakeData GetNextVertexAwakeData(int groupKey, int nextVertexID, object targetGroup)
        {

            if (targetGroup == null)
            {
                CommonLogger.Error("[UIAwakeList.GetNextVertexAwakeData] TargetGroup is null");
                return null;
            }

            if (!(targetGroup is AwakeGroupData) && !(targetGroup is AwakeUpgradeData))
            {
                CommonLogger.Error("[UIAwakeList.GetNextVertexAwakeData] Invalid Object");
                return null;
            }

            // Outer data is keyed by the next vertex ID alone. Inner data is keyed by group then
            // ID, e.g. group 3 and next ID 12 give "12" for outer data and "312" for inner data.
            Dictionary<string, AwakeData> curTargetDict = targetGroup is AwakeGroupData ? (targetGroup as AwakeGroupData).VertexIDToAwakeDataDict
                                                                                            : (targetGroup as AwakeUpgradeData).GroupPlusUIDToAwakeDataDict;

            string nextVertexKey = targetGroup is AwakeGroupData ? nextVertexID.ToString()
                                                                    : groupKey.ToString() + nextVertexID.ToString();

            if (!curTargetDict.ContainsKey(nextVertexKey))
            {
                CommonLogger.Error("[UIAwakeList.GetNextVertexAwakeData] CurTargetDict not contain key [" + nextVertexKey + "]");
                return null;
            }

            return curTargetDict[nextVertexKey];
        }


        /// <summary>
        /// Runs once for each asset load started in SetIconAssetDict. The loaded object's name must
        /// match a prefab name to be counted.
        /// </summary>
        void IconCallback(UnityEngine.Object downloadedObj, List<object> paraObj)
        {

            if (downloadedObj == null)
            {
                CommonLogger.Error("[UIAwakeList.IconCallback] DownloadedObj is null");
                return;
            }

            if (!_curIconNameToTypeDict.ContainsKey(downloadedObj.name))
            {
                CommonLogger.Error("[UIAwakeList.IconCallback] CurIconNameToTypeDict not contain key [" + downloadedObj.name + "]");
                return;
            }

            // Only objects whose name is a key of _curIconNameToTypeDict count. The tree is built
            // when the stored icons number the length of _curPrefabNameList.
            _curIconAssetDict[_curIconNameToTypeDict[downloadedObj.name]] = downloadedObj;

            // The flag is set before the callback runs, so the tree is built only once, e.g. when
            // the 11th distinct icon arrives for the 11 names.
            if (!_isInitAssetOnce && _curPrefabNameList.Count == _curIconAssetDict.Count)
            {
                _isInitAssetOnce = true;
                _assetLoadFinishedCallback();

                return;
            }
        }

        /// <summary>
        /// Receives the animation prefab and hides the tree and the info panel. It then builds the
        /// avatar, and once the avatar exists, places the camera and starts the effect, the
        /// animator trigger, the voice and the timer.
        /// </summary>
        void AnimationCallback(GameObject downloadedGameObject, List<object> paraObj)
        {
            if (downloadedGameObject == null)
            {
                CommonLogger.Error("[UIAwakeList.AnimationCallback] DownloadedGameObject is null");
                return;
            }

            if (!_genderToCareerToAwakeEffectNameDict.ContainsKey((int)_curPlayerInfo.PlayerGender))
            {
                CommonLogger.Error("[UIAwakeList.AnimationCallback] _genderToCareerToAwakeEffectNameDict not contain key [" + _curPlayerInfo.PlayerGender + "]");
                return;
            }

            if (!_genderToCareerToAwakeEffectNameDict[(int)_curPlayerInfo.PlayerGender].ContainsKey((int)_curPlayerInfo.PlayerClass))
            {
                CommonLogger.Error("[UIAwakeList.AnimationCallback] _genderToCareerToAwakeEffectNameDict[_curPlayerInfo.PlayerGender] not contain key "
                                + "[" + _curPlayerInfo.PlayerClass + "]");
                return;
            }

            //按钮禁用逻辑
            Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.ALLType);

            AwakeInfo.Panel.alpha = 0;
            AwakeInfo.WeaponRootWidget.alpha = 0;
            Transform weaponRootTransform = AwakeInfo.WeaponRoot.transform;
            for (int i = 0; i < weaponRootTransform.childCount; i++)
            {
                weaponRootTransform.GetChild(i).gameObject.SetActive(false);
            }
            ScrollView.gameObject.SetActive(false);

            // This local action, not the method of the same name, is handed to CreateAvatar and
            // receives the created avatar.
            Action<GameObject> StartAwakeAnimation = (roleAvatar) =>
                {
                    var uiAwakeCompoent = downloadedGameObject.GetComponent<UIAwakeAnimationController>();
                    if (uiAwakeCompoent != null)
                    {
                        uiAwakeCompoent.SetEvent(OnSkipClicked);
                    }

                    // With a null cameraParent, SetParent(null) moves the camera to the scene root
                    // and the zero local position places it at the world origin.
                    Action<Transform> playAnimation = (cameraParent) =>
                        {
                            AudioPrefabController.Instance.PlayAudio("S_Awaking", AudioPrefabController.AudioType.Music);

                            Camera awakeCamera = AvatarManager.Instance.CurrentCamera;

                            if (awakeCamera != null)//相机设定
                            {
                                var rotation = new Quaternion();
                                rotation.eulerAngles = new Vector3(0, -180, 0);
                                awakeCamera.transform.SetParent(cameraParent);
                                awakeCamera.transform.localPosition = Vector3.zero;
                                awakeCamera.transform.localRotation = rotation;
                                awakeCamera.fieldOfView = _awakeAniCameraFOV;
                            }

                            // Play Effect
                            EffectManager.StartEffect(roleAvatar,
                                _genderToCareerToAwakeEffectNameDict[(int)_curPlayerInfo.PlayerGender][(int)_curPlayerInfo.PlayerClass], 1f, false);


                            _awakeAnimation = downloadedGameObject;
                            _curPlayerModel = roleAvatar;
                            // The avatar must have an Animator with an "Awake" trigger.
                            _curPlayerModel.GetComponent<Animator>().SetTrigger("Awake");
                            // Starting the counter here means AnimationDuration is measured from
                            // when playback begins, not from when the prefab loaded.
                            _isOpenCounter = true;

                            PlayAwakeVoice(AwakeDelay);
                        };


                    // When the camera rig cannot be loaded, the animation still plays with no
                    // camera parent.
                    UnityEngine.Object cameraAnimatorObject = Resources.Load("HumanWake_Camera_New");
                    Transform cameraConnector = null;

                    if (cameraAnimatorObject == null)
                    {
                        CommonLogger.Error("[UIAwakeList.AnimationCallback] cameraAnimator is null");
                        playAnimation(cameraConnector);
                        return;
                    }

                    // The instance is kept in _cameraAnimatorObjectCache so ReleaseGameObjects can
                    // destroy it afterwards.
                    GameObject cameraAnimatorObjectIns = _cameraAnimatorObjectCache = UnityEngine.Object.Instantiate(cameraAnimatorObject) as GameObject;

                    UIAwakeEffectTarget effectTarget = _cameraAnimatorObjectCache.GetComponentInChildren<UIAwakeEffectTarget>();
                    // Without an effect target the rig is discarded at once and its field cleared,
                    // and the animation plays with no camera parent.
                    if (effectTarget == null)
                    {
                        CommonLogger.Error("[UIAwakeList.AnimationCallback] effectTarget is null");
                        _cameraAnimatorObjectCache.SetActive(false);
                        _cameraAnimatorObjectCache = null;
                        Destroy(cameraAnimatorObjectIns);
                        playAnimation(cameraConnector);
                        return;
                    }

                    Animator cameraAnimator = cameraAnimatorObjectIns.GetComponent<Animator>();

                    // The camera is attached to the effect target first, and the rig's animator is
                    // then triggered "Male" or "Female" by the player's gender.
                    playAnimation(cameraConnector = effectTarget.transform);
                    cameraAnimator.SetTrigger(_curPlayerInfo.PlayerGender == (int)Gender.MALE
                        ? "Male" : "Female");
                };

            // Settings used when building the avatar: the "Avatar" mask and the UI model shader.
            BaseCombineSetting setting = new BaseCombineSetting();
            setting.MaskName = "Avatar";
            setting.ShaderName = "WB_InGame/Model_UI";

            StartCoroutine(AvatarManager.Instance.CreateAvatar(AvatarEquipHelper.Instance.HumanCurrentData,
                _curPlayerInfo, null, setting, StartAwakeAnimation));
        }

        void PlayAwakeVoice(float seconds)
        {

            VoiceController vc = MainPlayerInfoComponent.Current.GetComponent<VoiceController>();
            // Plays the awakening voice with the delay received from AwakeDelay.
            vc.Play(VoiceController.Voice.Awake, 0, seconds);
        }

        void StopAwakeVoice()
        {
            // Cuts the awakening voice off when the animation finishes early or on time.
            VoiceController vc = MainPlayerInfoComponent.Current.GetComponent<VoiceController>();
            vc.Stop();
        }
        #endregion
    }

}
