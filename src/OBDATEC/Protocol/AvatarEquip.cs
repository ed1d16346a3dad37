using System.Collections.Generic;

namespace OBDATEC.Protocol
{
    /// <summary>
    /// A costume piece, worn in the avatar positions named in AvatarEquipingPos.
    /// </summary>
    public class AvatarEquip : ItemBase, IEquipable
    {
        public List<string> AvatarEquipingPos = new List<string>();

        public override ItemType SrcType { get { return ItemType.Avatar; } }

        public bool IsEquiping()
        {
            return AvatarEquipingPos.Count > 0;
        }
    }
}
