/*
 * Draws a 2D selection ring on the UI layer over the clicked character and keeps it over the
 * character's A_Target point every frame by projecting through the main camera into the UI camera.
 * The first Instance access creates an object marked IsDownloadingFake, and its Init only starts
 * loading the real prefab. On an instance without that mark, Init caches both cameras, registers
 * the click handlers and hides the ring. A click clears the previous target, then TurnOn checks
 * the new one, subscribes to its data changes and activates the ring. HP at zero asks the click
 * mediator to clear the selection, and ReleaseCorrectInstance hides the ring and unregisters the
 * handlers before the base release.
 */
using System;
using System.Collections;
using UnityEngine;
using Zenlebex.Framework;
using ClientPlugin = OBDATEC.ClientPlugin;
using Common = OBDATEC.Common;

namespace OBDATEC
{
    public class SelectCircle2D : FakeBehaviour
    {
        #region 常數
        /// <summary>
        /// Data-change keys that OnDataChange compares against for the target's current and maximum
        /// HP.
        /// </summary>
        private const string _hpcurParam = "HP_CUR";
        private const string _hpmaxParam = "HP_MAX";
        private const string _downloadPrefabName = "SelectCircle2D";
        #endregion

        #region 變數
        /// <summary>
        /// The ring transform, positioned in UI world space by TurnOn and Update.
        /// </summary>
        public Transform Circle;
        /// <summary>
        /// Both cameras are cached in Init, so ConvertUIWorldPoint must not run before Init has
        /// completed on an instance without IsDownloadingFake.
        /// </summary>
        private Camera _main;
        private Camera _ui;
        private Transform _circleTarget;
        /// <summary>
        /// The anchor that Update follows. It stays set after TurnOff, but the GameObject is
        /// inactive then, so Update does not run.
        /// </summary>
        private Transform _selectPoint;
        private PlayerInfoComponent _component;

        private static SelectCircle2D _instance;
        #endregion

        #region 屬性
        /// <summary>
        /// On first access, creates a new GameObject carrying an instance marked IsDownloadingFake.
        /// The FakeInstance setter can later replace the cached instance.
        /// </summary>
        public static SelectCircle2D Instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject gObject = new GameObject("Fake_SelectCircle2D");
                    _instance = gObject.AddComponent<SelectCircle2D>();

                    _instance.IsDownloadingFake = true;
                }

