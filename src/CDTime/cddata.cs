/*
 * Plain data pair of a DateTime, TriggerTime, and an integer, Cdtime.
 */
using System;

namespace CDTime
{
    public class cddata
    {
        public DateTime TriggerTime;
        public int Cdtime;
    }
}
