/*
 * Builds the character preview used when creating or picking a role. Avatar JSON is parsed into
 * per-slot WBAvatarData, base body parts are downloaded, and the skinned meshes are combined onto
 * a bone rig; weapon, animator layers, skin and hair colour, emotions, camera zoom and drag
 * rotation are then applied to the result. State is shared through AvatarDatas[CurrentAvatar],
 * PartIndex, GameObjectToCombine, FinishGameObject and AnimatorController. AvatarDatas must be
 * filled first, which Awake does through InitAvatarData. SetBaseCharacterAsset fills
 * GameObjectToCombine and AllBonesGameObject, then CreateCharacter and DoCombine replace
 * FinishGameObject and rebind AnimatorController; the colour, weapon and rotation methods act on
 * that combined object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using OBDATEC.Common;

namespace OBDATEC
{
    public class WBSkinMeshCombineContainer : MonoBehaviour
    {
        #region UnityEngine.Animator Parameter's Name
        /// <summary>
        /// Animator parameter names: a trigger and integer pair for weapon launch skills, and a
        /// trigger and integer pair for emotions.
        /// </summary>
        private const string _launchingParam = "IsLaunching";
        private const string _emotionParam = "IsEmotions";
        private const string _emotionIDParam = "Emotions";
        private const string _skillParam = "Skills";
        #endregion

        #region Public Const
        /// <summary>
        /// Static, so it is shared by every instance; it is passed to the mesh combine as the
        /// shader for the combined model.
        /// </summary>
        public static string ShaderName = string.Empty;

        /// <summary>
        /// Degrees per second for one unit of horizontal input axis in CharacterRotation.
        /// </summary>
        public float RotationSpeed = 250;
        public float MoveSpeed = 1.0f;
        #endregion

        #region Public Param
        public WBAvatarData[] AvatarDatas;

        public GameObject[] GameObjectToCombine;
        public GameObject AllBonesGameObject;
        public GameObject FinishGameObject;

        /// <summary>
        /// Camera position for a zoom factor of 1; Awake sets it to the main camera's starting
        /// position.
        /// </summary>
        public Vector3 ZoomOutPosition;
        /// <summary>
        /// Zoomed-in camera position for a factor of 0, picked by the current role's gender, so
        /// gender must be 0 or 1.
        /// </summary>
        public Vector3[] ZoomInPosition = new Vector3[] {
            new Vector3(-0.25f, 1.65f, 0),
            new Vector3(-0.25f, 1.65f, 0)
            };

        public Animator AnimatorController;
        /// <summary>
        /// Style choice per part (index 0 hair, 1 face, 2 upper body, 3 lower body in the shown
        /// code), turned into prefab IDs through AvatarHelper.GetAvatarPrefabID.
        /// </summary>
        public int[] PartIndex = new int[7];
        public int CurrentAvatar;

        /// <summary>
        /// Requested zoom factor; UpdateDistance clamps it to 0.25..1 and eases _cameraFactor
        /// toward it.
        /// </summary>
        public float TargetFactor = 1.0f;
        public int MaxSlotCount = 3;
        public int CurrentSlotCount = 2;
        #endregion

        #region Private Param
        private const string _resourceABBasePath = "ResourcesAB/BaseAvatar/";
        private const string _resourcePath = "ResourcesAB/Equipment/";
        #endregion

        #region Protected Param
		/// <summary>
		/// Darkening weights per channel, scaled by the role's SkinIntensity in ChangeSkinColor.
		/// </summary>
		private static float _skinColorFactorR = 0.21f;
        private static float _skinColorFactorG = 0.36f;
		private static float _skinColorFactorB = 0.36f;
        #endregion

        #region Private Param
        #region Emotions
        /// <summary>
        /// Set once the input events, touch controller, camera and pools are set up, so that
        /// InitAvatarData, which runs again on every slot refresh, registers them only once;
        /// OnRemove clears it.
        /// </summary>
        public bool IsInital;
        public int[] EmotionIDs;
        public int CurrentEmotionID;
        /// <summary>
        /// Shuffled order of positions into EmotionIDs; CurrentEmotionID is the next position to
        /// play from it.
        /// </summary>
        private int[] _randomEmotionIndex;
        private System.Random _random = new System.Random();
        #endregion

		/// <summary>
		/// Holds the last role parsed in InitAvatarData.
		/// </summary>
		private WBAvatarData _avatarData;

        private TouchScriptController _touchContorller;
        private Transform _cameraTransform;

        //..再建角色界面，由于点击武器需要在点击后就立即开始更改外表，这里产生了切换武器时优先显示的武器由上一次点击的武器决定的问题。目前的解决方案是通过存储武器index的方式，在需要显示的时侯重新选择武器。
        private int _weaponIndex;
        /// <summary>
        /// Current zoom factor that UpdateDistance moves toward TargetFactor; 1 means the camera
        /// sits at ZoomOutPosition.
        /// </summary>
        private float _cameraFactor = 1.0f;
        #endregion

        #region Const For Weapon Animation
        private int _lightSkillID = 10000000;
        private int _darkSkillID = 10050000;
        #endregion

        #region Const For Weapon Effect
        /// <summary>
        /// Effect names indexed by the weapon index passed to OnSelectWeapon (0..4); the array is
        /// chosen by gender.
        /// </summary>
        public string[] MaleEffect = new string[5];
        public string[] FemaleEffect = new string[5];
        #endregion
        
        #region Public Const For Pre-downloaded Prefab
        /// <summary>
        /// Effect prefab names that InitPools loads from ResourcesAB/Effect/ into the "Effect"
        /// pool.
        /// </summary>
        public string[] EffectPrefab = new string[10];
        #endregion

        /// <summary>
        /// Rebuilds AvatarDatas from a JSON array of roles. Anything other than an array leaves the
        /// data and the enabled state unchanged, so after Awake the component stays disabled and
        /// Update never runs.
        /// </summary>
        public void InitAvatarData(string str)
        {
            // Slot count is the role column count plus two, so the array always has room for slots
            // that hold no role yet.
            CurrentSlotCount = AvatarHelper.Instance.RolesColumn + 2;
            JsonReader reader = new JsonReader(str);	

            JsonData jd = JsonMapper.ToObject(reader);
            if (jd.IsArray)
            {
                // Example: two roles and CurrentSlotCount 4 give four entries, two of them null
                // until a role is made there.
                int count = Mathf.Max(jd.Count, CurrentSlotCount);
                WBAvatarData[] avatarDatas = new WBAvatarData[count];
                for (int i = 0; i < jd.Count; i++)
                {
                    // Each role's saved match data and quest scene ID are cleared in PlayerPrefs
                    // under keys prefixed by its name.
                    WBAvatarData avatarData = WBAvatarData.ToObject(jd[i]);
					//-将所有的角色状态进程设为初始状态
				    _avatarData = avatarData;
                    PlayerPrefs.SetString(_avatarData.Name + "MatchData", string.Empty);
                    PlayerPrefs.SetInt(_avatarData.Name + "CurQuestSceneIDKey", 0);
                    // Roles are placed by their Order, not by JSON position; Order must be below
                    // count, and a repeated Order overwrites the earlier role.
                    avatarDatas[avatarData.Order] = avatarData;
                }

                // Clone copies the array of references, not the roles themselves.
                this.AvatarDatas = (WBAvatarData[])avatarDatas.Clone();
                // Enabling lets Update run the camera easing, which needs _cameraTransform from
                // the block below.
                this.enabled = true;
                // The hair colour and axis events, UI camera reset, touch controller and effect
                // pools are set up only on the first successful parse after start or after
                // OnRemove.
                if (!IsInital)
                {
                    UserInputManager.Instance.SelectedColor.AddSelectedHairColorEvent(ChangeHairColor);
                    UserInputManager.Instance.CameraMediator.AddAxisEvent(this.CharacterRotation);
                    UserInputManager.Instance.TouchScriptMediator.ResetUICamera();
                    if (_touchContorller == null)
                        _touchContorller = this.gameObject.AddComponent<TouchScriptController>();
                    _cameraTransform = Camera.main.gameObject.transform;
                    this.InitPools();
                    IsInital = true;
                }
            }
        }

        /// <summary>
        /// Each skin button stores a palette index from 0 to 4 in the role and reapplies the colour
        /// right away; OnClickSkin reapplies the stored one.
        /// </summary>
        public void OnClickSkinButton1()
        {
            this.AvatarDatas[CurrentAvatar].SkinColor = 0;
            this.ChangeSkinColor(GetSkinColorData(this.AvatarDatas[CurrentAvatar].SkinColor));
        }
        
        public void OnClickSkinButton2()
        {
            this.AvatarDatas[CurrentAvatar].SkinColor = 1;
            this.ChangeSkinColor(GetSkinColorData(this.AvatarDatas[CurrentAvatar].SkinColor));
        }
        
        public void OnClickSkinButton3()
        {
            this.AvatarDatas[CurrentAvatar].SkinColor = 2;
            this.ChangeSkinColor(GetSkinColorData(this.AvatarDatas[CurrentAvatar].SkinColor));
        }
        
        public void OnClickSkinButton4()
        {
            this.AvatarDatas[CurrentAvatar].SkinColor = 3;
            this.ChangeSkinColor(GetSkinColorData(this.AvatarDatas[CurrentAvatar].SkinColor));
        }
        
        public void OnClickSkinButton5()
        {
            this.AvatarDatas[CurrentAvatar].SkinColor = 4;
            this.ChangeSkinColor(GetSkinColorData(this.AvatarDatas[CurrentAvatar].SkinColor));
        }

        public void OnClickSkin()
        {
            this.ChangeSkinColor(GetSkinColorData(this.AvatarDatas[CurrentAvatar].SkinColor));
        }

        /// <summary>
        /// Resets the current slot to a fresh look for the given gender, using the first hair, face
        /// and body styles. It reloads the base parts, rebuilds the model and then plays one
        /// emotion from a shuffled sequence.
        /// </summary>
        public IEnumerator OnChangeGender(int gender)
        {
            if(AvatarDatas[CurrentAvatar] == null)
            {
                AvatarDatas[CurrentAvatar] = new WBAvatarData();
            }

            // The old weapon's animator layer is cleared and _weaponIndex goes back to 5, the
            // value OnNextWeapon treats as no weapon chosen yet.
            if(AnimatorController != null)
            {
                AnimatorController.SetLayerWeight(AvatarHelper.Instance.GetAinmatorLayer(AvatarDatas[CurrentAvatar].Weapon), 0);
                _weaponIndex = 5;
            }

			// Resetting PartIndex before the prefab lookups makes each part use style 0 of the new
			// gender.
			this.PartIndex[0] = 0;
			this.PartIndex[1] = 0;
			this.PartIndex[2] = 0;
			this.PartIndex[3] = 0;
            AvatarDatas[CurrentAvatar].Order = CurrentAvatar;
            AvatarDatas[CurrentAvatar].TutorialState = 0;
            AvatarDatas[CurrentAvatar].Gender = gender;
            AvatarDatas[CurrentAvatar].HairStyle = AvatarHelper.Instance.GetAvatarPrefabID(AvatarDatas[CurrentAvatar].Gender, PartIndex[0], WBAvatarData.Avatar.Hair);
            AvatarDatas[CurrentAvatar].FaceStyle = AvatarHelper.Instance.GetAvatarPrefabID(AvatarDatas[CurrentAvatar].Gender, PartIndex[1], WBAvatarData.Avatar.Head);
            AvatarDatas[CurrentAvatar].BodyUpper = AvatarHelper.Instance.GetAvatarPrefabID(AvatarDatas[CurrentAvatar].Gender, PartIndex[2], WBAvatarData.Avatar.BodyUpper);
            AvatarDatas[CurrentAvatar].BodyLower = AvatarHelper.Instance.GetAvatarPrefabID(AvatarDatas[CurrentAvatar].Gender, PartIndex[3], WBAvatarData.Avatar.BodyLower);

			// Parts must be downloaded into GameObjectToCombine before CreateCharacter combines
			// them; the short wait comes in between.
			yield return StartCoroutine(SetBaseCharacterAsset());
			yield return new WaitForSeconds(0.1f);
            // This callback runs after the combine has bound AnimatorController to the new model.
            yield return StartCoroutine(this.CreateCharacter(delegate {
                this.OnOriginLayer();
				if(AnimatorController != null)
				{
					// On the first call the sequence is a fresh shuffle. Once every entry has
					// played, a new shuffle replaces it, so each emotion plays once per round
					// before any repeats.
					if(EmotionIDs.Length > 0)
					{
                        // First time will produce an Emotion
                        if (_randomEmotionIndex == null)
                        {
                            // Positions 0..n-1 are shuffled rather than the IDs themselves, so
                            // EmotionIDs keeps its order.
                            _randomEmotionIndex = new int[EmotionIDs.Length];
                            for (int i = 0; i < EmotionIDs.Length; ++i)
                                _randomEmotionIndex[i] = i;
                            Shuffle<int>(_randomEmotionIndex);
                        }
                        else if (CurrentEmotionID >= _randomEmotionIndex.Length)
                        {
                            // Example: the old round was [2,0,1] and the new shuffle is [1,2,0].
                            // Its first entry equals the last one played, so the first and last
                            // entries swap, giving [0,2,1].
                            int[] currentRandomNumber = new int[EmotionIDs.Length];
                            for (int i = 0; i < EmotionIDs.Length; ++i)
                                currentRandomNumber[i] = i;
                            Shuffle<int>(currentRandomNumber);

                            // When two sequence are joined, it maybe has two same number at the joint-node.
                            if (currentRandomNumber[0] == _randomEmotionIndex[_randomEmotionIndex.Length - 1])
                            {
                                // These two lines swap the first and last entries, because the old
                                // last value equals the new first one.
                                currentRandomNumber[0] = currentRandomNumber[_randomEmotionIndex.Length - 1];
                                currentRandomNumber[_randomEmotionIndex.Length - 1] = _randomEmotionIndex[_randomEmotionIndex.Length - 1];
                            }

                            _randomEmotionIndex = currentRandomNumber;
                            CurrentEmotionID = 0;
                        }

                        // The trigger starts the emotion and the integer picks which one;
                        // CurrentEmotionID then points at the next position.
                        AnimatorController.SetTrigger(_emotionParam);
                        AnimatorController.SetInteger(_emotionIDParam, EmotionIDs[_randomEmotionIndex[CurrentEmotionID]]);
                        CurrentEmotionID += 1;
					}
				}
            }));
        }

        /// <summary>
        /// Clears a pending emotion trigger and sets the emotion ID to 0.
        /// </summary>
        public void ResetEmotions()
        {
            if(AnimatorController != null)
            {
                AnimatorController.ResetTrigger(_emotionParam);
                AnimatorController.SetInteger(_emotionIDParam, 0);
            }
        }

        public void OnInit()
        {
            this.StartCoroutine(this.OnChangeGender(1));
        }
        /// <summary>
        /// Moves to the next face style and wraps to 0 after the gender's last one; with three
        /// faces, index 2 goes to 0. OnNextHair does the same for PartIndex[0].
        /// </summary>
        public void OnNextFace(System.Action callback)
        {
            PartIndex[1] = (PartIndex[1] + 1) % AvatarHelper.Instance.AvatarGender[AvatarDatas[CurrentAvatar].Gender].PartIndex[1].Length;
            StartCoroutine(OnRefreshFaceOrHair(WBAvatarData.Avatar.Head, callback
                , delegate(int refreshValue) {
                    this.AvatarDatas[CurrentAvatar].FaceStyle = refreshValue;
                }
            ));
        }
        public void OnNextHair(System.Action callback)
        {
            PartIndex[0] = (PartIndex[0] + 1) % AvatarHelper.Instance.AvatarGender[AvatarDatas[CurrentAvatar].Gender].PartIndex[0].Length;
            StartCoroutine(OnRefreshFaceOrHair(WBAvatarData.Avatar.Hair, callback
                , delegate(int refreshValue) {
                    this.AvatarDatas[CurrentAvatar].HairStyle = refreshValue;
                }
            ));
        }
        /// <summary>
        /// Swaps one part, hair or head, in place: it loads the prefab for the current style,
        /// writes the prefab ID back through refreshDataCallback, updates GameObjectToCombine and
        /// rebuilds. finishedCallback runs and the blocking panel closes once the rebuild is done.
        /// </summary>
        public IEnumerator OnRefreshFaceOrHair(WBAvatarData.Avatar avatar, System.Action finishedCallback
		                                       , System.Action<int> refreshDataCallback)
        {
			GameObject loadPrefab = null;
            // The download reports through this callback, which stores the object in loadPrefab
            // for the code after the yield.
            UIPrefabManager.UnityObjectCallback callback = delegate(UnityEngine.Object downloadedObj, System.Collections.Generic.List<object> paraObj)
            {
                if(downloadedObj == null)
                {
                    Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.ALLType);
                    CommonLogger.Error("[WBSkinMeshCombineContainer.OnRefreshFaceOrHair] downloadedObj is null");
                    return;
                }

				loadPrefab = downloadedObj as GameObject;
            };

            // The enum value doubles as the index into PartIndex and GameObjectToCombine.
            int modelPrefabID = AvatarHelper.Instance.GetAvatarPrefabID(AvatarDatas[CurrentAvatar].Gender, PartIndex[(int)avatar], avatar);
            int avatarIndex = (int)avatar;

            yield return StartCoroutine(Singleton<UIPrefabManager>.Instance.GetAssetObjectAsync(this.gameObject
                     , callback, _resourceABBasePath+modelPrefabID, true));

            // The caller decides which role field gets the new prefab ID, FaceStyle or HairStyle.
            refreshDataCallback(modelPrefabID);

			// The helper gets the same array so its record of the current parts matches what is
			// combined next.
			GameObjectToCombine[avatarIndex] = loadPrefab;
            AvatarEquipHelper.Instance.HumanCurrentData = GameObjectToCombine;
            AvatarEquipHelper.Instance.SetHumanInitData(GameObjectToCombine);

			yield return new WaitForSeconds(0.1f);
            yield return StartCoroutine(this.CreateCharacter(delegate 
            {
                this.OnOriginLayer();
                finishedCallback();
                Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.ALLType);
            }));
        }
        /// <summary>
        /// Steps to the next weapon. From 5 (nothing chosen) career 1 gets the short sword and
        /// career 2 the staff. Indices 0→1→2→0 cycle short, long and great sword, and 3↔4 alternate
        /// staff and stick.
        /// </summary>
        public void OnNextWeapon()
        {
            if (_weaponIndex == 5)
            {
                if (AvatarDatas[CurrentAvatar].Career == 1)
                {
                    OnSelectShortSword();
                }
                else if (AvatarDatas[CurrentAvatar].Career == 2)
                {
                    OnSelectStaff();
                }
            }
            else if (_weaponIndex == 0)
            {
                OnSelectLongSword();
            }
            else if (_weaponIndex == 1)
            {
                OnSelectGreatSword();
            }
            else if (_weaponIndex == 2)
            {
                OnSelectShortSword();
            }
            else if (_weaponIndex == 4)
            {
                OnSelectStaff();
            }
            else if (_weaponIndex == 3)
            {
                OnSelectStick();
            }
        }

        /// <summary>
        /// Stores the career and equips its starting weapon right away, short sword for Warrior and
        /// staff otherwise, unlike SetCareer which only resets _weaponIndex.
        /// </summary>
        public void OnChangeCareer(OBDATEC.Common.PlayerClass career)
        {
            AvatarDatas[CurrentAvatar].Career = (byte)career;
            if (career == OBDATEC.Common.PlayerClass.Warrior)
                this.OnSelectShortSword();
            else
                this.OnSelectStaff();
        }

        /// <summary>
        /// Gives full weight to animator layer 0 and none to the current weapon's layer;
        /// OnCurrentWeaponLayer does the reverse.
        /// </summary>
        public void OnOriginLayer()
        {
            AnimatorController.SetLayerWeight(AvatarHelper.Instance.GetAinmatorLayer(AvatarDatas[CurrentAvatar].Weapon), 0);
            AnimatorController.SetLayerWeight(0, 1);
        }

        public void OnCurrentWeaponLayer()
        {
            AnimatorController.SetLayerWeight(0, 0);
            AnimatorController.SetLayerWeight(AvatarHelper.Instance.GetAinmatorLayer(AvatarDatas[CurrentAvatar].Weapon), 1);
        }
        public void SetSkinIntensity(float value)
        {
			AvatarDatas[CurrentAvatar].SkinIntensity = value;
        }

        public OBDATEC.Common.PlayerClass GetCareer()
        {
            return (OBDATEC.Common.PlayerClass)AvatarDatas[CurrentAvatar].Career;
        }
        public int GetSkinColor()
        {
            return AvatarDatas[CurrentAvatar].SkinColor;
        }
        public int GetGender()
        {
            return AvatarDatas[CurrentAvatar].Gender;
        }
        public int GetWeapon()
        {
            return AvatarDatas[CurrentAvatar].Weapon;
        }
        public int GetWeaponIndex()
        {
            return _weaponIndex;
        }

        public string GetName()
        {
            return AvatarDatas[CurrentAvatar].Name;
        }
        public int GetLV()
        {
            return AvatarDatas[CurrentAvatar].LV;
        }

        /// <summary>
        /// TutorialState is copied from AvatarHelper first so the JSON carries the current tutorial
        /// step.
        /// </summary>
        public string GetAvatarJson()
        {
			AvatarDatas[CurrentAvatar].TutorialState = AvatarHelper.Instance.TutorialStep;
            return WBAvatarData.ToJson(AvatarDatas[CurrentAvatar]).ToJson();
        }

        public void SetAvatarName(string text)
        {
            AvatarDatas[CurrentAvatar].Name = text;
        }

        /// <summary>
        /// Leaves the weapon as is but sets _weaponIndex to 5, so the next OnNextWeapon picks the
        /// career's first weapon.
        /// </summary>
        public void SetCareer(OBDATEC.Common.PlayerClass career)
        {
            AvatarDatas[CurrentAvatar].Career = (byte)career;
            _weaponIndex = 5;
        }

        /// <summary>
        /// Shows the role in slot index with default body parts and keeps its saved hair and face.
        /// CurrentAvatar is set before the check, so an empty or out-of-range slot still becomes
        /// current; then the coroutine ends without rebuilding and finishCallback does not run.
        /// </summary>
        public IEnumerator OnApplyCharacter(int index, System.Action finishCallback = null)
        {
            CurrentAvatar = index;
            if (CurrentAvatar >= AvatarDatas.Length || AvatarDatas[CurrentAvatar] == null)
                yield break;

            PartIndex[2] = 0;
            PartIndex[3] = 0;
            AvatarDatas[CurrentAvatar].BodyUpper = AvatarHelper.Instance.GetAvatarPrefabID(AvatarDatas[CurrentAvatar].Gender, PartIndex[2], WBAvatarData.Avatar.BodyUpper);
            AvatarDatas[CurrentAvatar].BodyLower = AvatarHelper.Instance.GetAvatarPrefabID(AvatarDatas[CurrentAvatar].Gender, PartIndex[3], WBAvatarData.Avatar.BodyLower);

			yield return StartCoroutine(SetBaseCharacterAsset());
			yield return new WaitForSeconds(0.1f);
            yield return StartCoroutine(this.CreateCharacter(finishCallback));
        }

        /// <summary>
        /// Downloads the base parts for the current role's gender, hair and face. The callback
        /// copies only non-null parts into GameObjectToCombine, so a part that failed to load keeps
        /// its previous object.
        /// </summary>
        public IEnumerator SetBaseCharacterAsset()
        {
            int gender = AvatarDatas[CurrentAvatar].Gender;
			int hairStyle = AvatarDatas[CurrentAvatar].HairStyle;
			int faceStyle = AvatarDatas[CurrentAvatar].FaceStyle;
			System.Action<GameObject[]> downloadCallback = delegate(GameObject[] downloadAssets) {
                for (int i = 0; i < downloadAssets.Length; ++i)
                {
                    if (downloadAssets[i] == null) continue;
                    GameObjectToCombine[i] = downloadAssets[i];
                }

                // The bone rig is fetched here so that AllBonesGameObject matches the gender
                // before DoCombine uses it.
                AllBonesGameObject = AvatarHelper.Instance.GetAvatar(AvatarDatas[CurrentAvatar].Gender + 2, WBAvatarData.Avatar.Bones, 0);
                AvatarEquipHelper.Instance.HumanCurrentData = GameObjectToCombine;
                AvatarEquipHelper.Instance.SetHumanInitData(GameObjectToCombine);
			};
            BaseRoleParams roleParams = new BaseRoleParams(gender, hairStyle, faceStyle);
            yield return StartCoroutine(AvatarManager.Instance.DownloadBaseRoleAvatar(4, roleParams, downloadCallback));
        }


        public int GetIndex()
        {
            return AvatarDatas[CurrentAvatar].Order;
        }
		public int GetFace()
		{
			return AvatarDatas[CurrentAvatar].FaceStyle;
		}
		public int GetHair()
		{
			return AvatarDatas[CurrentAvatar].HairStyle;
		}

        /// <summary>
        /// Undoes the event registration done in InitAvatarData and removes the touch controller;
        /// clearing IsInital lets a later InitAvatarData set things up again.
        /// </summary>
        public void OnRemove()
        {
            // The unsubscribe is skipped when the input manager singleton no longer exists, so
            // there is no instance left to hold these handlers.
            if (Singleton<UserInputManager>.IsExistInstance)
            {
                UserInputManager.Instance.SelectedColor.RemoveSelectedHairColorEvent(ChangeHairColor);
                UserInputManager.Instance.CameraMediator.RemoveAxisEvent(this.CharacterRotation);
            }
            if (_touchContorller != null)
            {
                _touchContorller.gameObject.SetActive(false);
                Destroy(_touchContorller);
                _touchContorller = null;
            }
			
			IsInital = false;
        }

        public void PlayerSlotUpDate()
        {
            InitAvatarData(AvatarHelper.Instance.AvatarData);
        }

        public void OnSelectShortSword()
        {
            OnSelectLightWeapon(0);
        }

        public void OnSelectLongSword()
        {
            OnSelectLightWeapon(1);
        }

        public void OnSelectGreatSword()
        {
            OnSelectLightWeapon(2);
        }

        public void OnSelectStick()
        {
            OnSelectDarkWeapon(4);
        }

        public void OnSelectStaff()
        {
            OnSelectDarkWeapon(3);
        }

        public void ResetWeapon()
        {
            this._weaponIndex = 5;
            if (AnimatorController != null)
            {
                AnimatorController.SetLayerWeight(AvatarHelper.Instance.GetAinmatorLayer(AvatarDatas[CurrentAvatar].Weapon), 0);
            }
            AvatarDatas[CurrentAvatar].Weapon = 0;
        }

        public void ResetName()
        {
            AvatarDatas[CurrentAvatar].Name = string.Empty;
        }

        #region Private Regular Method
        /// <summary>
        /// Returns weaponID when it lies between AvatarHelper.MinWeapon and MaxWeapon. Otherwise it
        /// returns the career's default: slot 0 of InitWeaponIndex for Warrior, slot 3 otherwise.
        /// </summary>
        private static int ValidWeaponID(int career, int weaponID)
        {
            int actualWeaponID = weaponID;
            if(weaponID < AvatarHelper.MinWeapon || weaponID > AvatarHelper.MaxWeapon)// Invalid WeaponID
            {
                if(career == (int)OBDATEC.Common.PlayerClass.Warrior)
                    actualWeaponID = AvatarHelper.Instance.InitWeaponIndex[0];
                else
                    actualWeaponID = AvatarHelper.Instance.InitWeaponIndex[3];
            }

            return actualWeaponID;
        }

        /// <summary>
        /// Only the first child of the attach point is removed.
        /// </summary>
        private static void RemoveWeapon(Transform root)
        {
            if (root.childCount > 0)
            {
                Transform weapon = root.GetChild(0);
                // Unparenting first takes the old weapon off the attach point at once, because
                // Destroy only takes effect at the end of the frame.
                weapon.parent = null;
                weapon.gameObject.SetActive(false);
                Destroy(weapon.gameObject);
            }
        }

        /// <summary>
        /// Instantiates the weapon asset under root. If the asset is not loaded in ResourceManager,
        /// nothing is attached.
        /// </summary>
        private static void ApplyWeapon(Transform root, int weapon_index)
        {
            GameObject weaponObj = Singleton<ResourceManager>.Instance.GetAsset("ResourcesAB/Weapon/" + weapon_index) as GameObject;
            if (weaponObj != null)
            {
                GameObject tempWeapon = Instantiate(weaponObj) as GameObject;
                if (tempWeapon != null)
                {
                    tempWeapon.transform.parent = root;
                    // Resetting the local transform lines the weapon up with the attach point.
                    tempWeapon.transform.localPosition = Vector3.zero;
                    tempWeapon.transform.localRotation = Quaternion.identity;
                    tempWeapon.transform.localScale = Vector3.one;
                }
            }
        }

        /// <summary>
        /// Expects obj to have a Root/A_Weapon child chain; the old weapon is removed before the
        /// new one is added.
        /// </summary>
        private static void OnApplyWeapon(GameObject obj, int weapon_index)
        {
            Transform root = obj.transform.FindChild("Root").FindChild("A_Weapon");
            //.. Remove Weapon
            RemoveWeapon(root);
            // Apply
            ApplyWeapon(root, weapon_index);
        }

        /// <summary>
        /// Like OnApplyWeapon, but first maps the weapon through WeaponUtility.GetWeaponIndex to a
        /// slot of InitWeaponIndex.
        /// </summary>
        private static void OnCreateWeapon(GameObject obj, int weapon_index)
        {
            Transform root = obj.transform.FindChild("Root").FindChild("A_Weapon");
            //.. Remove Weapon
            RemoveWeapon(root);
            //.. Apply Weapon
            int weaponID = AvatarHelper.Instance.InitWeaponIndex[global::Common.WeaponUtility.GetWeaponIndex(weapon_index)];
            ApplyWeapon(root, weaponID);
        }

        /// <summary>
        /// Looks up a palette colour; an index past the end logs an error and returns grey.
        /// </summary>
        private static Color GetSkinColorData(int index )
        {
            Color skinColor = Color.grey;
            if (index < AvatarHelper.Instance.SkinColors.Length)
            {
                skinColor = AvatarHelper.Instance.SkinColors[index];
            }
            else
            {
                CommonLogger.Error("[WBSkinMeshCombineContainer.GetSkinColorData] No this skin Color:" + index);
            }
            return skinColor;
        }
        #endregion

        /// <summary>
        /// Starts one asynchronous load per EffectPrefab entry; each result reaches
        /// UnityObjectCallback.
        /// </summary>
        private void InitPools()
        {
            PoolHelper.InitPools();
            for (int i = 0; i < EffectPrefab.Length; ++i)
            {
                StartCoroutine(_prefabIntoPools("ResourcesAB/Effect/" + EffectPrefab[i]));
            }
        }

        private IEnumerator _prefabIntoPools(string resPath)
        {
            yield return StartCoroutine(Singleton<UIPrefabManager>.Instance.GetAssetObjectAsync(this.gameObject
                      , UnityObjectCallback, resPath, true));   // Instance in PoolHelper
        }

        /// <summary>
        /// Puts a loaded effect into the "Effect" pool only if it is a GameObject and that pool
        /// already exists; otherwise the result is dropped.
        /// </summary>
        private void UnityObjectCallback(UnityEngine.Object downloadedObj, System.Collections.Generic.List<object> paraObj)
        {
            if (downloadedObj != null)
            {
                const string poolName = "Effect";
                UnityEngine.Object tempPrefab = downloadedObj;

                if (tempPrefab != null && tempPrefab is GameObject && PoolHelper.PoolExist(poolName))
                {
                    PoolHelper.PushPrefabToPool(poolName, (GameObject)tempPrefab, 0);
                }
            }
        }

        /// <summary>
        /// Eases the camera between the gender's zoom-in point and ZoomOutPosition. It does nothing
        /// while _cameraFactor already equals TargetFactor.
        /// </summary>
        private void UpdateDistance()
        {
            if (TargetFactor != _cameraFactor)
            {
                // TargetFactor is clamped here and not where it is set, so any caller's value is
                // brought back into range.
                TargetFactor = Mathf.Clamp(TargetFactor, 0.25f, 1.0f);

                float delta = TargetFactor - _cameraFactor;
                if (Mathf.Abs(delta) > 0.001f)
                {
                    // Example: factor 1, target 0.5 and a deltaTime of 0.02 move the factor by
                    // -0.5 × 0.02 × 2 = -0.02, to 0.98. Each step covers a share of the remaining
                    // gap until it is within 0.001 and snaps.
                    _cameraFactor += delta * Time.deltaTime * 2;
                }
                else
                {
                    _cameraFactor = TargetFactor;
                }

                Vector3 position = Vector3.zero;
                int gender = this.GetGender();
                // A factor of 1 gives ZoomOutPosition and the clamp floor of 0.25 stays a quarter
                // of the way from the zoom-in point.
                position = Vector3.Lerp(ZoomInPosition[gender], ZoomOutPosition, _cameraFactor);
                _cameraTransform.position = position;
            }
        }

        /// <summary>
        /// Rebuilds the combined model from GameObjectToCombine plus any equipped accessories, and
        /// calls callback once when the model and all linked head-wear have finished.
        /// </summary>
        private IEnumerator CreateCharacter(System.Action callback)
        {
            Quaternion rotation = Quaternion.identity;
            // The old model's rotation is saved so the rebuilt one faces the same way.
            if (FinishGameObject != null)
            {
                rotation = FinishGameObject.transform.rotation;
                yield return null;
            }

            // This wrapper puts the model on the Default layer and clears callback after calling
            // it, so callback runs at most once.
            System.Action callbackWrapper = delegate {
                UIlayerSettingHelper.SettingLayer(FinishGameObject, LayerMask.NameToLayer("Default"), true);
				if(callback != null)
				{
					callback();
					callback = null;
				}
            };

            // With no accessory data, only the base parts are combined.
            string roleAvatarData = this.AvatarDatas[CurrentAvatar].AvatarPartsData;
            // ..没有装备配饰就直接返回
            if(AvatarSetLoginProperty.IsDataEmpty(roleAvatarData))
            {
                yield return  StartCoroutine(DoCombine(rotation, GameObjectToCombine));
                callbackWrapper();
                callbackWrapper = null;
                yield break;
            }
            // ..处理配饰
            GameObject[] clones = new GameObject[6];
            // The accessory download writes into a six-entry copy, so GameObjectToCombine keeps
            // only the base parts for later rebuilds.
            GameObjectToCombine.CopyTo(clones, 0);

            List<int> linkedItemList = null;
            System.Action<List<int>> onSetPropertyFinished = delegate(List<int> list) {
                linkedItemList = list;
            };

            // A new AvatarSetLoginProperty component is added on each rebuild that has accessory
            // data.
            AvatarSetLoginProperty loginHelper = gameObject.AddComponent<AvatarSetLoginProperty>();
            int roleGender = this.AvatarDatas[CurrentAvatar].Gender;
            int roleStyle = this.AvatarDatas[CurrentAvatar].HairStyle;
            yield return StartCoroutine(loginHelper.DownloadAvatarResourcesAsync(clones, roleAvatarData, roleGender, onSetPropertyFinished));
            
            yield return StartCoroutine(DoCombine(rotation, clones));
            // Items returned by the accessory download are attached to the combined model after it
            // is built; with none, the build is finished.
            if (linkedItemList.Count == 0)
            {
                callbackWrapper();
                callbackWrapper = null;
                yield break;
            }

            int callbackCounter = 0;
            int linkTotalCount = linkedItemList.Count;
            // Counts completed links and fires the wrapper when all have reported. Example: with
            // three links and one missing from the data, the missing one counts at once and the
            // wrapper fires when the other two finish.
            System.Action downloadLinkCallback = delegate {
                ++callbackCounter;
                if (callbackCounter == linkTotalCount)
                {
                    callbackWrapper();
                    callbackWrapper = null;
                }
            };

            for (int i = 0; i != linkTotalCount; ++i)
            {
                // A link with no data for this gender is logged and still counted, so the count
                // can reach the total.
                AvatarData link = AvatarGroupData.GetAvatarDataByGender(linkedItemList[i], roleGender);
                if (link == null)
                {
                    CommonLogger.Error("[WBSkinMeshCombineContainer.CreateCharacter] No link data [" + linkedItemList[i] + "]");
                    downloadLinkCallback();
                    continue;
                }

                // Each link gets its own AvatarHeadWearLink on the combined model and reports back
                // through downloadLinkCallback.
                AvatarHeadWearLink linkHelper = this.FinishGameObject.AddComponent<AvatarHeadWearLink>();
                linkHelper.Create(FinishGameObject, string.Empty, link.PrefabID, roleStyle, roleGender, downloadLinkCallback);
            }
        }
        /// <summary>
        /// Destroys the current model and combines skinData onto AllBonesGameObject. When the
        /// combine finishes, the result becomes FinishGameObject and gets its layer, a
        /// HitTagReceiver if it lacks one, the weapon, rotation, animator and colours.
        /// </summary>
        private IEnumerator DoCombine(Quaternion rotation, GameObject[] skinData)
        {
            System.Action<GameObject> onCombineFinished = delegate(GameObject combine){
                FinishGameObject = combine;
                UIlayerSettingHelper.SettingLayer(FinishGameObject, LayerMask.NameToLayer("Default"), true);
                HitTagReceiver taghandler = combine.GetComponent<HitTagReceiver>();
                if (taghandler == null)
                    combine.AddComponent<HitTagReceiver>();

                ApplyPlayerWeapon(false);
                this.SetCharacterInfomation(rotation);
            };

            // CleanInstance takes FinishGameObject by ref, so the old model is released before the
            // combine runs.
            AvatarManager.Instance.CleanInstance(ref FinishGameObject);
            yield return StartCoroutine(WBSkinMeshCombine.SkinMeshCombineToGameObject(AllBonesGameObject, 
                                                                                skinData, this, false, ShaderName, onCombineFinished));
        }
        /// <summary>
        /// A new AvatarWeapon component is added on each call and creates the current role's weapon
        /// on FinishGameObject.
        /// </summary>
        private void ApplyPlayerWeapon(bool isCreatePage)
        {
            AvatarWeapon weaponHandler = this.gameObject.AddComponent<AvatarWeapon>();
            // Player's Weapon
            weaponHandler.CreateWeapon(FinishGameObject, AvatarDatas[CurrentAvatar].Weapon, isCreatePage, false, null, null);
        }
        /// <summary>
        /// Needs FinishGameObject to have an Animator and a SkinnedMeshRenderer whose first
        /// material takes the hair colour.
        /// </summary>
        private void SetCharacterInfomation(Quaternion rotation)
        {
            FinishGameObject.transform.rotation = rotation;
            AnimatorController = FinishGameObject.GetComponent<Animator>();
            // The combined model's animator starts with the current weapon's layer at full weight.
            AnimatorController.SetLayerWeight(AvatarHelper.Instance.GetAinmatorLayer(AvatarDatas[CurrentAvatar].Weapon), 1);

            SkinnedMeshRenderer combinedSkinMeshRenderer = FinishGameObject.GetComponentInChildren<SkinnedMeshRenderer>();
            Color color = Color.white;
            // Hair colour goes to material 0 and skin colour to materials 1 to 3, which
            // ChangeSkinColor sets.
            color.r = (float)AvatarDatas[CurrentAvatar].HairColorR;
            color.g = (float)AvatarDatas[CurrentAvatar].HairColorG;
            color.b = (float)AvatarDatas[CurrentAvatar].HairColorB;
            combinedSkinMeshRenderer.materials[0].SetColor("_SkinColor", color);
            this.ChangeSkinColor(GetSkinColorData(AvatarDatas[CurrentAvatar].SkinColor));
        }

        /// <summary>
        /// Darkens the palette colour by SkinIntensity and applies it to materials 1 to 3 of the
        /// combined renderer. It does nothing until a model exists.
        /// </summary>
        private void ChangeSkinColor(Color color)
        {
            if (this.FinishGameObject != null)
            {
                // Example: white with intensity 1 becomes (1 − 0.21, 1 − 0.36, 1 − 0.36) = (0.79,
                // 0.64, 0.64); intensity 0 leaves the colour unchanged.
                float r = color.r * (1 - _skinColorFactorR * (float)AvatarDatas[CurrentAvatar].SkinIntensity);
                float g = color.g * (1 - _skinColorFactorG * (float)AvatarDatas[CurrentAvatar].SkinIntensity);
                float b = color.b * (1 - _skinColorFactorB * (float)AvatarDatas[CurrentAvatar].SkinIntensity);
                Color finalColor = new Color(r, g, b);

                SkinnedMeshRenderer combinedSkinMeshRenderer = this.FinishGameObject.GetComponentInChildren<SkinnedMeshRenderer>();
                // The renderer needs at least four materials, since index 0 is the hair material.
                combinedSkinMeshRenderer.materials[1].SetColor("_SkinColor", finalColor);
                combinedSkinMeshRenderer.materials[2].SetColor("_SkinColor", finalColor);
                combinedSkinMeshRenderer.materials[3].SetColor("_SkinColor", finalColor);
            }
        }

        /// <summary>
        /// Handler for the hair colour event registered in InitAvatarData; it stores the colour in
        /// the role and applies it to material 0.
        /// </summary>
        private void ChangeHairColor(Color color)
        {
            AvatarDatas[CurrentAvatar].HairColorR = color.r;
            AvatarDatas[CurrentAvatar].HairColorG = color.g;
            AvatarDatas[CurrentAvatar].HairColorB = color.b;

            SkinnedMeshRenderer meshRenderer = this.FinishGameObject.GetComponentInChildren<SkinnedMeshRenderer>();

            meshRenderer.materials[0].SetColor("_SkinColor", color);
        }

        /// <summary>
        /// Scales the input by deltaTime and adds it to TargetFactor; UpdateDistance clamps it.
        /// </summary>
        private void CharacterCameraDistance(float distance)
        {
            TargetFactor += distance * Time.deltaTime;
        }

        /// <summary>
        /// Handler for the axis event registered in InitAvatarData; only the horizontal axis turns
        /// the model.
        /// </summary>
        private void CharacterRotation(Vector2 axis)
        {
            if (this.FinishGameObject != null)
            {
                // Example: axis.x 1, deltaTime 0.02 and RotationSpeed 250 turn the model 5 degrees
                // around its own vertical axis.
                FinishGameObject.transform.RotateAround(
                            FinishGameObject.transform.position, Vector3.up, axis.x * Time.deltaTime * RotationSpeed);
            }
        }

        /// <summary>
        /// Stores the weapon index, writes the matching weapon ID from InitWeaponIndex into the
        /// role and attaches the weapon.
        /// </summary>
        private void OnSelectWeapon(int index)
        {
            this._weaponIndex = index;

            if (AnimatorController != null)
            {
                // The old layer must be cleared before Weapon changes, because GetAinmatorLayer
                // reads the current weapon; otherwise the old layer would keep its weight.
                AnimatorController.SetLayerWeight(AvatarHelper.Instance.GetAinmatorLayer(AvatarDatas[CurrentAvatar].Weapon), 0);
            }
            // The role stores the weapon ID from InitWeaponIndex, not the index itself.
            AvatarDatas[CurrentAvatar].Weapon = AvatarHelper.Instance.InitWeaponIndex[index];
            if (AnimatorController != null)
            {
                AnimatorController.SetLayerWeight(AvatarHelper.Instance.GetAinmatorLayer(AvatarDatas[CurrentAvatar].Weapon), 1);
            }
            
            ApplyPlayerWeapon(true);
        }

        /// <summary>
        /// Gender 1 uses MaleEffect and any other value FemaleEffect; type is the weapon index.
        /// </summary>
        private void OnSelectWeaponEffect(int type)
        {
            if (this.GetGender() == 1)
            {
                EffectManager.StartEffect(FinishGameObject, MaleEffect[type], 1, false);
            }
            else
            {
                EffectManager.StartEffect(FinishGameObject, FemaleEffect[type], 1, false);
            }
        }

        /// <summary>
        /// Equips the weapon. With an animator present it also triggers the launch animation with
        /// the given skill ID and starts the weapon's effect.
        /// </summary>
        private void OnSelectWeapon(int weaponIndex, int animationID)
        {
            OnSelectWeapon(weaponIndex);
            if(AnimatorController != null)
            {
                AnimatorController.SetTrigger(_launchingParam);
                AnimatorController.SetInteger(_skillParam, animationID);
                OnSelectWeaponEffect(weaponIndex);
            }
        }

        private void OnSelectLightWeapon(int lightWeaponIndex)
        {
            OnSelectWeapon(lightWeaponIndex, _lightSkillID);
        }

        private void OnSelectDarkWeapon(int lightWeaponIndex)
        {
            OnSelectWeapon(lightWeaponIndex, _darkSkillID);
        }

        #region Suffle 
        /// <summary>
        /// Fisher–Yates shuffle in place: each position i swaps with a random position from i to
        /// the end, so every order is equally likely.
        /// </summary>
        private void Shuffle<T>(T[] array)
        {
            int n = array.Length;
            for (int i = 0; i < n; ++i)
            {
                // NextDouble is below 1, so r ranges from i to n − 1 and never runs past the
                // array.
                int r = i + (int)(_random.NextDouble() * (n - i));
                T t = array[r];
                array[r] = array[i];
                array[i] = t;
            }
        }
        #endregion

        #region Unity Funciton
        /// <summary>
        /// Takes the camera's start position as the zoom-out point before loading any roles, then
        /// disables the component until InitAvatarData parses valid data.
        /// </summary>
        private void Awake()
        {
            ZoomOutPosition = Camera.main.transform.position;
            // Disabled before InitAvatarData so that only a successful parse enables it.
            this.enabled = false;
            InitAvatarData(AvatarHelper.Instance.AvatarData);
        }

        private void Start()
        {
		
        }

        /// <summary>
        /// The only per-frame work is easing the camera zoom.
        /// </summary>
        private void Update()
        {
            UpdateDistance();
        }

        void OnEnable()
        {
        }

        void OnDisable()
        {
        }

        /// <summary>
        /// OnRemove unregisters the input handlers so they do not outlive this object.
        /// </summary>
        void OnDestroy()
        {
            this.OnRemove();
        }
        #endregion

        #region Enumeration
        public enum CreateAvatarType
        {
            UnitySpawner_CreateMainPlayer = 0,
            UnitySpawner_CreatePlayer = 1,
        }
        #endregion
    }
}
