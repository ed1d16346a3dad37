using UnityEngine;
using OBDATEC.Common;

/// <summary>
/// One running effect started by EffectManager: an object under its parent for as long as the
/// effect runs. When the parent was made only to host the effect, stopping removes it too.
/// </summary>
public class EffectController
{
    private GameObject _parent;
    private GameObject _effect;
    private bool _hasObj;

    public Transform transform { get { return _effect != null ? _effect.transform : null; } }

    /// <summary>
    /// Whether the effect keeps running until it is stopped: an effect here ends only by DeInit,
    /// so it does while it is running.
    /// </summary>
    public bool Loop
    {
        get { return _effect != null; }
    }

    public void Init(GameObject parent, EffectListAttributeData data, float scale, bool hasObj)
    {
        _parent = parent;
        _hasObj = hasObj;
        _effect = new GameObject("Effect");
        _effect.transform.parent = parent.transform;
        _effect.transform.localPosition = Vector3.zero;
        _effect.transform.localScale = Vector3.one * scale;
    }

    public void DeInit()
    {
        if (_effect != null)
            Object.Destroy(_effect);
        if (_hasObj && _parent != null)
            Object.Destroy(_parent);
        _effect = null;
        _parent = null;
    }
}
