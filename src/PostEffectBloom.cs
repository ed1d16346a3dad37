using UnityEngine;

/// <summary>
/// Bloom image effect on a camera. It keeps its settings (copied between cameras by
/// IntroCameraController); nothing is rendered here.
/// </summary>
public class PostEffectBloom : MonoBehaviour
{
    public float BloomIntensity = 1f;
    public float BloomThreshold = 0.5f;
    public float BloomSampleDistance = 1f;
    public int BloomSampleCount = 4;
    public Color BloomColor = Color.white;
}
