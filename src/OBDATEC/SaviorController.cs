/*
 * Plays avatar cut-in animations for players, several at once, each in its own slot made of a
 * UITexture, an Animator, a start effect and a SaviorTweenerCounter. The first access to Instance
 * yields a placeholder object that only loads the real prefab. Once set up, TurnOn reserves an
 * idle slot, downloads the avatar's face and hair or headwear, builds the avatar, and points a
 * pooled camera at it to render into the slot's texture before playing the effect and animation.
 * When the slot's counter runs out, a stop action frees the slot, camera and entity ID, and hides
 * the controller once no slot is playing. The slot list, camera pool, busy entity IDs and busy
 * counters are state shared by all of these steps.
 */
using Zenlebex.Framework.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;

namespace OBDATEC
{
    public class SaviorController : FakeBehaviour
    {
        /// <summary>
        /// These offsets are added to the avatar's position in SetupCamera; the female one is used
        /// when PlayerGender is 0 and the male one otherwise.
        /// </summary>
        public Vector3 CameraOffsetFemale;
        public Vector3 CameraOffsetMale;
        public RenderTexture TexturePrefab;
        /// <summary>
        /// Setup reads these slot arrays in parallel by index; TweenAnimator's length sets the slot
        /// count, so the other three must be at least as long.
        /// </summary>
        public Animator[] TweenAnimator;
        public UIWidget[] EffectPoints;
        public UITexture[] SaviorTextures;
        public SaviorTweenerCounter[] TweenCounters;

        /// <summary>
        /// Seconds a slot's counter runs after its animation starts, before the stop action is
        /// called.
        /// </summary>
        private const float _animationLength = 1.3f;
        private const string _cameraName = "Savior Camera";
        private const string _downloadPrefabName = "SaviorController";
        private const string _saviorLayer = "LoadingResource";
        private const string _effectPool = "Effect";
        private const string _effectPath = "ResourcesAB/Effect/";
        /// <summary>
        /// Key of the constant table row whose Value15 names the start effect prefab and whose
        /// Value16 holds the delay before the animation.
        /// </summary>
        private const string _startEffectID = "SaviorStartEffectName";

        private static SaviorController _instance;
        /// <summary>
        /// Only Setup sets this, and TurnOn refuses to play while it is false.
        /// </summary>
        private bool _isSetupSuccess;
        private List<CutInParam> _cutInParamList = new List<CutInParam>();
        private Stack<Camera> _cameraStack = new Stack<Camera>();
        /// <summary>
        /// Entity IDs with a cut-in in progress, used to reject a second TurnOn for the same player
        /// until the first one stops.
        /// </summary>
        private HashSet<int> _entityIDSet = new HashSet<int>();
        /// <summary>
        /// Counters of busy slots; a slot is idle exactly when its counter is absent, and the size
        /// of this set is PlayingCount.
        /// </summary>
        private HashSet<SaviorTweenerCounter> _onStartCounterSet = new HashSet<SaviorTweenerCounter>();

        public static SaviorController Instance
        {
            get
            {
                // When no real instance exists, a placeholder flagged as downloading is created,
                // so a TurnOn call on it loads the prefab instead of playing.
                if (_instance == null)
                {
                    GameObject fakeObj = new GameObject("Fake_SaviorController");
                    _instance = fakeObj.AddComponent<SaviorController>();
                    _instance.IsDownloadingFake = true;
                }
                return _instance;
            }
        }

        public override MonoBehaviour FakeInstance
        {
            get { return _instance; }
            set { _instance = value as SaviorController; }
        }

        public int PlayingCount
        {
            get { return _onStartCounterSet.Count; }
        }

        /// <summary>
        /// Sets up the real instance once, then dequeues a PlayerInfo from funParams, which is the
        /// shape the placeholder path in TurnOn enqueues.
        /// </summary>
        public override void ExecuteEntryPoint(Queue funParams)
        {
            if (_isSetupSuccess == false)
            {
                _instance.Setup();
            }
            _instance.TurnOn(funParams.Dequeue() as PlayerInfo);
        }

