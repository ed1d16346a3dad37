using UnityEngine;

/// <summary>
/// Gives an actor model its blob shadow: a ShadowProjector on this object, made at Awake when the
/// prefab has none.
/// </summary>
public class ShadowCreator : MonoBehaviour
{
    private void Awake()
    {
        if (GetComponent<ShadowProjector>() == null)
            gameObject.AddComponent<ShadowProjector>();
    }
}
