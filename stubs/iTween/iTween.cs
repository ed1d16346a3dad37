// Stand-in for iTween: MoveTo moves a GameObject to a position over "time" seconds (local with
// "islocal"), PunchPosition shakes it by "amount" and brings it back, both advanced in Update; Stop
// ends every iTween on the object.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    private enum Kind
    {
        Move,
        Punch,
    }

    private Kind mKind;
    private bool mLocal;
    private float mTime = 1f;
    private float mElapsed;
    private Vector3 mFrom;
    private Vector3 mTo;
    private Vector3 mAmount;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.mKind = Kind.Move;
        tween.mLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
        tween.mTime = TimeOf(args);
        tween.mFrom = tween.Position;
        // Only a Vector3 position works in this stub, while iTween also accepts a Transform here.
        tween.mTo = (Vector3)args["position"];
    }

    public static void PunchPosition(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.mKind = Kind.Punch;
        tween.mTime = TimeOf(args);
        tween.mFrom = tween.Position;
        tween.mAmount = (Vector3)args["amount"];
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            Destroy(tween);
        }
    }

    private static float TimeOf(Hashtable args)
    {
        return args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
    }

    private Vector3 Position
    {
        get { return mLocal ? transform.localPosition : transform.position; }
        set
        {
            if (mLocal)
            {
                transform.localPosition = value;
            }
            else
            {
                transform.position = value;
            }
        }
    }

    private void Update()
    {
        mElapsed += Time.deltaTime;
        float t = mTime > 0f ? Mathf.Clamp01(mElapsed / mTime) : 1f;
        if (mKind == Kind.Move)
        {
            // Moves along a straight line at an even speed; iTween itself eases a MoveTo by
            // default (easeOutExpo) unless an easetype is given.
            Position = Vector3.Lerp(mFrom, mTo, t);
        }
        else
        {
            // A decaying swing around the start point that ends back on it.
            float swing = (float)System.Math.Sin(t * System.Math.PI * 4.0) * (1f - t);
            Position = mFrom + mAmount * swing;
        }
        if (t >= 1f)
        {
            Destroy(this);
        }
    }
}