        public void TurnOn(PlayerInfo info)
        {
            if (IsDownloadingFake == true)
            {
                // On the placeholder path the PlayerInfo is queued and handed, together with this
                // object, to a FakeDownloadInstance whose DownloadCallback is passed to the prefab
                // loader.
                Queue funParams = new Queue();
                funParams.Enqueue(info);

                FakeDownloadInstance fakeCallback = new FakeDownloadInstance();
                fakeCallback.SetStartSetting(this, funParams, "OBDATEC", _downloadPrefabName);

                StartCoroutine(Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(gameObject, fakeCallback.DownloadCallback,
                    "ResourcesAB/CommonUINew/SaviorController", DownloadParent, true));
            }
            else
            {
                if (_isSetupSuccess == false)
                {
                    CommonLogger.Debug("[SaviorController.TurnOn] Instance setup failed");
                    return;
                }
                else if (gameObject.activeInHierarchy == false)
                {
                    gameObject.SetActive(true);
                }

                // A player who is already being shown is ignored rather than given a second slot.
                var entityIDSet = _entityIDSet;
                if (entityIDSet.Contains(info.EntityID))
                {
                    CommonLogger.Debug("[SaviorController.TurnOn] EntityIDSet contains entityID [" + info.EntityID + "]");
                    return;
                }

                var cutInParamList = _cutInParamList;
                var onStartCounterSet = _onStartCounterSet;
                // Busy counters only ever come from slots, so equal counts mean every slot is
                // busy; for example, three slots with three counters playing leaves none free.
                if (cutInParamList.Count == onStartCounterSet.Count)
                {
                    CommonLogger.Error("[SaviorController.TurnOn] Stack has not a idle animator");
                    return;
                }

                // The slot and entity ID are reserved before any download starts, so a second
                // TurnOn arriving during the downloads picks another slot and rejects the same
                // player.
                int index = 0;
                var cutInParams = GetIdleCutInParam(ref index, cutInParamList, onStartCounterSet);
                onStartCounterSet.Add(cutInParams.Counter);
                entityIDSet.Add(info.EntityID);

                Action<GameObject[]> downloadAction = (roleAssets) =>
                {
                    var cameraStack = _cameraStack;
                    Action<GameObject> loadAction = (combine) =>
                    {
                        var animatorObject = cutInParams.Animator.gameObject;
                        var camera = GetIdleCamera(cameraStack);

                        // Once the counter elapses this undoes the whole cut-in: it hides the
                        // effect, frees the entity ID, slot and camera for reuse, and destroys the
                        // built avatar.
                        Action stopAction = () =>
                        {
                            cutInParams.StartEffect.SetActive(false);
                            entityIDSet.Remove(info.EntityID);
                            onStartCounterSet.Remove(cutInParams.Counter);
                            cameraStack.Push(camera);
                            animatorObject.SetActive(false);
                            combine.SetActive(false);
                            Destroy(combine);
                            if (onStartCounterSet.Count == 0)
                            {
                                gameObject.SetActive(false);
                            }
                        };

                        combine.SetActive(true);
                        // The camera renders the avatar into the slot's RenderTexture, which the
                        // slot's UITexture shows.
                        SetupCamera(camera, combine, info, cutInParams.AvatarTexture.mainTexture as RenderTexture);
                        StartCoroutine(Play(animatorObject, cutInParams.Counter, cutInParams.StartEffect, stopAction));
                    };

                    SetCutInInstance(index, roleAssets, info, loadAction);
                };

                StartCoroutine(DownloadResources(info, downloadAction));
            }
        }

        protected override void ReleaseCorrectInstance()
        {
            _instance = null;
            _cutInParamList.Clear();
            _cutInParamList = null;
            _cameraStack.Clear();
            _cameraStack = null;
            _entityIDSet.Clear();
            _entityIDSet = null;
            _onStartCounterSet.Clear();
            _onStartCounterSet = null;
            base.ReleaseCorrectInstance();
        }

