// Stand-in for UnityEngine.SystemInfo, the rendering capability the game reports: nothing is rendered
// here, so 3D textures are not supported.
namespace UnityEngine
{
    public static partial class SystemInfo
    {
        public static bool supports3DTextures { get { return false; } }
    }
}
