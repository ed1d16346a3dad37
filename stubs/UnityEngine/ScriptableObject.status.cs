// Stand-in for UnityEngine.ScriptableObject (the Unity engine is not here): a data asset object
// with no scene presence; no asset files ship, so Resources.Load of one finds nothing.
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }
}
