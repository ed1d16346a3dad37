/*
 * Drives a queue of flying effects along a chain of target points, one leg at a time. The caller
 * sets the effect name, speed, parabola flag, start position and target list, then calls DoUpDate
 * every frame. While no flight object exists, DoUpDate takes the next target from the front of the
 * queue and launches a FlyPathScript object toward it with the named effect attached. While an
 * object is flying, its position is copied into _pos, so the next leg starts from wherever the
 * previous object was last seen.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bounce
{
    string _name;
    float _speed;
    bool _isParabola;

    GameObject _flyObj;
    Vector3 _pos;
    /// <summary>
    /// Replaced by SetCharacters with the caller's own list, so DoUpDate's RemoveAt changes that
    /// caller's list too.
    /// </summary>
    List<Vector3> _characters = new List<Vector3>();

    public void DoUpDate()
    {
        // Unity reports a destroyed GameObject as equal to null, so a new leg starts once the
        // previous flight object is gone.
        if (_flyObj == null)
        {
            if (_characters.Count == 0)
            {
                return;
            }
            FlyPathScript script = FlyPathScript.GetNewFlyPathScript("FlyPathScriptObj");
            _flyObj = script.gameObject;
            _flyObj.transform.position = _pos;

            // The parabola flag is passed for both boolean parameters of SetSpeedToPos.
            script.SetSpeedToPos(_characters[0], _speed, _isParabola, _isParabola);
            EffectController ec = EffectManager.StartEffect(_flyObj, _name, 1f, false);
            script.EffectControllerConten = ec;

            _flyObj.transform.LookAt(_characters[0]);
            // The target is removed only after launch, so each point in the list gets exactly one
            // flight, in list order.
            _characters.RemoveAt(0);
        }
        else
        {
            // Tracks the flying object each frame so the next leg can start from its last known
            // position.
            _pos = _flyObj.transform.position;
        }
    }

    public void SetEffectName(string effectName)
    {
        _name = effectName;
    }

    public void SetEffectSpeed(float effectSpeed)
    {
        _speed = effectSpeed;
    }

    //是否抛物线
    public void SetParabola(bool parabola)
    {
        _isParabola = parabola;
    }

    //设置目标坐标的队列
    public void SetCharacters(List<Vector3> characters)
    {
        _characters = characters;
    }

    //开始位置
    public void SetBeginPos(Vector3 bpos)
    {
        _pos = bpos;
    }
    //是否完成
    public bool IsFinish()
    {
        // True as soon as the last target has been launched, even if that last flight is still in
        // the air.
        if (_characters.Count > 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Walks the transforms under obj that GetComponentsInChildren returns, obj itself included,
    /// and returns the first whose name matches root exactly; if none matches, it returns obj's own
    /// transform.
    /// </summary>
    Transform FindRoot(GameObject obj, string root)
    {
        Transform[] transforms = obj.GetComponentsInChildren<Transform>();
        for (int i = 0; i < transforms.Length; i++)
        {
            if (transforms[i].name.CompareTo(root) == 0)
            {
                return transforms[i];
            }
        }
        return obj.transform;
    }
}
