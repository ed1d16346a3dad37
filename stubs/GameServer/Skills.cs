// Stand-in for the game server's skill answers (not part of the game's scripts): each role's
// learned skills, skill experience and skill/item slots kept in memory; learning a skill
// (MiscCmd SkillLearn) is checked against the skill-learn table and answered with MiscAck
// SkillLearnAdd, setting a skill or an item into a slot (MiscCmd SkillSlot/ItemSlot) is answered
// with SkillSlotUpdate/ItemSlotUpdate. The client's own checks come first; the server checks again.
using System;
using System.Collections.Generic;
using OBDATEC.Common;
using OBDATEC.Protocol.EntityBase;
using UnityEngine;
using Zenlebex.Framework;

namespace GameServerStandIn
{
    public class Skills
    {
        public const int SkillSlotCount = 9;
        public const int ItemSlotCount = 3;

        public class Book
        {
            public HashSet<int> Learned = new HashSet<int>();
            public int Exp;
            public int[] SkillSlots = new int[SkillSlotCount];
            public int[] ItemSlots = new int[ItemSlotCount];
        }

        private readonly GameServer _server;
        private readonly Dictionary<WBAvatarData, Book> _books = new Dictionary<WBAvatarData, Book>();

        private Skills(GameServer server)
        {
            _server = server;
        }

        public static Skills Register(GameServer server)
        {
            Skills skills = new Skills(server);
            server.MiscCmds[PlayerInfoRPC_MiscCmd.SkillLearn] = skills.OnSkillLearn;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.SkillSlot] = skills.OnSkillSlot;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.ItemSlot] = skills.OnItemSlot;
            return skills;
        }

        public Book BookOf(WBAvatarData role)
        {
            Book book;
            if (!_books.TryGetValue(role, out book))
            {
                book = new Book();
                _books[role] = book;
            }
            return book;
        }

        /// <summary>
        /// 0 when the role may learn the skill now, else the reason it may not.
        /// </summary>
        public static string CheckLearn(WBAvatarData role, Book book, int skillID)
        {
            SkillLearnData data;
            if (!BaseData<int, SkillLearnData>.Data.TryGetValue(skillID, out data))
            {
                return "no such skill";
            }
            if (book.Learned.Contains(skillID))
            {
                return "already learned";
            }
            if (!data.CareerLimit.Contains(role.Career))
            {
                return "not for this class";
            }
            if (data.PlayerLevelReq > role.LV)
            {
                return "level too low";
            }
            if (data.SkillLearnExpReq > book.Exp)
            {
                return "too little skill experience";
            }
            foreach (int pre in data.SkillIDPreReq)
            {
                if (!book.Learned.Contains(pre))
                {
                    return "prerequisite not learned";
                }
            }
            return null;
        }

        private void OnSkillLearn(GameServer.Client client, long[] args, string jsonData)
        {
            if (client.Role == null || args.Length != 1)
            {
                return;
            }
            int skillID = (int)args[0];
            Book book = BookOf(client.Role);
            string refused = CheckLearn(client.Role, book, skillID);
            if (refused != null)
            {
                Debug.LogWarning("[Skills] " + skillID + " not learned: " + refused);
                return;
            }
            book.Learned.Add(skillID);
            client.SendMiscAck(PlayerInfoRPC_MiscAck.SkillLearnAdd, new long[] { skillID }, null);
        }

        /// <summary>
        /// A learned skill (or 0: the slot is cleared) goes into one of the nine slots.
        /// </summary>
        private void OnSkillSlot(GameServer.Client client, long[] args, string jsonData)
        {
            if (client.Role == null || args.Length != 2)
            {
                return;
            }
            int slot = (int)args[0];
            int skillID = (int)args[1];
            Book book = BookOf(client.Role);
            if (slot < 0 || slot >= SkillSlotCount || (skillID != 0 && !book.Learned.Contains(skillID)))
            {
                Debug.LogWarning("[Skills] skill " + skillID + " not slotted at " + slot);
                return;
            }
            book.SkillSlots[slot] = skillID;
            client.SendPlayerRPC(PlayerInfoRPC.SkillSlotUpdate, slot, skillID, DateTime.Now);
        }

        /// <summary>
        /// An item of the backpack (its ID and slot there; item 0 clears the slot) goes into one of
        /// the three item slots.
        /// </summary>
        private void OnItemSlot(GameServer.Client client, long[] args, string jsonData)
        {
            if (client.Role == null || args.Length != 3)
            {
                return;
            }
            int slot = (int)args[0];
            int itemID = (int)args[1];
            int itemPos = (int)args[2];
            Inventory.ServerItem item;
            if (slot < 0 || slot >= ItemSlotCount
                || (itemID != 0 && (!_server.Items.BagOf(client).Items.TryGetValue(itemPos, out item) || item.ItemID != itemID)))
            {
                Debug.LogWarning("[Skills] item " + itemID + " at " + itemPos + " not slotted at " + slot);
                return;
            }
            BookOf(client.Role).ItemSlots[slot] = itemID;
            client.SendPlayerRPC(PlayerInfoRPC.ItemSlotUpdate, slot, itemID, itemID == 0 ? -1 : itemPos);
        }
    }
}
