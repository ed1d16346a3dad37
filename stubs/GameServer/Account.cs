// Stand-in for the game server (not part of the game's scripts): an account and its roles, kept in
// memory for as long as the process runs.
using System.Collections.Generic;
using Zenlebex.Framework;

namespace GameServerStandIn
{
    public class Account
    {
        /// <summary>
        /// Free role slots; bought slots (RolesColumn) come on top.
        /// </summary>
        public const int FreeSlots = 2;

        public string Name;
        public string Password;
        public int RolesColumn;
        public bool IsDoneTutorial;
        public List<WBAvatarData> Roles = new List<WBAvatarData>();

        /// <summary>
        /// The role last taken into the game; a login again after a lost connection goes back to it.
        /// </summary>
        public WBAvatarData PlayingRole;

        public int SlotCount
        {
            get { return FreeSlots + RolesColumn; }
        }

        public WBAvatarData RoleInSlot(int order)
        {
            return Roles.Find(r => r.Order == order);
        }

        /// <summary>
        /// The first empty slot, -1 when all are taken.
        /// </summary>
        public int FreeSlot()
        {
            for (int order = 0; order < SlotCount; order++)
            {
                if (RoleInSlot(order) == null)
                {
                    return order;
                }
            }
            return -1;
        }
    }
}
