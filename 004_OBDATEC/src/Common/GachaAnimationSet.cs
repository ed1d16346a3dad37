namespace OBDATEC.Common
{
    /// <summary>
    /// One animation set of a gacha machine for a star rank (GachaPlayData.PlayListDictionary).
    /// </summary>
    public class GachaAnimationSet
    {
        public int HappenProbability;
    }
}
