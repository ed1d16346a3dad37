namespace OBDATEC
{
    /// <summary>
    /// The backpack's avatar commands as the costume pages send them: the command of an avatar
    /// equip (AvatarOperation, as EquipOperation.On) and of a sub-avatar equip (SubAvatarOperation),
    /// and the prefix that makes a sub-avatar position of a slot key ("SubAvatar" + "Hair").
    /// </summary>
    public static class BackPack
    {
        public const int CMD_AVATAR_EQUIP = (int)OBDATEC.Protocol.EquipOperation.On;
        public const int CMD_SUB_EQUIP = 0;
        public const string POS_SUB_AVATAR = "SubAvatar";
    }
}
