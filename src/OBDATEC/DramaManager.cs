/*
 * Runs a drama group, which is a timed list of drama entries where each entry loads or reuses an
 * actor prefab and plays an action on it. SetGroup is the entry point. On a placeholder instance
 * it queues the call's three arguments and starts loading the real manager prefab, and
 * ExecuteEntryPoint reads those arguments back in the same order. On a loaded instance, StartPlay
 * steps through the entries using WaitTime and State. PlayDrama sends actor loads one at a time
 * through a shared queue, and actions remove themselves from CurrentActions when they finish.
 * TurnOff restores input, music and the camera and runs the finish callback, then DelayTurnOff
 * fades out and releases the actors.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using OBDATEC.Common;
using Zenlebex.Framework;

namespace OBDATEC
{
    public partial class DramaManager 
    {
        #region Fake
        private static DramaManager _instance;
        public static DramaManager Instance
        {
            get
            {
                // With no instance yet, a bare GameObject gets the component and is flagged as
                // downloading, so the first SetGroup on it takes the deferred-load path.
                if (_instance == null)
                {
                    GameObject fakeObject = new GameObject("Fake_DramaManager");
                    _instance = fakeObject.AddComponent<DramaManager>();
                    _instance.IsDownloadingFake = true;
                }
                return _instance;
            }
        }

        /// <summary>
        /// The setter casts with as, so assigning anything that is not a DramaManager sets
        /// _instance to null, and the next Instance read creates a new placeholder.
        /// </summary>
        public override MonoBehaviour FakeInstance
        {
            get
            {
                return _instance;
            }
            set
            {
                _instance = value as DramaManager;
            }
        }

        [ContextMenu("Test Drama Group")]
        public void Execute()
        {
            // Plays TestGroup with no finish callback, from the inspector context menu.
            SetGroup(TestGroup, null);
        }

        public override void ExecuteEntryPoint(System.Collections.Queue funParams)
        {
            // The dequeue order must match the enqueue order in SetGroup (group id, callback,
            // release flag); the casts throw if the queue holds other types. The call goes through
            // Instance, not this.
            Instance.SetGroup(
                (int)funParams.Dequeue(),
                (System.Action)funParams.Dequeue(),
                (bool)funParams.Dequeue());
        }
        #endregion
    }

    public partial class DramaManager : FakeBehaviour
    {
        #region Const
        /// <summary>
        /// Actor prefabs load from this prefix plus the prefab name from DramaActorData.
        /// </summary>
        private const string _resPath = "ResourcesAB/DramaActor/";
        private const string _resName = "DramaManager";
        #endregion

        #region Enum
        public enum DramaState
        {
            Idle,
            Playing,
            Pause,
        }

        public enum DramaPivot 
        {
            LeftOutside,
            Left,
            Center,
            Right,
            RightOutside,

        }
        #endregion
       
        #region Class
        public class DramaActorParam
        {
            public string ActorPrefab;
            public string ActorTexture;
            public DramaData ActorDramaData;
        }
        #endregion

        #region Field
        #region Public
        /// <summary>
        /// Playing lets StartPlay advance, Pause holds it until the trigger is clicked, and Idle
        /// ends its loop.
        /// </summary>
        public DramaState State;
        public Transform[] Pivots;
        public Transform ActorStage;
        public GameObject Controller;
        public UIButton SkipButton;
        public Collider SkipCollider;   
        public UIEventTrigger DramaTrigger;
        public Vector3 ShakeDirectionVertical = Vector3.up;
        public Vector3 ShakeDirectionHorizontal = Vector3.right;
        public float ShakeRange = 4.0f;
        public float ShakeDuration = 0.3f;
        public float FadeDuration = 0.2f;
        public float MoveDuration = 0.2f;
        public float NoneTalkerColor = 0.3f;
        public float TimePerWord = 0.05f;
        public float EffectDuration = 1.0f;// 這邊的效果應該要和時間綁定,所以不能獨立成一個檔案
        public float GuideFadeInOutDuration = 1.0f; // 也是和時間綁定的
        public int EffectHeight = 270; // 要上下移動的特效高度,依照現在的UI模版是高度的二分之一，所以设定270,同样也是和配置绑定的

        public string ClickedSound;
        public int TestGroup;
        public static float DelayTurnOffTime = 0;//避免最後一句關掉後還有點擊，延遲關掉的時間
        #endregion

        #region Private
        /// <summary>
        /// Actor loads waiting their turn; PlayDrama adds to it while a load is running and
        /// StartCheckActorDownloadQueue takes them out one at a time.
        /// </summary>
        private Queue<DramaActorParam> _asycPrefabQueue = new Queue<DramaActorParam>();
        /// <summary>
        /// Set by SetGroup and cleared by TurnOff; DelayTurnOff reads a non-null value as a new
        /// group having started during its wait.
        /// </summary>
        private System.Action _onFinishedCallback;
        private bool _isReleaseResourcesOnTurnOff = true;
        private bool _isStartDownloadActor = false;
        private float _waitingTime = 0;
        /// <summary>
        /// Number of actors that still have to report finishing their disappear before
        /// ReleaseAllActors runs.
        /// </summary>
        private int _turnOffPendingCounter = 0;
        private List<BaseDramaAction> _actions = new List<BaseDramaAction>();
    	/// <summary>
    	/// Loaded actors kept for reuse by later entries and groups, so a prefab is only loaded
    	/// again when its name is not found here.
    	/// </summary>
    	private Dictionary<string, BaseDramaActor> _actors = new Dictionary<string, BaseDramaActor>();
        /// <summary>
        /// The DramaCharacter subset of _actors, under the same names; SetTalkers works on it.
        /// </summary>
        private Dictionary<string, DramaCharacter> _characters = new Dictionary<string, DramaCharacter>();
        #endregion

        #endregion

        #region Property
        /// <summary>
        /// Actions currently playing; while it is non-empty a trigger click skips them instead of
        /// advancing the group.
        /// </summary>
        protected List<BaseDramaAction> CurrentActions
        {
            get
            {
                if (_actions == null)
                {
                    _actions = new List<BaseDramaAction>();
                }
                return _actions;
            }
        }

        /// <summary>
        /// True while a chain of actor loads is running; other entries queue up behind it.
        /// </summary>
        private bool IsStartDownloadActor
        {
            get { return _isStartDownloadActor; }
            set { _isStartDownloadActor = value; }
        }

        /// <summary>
        /// Seconds left before StartPlay takes the next entry; set from each entry's During and
        /// reset to zero by a click.
        /// </summary>
        private float WaitTime
        {
            get { return _waitingTime; }
            set { _waitingTime = value; }
        }
        #endregion
    }

    public partial class DramaManager : FakeBehaviour
    {
        #region function
        /// <summary>
        /// Returns true when the group starts now. Returns false when the call is deferred to the
        /// prefab load, or when the group id is unknown, in which case the callback has already
        /// run.
        /// </summary>
        public bool SetGroup(int groupID, System.Action callback, bool isReleaseResourcesOnTurnOff = true)
        { 
            if (IsDownloadingFake)
            {
                // The placeholder reports Playing right away. The three arguments go into the
                // queue in the order ExecuteEntryPoint takes them out.
                State = DramaState.Playing;
                Queue quene = new Queue();
                quene.Enqueue(groupID);
                quene.Enqueue(callback);
                quene.Enqueue(isReleaseResourcesOnTurnOff);

                FakeDownloadInstance fid = new FakeDownloadInstance();
                fid.SetStartSetting(this, quene, "OBDATEC", _resName);
                StartCoroutine(
                    UIPrefabManager.Instance.InstancePrefabAsync(
                    gameObject, 
                    fid.DownloadCallback, 
                    "ResourcesAB/CommonUINew/DramaManager", 
                    DownloadParent,
                    true));
                return false;
            }

            // Runs the caller's callback at most once; it nulls the captured variable, so later
            // calls from TurnOff or a click with no group do nothing.
            Action callbackWrapper = () =>
                {
                    if (callback != null)
                    {
                        callback();
                        callback = null;
                    }
                };

            if (!BaseData<int, DramaGroupData>.Data.ContainsKey(groupID))
            {
                callbackWrapper();
                callbackWrapper = null;
                Debug.LogError("[DramaManager.SetGroup] Group [" + groupID + "] is not exist");
                return false;
            }

            DramaGroupData group = BaseData<int, DramaGroupData>.Data[groupID];
            EventDelegate.Callback trickEvent = delegate
            { 
                OnTriggerClicked(group, callbackWrapper); 
            };
            _isReleaseResourcesOnTurnOff = isReleaseResourcesOnTurnOff;
            _onFinishedCallback = callbackWrapper;
            // Clearing first means a click only reaches the current group, not handlers left by a
            // previous SetGroup.
            DramaTrigger.onClick.Clear();
            DramaTrigger.onClick.Add(new EventDelegate(trickEvent));
            // StartCoroutine runs StartPlay up to its first yield, and that first pass already
            // plays the first entry, so TurnOn has to hide leftover actors before it.
            TurnOn();
            StartCoroutine(StartPlay(group, _asycPrefabQueue));
            return true;
        }

        /// <summary>
        /// Highlights the speaker among the visible characters. Keys are actor asset names, so
        /// talker must match one of them, and a null or empty talker changes nothing. Null entries
        /// are logged and inactive characters are skipped. Every colour and depth is set before any
        /// scaling.
        /// </summary>
        public void SetTalkers(string talker)
        {
            if (string.IsNullOrEmpty(talker))
            {
                return;
            }
            List<DramaCharacter> actors = new List<DramaCharacter>();
            foreach (string key in _characters.Keys)
            {
                if (_characters[key] == null)
                {
                    Debug.LogError("[DramaManager.SetTalkers] characters key [" + key + "]'s value is null");
                    continue;
                }
                if (!_characters[key].gameObject.activeInHierarchy)
                {
                    continue;
                }
                _characters[key].SetColorAndDepth(key == talker);
                actors.Add(_characters[key]);
            }
            for (int i = 0; i < actors.Count; i++)
            {
                actors[i].SetCharacterScale();
            }
            actors.Clear();
            actors = null;
        }
        
        /// <summary>
        /// Shows the drama UI, stops the player from moving and clears pending touches, hides
        /// actors left from an earlier group, blocks main-camera input, and points the skip button
        /// at TurnOff.
        /// </summary>
        private void TurnOn()
        {
            gameObject.SetActive(true);
            Controller.SetActive(true);
            SkipButton.gameObject.SetActive(true);
            SetMovingState(Protocol.EntityBase.MovingState.Ignored);
            DisappearAllActor();
            CameraManager.SetCameraCanReceiveEvent(UnityEngine.Camera.main, false);
            if (SkipButton != null)
            {
                SkipButton.onClick.Clear();
                SkipButton.onClick.Add(new EventDelegate(TurnOff));
            }
        }


        /// <summary>
        /// A placeholder instance never shuts down here. Setting Idle ends the StartPlay loop on
        /// its next check. Movement, scene music and camera input are restored around the finish
        /// callback.
        /// </summary>
        private void TurnOff()
        {
            if (IsDownloadingFake)
            {
                return;
            }
            State = DramaState.Idle;
            SetMovingState(Protocol.EntityBase.MovingState.Idle);
            Controller.SetActive(false);
            SkipButton.gameObject.SetActive(false);
            PlaySceneMusic();
            _onFinishedCallback();
            _onFinishedCallback = null;
            CameraManager.SetCameraCanReceiveEvent(UnityEngine.Camera.main, true);
            StartCoroutine(DelayTurnOff());
        }

        IEnumerator DelayTurnOff()
        {
            //如果设定需要等待，会在等待时间过后隐藏
            if (DelayTurnOffTime > 0)
                yield return new WaitForSeconds(DelayTurnOffTime);

            //如果后面又有剧情触发，那么就不应该关闭
            if (_onFinishedCallback != null)                  
                yield break;

            // When the release flag is false, only Controller was hidden, in TurnOff; the manager
            // object and its actors stay as they are.
            if (_isReleaseResourcesOnTurnOff)
            {
                // Each actor reports through TurnOffPendingCallBack once it has faded, and the
                // last report releases them all. The wait of FadeDuration lets the fade show
                // before anything is hidden.
                DisappearAllActor(true);
                yield return new WaitForSeconds(FadeDuration);
                if (_onFinishedCallback != null)
                {
                    yield break; // drama group has new action, cancel turn off controller
                }
                Controller.SetActive(false);
                gameObject.SetActive(false);
            } 
        }

        /// <summary>
        /// Sets the counter to the number of actors. Inactive actors count down at once, and active
        /// ones count down when their Disappear ends. Example: 3 actors, one inactive: 3 drops to 2
        /// right away, and the two Disappear callbacks take it to 0, which releases everything.
        /// Without releaseAfterDisappear no callback is passed and the counter is not used. With no
        /// actors nothing counts down, so nothing is released.
        /// </summary>
        private void DisappearAllActor(bool releaseAfterDisappear = false)
        {
            Action callback = null; 
            if (releaseAfterDisappear) 
            {
                callback = TurnOffPendingCallBack; 
            }
            _turnOffPendingCounter = _actors.Count;
            foreach (BaseDramaActor actor in _actors.Values)
            {
                if (!(actor as MonoBehaviour).gameObject.activeSelf)
                {
                    if (callback != null) callback();
                    continue;
                }
                actor.Clear();
                actor.Disappear(true, callback);
            }
        }

        private void TurnOffPendingCallBack()
        {
            // Release happens on the call that brings the counter to zero or below.
            _turnOffPendingCounter--;
            if (_turnOffPendingCounter <= 0)
            {
                ReleaseAllActors();
            } 
        }

        private void ReleaseAllActors()
        {
            foreach (BaseDramaActor actor in _actors.Values)
            {
                actor.Release();
            }
            // Unloads assets that nothing references any more after the actors release theirs.
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Uses the current scene's name as the track unless its SceneElement entry has a BGM other
        /// than "0". It only starts playback when that track differs from NowBgmName, so a track
        /// that is already playing is not restarted.
        /// </summary>
        private void PlaySceneMusic()
        {
            string bgmName = SceneManager.Instance.CurrentSceneName;
            if (BaseData<int, SceneElement>.Data.ContainsKey(AvatarHelper.Instance.SceneElementID) &&
                BaseData<int, SceneElement>.Data[AvatarHelper.Instance.SceneElementID].BGM.CompareTo("0") != 0)
            {
                bgmName = BaseData<int, SceneElement>.Data[AvatarHelper.Instance.SceneElementID].BGM;
            }
            if (bgmName.CompareTo(AvatarHelper.Instance.NowBgmName) != 0)
            {
                AudioPrefabController.Instance.PlayAudio(bgmName, AudioPrefabController.AudioType.Music, true);
            }
        }

        private void PlayDrama(DramaData dramaData, Queue<DramaActorParam> downloadActorQueue)
        {
            // An unknown actor id skips the entry; StartPlay has already advanced the index and
            // set WaitTime for it.
            if (!BaseData<int, DramaActorData>.Data.ContainsKey(dramaData.ActorID))
            {
                Debug.LogError("[DramaManager.PlayDrama] DramaActorData not contain key [" + dramaData.ActorID + "]");
                return;
            }
            DramaActorData actorData = BaseData<int, DramaActorData>.Data[dramaData.ActorID];

            // 如果正在下載演出角色, 則排隊等待
            if (IsStartDownloadActor)
            {
                DramaActorParam param = new DramaActorParam();
                param.ActorDramaData = dramaData;
                param.ActorPrefab = actorData.PrefabName;
                param.ActorTexture = actorData.TextureName;
                downloadActorQueue.Enqueue(param);
                return;
            }
            IsStartDownloadActor = true;
            StartDownloadActor(actorData.PrefabName, actorData.TextureName, dramaData, downloadActorQueue);
        }

        /// <summary>
        /// A cached actor is re-initialised with the new texture and played at once, before the
        /// queue moves on, all in the same call. New actors are stored under the loaded asset's
        /// name while the lookup uses actorPrefabName, so reuse depends on the two being equal.
        /// </summary>
        private void StartDownloadActor(string actorPrefabName, string actorTextureName, DramaData dramaData, Queue<DramaActorParam> downloadActorQueue)
        {
            Dictionary<string, BaseDramaActor> actorInstances = _actors;

            // cache actors
            if (actorInstances.ContainsKey(actorPrefabName))
            {
                actorInstances[actorPrefabName].Init(actorTextureName);
                StartDramaAction(actorInstances[actorPrefabName], dramaData);
                StartCheckActorDownloadQueue(downloadActorQueue);
                return;
            }
            
            // prase param
            UIPrefabManager.UnityObjectCallback callback = (UnityEngine.Object donwloadActor, List<object> listParam) =>
            {
                // On a failed load the queue still moves on; otherwise IsStartDownloadActor would
                // stay true and every later entry would wait in the queue.
                if (donwloadActor == null)
                {
                    Debug.LogError("[DramaManager.DramaActorCallback] Cannot find talker in : [" + _resPath + actorPrefabName + "]");
                    StartCheckActorDownloadQueue(downloadActorQueue);
                    return;
                }

                // create actors
                GameObject actorObj = UnityEngine.Object.Instantiate(donwloadActor) as GameObject;
                BaseDramaActor actor = actorObj.GetComponent<BaseDramaActor>();
                string actorName = donwloadActor.name;

                // init actor params
                if (actor == null)
                {
                    Debug.LogError("[DramaManager.DramaActorCallback] " + actorName + " is not BaseDramaActor");
                    StartCheckActorDownloadQueue(downloadActorQueue);
                    return;
                }
                actor.Init(actorTextureName);
                // The actor is parented under ActorStage with a reset local transform, so it
                // starts at the stage origin at unit scale.
                actorObj.transform.parent = ActorStage;
                actorObj.transform.localPosition = Vector3.zero;
                actorObj.transform.localScale = Vector3.one;
                actorObj.transform.localRotation = Quaternion.identity;

                // save actor instance
                if (!actorInstances.ContainsKey(actorName))
                {
                    actorInstances.Add(actorName, actor);
                }

                // cache character
                Dictionary<string, DramaCharacter> characters = _characters;
                if (actor is DramaCharacter && !characters.ContainsKey(actorName))
                {
                    characters.Add(actorName, actor as DramaCharacter);
                }

                // play action
                StartDramaAction(actor, dramaData);
                StartCheckActorDownloadQueue(downloadActorQueue);
				
            };
            StartCoroutine(UIPrefabManager.Instance.GetAssetObjectAsync(gameObject, callback, _resPath + actorPrefabName, true));
        }

        /// <summary>
        /// Wraps an entry's action around an actor. The action is added to the list and subscribed
        /// before Play, so one that finishes inside Play is still removed by OnActionFinished.
        /// </summary>
        private void StartDramaAction(BaseDramaActor actor, DramaData dramaData)
        {
            if (actor == null)
            {
                Debug.LogError("[DramaManager.StartDramaAction] actor is null");
                return;
            }
            BaseDramaAction action = BaseDramaAction.CreateAction(dramaData.Action, actor);
            try
            {
                CurrentActions.Add(action);
                action.OnFinishedCallback += OnActionFinished;
                action.Play(dramaData.Params);
            }
            catch (Exception e)
            {
                Debug.LogError("[DramaManager.StartDramaAction] Action ["
                    + action.GetType() + "] occur exception !!!");
                Debug.LogError("[DramaManager.StartDramaAction] Exception Type ["
                    + e.Message + "]");
                Debug.LogError("[DramaManager.StartDramaAction] Exception StackTrace ["
                    + e.StackTrace + "]");
                // If Play throws, the action is taken back out; a stuck entry in CurrentActions
                // would make every click try to skip it instead of advancing.
                CurrentActions.Remove(action);
                action.OnFinishedCallback -= OnActionFinished;
            }
        }

        /// <summary>
        /// Loads the next queued actor. For cached actors this recurses synchronously through the
        /// queue, and the flag only clears once the queue is empty.
        /// </summary>
        private void StartCheckActorDownloadQueue(Queue<DramaActorParam> downloadQueue)
        {
            if (downloadQueue.Count > 0)
            {
                DramaActorParam param = downloadQueue.Dequeue();
                StartDownloadActor(param.ActorPrefab, param.ActorTexture, param.ActorDramaData, downloadQueue);
                return;
            }
            IsStartDownloadActor = false;
        }

        private void SetMovingState(Protocol.EntityBase.MovingState state)
        {
            if(state == Protocol.EntityBase.MovingState.Ignored)
            {
                // Entering Ignored drops pending touch input and sets the state before disabling
                // MovingStateActive; Idle re-enables it before setting the state.
                UserInputManager.Instance.TouchScriptMediator.Clear();
                if (MainPlayerInfoComponent.Current != null)
                {
                    MainPlayerInfoComponent.Current.SetMovingState(state);
                    MainPlayerInfoComponent.Current.MovingStateActive = false;
                }		
            }
            else if (state == Protocol.EntityBase.MovingState.Idle)
            {
                if (MainPlayerInfoComponent.Current != null)
                {
                    MainPlayerInfoComponent.Current.MovingStateActive = true;
                    MainPlayerInfoComponent.Current.SetMovingState(state);
                }   
            }
            else
            {
                if (MainPlayerInfoComponent.Current != null)
                {
                    MainPlayerInfoComponent.Current.SetMovingState(state);
                }  
            }
            
        }
        #endregion

        #region CallBack
        /// <summary>
        /// When the last action ends and the group is not paused, State returns to Playing; a Pause
        /// set by StartPlay stays until a click.
        /// </summary>
        private void OnActionFinished(BaseDramaAction action)
        {
            action.OnFinishedCallback -= OnActionFinished;
            CurrentActions.Remove(action);
            if (CurrentActions.Count == 0 && State != DramaState.Pause)
            {
                State = DramaState.Playing;
            }
        }

        private void OnTriggerClicked(DramaGroupData group, System.Action callback)
        {
            if (group == null)
            {
                callback();
                callback = null;
                return;
            }
            // Each Skip must lead to the action's removal through OnActionFinished, or this loop
            // does not end. A click with actions running only skips them and does not advance.
            if (CurrentActions.Count > 0)
            {
                while (CurrentActions.Count > 0)
                {
                    CurrentActions[0].Skip();
                }
                return;
            }
            // Clearing WaitTime cuts short the current entry's During, and Playing lifts a Pause,
            // so StartPlay takes the next entry on its next tick.
            WaitTime = 0;
            State = DramaState.Playing;
        }
        #endregion

        #region Coroutine
        /// <summary>
        /// Entries sharing the current DramaID play in order, each starting once the previous one's
        /// During has run out. An entry with a new DramaID pauses the group until a click. Example:
        /// IDs [1,1,2] with During [0,0,3]: tick 1 plays entry 0, tick 2 plays entry 1, tick 3 sees
        /// ID 2 and pauses, a click plays entry 2, and 3 seconds later the end of the list calls
        /// TurnOff.
        /// </summary>
        private IEnumerator StartPlay(DramaGroupData data, Queue<DramaActorParam> actionParamQueue)
        {
            int nextDramaIndex = 0;
            int nextDramaID = 0;
            int dramaListCount = data.Dramas.Count;
            // deltaTime is read once, so every tick subtracts the same value and WaitTime counts
            // ticks of the first frame's length.
            float deltaTime = RealTime.deltaTime;
            WaitForSeconds timeTick = new WaitForSeconds(deltaTime);
            List<DramaData> dramaList = data.Dramas;
            DramaData nextDrama = dramaList[nextDramaIndex];
            nextDramaID = nextDrama.DramaID;
            WaitTime = 0;
            State = DramaState.Playing;
           
            CurrentActions.Clear();
            while (State != DramaState.Idle)
            {
                WaitTime -= deltaTime;
                if (WaitTime > 0 || State == DramaState.Pause)
                {
                    yield return timeTick;
                    continue;
                }
                if (nextDramaIndex >= dramaListCount)
                {
                    TurnOff();
                    yield break;
                }
                nextDrama = dramaList[nextDramaIndex];
                if (nextDrama.DramaID == nextDramaID)
                {
                    nextDramaIndex++;
                    WaitTime = nextDrama.During;
                    PlayDrama(nextDrama, actionParamQueue);
                    yield return timeTick;
                    continue;
                }
                // drama is in multiple parallel lines
                State = DramaState.Pause;
                nextDramaID = nextDrama.DramaID;
                yield return timeTick;
            }
        }
        #endregion
    }
}
