// Stand-in for UnityEngine's AudioClip, AudioSource and AudioListener (the Unity engine is not here):
// they keep what is set on them; no sound is played.
namespace UnityEngine
{
    public partial class AudioClip : Object
    {
        public float length;
    }

    public partial class AudioSource : Behaviour
    {
        public AudioClip clip;
    }

    public partial class AudioListener : Behaviour { }
}
