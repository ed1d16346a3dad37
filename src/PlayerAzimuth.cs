using UnityEngine;

/// <summary>
/// The player's compass (UIMissionAzimuth.OwnPlayerAzimuth): it points at the target the player
/// is locked on (Target) and at the guide target a mission gives.
/// </summary>
public class PlayerAzimuth : MonoBehaviour
{
    public Transform Target;

    public GameObject GuideTarget { get; private set; }

    public bool IsLockOn
    {
        get { return Target != null; }
    }

    public void SetTargetForGuide(GameObject targetObj)
    {
        GuideTarget = targetObj;
    }

    public void RemoveTargetForGuide()
    {
        GuideTarget = null;
    }
}