                return _instance;
            }
        }

        public override MonoBehaviour FakeInstance 
        {
            get
            {
                return _instance;
            }
            set
            {
                // Any value that is not a SelectCircle2D becomes null, so the next Instance read
                // creates a new object.
                _instance = value as SelectCircle2D;
            }
        }
        #endregion

        #region function
        /// <summary>
        /// Always goes through Instance, so this call may create the marked object and start the
        /// prefab download.
        /// </summary>
        public override void ExecuteEntryPoint(Queue funParams)
        {
            Instance.Init();
        }
        
        /// <summary>
        /// Rejects null objects, objects without PlayerInfoComponent, mobs missing from MobMainData
        /// and faction-1 mobs. It also does nothing when the object already equals _circleTarget.
        /// </summary>
        public void TurnOn(GameObject instance)
        {
            if (instance == null)
            {
                return;
            }

            // 檢察是否擁有PlayerInfoComponent
            PlayerInfoComponent component = instance.GetComponent<PlayerInfoComponent>();
            if (component == null)
            {
                Debug.LogError("[SelectCircle2D.TurnOn] instance [" + instance.name + "] can not find component [PlayerInfoComponent]");
                return;
            }

            // 檢查Mob的陣營
            if (component is MobInfoComponent)
            {
                ClientPlugin.MobInfo info = component.Info as ClientPlugin.MobInfo;
                int mobID = info.MobID;

                if (!Common.BaseData<int, Common.MobMainData>.Data.ContainsKey(mobID))
                {
                    Debug.LogError("[SelectCircle2D.TurnOn] MobMainData not contain key [" + mobID + "]");
                    return;
                }

                Common.MobMainData mobData = Common.BaseData<int, Common.MobMainData>.Data[mobID];
                if (mobData.Faction == 1)//友方NPC
                {
                    return;
                }
            }
            
            // 檢察目標是否和現在狀態相同
            Transform tf = instance.transform;
            Transform circleTarget = _circleTarget;
            if (circleTarget != null && circleTarget.Equals(tf))
            {
                return;
            }

            // 初始化相關訊息
            _component = component;
            _component.Info.AddDataChangeEvent(OnDataChange);

            _selectPoint = FindSelectPoint(tf);
            // FindSelectPoint returns the object's own transform when there is no A_Target, so
            // equal positions mean no anchor was found. An A_Target sitting exactly at the root's
            // position is handled the same way.
            if (_selectPoint.position == tf.position)
            {
                Debug.LogError("[SelectCircle2D.TurnOn] Instance [" + tf.name + "] not contain [A_Target] point");
                TurnOff();
                return;
            }

            // 設定Circle位置和Active
            Circle.position = ConvertUIWorldPoint(_selectPoint.position);
            gameObject.SetActive(true);
        }

        public void TurnOff()
        {
            gameObject.SetActive(false);
        }
        #endregion

        #region private function
        /// <summary>
        /// On an instance marked IsDownloadingFake, this only starts the async prefab load with the
        /// FakeDownloadInstance callback and returns. The camera and event setup below runs only
        /// when that flag is false.
        /// </summary>
        public void Init()
        {
            if (IsDownloadingFake)
            {
                FakeDownloadInstance instance = new FakeDownloadInstance();
                instance.SetStartSetting(this, null, "OBDATEC", _downloadPrefabName);
                StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(gameObject, instance.DownloadCallback, "ResourcesAB/CommonUINew/SelectCircle2D", DownloadParent, true));
                return;
            }

            _main = IntroCameraController.Instance.GetCurrentMainCamera();
            _ui = UICamera.mainCamera;
            SetEvent(true);
            // The ring starts hidden; TurnOn activates it once a valid target is chosen.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Reverses Init: it hides the ring and removes both click-mediator handlers before the
        /// base class releases the instance.
        /// </summary>
        protected override void ReleaseCorrectInstance()
        {
            TurnOff();
            SetEvent(false);
            base.ReleaseCorrectInstance();
        }

        private void SetEvent(bool value)
        {
            if (value)
            {
                Singleton<UserInputManager>.Instance.ClickObject.AddClickObjectEvent(OnClickInstance);
                Singleton<UserInputManager>.Instance.ClickObject.AddRemoveClickObjectEvent(OnRemoveClickInstance);
            }
            else
            {
                Singleton<UserInputManager>.Instance.ClickObject.RemoveClickObjectEvent(OnClickInstance);
                Singleton<UserInputManager>.Instance.ClickObject.RemoveRemoveClickObjectEvent(OnRemoveClickInstance);
            }
        }

        /// <summary>
        /// Uses the same rule as the 3D ring: a new HP_CUR or HP_MAX value of 0 or below asks the
        /// shared click mediator to clear the selection.
        /// </summary>
        private void OnDataChange(string type, int attackerID, int prevData, int afterData, bool isCrit, bool needShowDigit, bool ignoreHitTag, int healHP, int healSP)
        {
            if (type.CompareTo(_hpcurParam) == 0 || type.CompareTo(_hpmaxParam) == 0)
            {
                if (afterData <= 0)
                {
                    Singleton<UserInputManager>.Instance.ClickObject.RemoveClickObject();
                }
            }
        }

        private void OnClickInstance(GameObject instance)
        {
            // Clearing first detaches OnDataChange from the previous target before TurnOn
            // subscribes to the new one.
            OnRemoveClickInstance();
            TurnOn(instance);
        }

        private void OnRemoveClickInstance()
        {
            PlayerInfoComponent component = _component;
            if (component != null && component.Info != null)
            {
                component.Info.RemoveDataChangeEvent(OnDataChange);
                component = null;
            }

            TurnOff();
        }

        /// <summary>
        /// 尋找A_Target這個點，如果沒有找到回傳Instance的Transform
        /// </summary>
        private Transform FindSelectPoint(Transform instance)
        {
            // 遞歸Instance下是否帶有A_Target這個對象
            Transform selectPoint = null;
            // The result includes the instance itself and its active descendants in hierarchy
            // order, so the first A_Target found wins.
            Transform[] transforms = instance.GetComponentsInChildren<Transform>();
            for (int i = 0; i < transforms.Length; ++i)
            {
                Transform tf = transforms[i];
                if (tf.name == "A_Target")
                {
                    selectPoint = tf;
                    selectPoint.position = tf.position;
                    return selectPoint;
                }
            }

            return instance;
        }

        /// <summary>
        /// Maps a world point seen by the main camera onto the UI camera. A point at the middle of
        /// the main view gives viewport (0.5, 0.5, depth), which the UI camera turns into the world
        /// point at the center of its own view. z is then flattened to 0 for the UI plane.
        /// </summary>
        private Vector3 ConvertUIWorldPoint(Vector3 pos)
        {
            Vector3 newPos = _main.WorldToViewportPoint(pos);
            newPos = _ui.ViewportToWorldPoint(newPos);
            newPos.z = 0;

            return newPos;
        }
        #endregion

        #region unity function
        private void Update()
        {
            if (_selectPoint != null && Circle != null)
            {
                // Recomputed every frame, so the ring tracks both the target's movement and the
                // main camera's movement.
                Circle.position = ConvertUIWorldPoint(_selectPoint.position);
            }
        }
        #endregion
    }
}
