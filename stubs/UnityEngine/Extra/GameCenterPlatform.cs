// Stand-in for UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform (the Unity engine is not
// here): Apple's Game Center exists only on Apple devices; the game only creates the object.
namespace UnityEngine.SocialPlatforms.GameCenter
{
    public class GameCenterPlatform { }
}
