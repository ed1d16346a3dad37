namespace OBDATEC.Common
{
    /// <summary>
    /// One animation set of a gacha machine for a star rank (GachaPlayData.PlayListDictionary).
    /// </summary>
    public class GachaAnimationSet
    {
        public int HappenProbability;

        /// <summary>
        /// The animation states played in order (AnimationState00 to 08) and each one's time.
        /// </summary>
        public string[] GachaAnimationName;
        public float[] GachaAnimationTime;
    }
}
