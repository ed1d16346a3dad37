/*
 * Builds sorted key lists, with matching string forms, for three attribute tables: MobMainData,
 * MobOrderSet and InteractiveOrderSet. Reload forces data loading in Resource mode, loads scene
 * attributes, keeps a reference to each table and derives its arrays. The three passes share one
 * temporary list that is cleared before each. MobLocationDataComponent checks Data for null and
 * calls Reload before first use.
 */
using System.Collections.Generic;

using Zenlebex.Framework;

using UnityEngine;

using OBDATEC.Common;

namespace OBDATEC.Common
{
    public class AllIndexArray : Singleton<AllIndexArray>
    {
        /// <summary>
        /// Holds mob keys from 50100000 to 50199999 inclusive, in ascending order;
        /// MobIndexNameArray holds the same values as strings at the same indexes.
        /// </summary>
        public int[] MobIndexArray;
        public string[] MobIndexNameArray;

        public int[] MobOrderIndexArray;
        public string[] MobOrderIndexNameArray;

        public int[] InteractiveOrderIndexArray;
        public string[] InteractiveOrderIndexNameArray;

        /// <summary>
        /// References to the shared BaseData tables, set by Reload and null before the first
        /// Reload.
        /// </summary>
        public Dictionary<int, MobMainData> Data;
        public Dictionary<int, MobOrderSet> SettingData;
        public Dictionary<int, InteractiveOrderSet> InteractiveSettingData;


        public Dictionary<int, int> DataIDSet = new Dictionary<int, int>();
        public Dictionary<int, int> SettingDataIDSet = new Dictionary<int, int>();
        public Dictionary<int, int> InteractiveSettingDataIDSet = new Dictionary<int, int>();

        public void Reload()
        {
            int[] keyList;

            List<int> tempList = new List<int>();

            // The tables must be loaded before their keys are copied below, so the Resource mode
            // load is forced first.
            DataUtility.ForceInit(global::Common.ResourceModeType.Resource);
            DataUtility.LoadSceneAttributes();

            this.Data = BaseData<int, MobMainData>.Data;
            tempList.Clear();
            keyList = new int[this.Data.Count];
            // The key array is sized to the table's Count, so CopyTo fills it exactly.
            AllIndexArray.Instance.Data.Keys.CopyTo(keyList, 0);
            for (int i = 0; i < keyList.Length; i++)
            {
                // Only keys in this inclusive range are kept; for example 50100005 is kept and
                // 50200000 is dropped.
                if (keyList[i] >= 50100000 && keyList[i] <= 50199999)
                {
                    tempList.Add(keyList[i]);
                }
            }
            // Sorting makes the arrays ascending whatever order the dictionary enumerates its keys
            // in.
            tempList.Sort();

            this.MobIndexArray = new int[tempList.Count];
            this.MobIndexNameArray = new string[tempList.Count];
            tempList.CopyTo(this.MobIndexArray, 0);
            for (int i = 0; i < this.MobIndexArray.Length; i++)
            {
                this.MobIndexNameArray[i] = this.MobIndexArray[i].ToString();
            }

            this.SettingData = BaseData<int, MobOrderSet>.Data;
            tempList.Clear();
            keyList = new int[this.SettingData.Count];
            AllIndexArray.Instance.SettingData.Keys.CopyTo(keyList, 0);
            // Unlike the mob pass, every order key is kept.
            for (int i = 0; i < keyList.Length; i++)
            {
                tempList.Add(keyList[i]);
            }
            tempList.Sort();

            this.MobOrderIndexArray = new int[tempList.Count];
            this.MobOrderIndexNameArray = new string[tempList.Count];
            tempList.CopyTo(this.MobOrderIndexArray, 0);
            for (int i = 0; i < this.MobOrderIndexArray.Length; i++)
            {
                this.MobOrderIndexNameArray[i] = this.MobOrderIndexArray[i].ToString();
            }

            this.InteractiveSettingData = BaseData<int, InteractiveOrderSet>.Data;
            tempList.Clear();
            keyList = new int[this.InteractiveSettingData.Count];
            AllIndexArray.Instance.InteractiveSettingData.Keys.CopyTo(keyList, 0);
            for (int i = 0; i < keyList.Length; i++)
            {
                tempList.Add(keyList[i]);
            }
            tempList.Sort();

            this.InteractiveOrderIndexArray = new int[tempList.Count];
            this.InteractiveOrderIndexNameArray = new string[tempList.Count];
            tempList.CopyTo(this.InteractiveOrderIndexArray, 0);
            for (int i = 0; i < this.InteractiveOrderIndexArray.Length; i++)
            {
                this.InteractiveOrderIndexNameArray[i] = this.InteractiveOrderIndexArray[i].ToString();
            }
        }
    }
}
