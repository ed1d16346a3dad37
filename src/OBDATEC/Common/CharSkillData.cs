/*
 * Loads character skill rows into the shared Data table keyed by ID. Rows of type 1 or 2 are also
 * recorded in the static MobType or Immunity map, which keeps the ID that first claimed each Param
 * value. FileParser hands the stream to TxtFileParser.Parse with UnitParser as the row handler.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Zenlebex.Framework.Logging;

namespace OBDATEC.Common
{
    public class CharSkillData : BaseData<string, CharSkillData>
    {
        /// <summary>
        /// The numeric values match the Type column: 1 feeds MobType and 2 feeds Immunity. Any
        /// other value is stored only in Data.
        /// </summary>
        public enum CharSkillType
        {
            None = 0,
            MobType,
            Immunity
        }

        public static Dictionary<int, string> MobType = new Dictionary<int, string>();
        public static Dictionary<int, string> Immunity = new Dictionary<int, string>();

        private string _id;
        public string ID { get { return _id; } private set { _id = value; } }

        private int _type = 0;
        public int Type { get { return _type; } private set { _type = value; } }

        private int _param = 0;
        public int Param { get { return _param; } private set { _param = value; } }

        protected override void FileParser(Stream streamData)
        {
            if (streamData == null)
            {
                CommonLogger.Error("[CharSkillData.FileParser] Stream is Null");
            }

            TxtFileParser.Parse(streamData, 1, UnitParser, 5, false);
        }

        protected void UnitParser(string[] data)
        {
            CharSkillData itemAttribute = new CharSkillData();
            itemAttribute.ID = data[0];
            itemAttribute.Type = int.Parse(data[1]);
            itemAttribute.Param = int.Parse(data[2]);

            // When an ID repeats, the first row stays and later ones are dropped silently, but a
            // dropped row can still fill MobType or Immunity below.
            if (!Data.ContainsKey(itemAttribute.ID))
            {
                Data.Add(itemAttribute.ID, itemAttribute);
            }

            // Example: row S1,1,7 sets MobType[7] = S1, and a later type-1 row with param 7 leaves
            // it unchanged.
            if (itemAttribute.Type == 1 && !MobType.ContainsKey(itemAttribute.Param))
            {
                MobType[itemAttribute.Param] = itemAttribute.ID;
            }


            if (itemAttribute.Type == 2 && !Immunity.ContainsKey(itemAttribute.Param))
            {
                Immunity[itemAttribute.Param] = itemAttribute.ID;
            }
        }
    }
}
