/*
 * Marker whose world and local positions are copied each frame into public fields, which
 * UIAwakeRotatePoint reads as a rotation pivot.
 */
using UnityEngine;

public class UIAwakeRotatePointChecker : MonoBehaviour
{
    public Vector3 WorldPosition;
    public Vector3 LocalPosition;
    private Transform _curTrans;
    private void Update()
    {
        WorldPosition = _curTrans.position;
        LocalPosition = _curTrans.localPosition;
    }
    private void Start()
    {
        _curTrans = this.gameObject.transform;
    }
}
