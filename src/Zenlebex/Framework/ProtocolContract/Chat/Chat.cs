/*
 * Gives each ChatChannel member as a byte constant, so the chat screens can compare a channel byte
 * or use it as a switch case without casting.
 */
using OBDATEC.Protocol.EntityBase;

namespace Zenlebex.Framework.ProtocolContract.Chat
{
    /// <summary>
    /// The chat channel ids as the chat screens compare them (byte, the ChatChannel values).
    /// </summary>
    public static class Chat
    {
        /// <summary>
        /// Each cast is a constant conversion, so a ChatChannel value outside 0 to 255 stops the
        /// build instead of wrapping. ChatChannelNormal carries ChatChannel.General and
        /// ChatChannelEmotion carries ChatChannel.Face; the other names match their member.
        /// </summary>
        public const byte ChatChannelSecretFrom = (byte)ChatChannel.SecretFrom;
        public const byte ChatChannelSecretTo = (byte)ChatChannel.SecretTo;
        public const byte ChatChannelNormal = (byte)ChatChannel.General;
        public const byte ChatChannelArea = (byte)ChatChannel.Area;
        public const byte ChatChannelTeam = (byte)ChatChannel.Team;
        public const byte ChatChannelClan = (byte)ChatChannel.Clan;
        public const byte ChatChannelEmotion = (byte)ChatChannel.Face;
        public const byte ChatChannelGM1 = (byte)ChatChannel.GM1;
        public const byte ChatChannelGM2 = (byte)ChatChannel.GM2;
        public const byte ChatChannelGM3 = (byte)ChatChannel.GM3;
        public const byte ChatChannelGM4 = (byte)ChatChannel.GM4;
    }
}
