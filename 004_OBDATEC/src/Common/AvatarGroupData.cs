using System.Collections.Generic;
using System.IO;

using Zenlebex.Framework.Logging;

namespace OBDATEC.Common
{
    /// <summary>
    /// Avatar (fashion) items: one row per item ID and gender. Columns: ID, PrefabID, Gender,
    /// Career.
    /// </summary>
    public class AvatarGroupData : BaseData<int, AvatarGroupData>
    {
        public int ID { get; private set; }
        public List<AvatarData> Avatars = new List<AvatarData>();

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

        protected override void FileParser(Stream streamData)
        {
            if (streamData == null)
            {
                CommonLogger.Error("[AvatarGroupData.FileParser] Stream is Null");
            }

            TxtFileParser.Parse(streamData, 1, UnitParser, 4, false);
        }

        protected void UnitParser(string[] data)
        {
            int id = int.Parse(data[0]);
            AvatarData avatar = new AvatarData();
            avatar.PrefabID = int.Parse(data[1]);
            avatar.Gender = int.Parse(data[2]);
            avatar.Career = int.Parse(data[3]);

            AvatarGroupData group;
            if (!Data.TryGetValue(id, out group))
            {
                group = new AvatarGroupData();
                group.ID = id;
                Data[id] = group;
            }
            group.Avatars.Add(avatar);
        }
    }
}