        /// <summary>
        /// Returns the first slot whose counter is not busy and writes its position to index. It
        /// returns null when all slots are busy, a case TurnOn rules out beforehand.
        /// </summary>
        private CutInParam GetIdleCutInParam(ref int index, List<CutInParam> cutInParamList, HashSet<SaviorTweenerCounter> onStartTweenerSet)
        {
            for (int i = 0; i < cutInParamList.Count; i++)
            {
                if (onStartTweenerSet.Contains(cutInParamList[i].Counter) == false)
                {
                    index = i;
                    return cutInParamList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Cameras are pooled: a returned camera is reused, and a new one is created only when the
        /// stack is empty, so the pool grows to the peak number of concurrent cut-ins.
        /// </summary>
        private Camera GetIdleCamera(Stack<Camera> cameraStack)
        {
            if (cameraStack.Count == 0)
            {
                var gameObject = new GameObject(_cameraName);
                return gameObject.AddComponent<Camera>();
            }
            else
            {
                return cameraStack.Pop();
            }
        }

        private void SetCutInInstance(int index, GameObject[] roleAssets, PlayerInfo info, Action<GameObject> callback)
        {
            // Clearing callback after the first call makes the caller's continuation run at most
            // once, even if loadAction is invoked again.
            Action<GameObject> callbackWrapper = final =>
                {
                    if (callback != null)
                    {
                        callback(final);
                        callback = null;
                    }
                };

            Action<GameObject> loadAction = roleInstance =>
                {
                    // Each avatar is placed at x equal to its slot index, for example slot 2 at
                    // (2,0,0), so concurrent avatars and their cameras stay apart.
                    roleInstance.transform.position = Vector3.right * index;

                    var animator = roleInstance.GetComponent<Animator>();
                    // The avatar stays hidden until TurnOn's load action activates it. A missing
                    // Animator is logged, but the avatar is still passed on.
                    roleInstance.gameObject.SetActive(false);
                    if (animator == null)
                    {
                        CommonLogger.Error("[SaviorController.GetCutInInstance] roleInstance not contain component [Animator]");
                        callbackWrapper(roleInstance);
                        return;
                    }
                    animator.SetTrigger("SaviorPose");
                    callbackWrapper(roleInstance);
                };

            // The avatar is built on the savior layer, which is the only layer the cut-in cameras
            // render.
            var settingCopy = new BaseCombineSetting();
            settingCopy.MaskName = _saviorLayer;
            settingCopy.ShaderName = "WB_InGame/Model_UI";
            StartCoroutine(AvatarManager.Instance.CreateAvatar(roleAssets, info, null, settingCopy, loadAction));
        }

        private IEnumerator DownloadResources(PlayerInfo info, Action<GameObject[]> callback)
        {
            // Downloads fill the array from the end: the face lands in slot 1, then index drops to
            // 0 for the hair or headwear. A null download is logged and leaves index unchanged, so
            // the next asset takes that slot instead.
            int index = 1;
            var roleAsset = new GameObject[2];
            UIPrefabManager.UnityObjectCallback downloadCallbck = new UIPrefabManager.UnityObjectCallback(delegate(UnityEngine.Object downloadItem, System.Collections.Generic.List<System.Object> listParam)
            {
                if (downloadItem == null)
                {
                    Zenlebex.Framework.Logging.CommonLogger.Error("[SaviorController.SetSaviorRole] downloadItem is null");
                    return;
                }
                roleAsset[index] = (downloadItem as GameObject);
                index--;
            });

            var data = AvatarGroupData.GetAvatarDataByGender(info.AvatarHeadWear, (int)info.PlayerGender);
            var gapTime = new WaitForSeconds(0.1f);

            yield return StartCoroutine(Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.GetAssetObjectAsync(this, downloadCallbck, "ResourcesAB/BaseAvatar/" + info.PlayerFaceStyle.ToString(), true));
            yield return gapTime;

            // Hair comes from the base avatar folder by hair style when there is no headwear data
            // or the headwear is hair-linked. Otherwise the headwear's own prefab is taken from
            // the equipment folder.
            string itemPath = data == null || data.IsHairLink == 1 ? "ResourcesAB/BaseAvatar/" : "ResourcesAB/MiscEquipment/";
            string itemName = data == null || data.IsHairLink == 1 ? info.PlayerHairStyle.ToString() : data.PrefabID.ToString();
            yield return StartCoroutine(Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.GetAssetObjectAsync(this, downloadCallbck, itemPath + itemName, true));
            yield return gapTime;
            callback(roleAsset);
        }

        /// <summary>
        /// Shows the start effect and waits the delay parsed from the constant table with invariant
        /// culture. It then reveals the animator and starts the counter, which calls the stop
        /// action after _animationLength seconds.
        /// </summary>
        private IEnumerator Play(GameObject animator, SaviorTweenerCounter counter, GameObject startEffect, Action callback)
        {
            startEffect.SetActive(true);
            yield return new WaitForSeconds(float.Parse(BaseData<string, Constant>.Data[_startEffectID].Value16, System.Globalization.CultureInfo.InvariantCulture));
            animator.SetActive(true);
            counter.SetCallback(callback);
            counter.SetDisappearTime(_animationLength);
            // The counter is reset before Play because slots are reused, and a previous run leaves
            // it at or above the disappear time.
            counter.ResetCounter();
            counter.Play();
        }

        private void Setup()
        {
            if (TexturePrefab == null)
            {
                // Falls back to a render texture from Resources when none is assigned in the
                // inspector.
                TexturePrefab = Resources.Load("AwakeAvatarRenderTexture") as RenderTexture;
            }

            bool isSuccess = true;
            var cutInParamList = new List<CutInParam>();

            for (int i = 0; i < TweenAnimator.Length; i++)
            {
                // A slot with any missing piece is skipped and marks setup as failed, while the
                // remaining slots are still built.
                if (SaviorTextures[i] == null || TweenAnimator[i] == null || EffectPoints[i] == null || TweenCounters[i] == null)
                {
                    isSuccess = false;
                    CommonLogger.Error("[SaviorController.Setup] SaviorTextures or TweenAnimator or EffectPoints or TweenCounters index [" + i + "] is null");
                    continue;
                }

                // Spawns the slot's start effect from the pool, moves it to the NGUI layer under
                // the slot's effect point, and keeps it hidden until Play.
                GameObject effectObj = PoolHelper.Spawn(_effectPool, _effectPath + BaseData<string, Constant>.Data[_startEffectID].Value15);
                UIlayerSettingHelper.SettingLayer(effectObj, LayerMask.NameToLayer("NGUI"), true);
                Transform effectTransform = effectObj.transform;
                effectTransform.SetParent(EffectPoints[i].transform);
                effectTransform.localPosition = Vector3.zero;
                effectTransform.localScale = Vector3.one;
                effectObj.SetActive(false);
                // Each slot gets its own copy of the render texture, so concurrent cut-ins draw
                // separate images.
                RenderTexture renderTexture = UnityEngine.Object.Instantiate(TexturePrefab) as RenderTexture;
                SaviorTextures[i].mainTexture = renderTexture;
                cutInParamList.Add(new CutInParam(SaviorTextures[i], TweenAnimator[i], effectObj, TweenCounters[i]));
            }
            // Setup also fails when the constant table lacks the start effect row.
            if (BaseData<string, Constant>.Data.ContainsKey(_startEffectID) == false)
            {
                isSuccess = false;
            }

            // This replaces all shared state, so any earlier bookkeeping is dropped.
            _cutInParamList = cutInParamList;
            _cameraStack = new Stack<Camera>();
            _entityIDSet = new HashSet<int>();
            _onStartCounterSet = new HashSet<SaviorTweenerCounter>();
            _isSetupSuccess = isSuccess;
        }

        private void SetupCamera(Camera camera, GameObject role, PlayerInfo info, RenderTexture texture)
        {
            var position = role.transform.position;
            var rotation = Quaternion.identity;
            // Every avatar uses the same rotation of 6 degrees pitch and 184.5 degrees yaw, and
            // the narrow 10 degree field of view frames a small area around the offset point.
            rotation.eulerAngles = new Vector3(6, 184.5f, 0);
            position.x = info.PlayerGender == 0 ? position.x + CameraOffsetFemale.x : position.x + CameraOffsetMale.x;
            position.y = info.PlayerGender == 0 ? position.y + CameraOffsetFemale.y : position.y + CameraOffsetMale.y;
            position.z = info.PlayerGender == 0 ? position.z + CameraOffsetFemale.z : position.z + CameraOffsetMale.z;
            camera.transform.position = position;
            // Culling only the savior layer keeps the rest of the scene out of the texture.
            camera.cullingMask = 1 << LayerMask.NameToLayer(_saviorLayer);
            camera.fieldOfView = 10f;
            camera.targetTexture = texture;
            camera.transform.rotation = rotation;
        }

        /// <summary>
        /// Bundles the pieces of one slot; the Counter also serves as the slot's key in the busy
        /// set.
        /// </summary>
        private class CutInParam
        {
            public GameObject StartEffect;
            public Animator Animator;
            public UITexture AvatarTexture;
            public SaviorTweenerCounter Counter;

            public CutInParam(UITexture texture, Animator animator, GameObject startEffect, SaviorTweenerCounter counter)
            {
                this.AvatarTexture = texture;
                this.Animator = animator;
                this.StartEffect = startEffect;
                this.Counter = counter;
            }
        }
    }
}
