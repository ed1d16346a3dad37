// Stand-in for NGUI's EventDelegate (NGUI is not here): an instantiated copy's delegates call the
// copy's components, as the engine's copy of a serialized delegate does.
using System.Collections.Generic;
using UnityEngine;

public partial class EventDelegate
{
    /// <summary>This delegate, or a copy aimed at the copy of its target when the target was copied.</summary>
    internal EventDelegate RemapTarget(Dictionary<Object, Object> map)
    {
        MonoBehaviour target = mTarget as MonoBehaviour;
        Object copy;
        if (ReferenceEquals(target, null) || !map.TryGetValue(target, out copy))
        {
            return this;
        }
        EventDelegate del = new EventDelegate((MonoBehaviour)copy, mMethodName);
        del.oneShot = oneShot;
        del.parameters = parameters;
        return del;
    }
}
