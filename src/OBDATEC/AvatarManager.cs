/*
 * Holds the data used to build an avatar. BaseCombineSetting carries the model combining options:
 * shader, mask, system category and a mediator data flag. BaseRoleParams gathers gender, hair,
 * face, colours and equipped part IDs from either a PlayerInfo or a WBAvatarData, together with a
 * map from part names to item IDs.
 */
using UnityEngine;

using OBDATEC.ClientPlugin;
using OBDATEC.Common;

using System.Collections.Generic;


using Zenlebex.Framework.Logging;
using Zenlebex.Framework;

namespace OBDATEC
{
    public class BaseCombineSetting
    {
        public int CurrentSystem;   // 生成形象的系统类别
        public bool IsUseMediatorData;
        public string MaskName;
        public string ShaderName;
    }

    public class BaseRoleParams
    {
        public int Gender;
        public int HairStyle;
        public int FaceStyle;
        public int PlayerSkinColor;
        public float PlayerHairColorR;
        public float PlayerHairColorG;
        public float PlayerHairColorB;
        public float PlayerSkinIntensity;

        public int AvatarHead;
        public int AvatarBodyUpper;
        public int AvatarBodyLower;
        public int AvatarWaist;
        public int AvatarBack;
        public int PlayerWeapon;

        /// <summary>
        /// Sets only gender, hair and face. Colours, skin and part IDs keep their default of 0, not
        /// -1.
        /// </summary>
        public BaseRoleParams(int gender, int hair, int face)
        {
            Gender = gender;
            HairStyle = hair;
            FaceStyle = face;
        }

        /// <summary>
        /// Hair colour and skin intensity are cast to float. The player's weapon is used only when
        /// the map has no "Weapon" key.
        /// </summary>
        public BaseRoleParams(PlayerInfo info, Dictionary<string, int> avatarParams)
        {
            Gender = info.PlayerGender;
            HairStyle = info.PlayerHairStyle;
            FaceStyle = info.PlayerFaceStyle;
            PlayerSkinColor = info.PlayerSkinColor;
            PlayerHairColorR = (float)info.PlayerHairColorR;
            PlayerHairColorG = (float)info.PlayerHairColorG;
            PlayerHairColorB = (float)info.PlayerHairColorB;
            PlayerSkinIntensity = (float)info.PlayerSkinIntensity;
            SetAvatarParams(info.PlayerWeapon, avatarParams);
        }

        public BaseRoleParams(WBAvatarData info, Dictionary<string, int> avatarParams)
        {
            Gender = info.Gender;
            HairStyle = info.HairStyle;
            FaceStyle = info.FaceStyle;
            PlayerSkinColor = info.SkinColor;
            PlayerHairColorR = (float)info.HairColorR;
            PlayerHairColorG = (float)info.HairColorG;
            PlayerHairColorB = (float)info.HairColorB;
            PlayerSkinIntensity = (float)info.SkinIntensity;

            SetAvatarParams(info.Weapon, avatarParams);
        }

        /// <summary>
        /// Part slots missing from the map become -1, while the weapon falls back to the given
        /// value. For example, a map of {"Hair": 5} gives AvatarHead 5, the other parts -1, and
        /// PlayerWeapon equal to weapon. A null map logs an error and leaves every part field, the
        /// weapon included, at 0.
        /// </summary>
        private void SetAvatarParams(int weapon, Dictionary<string, int> avatarParams)
        {
            if (avatarParams == null)
            {
                UnityEngine.Debug.LogError("[BaseRoleParams.SetAvatarParams] avatarParams is null");

                return;
            }

            // The "Hair" key fills AvatarHead.
            AvatarHead = avatarParams.ContainsKey("Hair") ? avatarParams["Hair"] : -1;
            AvatarBodyUpper = avatarParams.ContainsKey("BodyUpper") ? avatarParams["BodyUpper"] : -1;
            AvatarBodyLower = avatarParams.ContainsKey("BodyLower") ? avatarParams["BodyLower"] : -1;
            AvatarWaist = avatarParams.ContainsKey("Waist") ? avatarParams["Waist"] : -1;
            AvatarBack = avatarParams.ContainsKey("Back") ? avatarParams["Back"] : -1;
            PlayerWeapon = avatarParams.ContainsKey("Weapon") ? avatarParams["Weapon"] : weapon;
        }
    }
}
