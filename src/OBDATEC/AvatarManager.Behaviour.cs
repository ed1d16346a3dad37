/*
 * Builds and displays player avatars by combining downloaded clothing and body meshes onto a
 * gender-specific bone rig, then attaching linked accessories and a weapon. Public entry points
 * all follow the same path: they gather item IDs into a BaseRoleParams, then CreateAvatar calls
 * CreateTemplate, which combines the meshes, places the camera, tints the skin and hair, and calls
 * SetLinkedItem before the caller's callback fires. Init must run before UpdateSelfAppearance,
 * because it stores the PlayerInfo that the later steps read from _info and creates the camera
 * that CreateTemplate positions. The login path in SetSelfRoleAvatar chains download, Init,
 * UpdateSelfAppearance and buff setup in that order.
 */
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
    /// <summary>
    /// A MonoBehaviour whose coroutines host every asynchronous step, so StartCoroutine calls below
    /// need this component to stay enabled and alive until the callbacks have run.
    /// </summary>
    public class AvatarManager : MonoBehaviour
    {
        /// <summary>
        /// 人物數值面板的 shader 名稱
        /// </summary>
        public const string ModelUIShaderName = "WB_InGame/Model_UI";

        /// <summary>
        /// 角色的 Shader 名稱
        /// </summary>
        public const string CommonShaderName = "WB_Model/Player";

        /// <summary>
        /// 顯示 Loading 的 Layer
        /// </summary>
        public const string LoadingResourceLayer = "LoadingResource";

        /// <summary>
        /// 顯示人物 Avatar 的 Layer
        /// </summary>
        public const string AvatarLayer = "Avatar";

        /// <summary>
        /// 顯示 3D 人物的 Layer
        /// </summary>
        public const string DefaultLayer = "Default";

        /// <summary>
        /// Avatar 骨架的資源堦到
        /// </summary>
        public const string ResourceABBasePath = "ResourcesAB/BaseAvatar/";

        /// <summary>
        /// 道具的資源堦到
        /// </summary>
        public const string ResourcePath = "ResourcesAB/Equipment/";

        /// <summary>
        /// 道具的資源堦到
        /// </summary>
        public const string ResourceMiscPath = "ResourcesAB/MiscEquipment/";

        /// <summary>
        /// 等待是否連線其他玩家的時間
        /// </summary>
        private const float _waitTeammateSecond = 5f;

        /// <summary>
        /// 設置膚色明暗的 hack 參數
        /// </summary>
        private const float _skinIntensityFactor = 0.3f;

        /// <summary>
        /// 男女的攝影機軸表
        /// </summary>
        private const float _xaxisMale = 0.155f, _yaxisMale = 1.1f, _zaxisMale = 1.8f;
        /// <summary>
        /// Female camera offsets; SetCameraTransform reads the x and z values here, but for the y
        /// offset it adds a literal 1f, which equals _yaxisFemale.
        /// </summary>
        private const float _xaxisFemale = 0.12f, _yaxisFemale = 1f, _zaxisFemale = 1.7f;

        /// <summary>
        /// 攝影機 Depth
        /// </summary>
        private const int _cameraDepth = -10;

        /// <summary>
        /// 之前用以存取 Avatar 的字典
        /// </summary>
        private Dictionary<string, object> _encodeContainer = null;

        /// <summary>
        /// 轉動速度
        /// </summary>
        private bool _isModifyRotateSpeed = false;
        /// <summary>
        /// Only read by RotationSpeed once _isModifyRotateSpeed is true; until the setter runs, its
        /// default of zero is never returned.
        /// </summary>
        private float _rotateSpeed;

        /// <summary>
        /// 是否建立配件
        /// </summary>
        private bool _isCreateLinkAccessory = true;

        #region 物件接口

        /// <summary>
        /// 本尊 RoleInstance
        /// </summary>
        private GameObject _roleInstance = null;

        /// <summary>
        /// 顯示的 Avatar 攝影機
        /// </summary>
        private Camera _avatarCamera = null;

        /// <summary>
        /// 選擇本尊後的資訊
        /// </summary>
        private PlayerInfo _info = null;

        /// <summary>
        /// AM 是否已經建立過本尊
        /// </summary>
        private bool _isMainAvatarCreated = false;

        /// <summary>
        /// 結束時被抽 Trigger 的 Effect
        /// </summary>
        public event System.Action OnTotallyCombineFinishedEvent = null;

        #endregion

        #region 靜態變數

        /// <summary>
        /// 取得 AvatarManager 的物件
        /// </summary>
        public static AvatarManager Instance
        {
            get
            {
                // Lazy lookup: an existing AvatarManager on the GameObject named "GameSystem" is
                // reused; if that object is missing, a new GameObject named after the type's full
                // name ("OBDATEC.AvatarManager") hosts the component.
                if (_instance == null)
                {
                    GameObject gameObjectParent = GameObject.Find("GameSystem");
                    gameObjectParent = gameObjectParent == null ? new GameObject(typeof(AvatarManager).ToString()) : gameObjectParent;

                    AvatarManager instance = gameObjectParent.GetComponent<AvatarManager>();
                    // A scene-placed component on GameSystem wins over a fresh one, so its
                    // serialized RenderTexture assets are kept.
                    instance = instance == null ? gameObjectParent.AddComponent<AvatarManager>() : instance;
                    _instance = instance;
                    return instance;
                }

                return _instance;
            }
        }

        /// <summary>
        /// 取得 Avatar 目前的攝影機
        /// </summary>
        public Camera CurrentCamera
        {
            get { return _avatarCamera; }
        }

        /// <summary>
        /// 取得本尊 RoleInstance
        /// </summary>
        public GameObject RoleInstance
        {
            get { return _roleInstance; }
            set { _roleInstance = value; }
        }

        /// <summary>
        /// 轉動速度
        /// </summary>
        public float RotationSpeed
        {
            get
            {
                // After the setter is used once, the override stays in force for the life of this
                // component; nothing here resets _isModifyRotateSpeed.
                if (_isModifyRotateSpeed)
                {
                    return _rotateSpeed;
                }

                // Falls back to the "AvatarRotationSpeed" constant's Value01 from the data table,
                // or 10 when that key is absent.
                return BaseData<string, Constant>.Data.ContainsKey("AvatarRotationSpeed") ?
                        BaseData<string, Constant>.Data["AvatarRotationSpeed"].Value01 :
                        10;
            }
            set
            {
                _isModifyRotateSpeed = true;
                _rotateSpeed = value;
            }
        }

        /// <summary>
        /// 設定 Avatar Manager 物件的主角是否創建
        /// </summary>
        public bool IsMainAvatarCreated
        {
            get { return _isMainAvatarCreated; }
            set { _isMainAvatarCreated = value; }
        }

        /// <summary>
        /// AvatarManager Size
        /// </summary>
        public enum RenderTextureAsset
        {
            /// <summary>
            /// Selects AvatarRenderTextureAsset in Init; this is also Init's default.
            /// </summary>
            Avatar,
            /// <summary>
            /// Selects AwakeRenderTextureAsset in Init.
            /// </summary>
            Awake,
        }

        /// <summary>
        /// RenderTexture
        /// </summary>
        public RenderTexture AvatarRenderTextureAsset;
        /// <summary>
        /// Template only: Init instantiates a copy for each new camera, so this asset itself is
        /// never bound as a camera target here.
        /// </summary>
        public RenderTexture AwakeRenderTextureAsset;

        #endregion

        #region 對外接口

        /// <summary>
        /// 取得 Avatar 相關的資訊
        /// </summary>
        /// <param name="info">玩家資訊</param>
        /// <returns>Avatar 的 Position 字串</returns>
        public string GetAvatarPosDataString(PlayerInfo info)
        {
            // The dictionary is created once and reused, so the returned string depends only on
            // this call's info; a previous call's entries are cleared first.
            if (_encodeContainer == null)
            {
                _encodeContainer = new Dictionary<string, object>();
            }

            Dictionary<string, object> encodeContainer = _encodeContainer;
            encodeContainer.Clear();
            // Only these five slots are encoded; the weapon, which CreateAvatar also reads, is not
            // part of this string.
            encodeContainer.Add("Hair", info.AvatarHeadWear);
            encodeContainer.Add("BodyUpper", info.AvatarBodyUpper);
            encodeContainer.Add("BodyLower", info.AvatarBodyLower);
            encodeContainer.Add("Waist", info.AvatarWaist);
            encodeContainer.Add("Back", info.AvatarBack);

            return NormalDictCodec.Encode(encodeContainer);
        }

        public void SetLinkAccessoryFlag(bool value)
        {
            // When false, SetSelfLinkEquip skips hair and back link accessories and reports them
            // as done at once, so SetLinkedItem does not wait for them.
            _isCreateLinkAccessory = value;
        }

        /// <summary>
        /// 更新自己的 Avatar 形象
        /// </summary>
        /// <param name="avatarParts">替換骨架的 object</param>
        /// <param name="isUseMediatorData">是否使用 Mediator 的資料</param>
        /// <param name="callback">CallBack</param>
        public void UpdateSelfAppearance(GameObject[] avatarParts, bool isUseMediatorData, System.Action callback = null)
        {
            UnitySpawnContainer spawnContainer = Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance;
            // Uses _info set by Init, so Init must have run first. Any previously spawned object
            // for this actor is unregistered and destroyed before the new one is built, so the
            // spawn container holds one instance per actor ID.
            if (spawnContainer.GameObjects.ContainsKey(_info.ActorInfoID))
            {
                GameObject instance = spawnContainer.GameObjects[_info.ActorInfoID];
                MainPlayerInfoComponent playerComponent = instance.GetComponent<MainPlayerInfoComponent>();
                playerComponent.RemoveEvent();
                instance.SetActive(false);
                UnityEngine.GameObject.Destroy(instance);
                spawnContainer.GameObjects.Remove(_info.ActorInfoID);
            }

            // Runs when the combined avatar is ready; SetupComponentSetting turns it into the main
            // player object, and callback is cleared after use so it fires at most once.
            System.Action<GameObject> onCreateFinished = (instance) =>
            {
                SetupComponentSetting(instance);

                if (callback != null)
                {
                    callback();
                    callback = null;
                }
            };

            PlayerInfoMediatorManager.SetOwner(_info);
            BaseCombineSetting baseSetting = new BaseCombineSetting();
            // The self avatar goes on the Default layer, unlike the window previews, which use the
            // Avatar layer seen by the preview camera.
            baseSetting.MaskName = AvatarManager.DefaultLayer;
            baseSetting.IsUseMediatorData = isUseMediatorData;
            StartCoroutine(CreateAvatar(avatarParts, _info, null, baseSetting, onCreateFinished));
        }

        /// <summary>
        /// 設置一個新視窗對外的實例
        /// </summary>
        /// <param name="texture">設置顯示的貼圖</param>
        /// <param name="info">玩家的資訊</param>
        /// <param name="callback">設置完成時的 callback</param>
        public void SetNewWindowInstance(UITexture texture, PlayerInfo info, System.Action<GameObject, MecanimeController> callback)
        {
            System.Action<GameObject> onCreateFinished = (roleAvatar) =>
            {
                // Runs after the combine finishes: it closes the blocking panel raised for this
                // window and makes sure the model has a MecanimeController before the caller gets
                // both.
                AvatarEquipHelper.Instance.Init();
                Zenlebex.Framework.Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.AvatarWindowInstance);

                MecanimeController mecanimeController = roleAvatar.GetComponent<MecanimeController>();
                if (mecanimeController == null)
                {
                    mecanimeController = roleAvatar.AddComponent<MecanimeController>();
                }

                if (callback != null)
                {
                    callback(roleAvatar, mecanimeController);
                }
            };

            // Init replaces the preview camera and render texture before the build starts, so
            // CreateTemplate positions the new camera.
            Init(texture, info);
            BaseCombineSetting baseSetting = new BaseCombineSetting();
            baseSetting.MaskName = AvatarManager.AvatarLayer;
            StartCoroutine(CreateAvatar(AvatarEquipHelper.Instance.HumanCurrentData, info, null, baseSetting, onCreateFinished));
        }

        /// <summary>
        /// 目標選不到自己的時候重新下載合併的方式寫在這
        /// </summary>
        /// <param name="info">WBAvatarData</param>
        /// <param name="callback">UnityCallback</param>
        public void SetCharacterDetail(Zenlebex.Framework.WBAvatarData info, System.Action<UnityEngine.GameObject> callback)
        {
            System.Action<UnityEngine.GameObject[]> onDownloadFinished = (downloadAssets) =>
            {
                // Seven slots, matching the arraySize passed to DownloadBaseRoleAvatar below; null
                // downloads leave their slot empty rather than stopping the build.
                UnityEngine.GameObject[] rolePartAssets = new UnityEngine.GameObject[7];
                UnityEngine.GameObject bones = AvatarHelper.Instance.GetAvatar(info.Gender + 2, Zenlebex.Framework.WBAvatarData.Avatar.Bones);

                for (int i = 0; i < downloadAssets.Length; i++)
                {
                    if (downloadAssets[i] == null)
                    {
                        continue;
                    }

                    rolePartAssets[i] = downloadAssets[i];
                }

                GameObject go = new GameObject("AvatarSetLoginProperty");
                AvatarSetLoginProperty avatarSetLoginProperty = go.AddComponent<AvatarSetLoginProperty>();
                // The temporary helper object downloads the equipment named in AvatarPartsData
                // into rolePartAssets; only after it reports back is the avatar combined, and the
                // helper is destroyed in localCallback once the character is delivered.
                avatarSetLoginProperty.DownloadAvatarResources(rolePartAssets, info.AvatarPartsData, info.Gender,
                    (linkDataList) =>
                    {
                        System.Action<UnityEngine.GameObject> localCallback = (character) =>
                        {
                            if (callback != null)
                            {
                                callback(character);
                                callback = null;
                            }

                            UnityEngine.Object.Destroy(go);
                        };

                        BaseCombineSetting baseSetting = new BaseCombineSetting();
                        baseSetting.MaskName = AvatarManager.AvatarLayer;
                        // Passing null for PlayerInfo makes CreateAvatar decode item IDs from the
                        // WBAvatarData string instead.
                        StartCoroutine(CreateAvatar(rolePartAssets, null, info, baseSetting, localCallback));
                    });
            };

            BaseRoleParams baseRoleParams = new BaseRoleParams(info.Gender, info.HairStyle, info.FaceStyle);
            // First step of this method: download the base hair, face and body parts, then
            // continue in onDownloadFinished.
            StartCoroutine(DownloadBaseRoleAvatar(7, baseRoleParams, onDownloadFinished));
        }

        /// <summary>
        /// 在登出的時候需要建立自己 Avatar 的主角在這邊建立
        /// </summary>
        /// <param name="weaponState">武器狀態</param>
        /// <param name="avatarData">解析過後的 avatar data 字串</param>
        public void OnServerSetupFinished(int weaponState, string avatarData, PlayerInfo info)
        {
            // Returns at once; the avatar is built over later frames by SetSelfRoleAvatar.
            StartCoroutine(SetSelfRoleAvatar(weaponState, avatarData, info));
        }

        /// <summary>
        /// 建立 Avatar 攝影機並設置顯示的貼圖
        /// </summary>
        /// <param name="texture">設置顯示的貼圖</param>
        /// <param name="info">玩家的資訊</param>
        /// <param name="asset">使用的 RenderTexture</param>
        public void Init(UITexture texture, PlayerInfo info, RenderTextureAsset asset = RenderTextureAsset.Avatar)
        {
            Camera oldCamera = _avatarCamera;
            // Only one preview camera exists at a time; the previous one is deactivated and
            // destroyed before a new one replaces it.
            if (oldCamera != null)
            {
                oldCamera.gameObject.SetActive(false);
                UnityEngine.Object.Destroy(oldCamera.gameObject);
                _avatarCamera = null;
            }

            GameObject cameraObject = new GameObject("AvatarCamera");
            Camera avatarCamera = cameraObject.AddComponent<Camera>();
            avatarCamera.depth = _cameraDepth;
            // The camera renders only objects on the Avatar layer, which is the MaskName the
            // preview builds use.
            avatarCamera.cullingMask = 1 << LayerMask.NameToLayer(AvatarManager.AvatarLayer);
            // Without a texture the camera gets no target texture, so Unity renders it to the
            // screen at depth -10.
            if (texture != null)
            {
                if (texture.mainTexture != null)
                {
                    Texture oldTexture = texture.mainTexture;
                    // Destroys the texture the widget showed before, normally the copy made by an
                    // earlier Init, so repeated calls do not pile up render textures.
                    UnityEngine.Object.Destroy(oldTexture);
                    texture.mainTexture = null;
                }

                RenderTexture sourceTexture = asset == RenderTextureAsset.Avatar ? AvatarRenderTextureAsset : AwakeRenderTextureAsset;
                // A fresh copy per call lets several windows show different avatars without
                // sharing one target.
                RenderTexture renderTexture = UnityEngine.Object.Instantiate(sourceTexture) as RenderTexture;
                avatarCamera.targetTexture = renderTexture;
                texture.mainTexture = renderTexture;
            }

            // Stored for later use by UpdateSelfAppearance and SetupComponentSetting.
            _info = info;
            _avatarCamera = avatarCamera;
        }

        #endregion

        #region 對外函式

        /// <summary>
        /// 使用由 unity 的 download 下來的物件,取代服裝或是皮膚
        /// </summary>
        /// <param name="rolePart">逢合過的服裝或是皮膚</param>
        /// <param name="info">玩家資訊</param>
        /// <param name="data">WB Download Avatar資訊</param>
        /// <param name="callback">callback</param>
        public IEnumerator CreateAvatar(GameObject[] rolePart, PlayerInfo info, Zenlebex.Framework.WBAvatarData data,
            BaseCombineSetting setting, Action<GameObject> callback)
        {
            Dictionary<string, int> roleCastData = new Dictionary<string, int>();
            // Two sources of item IDs: with no PlayerInfo, the IDs come from the encoded
            // AvatarPartsData in data; otherwise they come from info, possibly overridden by the
            // mediator.
            if (info == null)
            {
                Dictionary<string, object> roleAvatarData = NormalDictCodec.Decode(data.AvatarPartsData);
                Dictionary<string, object>.Enumerator iter = roleAvatarData.GetEnumerator();
                while (iter.MoveNext())
                {
                    try
                    {
                        // Each value must be a boxed int; an entry of any other type throws on the
                        // cast, is logged, and is left out while the other entries still load.
                        roleCastData.Add(iter.Current.Key, (int)iter.Current.Value);
                    }
                    catch (Exception e)
                    {
                        CommonLogger.Error("[AvatarManager.CreateAvatar] Occur Exception [" + e.Message + "]");
                        CommonLogger.Error("[AvatarManager.CreateAvatar] RoleAvatarData contains invalid type data");
                    }
                }
            }
            else
            {
                // 初始化 staticItemID, 消耗 Mediator 的值
                System.Func<int, int, int> toGetCurrentItemID = (posType, itemProperty) =>
                {
                    // When mediator data is requested, the mediator's current item for this slot
                    // wins; a result of -1 means no entry and falls back to the PlayerInfo value.
                    // Example: slot 2 with the mediator returning -1 and AvatarBodyUpper 3050
                    // gives 3050.
                    int itemID = setting.IsUseMediatorData ? BasePlayerInfoMediator<AvatarMediator>.Instance.GetCurrentItemID(posType) : itemProperty;
                    if (itemID == -1)
                    {
                        itemID = itemProperty;
                    }

                    return itemID;
                };

                // Slot numbers passed to the mediator are 0, 2, 3, 4, 5 and 6; slot 1 is not used
                // here. The same slots 0 and 5 are read again in SetLinkedItem.
                roleCastData.Add("Hair", toGetCurrentItemID(0, info.AvatarHeadWear));
                roleCastData.Add("BodyUpper", toGetCurrentItemID(2, info.AvatarBodyUpper));
                roleCastData.Add("BodyLower", toGetCurrentItemID(3, info.AvatarBodyLower));
                roleCastData.Add("Waist", toGetCurrentItemID(4, info.AvatarWaist));
                roleCastData.Add("Back", toGetCurrentItemID(5, info.AvatarBack));
                roleCastData.Add("Weapon", toGetCurrentItemID(6, info.PlayerWeapon));
            }

            BaseRoleParams roleParams = info == null ?
                    new BaseRoleParams(data, roleCastData) :
                    new BaseRoleParams(info, roleCastData);
            // Waits for the mesh combine only; the linked-item step is started as a separate
            // coroutine, so callback can fire after this coroutine has ended.
            yield return StartCoroutine(CreateTemplate(rolePart, roleParams, callback, setting));
        }

        /// <summary>
        /// Loading 第一次下載時,下載基礎人形
        /// </summary>
        /// <param name="arraySize">總共要下載多少個物件</param>
        /// <param name="info">隨機角色的資訊</param>
        /// <param name="callback">callback</param>
        public IEnumerator DownloadBaseRoleAvatar(int arraySize, BaseRoleParams info, System.Action<GameObject[]> callback)
        {
            // Only indices 0 to 3 are filled (hair, face, upper and lower body); with arraySize 7,
            // slots 4 to 6 stay null, and an arraySize below 4 would make the callback write out
            // of range.
            GameObject[] roles = new GameObject[arraySize];
            CombineInstance hair = new CombineInstance();
            CombineInstance head = new CombineInstance();
            CombineInstance bodyUpper = new CombineInstance();
            CombineInstance bodyLower = new CombineInstance();
            System.Action<int, GameObject> downloadCallback = (assetIndex, instance) =>
            {
                // Each holder writes its result into its own index, so slots are filled correctly
                // whatever order the loads finish in.
                roles[assetIndex] = instance;
            };

            hair.SetCallback(0, downloadCallback);
            head.SetCallback(1, downloadCallback);
            bodyUpper.SetCallback(2, downloadCallback);
            bodyLower.SetCallback(3, downloadCallback);
            // Body parts use the gender's item 0 prefab, the base outfit, rather than the player's
            // equipment.
            int bodyUpperPrefabID = AvatarHelper.Instance.GetAvatarPrefabID(info.Gender, 0, WBAvatarData.Avatar.BodyUpper);
            int bodyLowerPrefabID = AvatarHelper.Instance.GetAvatarPrefabID(info.Gender, 0, WBAvatarData.Avatar.BodyLower);
            // The four loads run one after another; each yield waits for the previous load before
            // the next one starts.
            yield return StartCoroutine(Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.GetAssetObjectAsync(this.gameObject,
                hair.CombineCallback, ResourceABBasePath + info.HairStyle, true));
            yield return StartCoroutine(Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.GetAssetObjectAsync(this.gameObject,
                head.CombineCallback, ResourceABBasePath + info.FaceStyle, true));
            yield return StartCoroutine(Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.GetAssetObjectAsync(this.gameObject,
                bodyUpper.CombineCallback, ResourcePath + bodyUpperPrefabID, true));
            yield return StartCoroutine(Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.GetAssetObjectAsync(this.gameObject,
                bodyLower.CombineCallback, ResourcePath + bodyLowerPrefabID, true));

            // Fires once after all four loads; failed loads show up as null slots, not as a
            // missing callback.
            if (callback != null)
            {
                callback(roles);
                callback = null;
            }
        }

        /// <summary>
        /// 回收清空顯示的物件
        /// </summary>
        public void CleanInstance()
        {
            GameObject temp = RoleInstance;
            // Works on a copy of the reference, so only temp is set to null; the _roleInstance
            // field keeps pointing at the destroyed object. The call also goes through the
            // singleton rather than this component.
            Instance.CleanInstance(ref temp);
        }

        /// <summary>
        /// 回收清空顯示的物件
        /// </summary>
        public void CleanInstance(ref GameObject instance)
        {
            if (instance == null)
            {
                return;
            }

            GameObject go = instance;
            // The combined mesh is created for each avatar, so it is destroyed explicitly;
            // destroying the GameObject would not free the mesh asset.
            SkinnedMeshRenderer mesh = go.GetComponentInChildren<SkinnedMeshRenderer>();

            if (mesh)
            {
                UnityEngine.Object.Destroy(mesh.sharedMesh);
                mesh.sharedMesh = null;
            }

            go.SetActive(false);
            UnityEngine.GameObject.Destroy(go);
            // Because the parameter is ref, the caller's variable is cleared too, which guards
            // against a second Destroy on the same object.
            instance = null;
        }

        /// <summary>
        /// 登入時設置 BUFF 效果
        /// </summary>
        /// <param name="info">Character Base</param>
        public void SetupBuffEffect(ICharacterBase info)
        {
            // Maps buff ID to remaining seconds; every buff in it is torn down and recreated with
            // that duration.
            Dictionary<int, double> temp = new Dictionary<int, double>();

            Dictionary<int, BuffInfo>.Enumerator iteratorContainer = info.BuffContainer.GetEnumerator();
            while (iteratorContainer.MoveNext())
            {
                TimerBuff t = iteratorContainer.Current.Value.GetInfo<TimerBuff>() as TimerBuff;
                // Remaining time of a running timer buff. Example: a buff due 12.5 seconds from
                // now is stored as 12.5.
                temp.Add(iteratorContainer.Current.Key, (t.DueTime - DateTime.Now).TotalSeconds);
            }

            List<object> collection = NormalListCodec.Decode(info.ActorInfo.BuffEffectListForReconnect);
            List<object>.Enumerator iterator = collection.GetEnumerator();
            while (iterator.MoveNext())
            {
                // Buffs listed for reconnect but not currently running get the full duration
                // parsed from column 24 of their BuffMainData; entries must be boxed ints with a
                // table row.
                int buffEffectID = (int)iterator.Current;
                if (temp.ContainsKey(buffEffectID) == false)
                {
                    temp.Add(buffEffectID, double.Parse(BaseData<int, BuffMainData>.Data[buffEffectID].BuffData[24]));
                }
            }

            Dictionary<int, double>.Enumerator iteratorBuffDuration = temp.GetEnumerator();

            while (iteratorBuffDuration.MoveNext())
            {
                // All collected buffs are removed first so the recreation below starts from a
                // clean state.
                BuffFactory.DestroyBuff(iteratorBuffDuration.Current.Key, info);
            }

            // Recreation waits for 0.3 seconds, the value of _skinIntensityFactor, passed as the
            // delay. The durations captured above are not reduced by that wait.
            StartCoroutine(FpsChecker.WaitTimeThenExecute(this, _skinIntensityFactor, () =>
            {
                Dictionary<int, double>.Enumerator iterator_ = temp.GetEnumerator();
                while (iterator_.MoveNext())
                {
                    BuffFactory.CreateBuff(iterator_.Current.Key, info, iterator_.Current.Value);
                }
            }));
        }

        #endregion

        #region 私有函式

        /// <summary>
        /// 建立 Template
        /// </summary>
        /// <param name="assets">UnityObject 的群組</param>
        /// <param name="info">設置資訊</param>
        /// <param name="callback">    設置完成時的 Callback</param>
        /// <returns>等待外部呼叫</returns>
        private IEnumerator CreateTemplate(GameObject[] assets, BaseRoleParams info, System.Action<GameObject> callback, BaseCombineSetting setting)
        {
            Action<GameObject> generateCallback = (ret) =>
            {
                ret.name = "AvatarInstance";
                // Runs after the combine finishes: the result is named, the preview camera is
                // placed in front of it, colors are applied, and linked items are started. The
                // caller's callback waits for SetLinkedItem.
                SetCameraTransform(ret.transform, _avatarCamera, info.Gender, setting.CurrentSystem);
                SetModelSkinColor(ret, new ModelSkinColorParams(info.PlayerHairColorR, info.PlayerHairColorG, info.PlayerHairColorB,
                    info.PlayerSkinIntensity, info.PlayerSkinColor));
                StartCoroutine(SetLinkedItem(ret, info, callback, setting));
            };

            // The combined meshes are skinned onto this gender's bone prefab.
            GameObject bones = AvatarHelper.Instance.GetAvatar(info.Gender, WBAvatarData.Avatar.Bones);
            yield return StartCoroutine(WBSkinMeshCombine.SkinMeshCombineToGameObject(bones,
                                assets,
                                this,
                                false,
                                setting.ShaderName,
                                generateCallback));
        }

        /// <summary>
        /// Groups the hair RGB, skin intensity and skin color index passed to SetModelSkinColor.
        /// </summary>
        private struct ModelSkinColorParams
        {
            public float HairColorR;

            public float HairColorG;

            public float HairColorB;

            public float SkinIntensity;

            public int SkinColor;

            public ModelSkinColorParams(float colorR, float colorG, float colorB, float skinIntensity, int skinColor)
            {
                HairColorR = colorR;
                HairColorG = colorG;
                HairColorB = colorB;
                SkinIntensity = skinIntensity;
                SkinColor = skinColor;
            }
        }

        /// <summary>
        /// 創建武器、建立再綁定的物件
        /// </summary>
        /// <param name="ret">父親</param>
        /// <param name="info">資訊</param>
        /// <param name="callback">callback</param>
        private IEnumerator SetLinkedItem(GameObject ret, BaseRoleParams info, Action<GameObject> callback, BaseCombineSetting setting)
        {
            // Three completions are expected: hair link, back link and weapon. Each of them calls
            // callbackOnSetLinkFinished once.
            int callbackCount = 3;
            int callbackCounter = 0;
            // Same slot 0 as the hair entry in CreateAvatar, so mediator mode picks the same item
            // here.
            int hairItemID = setting.IsUseMediatorData ?
                BasePlayerInfoMediator<AvatarMediator>.Instance.GetCurrentItemID(0) :
                info.AvatarHead;

            int backItemID = setting.IsUseMediatorData ?
                BasePlayerInfoMediator<AvatarMediator>.Instance.GetCurrentItemID(5) :
                info.AvatarBack;

            Action callbackOnSetLinkFinished = () =>
            {
                callbackCounter++;
            };

            SetSelfLinkEquip(ret, info, hairItemID, callbackOnSetLinkFinished);
            SetSelfLinkEquip(ret, info, backItemID, callbackOnSetLinkFinished);

            AvatarWeapon aWeapon = this.gameObject.AddComponent<AvatarWeapon>();
            // The weapon component is added to this manager's GameObject, not to the avatar.
            aWeapon.CreateWeapon(ret, info.PlayerWeapon, false, false, null, callbackOnSetLinkFinished);
            // At most 20 ticks of 0.1 seconds, so about 2 seconds. If not every link reports back
            // by then, the avatar is handed over anyway. Example: hair and back finish at once,
            // the weapon never finishes, and the loop ends after 20 ticks.
            int timerWaitCount = 20;
            WaitForSeconds timerTick = new WaitForSeconds(0.1f);
            for (int i = 0; i < timerWaitCount; i++)
            {
                if (callbackCount == callbackCounter)
                {
                    break;
                }

                yield return timerTick;
            }

            // RoleInstance and the layer are set only when a callback was supplied; the layer
            // change happens after the callback, so the callback still sees the old layers.
            if (callback != null)
            {
                this.RoleInstance = ret;
                callback(ret);
                callback = null;
                UIlayerSettingHelper.SettingLayer(ret, LayerMask.NameToLayer(setting.MaskName), true);
            }
        }

        /// <summary>
        /// 服務器端登入時, 可以得到該帳號的 avatarData 數值, 可以進而取得此人的
        /// 捨裝群與膚色
        /// </summary>
        /// <param name="weaponState">武器狀態</param>
        /// <param name="avatarData">解析過後的 avatar data 字串</param>
        /// <param name="info">人物訊息</param>
        private IEnumerator SetSelfRoleAvatar(int weaponState, string avatarData, PlayerInfo info)
        {
            float exitTime = 30f;
            float deltaTime = 0.1f;
            // 30 seconds polled every 0.1 seconds gives about 300 checks for the weapon-state flag
            // before going ahead.
            int maxWaitCount = (int)(exitTime / deltaTime);
            WaitForSeconds waitInstance = new WaitForSeconds(deltaTime);
            for (int i = 0; i < maxWaitCount; i++)
            {
                if (!AvatarHelper.Instance.IsWeaponStatePropertyInit)
                {
                    yield return waitInstance;
                }
                else
                {
                    break;
                }
            }

            // Past the timeout the build continues anyway; only an error is logged.
            if (!AvatarHelper.Instance.IsWeaponStatePropertyInit)
            {
                CommonLogger.Error("[AvatarManager.SetSelfRoleAvatar] Time is up, exception may occur");
            }

            // Six slots; HumanCurrentData must hold no more than six elements for CopyTo to fit.
            GameObject[] roleAsset = new GameObject[6];
            GameObject instance = new GameObject("AvatarSetLoginProperty");

            AvatarEquipHelper.Instance.HumanCurrentData.CopyTo(roleAsset, 0);
            AvatarSetLoginProperty helper = instance.AddComponent<AvatarSetLoginProperty>();
            // Cleared before the download and set again in onInitRoleAvatarCompleted, so it reads
            // false while the self avatar is being rebuilt.
            _isMainAvatarCreated = false;
            helper.DownloadAvatarResources(roleAsset, avatarData, info.PlayerGender,
                        (linkDataList) =>
                        {
                            for (int i = 0; i < roleAsset.Length; i++)
                            {
                                if (roleAsset[i] == null)
                                {
                                    continue;
                                }

                                // Downloaded parts go on the LoadingResource layer, which the
                                // Avatar-only preview camera does not render.
                                UIlayerSettingHelper.SettingLayer(roleAsset[i], LayerMask.NameToLayer(AvatarManager.LoadingResourceLayer), true);
                            }

                            Action onInitRoleAvatarCompleted = () =>
                            {
                                Action setupLastCaller = () =>
                                {
                                    // Final step, run once the self avatar exists: refresh the
                                    // weapon icon, apply the intro weapon state, clear the
                                    // weapon-state flag that the wait loop above polled, rebuild
                                    // buffs, drop the helper object, then fire the completion
                                    // event.
                                    MainPlayerInfoComponent.Current.SetWeaponStateIcon();
                                    AvatarHelper.Instance.SetIntroCheckWeaponState(weaponState);
                                    AvatarHelper.Instance.SetWeaponStatePropertyInitState(false);

                                    SetupBuffEffect(info);

                                    UnityEngine.Object.Destroy(instance);

                                    if (OnTotallyCombineFinishedEvent != null)
                                    {
                                        OnTotallyCombineFinishedEvent();
                                        // Subscribers are removed after firing, so each one is
                                        // told only once and must subscribe again for the next
                                        // build.
                                        OnTotallyCombineFinishedEvent = null;
                                    }
                                };

                                this._isMainAvatarCreated = true;

                                // In the classroom scene or during the tutorial, the team check is
                                // skipped and setup finishes immediately.
                                if (Zenlebex.Framework.Singleton<Zenlebex.Framework.SceneManager>.Instance.CurrentSceneType == Zenlebex.Framework.SceneType.Classroom ||
                                    AvatarHelper.Instance.OnTutorial == 1)
                                {
                                    MainPlayerInfoComponent.Current.CheckWeaponState();
                                    setupLastCaller();
                                }
                                else
                                {
                                    // 防止主角進場時, 隊友沒有下載 AVATAR 結果主角顯示其隊友武器型態出現 EXCEPTION 並清除武器狀態
                                    StartCoroutine(WaitAllTeamMemberConnected(info, setupLastCaller));
                                }
                            };

                            // The downloaded parts become the current human data, which
                            // SetNewWindowInstance later uses for previews.
                            AvatarEquipHelper.Instance.HumanCurrentData = roleAsset;
                            // Init with no texture rebinds _info and makes a camera that renders
                            // to the screen; this must come before UpdateSelfAppearance, which
                            // reads _info.
                            Init(null, info);

                            UpdateSelfAppearance(roleAsset, false, onInitRoleAvatarCompleted);
                        });
        }

        /// <summary>
        /// Wait until Team Member Connected
        /// </summary>
        /// <param name="info">自己的 Player Infomation</param>
        /// <param name="callback">所有物件下載完成後的 callBack</param>
        private IEnumerator WaitAllTeamMemberConnected(PlayerInfo info, System.Action callback)
        {
            // With no team, setup finishes at once.
            if (info.TeamData == null)
            {
                callback();
                yield break;
            }

            // There is no wait step here: members already present in InfoComponents get a weapon
            // state check once, members not yet spawned are skipped, and the callback runs in the
            // same frame.
            HashSet<string>.Enumerator iter = info.TeamData.MemberList.GetEnumerator();
            try
            {
                // Clears any pending end-of-intro delegate before the members are checked.
                IntroCameraController.Instance.IntroLastEndDelegate = null;
                Dictionary<string, PlayerInfoComponent> spawnComponent = Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.InfoComponents;

                while (iter.MoveNext())
                {
                    if (spawnComponent.ContainsKey(iter.Current))
                    {
                        spawnComponent[iter.Current].CheckWeaponState();
                    }
                }
            }
            finally
            {
                // The HashSet enumerator is a struct held in a local, so it is disposed explicitly
                // once the loop ends or throws.
                iter.Dispose();
            }

            if (callback != null)
            {
                callback();
                callback = null;
            }
        }

        /// <summary>
        /// 設置攝影機的軸表
        /// </summary>
        /// <param name="roleTrans">角色 transform</param>
        /// <param name="camera">攝影機</param>
        /// <param name="gender">性別</param>
        /// <param name="type">遊戲模式</param>
        private void SetCameraTransform(Transform roleTrans, Camera camera, int gender, int type)
        {
            Vector3 pos = roleTrans.position;
            Quaternion quat;
            quat = new Quaternion();
            // Type 0 places the camera in front of the character with offsets by gender; gender 0
            // uses the female values and any other value the male ones. Example: a male at the
            // origin gives (0.155, 1.1, 1.8), looking back with euler angles (6, 184.5, 0).
            if (type == 0)
            {
                pos.x = gender == 0 ? pos.x + AvatarManager._xaxisFemale : pos.x + AvatarManager._xaxisMale;
                pos.y = gender == 0 ? pos.y + 1f : pos.y + AvatarManager._yaxisMale;
                pos.z = gender == 0 ? pos.z + AvatarManager._zaxisFemale : pos.z + AvatarManager._zaxisMale;
                quat.eulerAngles = new Vector3(6f, 184.5f, 0);
            }
            else
            {
                // Other modes keep the role's x and z but set an absolute height, and turn the
                // camera a half turn on y.
                pos.y = 1.069231f;
                quat.eulerAngles = new Vector3(0, -180, 0);
            }

            // With no camera, the position is computed but not applied.
            if (camera != null)
            {
                camera.transform.position = pos;
                camera.transform.rotation = quat;
            }
        }

        /// <summary>
        /// 設置 Model 的膚色與身體顏色
        /// </summary>
        /// <param name="ret">角色</param>
        /// <param name="skinColorParams">頭髮與身體顏色</param>
        private void SetModelSkinColor(GameObject ret, ModelSkinColorParams skinColorParams)
        {
            SkinnedMeshRenderer mesh = ret.GetComponentInChildren<SkinnedMeshRenderer>();

            if (mesh == null)
            {
                CommonLogger.Error("[AvatarManager.SetModelSkinColor] role bones not contain [SkinnedMeshRenderer]");
                return;
            }

            Action<int, Material[], Color> setNewColor = (index, material, renderColor) =>
            {
                // Skips the call when the renderer has fewer materials than index, so a mesh with
                // fewer than four materials gets only the slots it has.
                if (index >= material.Length)
                {
                    return;
                }

                // Every slot uses the same _SkinColor property: slot 0 holds the hair color, slots
                // 1 to 3 the skin color.
                material[index].SetColor("_SkinColor", renderColor);
            };

            Color newColor = Color.white;
            newColor.r = skinColorParams.HairColorR;
            newColor.g = skinColorParams.HairColorG;
            newColor.b = skinColorParams.HairColorB;

            setNewColor(0, mesh.materials, newColor);
            // SkinColor is an index into AvatarHelper's palette and must be within its range.
            newColor = AvatarHelper.Instance.SkinColors[skinColorParams.SkinColor];

            // Higher intensity darkens the skin. Example: intensity 1 gives a factor of 1 - 0.3 =
            // 0.7, and intensity 0 leaves the palette color as it is. The multiplication also
            // scales alpha.
            Color colorWithIntensity = newColor * (1f - skinColorParams.SkinIntensity * _skinIntensityFactor);
            setNewColor(1, mesh.materials, colorWithIntensity);
            setNewColor(2, mesh.materials, colorWithIntensity);
            setNewColor(3, mesh.materials, colorWithIntensity);
        }

        /// <summary>
        /// 設置自己帽子的 LinkItem
        /// </summary>
        /// <param name="ret">本尊的角色物件</param>
        /// <param name="info">本尊的資訊</param>
        /// <param name="callback">callback</param>
        private void SetSelfLinkEquip(GameObject ret, BaseRoleParams info, int itemID, Action callback = null)
        {
            // An item not in the table, accessories turned off, or an item that is not a hair link
            // is still reported as finished through the callback, so SetLinkedItem's counter moves
            // on.
            if (BaseData<int, AvatarGroupData>.Data.ContainsKey(itemID) == false ||
                    _isCreateLinkAccessory == false ||
                    BaseData<int, AvatarGroupData>.Data[itemID].IsHairLink != 1)
            {
                if (callback != null)
                {
                    callback();
                    callback = null;
                }

                return;
            }

            // Uses the gender-specific prefab for this item; the link component is added to this
            // manager and reports back through callback when Create finishes.
            int avatarPrefabID = AvatarGroupData.GetAvatarDataByGender(itemID, info.Gender).PrefabID;
            AvatarHeadWearLink aLink = this.gameObject.AddComponent<AvatarHeadWearLink>();
            aLink.Create(ret, string.Empty, avatarPrefabID, info.HairStyle, info.Gender, callback);
        }

        /// <summary>
        /// 設置風介物件的 setting
        /// </summary>
        /// <param name="role">風介的本尊</param>
        private void SetupComponentSetting(GameObject role)
        {
            PlayerInfo info = _info;
            // Turns the combined avatar into the main player: named, placed at the stored
            // position, given a player component, and registered in the spawn container.
            role.name = "MainPlayerInfo";
            role.transform.position = info.Position;
            role.transform.rotation = Quaternion.identity;
            // Clears RoleInstance, which SetLinkedItem set just before its callback, so the main
            // player object is not treated as the preview instance.
            RoleInstance = null;
            MainPlayerInfoComponent newComponent = role.AddComponent<MainPlayerInfoComponent>();
            newComponent.Init(info);

            MobShaderController mobShaderController = null;
            mobShaderController = role.GetComponent<MobShaderController>();
            mobShaderController = mobShaderController == null ? role.AddComponent<MobShaderController>() : mobShaderController;
            // Two renderer slots: the first child, as the body mesh, and Root/A_Weapon; a missing
            // path is logged and leaves its slot null.
            mobShaderController.ModelRender = new GameObject[2];

            Transform child = role.transform.GetChild(0);
            if (child != null)
            {
                mobShaderController.ModelRender[0] = child.gameObject;
            }
            else
            {
                UnityEngine.Debug.LogError("[UnitySpawner.CreateMainPlayer] role.transform.GetChild(0) is null.");
            }

            child = role.transform.FindChild("Root");
            if (child != null)
            {
                child = child.FindChild("A_Weapon");
                if (child != null)
                {
                    mobShaderController.ModelRender[1] = child.gameObject;
                }
                else
                {
                    UnityEngine.Debug.LogError("[UnitySpawner.CreateMainPlayer] role.transform.FindChild(\"Root\").FindChild(\"A_Weapon\") is null.");
                }
            }
            else
            {
                UnityEngine.Debug.LogError("[UnitySpawner.CreateMainPlayer] role.transform.FindChild(\"" + "Root" + "\") is null.");
            }

            // Registration happens before info.Setup(), so the player is already in the spawn
            // container when Setup runs.
            Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.AddRoleInstanceAndComponent(role, newComponent, info);
            info.Setup();
        }

        #endregion

        #region private 欄位

        /// <summary>
        /// 物件
        /// </summary>
        private static AvatarManager _instance = null;

        #endregion
    }
}
