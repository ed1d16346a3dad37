using LitJson;

namespace Zenlebex.Framework
{
    /// <summary>
    /// One role of the account as the role list (EventCode.LoginRoleList, a JSON array) and the
    /// role creation (RequestLoginCreateRole.CreateRoleStr) carry it: looks, class, weapon, level,
    /// slot (Order) and tutorial state.
    /// </summary>
    public class WBAvatarData
    {
        /// <summary>
        /// Avatar parts, also the part index of AvatarHelper's prefab lists (Hair to BodyLower 0 to 3).
        /// </summary>
        public enum Avatar
        {
            Hair = 0,
            Head = 1,
            BodyUpper = 2,
            BodyLower = 3,
            Bones = 4,
        }

        public string Name = string.Empty;
        public int Order = -1;
        public int LV;
        public int Career;
        public int Gender;
        public int Weapon;
        public int FaceStyle;
        public int HairStyle;
        public double HairColorR;
        public double HairColorG;
        public double HairColorB;
        public int SkinColor;
        public double SkinIntensity;
        public int BodyUpper;
        public int BodyLower;
        public int TutorialState;
        public string AvatarPartsData = string.Empty;

        /// <summary>
        /// Empties the slot (its role was deleted).
        /// </summary>
        public void Clearn()
        {
            WBAvatarData empty = new WBAvatarData();
            Name = empty.Name;
            LV = empty.LV;
            Career = empty.Career;
            Gender = empty.Gender;
            Weapon = empty.Weapon;
            FaceStyle = empty.FaceStyle;
            HairStyle = empty.HairStyle;
            HairColorR = empty.HairColorR;
            HairColorG = empty.HairColorG;
            HairColorB = empty.HairColorB;
            SkinColor = empty.SkinColor;
            SkinIntensity = empty.SkinIntensity;
            BodyUpper = empty.BodyUpper;
            BodyLower = empty.BodyLower;
            TutorialState = empty.TutorialState;
            AvatarPartsData = empty.AvatarPartsData;
        }

        public static JsonData ToJson(WBAvatarData data)
        {
            return JsonMapper.ToObject(JsonMapper.ToJson(data));
        }

        public static WBAvatarData ToObject(JsonData json)
        {
            return JsonMapper.ToObject<WBAvatarData>(json.ToJson());
        }
    }
}
