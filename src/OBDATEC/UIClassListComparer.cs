/*
 * Sorts entries that are string-keyed dictionaries by their "reg_time" value, a long decoded with
 * DateTime.FromBinary, putting later times first.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace OBDATEC
{
    public class UIClassListComparer : IComparer
    {
        #region IComparer implementation
        public int Compare(object x, object y)
        {
            Dictionary<string, object> xDict = (Dictionary<string, object>)x;
            Dictionary<string, object> yDict = (Dictionary<string, object>)y;

            DateTime xTime = DateTime.FromBinary((long)xDict["reg_time"]);
            DateTime yTime = DateTime.FromBinary((long)yDict["reg_time"]);

            if (xTime == yTime) {
                return 0;
            } else {
                // Descending order: a later x returns -1 so it comes before y, and equal times
                // return 0.
                return xTime > yTime ? -1 : 1;
            }
        }
        #endregion
    }
}
