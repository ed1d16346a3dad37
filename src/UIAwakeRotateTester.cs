/*
 * Editor context-menu helper that starts a weapon animation preview for the chosen weapon ID and
 * type.
 */
using UnityEngine;

using OBDATEC;

public class UIAwakeRotateTester : MonoBehaviour
{
    public UIExmemoryWeaponAniInfo AnimationInfo;
    public AwakeWeaponDataType WeaponType;
    public int WeaponID;

    [ContextMenu("Execute")]
    public void StartAnimation() { AnimationInfo.Init(WeaponID, (int)WeaponType, false, null); }
}
