// Stand-in for UnityEngine.PlayerPrefs, the part the ObscuredPrefs stand-in needs: its keys by prefix.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class PlayerPrefs
    {
        internal static List<string> KeysStartingWith(string prefix)
        {
            List<string> keys = new List<string>();
            foreach (string key in Values.Keys)
            {
                if (key.StartsWith(prefix, System.StringComparison.Ordinal))
                {
                    keys.Add(key);
                }
            }
            return keys;
        }
    }
}
