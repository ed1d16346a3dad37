using UnityEngine;

namespace Framework.ForDisplay
{
    /// <summary>
    /// The after-image drawing on an actor; a buff turns it on and off through enabled.
    /// </summary>
    public class GhostDraw : MonoBehaviour
    {
    }
}
