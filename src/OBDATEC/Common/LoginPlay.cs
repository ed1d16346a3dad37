/*
 * Parses login-play rows from a text stream into LoginPlay records, each holding two groups of
 * drama, audio and text names, keyed by the play ID. FileParser passes each row to UnitParser,
 * which reads columns at their LoginPlayDataType positions and adds the result to the inherited
 * Data collection.
 */
using System;
using System.IO;
using OBDATEC.Common;
using Zenlebex.Framework.Logging;

namespace OBDATEC.Common
{
    public class LoginPlay : BaseData<int, LoginPlay >
    {
        public LoginPlayGroup FirstGroup = new LoginPlayGroup();
        public LoginPlayGroup SecondGroup = new LoginPlayGroup();
        public class LoginPlayGroup
        {
            /// <summary>
            /// All three group fields keep the column text as is; TextID is stored as a string, not
            /// parsed.
            /// </summary>
            public string DramaName;
            public string AudioName;
            public string TextID;
            
        }
        public enum LoginPlayType
        {
            AA = 101,
            AB = 102,
            BA = 201,
            BB = 202,
            CA = 301,
            CB = 302,
        }
        private LoginPlayType _ID;
        public LoginPlayType ID { get { return _ID; } private set { _ID = value; } }

        public enum LoginPlayDataType
        {
            PlayID = 0,
            FirstDramaName = 1,
            FirstAudioName = 2,
            FirstTextID = 3,
            SecondDramaName = 4,
            SecondAudioName = 5,
            SecondTextID = 6,
            /// <summary>
            /// Count is the column total rather than a column, and it is passed to
            /// TxtFileParser.Parse, so a new column needs its entry added before Count.
            /// </summary>
            Count = 7
        }


        protected override void FileParser(Stream streamData)
        {
            if (null == streamData)
            {
                CommonLogger.Error("[GachaPlayData.FileParser] Stream is Null");
            }

            TxtFileParser.Parse(streamData, 1, UnitParser, (int)LoginPlayDataType.Count);
        }

        protected void UnitParser(string[] data)
        {
            LoginPlay temp = new LoginPlay();

            // The cast accepts any integer, so a code such as 103 is kept as an unnamed
            // LoginPlayType value.
            temp.ID = ((LoginPlayType)int.Parse(data[(int)LoginPlayDataType.PlayID]));
            temp.FirstGroup.DramaName = (data[(int)LoginPlayDataType.FirstDramaName]);
            temp.FirstGroup.AudioName = (data[(int)LoginPlayDataType.FirstAudioName]);
            temp.FirstGroup.TextID = (data[(int)LoginPlayDataType.FirstTextID]);
            temp.SecondGroup.DramaName = (data[(int)LoginPlayDataType.SecondDramaName]);
            temp.SecondGroup.AudioName = (data[(int)LoginPlayDataType.SecondAudioName]);
            temp.SecondGroup.TextID = (data[(int)LoginPlayDataType.SecondTextID]);
            // The key is the numeric play code, for example 201 for BA, so int lookups line up
            // with the enum values.
            Data.Add((int)temp.ID, temp);
        }
    }
}
