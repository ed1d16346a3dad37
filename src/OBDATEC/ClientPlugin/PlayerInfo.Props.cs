using System.Collections.Generic;

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// The player's values kept by name ("Exp", the mastery experiences, "Class_" + family ID), as
    /// the server last sent them in a PlayerGetValue answer; a value never sent is 0.
    /// </summary>
    public partial class PlayerInfo
    {
        private readonly Dictionary<string, long> _curPropVals = new Dictionary<string, long>();

        public long GetCurPropVal(string key)
        {
            long value;
            return key != null && _curPropVals.TryGetValue(key, out value) ? value : 0;
        }

        private void SetCurPropVal(string key, long value)
        {
            if (key != null)
            {
                _curPropVals[key] = value;
            }
        }
    }
}
