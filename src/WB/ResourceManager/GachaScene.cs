namespace WB.ResourceManager
{
    /// <summary>
    /// The animation states of a gacha animation set (GachaAnimationSet.GachaAnimationName), first
    /// to last.
    /// </summary>
    public enum GachaScene
    {
        testAnimation1 = 0,
        specialAnimationFinal = 8,
    }
}
