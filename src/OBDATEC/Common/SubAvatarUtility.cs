using System.Collections.Generic;

namespace OBDATEC.Common
{
    /// <summary>
    /// Sub-avatar (costume set) helpers: the data of one worn sub-avatar piece, found by the
    /// backpack slot it lies in (-1 an empty slot, -2 a locked one), and the levels that open the
    /// slots.
    /// </summary>
    public class SubAvatarUtility
    {
        /// <summary>
        /// The constant whose values are the player levels opening sub-avatar slots 1, 2, …
        /// </summary>
        public const string SubAvatarLevelKey = "SubAvatarOpenLevel";

        public class SubAvatarData
        {
            public int ItemPos;
        }

        /// <summary>
        /// The opening level of each slot, in slot order (the constant's values up to the first 0).
        /// </summary>
        public static List<int> GetSubAvatarLevelData()
        {
            List<int> levels = new List<int>();
            Constant constant;
            if (!BaseData<string, Constant>.Data.TryGetValue(SubAvatarLevelKey, out constant))
            {
                return levels;
            }
            foreach (int level in new int[] { constant.Value01, constant.Value02, constant.Value03, constant.Value04, constant.Value05, constant.Value06, constant.Value07, constant.Value08 })
            {
                if (level == 0)
                {
                    break;
                }
                levels.Add(level);
            }
            return levels;
        }
    }
}
