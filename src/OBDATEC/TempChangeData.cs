/*
 * Holds one pending value change, with its attacker, old and new values and display flags, so it
 * can be queued and reused. The constructor and SetAll fill the same fields and stamp BornTime
 * with Time.time, which makes a recycled instance look newly created; neither touches TargetID.
 * Reset returns all fields to empty or zero values.
 */
namespace OBDATEC
{
    using System;
    using UnityEngine;

    public class TempChangeData
    {
        public string Type;
        public int AttackerID;
        public int TargetID;
        public int PrevData;
        public int AfterData;
        public bool IsCrit;
        public bool NeedShowDigit;
        public bool NeedPlay;
        /// <summary>
        /// Time.time at creation or at the last SetAll.
        /// </summary>
        public float BornTime;

        public TempChangeData()
        {
        }

        public TempChangeData(string type, int attackerID, int prevData, int afterData, bool isCrit, bool needShowDigit, bool needPlay)
        {
            this.Type = type;
            this.AttackerID = attackerID;
            this.PrevData = prevData;
            this.AfterData = afterData;
            this.IsCrit = isCrit;
            this.NeedShowDigit = needShowDigit;
            this.NeedPlay = needPlay;
            this.BornTime = Time.time;
        }

        public void Reset()
        {
            this.Type = string.Empty;
            this.AttackerID = 0;
            this.TargetID = 0;
            this.PrevData = 0;
            this.AfterData = 0;
            this.IsCrit = false;
            this.NeedShowDigit = false;
            this.NeedPlay = false;
            this.BornTime = 0f;
        }

        public void SetAll(string type, int attackerID, int prevData, int afterData, bool isCrit, bool needShowDigit, bool needPlay)
        {
            this.Type = type;
            this.AttackerID = attackerID;
            this.PrevData = prevData;
            this.AfterData = afterData;
            this.IsCrit = isCrit;
            this.NeedShowDigit = needShowDigit;
            this.NeedPlay = needPlay;
            this.BornTime = Time.time;
        }
    }
}
