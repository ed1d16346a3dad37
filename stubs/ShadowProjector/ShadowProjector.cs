// Stand-in for the Fast Shadow Projector asset (ShadowProjector, GlobalProjectorManager): a shadow
// component that is switched on and off, and the layer the shadows are put on. Nothing is drawn.
using UnityEngine;

public class ShadowProjector : MonoBehaviour { }

public class GlobalProjectorManager : MonoBehaviour
{
    // The layer kept for projected shadows; it may be set to the scene's own layer.
    public static int GlobalProjectorLayer = 0;
}
