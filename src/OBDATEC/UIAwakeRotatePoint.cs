/*
 * Spins a weapon model in the UI, either orbiting a point or turning about a local axis each
 * frame. Start runs InitField, ResetTransform and then ReloadAsset, which overwrites the reset
 * transform and rotation settings with values loaded from a UIAwakeRotateInfo resource named after
 * the weapon; only then is rotation enabled. MoveCheckersPosition and LoadCheckersPosition copy
 * positions to and from a UIAwakeRotatePointChecker found in the scene, so a pivot placed in the
 * editor can become RotatePoint.
 */
using UnityEngine;

namespace OBDATEC
{
    public class UIAwakeRotatePoint : MonoBehaviour
    {
        private const string _curWeaponDir = "Assets/Resources/WeaponRotateInfo";
        private const string _curAnimatinoEnd = "Animation";


        public InfoType CurInfoType;

        public AssetType CurAssetType;

        public RotateType CurRotateType = RotateType.Common;
        public AxisType CurAxisType;

        public Vector3 RotatePoint;
        public Vector3 RotateAxis = new Vector3(0f, 1f, 0f);
        public float RotateAngle = 30f;

        public bool IsRotateWeapon;
        public Transform WeaponTrans;


        public string WeaponID;

        private UIAwakeRotatePointChecker _curChecker;

        /// <summary>
        /// Reload asset from scriptableObject.
        /// </summary>
        public void ReloadAsset()
        {
            // Inspector mode keeps the hand-set fields, and only scriptable-object mode loads from
            // resources.
            if (CurInfoType == InfoType.Inspector)
            {
                Debug.LogError("[UIAwakeRotatePoint.ReloadAsset] Current info type must to be scriptableObject");
                return;
            }
            // Path example: WeaponID "12345678" with a non-Awake asset type loads
            // "WeaponRotateInfo/12345678Animation".
            UIAwakeRotateInfo curRotateInfo = Resources.Load<UIAwakeRotateInfo>("WeaponRotateInfo/" 
                                            + WeaponID 
                                            + ((CurAssetType == AssetType.Awake) ? string.Empty : _curAnimatinoEnd));
            if (curRotateInfo == null)
            {
                Debug.LogError("[UIAwakeRotatePoint.ReloadAsset] CurRotateInfo is null");
                return;
            }
            //基本
            WeaponTrans.localPosition = curRotateInfo.WeaponLocalPosition;
            WeaponTrans.localRotation = Quaternion.Euler(curRotateInfo.WeaponEulerAngles);
            WeaponTrans.localScale = curRotateInfo.WeaponLocalScale;
            //下面的點
            RotatePoint = curRotateInfo.RotatePoint;
            RotateAxis = curRotateInfo.RotateAxis;
            RotateAngle = curRotateInfo.RotateAngle;
            //型別
            CurRotateType = curRotateInfo.CurRotateType;
            CurAxisType = curRotateInfo.CurAxisType;
        }

        /// <summary>
        /// 用來還原武器的原本資訊
        /// </summary>
        public void ResetTransform()
        {
            var trans = this.gameObject.transform;
            // Fixed display pose for the root: 50 units down, 200 back, tilted -45 degrees on X
            // and scaled 100 times. Every direct child is then reset to identity, so only the root
            // carries the pose.
            trans.localPosition = new Vector3(0, -50, -200);
            trans.localRotation = Quaternion.Euler(new Vector3(-45, 0, 0));
            trans.localScale = new Vector3(100f, 100f, 100f);
            UIlayerSettingHelper.SettingLayer(trans.gameObject, "NGUI", true);
            for (int i = 0; i < trans.childCount; i++)
            {
                var child = trans.GetChild(i);
                child.localPosition = Vector3.zero;
                child.localRotation = Quaternion.identity;
                child.localScale = Vector3.one;
            }
        }

        public void MoveCheckersPosition()
        {
            // The checker is searched for once and then cached, so a checker must exist in the
            // scene before this is called.
            if (_curChecker == null) { _curChecker = GameObject.FindObjectOfType<UIAwakeRotatePointChecker>(); }
            _curChecker.transform.localPosition = transform.localPosition;
        }

        public void LoadCheckersPosition()
        {
            if (_curChecker == null) { _curChecker = GameObject.FindObjectOfType<UIAwakeRotatePointChecker>(); }
            // Uses the checker's world position, which the checker refreshes in its own Update.
            RotatePoint = _curChecker.WorldPosition;
        }

        public void TurnOn(AssetType type)
        {
            CurAssetType = type;
            InitField();
        }

        private void Update()
        {
            if (IsRotateWeapon)
            {
                // Common orbits RotatePoint at RotateAngle degrees per second, which is 30 degrees
                // per second at the default. Other types turn about the chosen local axis by
                // RotateAngle degrees each frame, with no time scaling.
                if (CurRotateType == RotateType.Common)
                {
                    WeaponTrans.RotateAround(RotatePoint, RotateAxis, (RotateAngle * Time.deltaTime));
                }
                else
                {
                    WeaponTrans.Rotate(
                        (CurAxisType == AxisType.X) ? Vector3.right : (CurAxisType == AxisType.Y) ? Vector3.up : Vector3.forward,
                        RotateAngle
                        );
                }
            }
        }

        private void Start()
        {
            InitField();
            ResetTransform();
            ReloadAsset();
            IsRotateWeapon = true;
        }

        private void InitField()
        {
            // The weapon ID is the first eight characters of the object name, so the name must be
            // at least eight characters long. For example, "12345678_Weapon" yields "12345678".
            WeaponID = gameObject.name.Substring(0, 8);
            WeaponTrans = gameObject.transform;
        }
    }
}
