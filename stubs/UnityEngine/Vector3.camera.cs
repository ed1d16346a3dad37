// Stand-in for UnityEngine.Vector3 (the Unity engine is not here): the instance Scale, which
// multiplies this vector component by component.
namespace UnityEngine
{
    public partial struct Vector3
    {
        public void Scale(Vector3 scale)
        {
            x *= scale.x;
            y *= scale.y;
            z *= scale.z;
        }
    }
}
