using System.Collections.Generic;

namespace OBDATEC.Common
{
    /// <summary>
    /// The avatar (costume) slots by name: the slot keys the player's data and the costume pages
    /// use ("Hair", "BodyUpper", …) and their AvatarPosType numbers, the name shown for each slot
    /// and the atlas of its slot icons.
    /// </summary>
    public static class AvatarDataType
    {
        public static readonly Dictionary<string, int> MapKeyToPosType = new Dictionary<string, int>
        {
            { "Hair", (int)AvatarPosType.Hair },
            { "Head", (int)AvatarPosType.Head },
            { "BodyUpper", (int)AvatarPosType.BodyUpper },
            { "BodyLower", (int)AvatarPosType.BodyLower },
            { "Waist", (int)AvatarPosType.Waist },
            { "Back", (int)AvatarPosType.Back },
            { "Weapon", (int)AvatarPosType.Weapon },
        };

        public static readonly Dictionary<int, string> PosTypeToMapKey = new Dictionary<int, string>();

        /// <summary>
        /// Localization keys of the slot names.
        /// </summary>
        public static readonly Dictionary<string, string> AvatarNameTable = new Dictionary<string, string>
        {
            { "Weapon", "908" },
            { "Hair", "616" },
            { "BodyUpper", "617" },
            { "BodyLower", "618" },
            { "Waist", "619" },
            { "Back", "620" },
        };

        public static readonly Dictionary<string, string> AvatarAtlasTable = new Dictionary<string, string>
        {
            { "Weapon", "UIicon_01" },
            { "Hair", "UIicon_01" },
            { "BodyUpper", "UIicon_01" },
            { "BodyLower", "UIicon_01" },
            { "Waist", "UIicon_01" },
            { "Back", "UIicon_01" },
        };

        static AvatarDataType()
        {
            foreach (KeyValuePair<string, int> pair in MapKeyToPosType)
            {
                PosTypeToMapKey[pair.Value] = pair.Key;
            }
        }
    }
}
