/*
 * Serialized asset holding a weapon's local transform and rotation settings, which
 * UIAwakeRotatePoint.ReloadAsset copies onto its weapon and fields.
 */
using UnityEngine;

namespace OBDATEC
{
    public class UIAwakeRotateInfo : ScriptableObject
    {
        public RotateType CurRotateType;
        public AxisType CurAxisType;

        public Vector3 WeaponLocalPosition;
        public Vector3 WeaponEulerAngles;
        public Vector3 WeaponLocalScale;

        public Vector3 RotatePoint;
        public Vector3 RotateAxis;
        public float RotateAngle;
    }
}
