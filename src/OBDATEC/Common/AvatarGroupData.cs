using System.Collections.Generic;
using System.IO;

using Zenlebex.Framework.Logging;

namespace OBDATEC.Common
{
    /// <summary>
    /// Avatar (fashion) items: one row per item ID and gender. Columns: ID, then AvatarData's
    /// fields in order (PrefabID, SelectType, Gender, ActionStyleID, Career, EquipStringPos,
    /// EquipPos, EquipName, CurrencyType, CurrencyValue, DecomposeNum, Quality, IsJumpsuit,
    /// IsHairLink, ModelID, FilterValue, EnchantID, EnchantLV). The item-level values come from its
    /// first row.
    /// </summary>
    public class AvatarGroupData : BaseData<int, AvatarGroupData>
    {
        /// <summary>
        /// Equip position by prefab ID. Rebuilt on each load.
        /// </summary>
        public static Dictionary<int, int> PrefabIDToEquipPosDict = new Dictionary<int, int>();

        /// <summary>
        /// Item ID by prefab ID. Rebuilt on each load.
        /// </summary>
        public static Dictionary<int, int> PrefabIDToItemIDDict = new Dictionary<int, int>();

        public int ID { get; private set; }
        public List<AvatarData> Avatars = new List<AvatarData>();
        public int SelectType { get { return Avatars[0].SelectType; } }
        public int CurrencyValue { get { return Avatars[0].CurrencyValue; } }
        public int Quality { get { return Avatars[0].Quality; } }
        public int IsHairLink { get { return Avatars[0].IsHairLink; } }
        public int EquipPos { get { return Avatars[0].EquipPos; } }
        public int ActionStyleID { get { return Avatars[0].ActionStyleID; } }
        public int FilterValue { get { return Avatars[0].FilterValue; } }
        /// <summary>
        /// Whether the item can be broken down, i.e. gives pieces when it is.
        /// </summary>
        public bool IsDecompose { get { return Avatars[0].DecomposeNum > 0; } }

        /// <summary>
        /// The item's data for the given gender, or null.
        /// </summary>
        public static AvatarData GetAvatarDataByGender(int id, int gender)
        {
            AvatarGroupData group;
            if (!Data.TryGetValue(id, out group))
            {
                return null;
            }

            foreach (AvatarData avatar in group.Avatars)
            {
                if (avatar.Gender == gender)
                {
                    return avatar;
                }
            }
            return null;
        }

        /// <summary>
        /// The item's gender, Gender.BOTH for one made for several genders, or -1 for an unknown item.
        /// </summary>
        public static int GetAvatarGender(int id)
        {
            AvatarGroupData group;
            if (!Data.TryGetValue(id, out group))
            {
                return -1;
            }
            return group.Avatars.Count != 1 ? (int)OBDATEC.Gender.BOTH : group.Avatars[0].Gender;
        }

        /// <summary>
        /// The item's equip position, or -1 for an unknown item.
        /// </summary>
        public static int GetAvatarPosType(int id)
        {
            AvatarGroupData group;
            return Data.TryGetValue(id, out group) ? group.Avatars[0].EquipPos : -1;
        }

        public static bool IsEquipJumpSuit(int id)
        {
            AvatarGroupData group;
            return Data.TryGetValue(id, out group) && group.Avatars[0].IsJumpsuit != 0;
        }

        protected override void FileParser(Stream streamData)
        {
            if (streamData == null)
            {
                CommonLogger.Error("[AvatarGroupData.FileParser] Stream is Null");
            }

            PrefabIDToEquipPosDict.Clear();
            PrefabIDToItemIDDict.Clear();
            TxtFileParser.Parse(streamData, 1, UnitParser, 19);
        }

        protected void UnitParser(string[] data)
        {
            int id = int.Parse(data[0]);
            AvatarData avatar = new AvatarData();
            avatar.PrefabID = int.Parse(data[1]);
            avatar.SelectType = int.Parse(data[2]);
            avatar.Gender = int.Parse(data[3]);
            avatar.ActionStyleID = int.Parse(data[4]);
            avatar.Career = int.Parse(data[5]);
            avatar.EquipStringPos = data[6];
            avatar.EquipPos = int.Parse(data[7]);
            avatar.EquipName = data[8];
            avatar.CurrencyType = int.Parse(data[9]);
            avatar.CurrencyValue = int.Parse(data[10]);
            avatar.DecomposeNum = int.Parse(data[11]);
            avatar.Quality = int.Parse(data[12]);
            avatar.IsJumpsuit = int.Parse(data[13]);
            avatar.IsHairLink = int.Parse(data[14]);
            avatar.ModelID = int.Parse(data[15]);
            avatar.FilterValue = int.Parse(data[16]);
            avatar.EnchantID = int.Parse(data[17]);
            avatar.EnchantLV = int.Parse(data[18]);

            AvatarGroupData group;
            if (!Data.TryGetValue(id, out group))
            {
                group = new AvatarGroupData();
                group.ID = id;
                Data[id] = group;
                AllItemTypes.Add(id, (int)global::OBDATEC.Protocol.ItemType.Avatar);
            }
            group.Avatars.Add(avatar);
            PrefabIDToEquipPosDict[avatar.PrefabID] = avatar.EquipPos;
            PrefabIDToItemIDDict[avatar.PrefabID] = id;
        }
    }
}
