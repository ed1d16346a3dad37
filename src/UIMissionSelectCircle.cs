/*
 * Keeps one shared SelectCircle reference on an object created on first access to Instance.
 * Callers can then store and read the current circle through Instance.OwnSelectCircle without
 * holding a scene reference.
 */
using UnityEngine;

public class UIMissionSelectCircle : MonoBehaviour
{
    private OBDATEC.SelectCircle _ownSelectCircle;


    private static UIMissionSelectCircle _instance= null;
    public static UIMissionSelectCircle Instance
    {
        get
        {
            if(_instance == null)
            {
                GameObject instanceObj = new GameObject("UIMissionSelectCircle");
                _instance = instanceObj.AddComponent<UIMissionSelectCircle>();
            }

            return _instance;
        }
    }


    public OBDATEC.SelectCircle OwnSelectCircle
    {
        get
        {
            return _ownSelectCircle;
        }
        set
        {
            _ownSelectCircle = value;
        }
    }
}
