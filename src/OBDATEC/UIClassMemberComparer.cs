/*
 * Orders member dictionaries so online members come before offline ones, then higher guild
 * positions first, and finally role names in reverse string order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using OBDATEC;

namespace OBDATEC
{
    public class UIClassMemberComparer : IComparer<Dictionary<string, object>>
    {
        #region IComparer implementation
        public int Compare(Dictionary<string, object> memberDictX, Dictionary<string, object> memberDictY)
        {
            string x_name = (string)memberDictX["role_name"];
            string y_name = (string)memberDictY["role_name"];
            int isXOnline = (int)memberDictX["is_online"];
            int isYOnline = (int)memberDictY["is_online"];
            // A larger is_online value sorts first; for example, 1 against 0 returns -1, placing x
            // ahead.
            if (isXOnline != isYOnline)
            {
                return isXOnline > isYOnline ? -1 : 1;
            }
            else
            {
                int xGuildPos = (int)memberDictX["guild_pos"];
                int yGuildPos = (int)memberDictY["guild_pos"];
                if (xGuildPos != yGuildPos)
                {
                    return xGuildPos > yGuildPos ? -1 : 1;
                }
            }

            // The arguments are swapped so names sort descending: x "Bob" and y "Amy" gives a
            // negative result, so Bob comes first.
            return y_name.CompareTo(x_name);
        }
        #endregion
    }
}
