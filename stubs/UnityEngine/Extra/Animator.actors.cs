// Stand-in for UnityEngine.Animator (the Unity engine is not here): float parameters, kept with the
// others.
namespace UnityEngine
{
    public partial class Animator
    {
        public void SetFloat(string name, float value)
        {
            mParameters[name] = value;
        }
    }
}
