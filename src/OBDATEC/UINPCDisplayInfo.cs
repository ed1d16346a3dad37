/*
 * Two NPC display switches, both false in a default instance.
 */
namespace OBDATEC
{
    public struct UINPCDisplayInfo
    {
        public bool IsDisplayHPBar;
        public bool IsDisplayName;
    }
}
