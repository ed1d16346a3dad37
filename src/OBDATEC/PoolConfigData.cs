/*
 * Serializable record of a pool's name, owner and two flags, defaulting to empty strings, false
 * and true.
 */
namespace OBDATEC
{
    using System;

    [Serializable]
    public class PoolConfigData
    {
        public string Name = string.Empty;
        public string Owner = string.Empty;
        public bool DontDestroyOnLoad = false;
        public bool MatchPoolScale = true;
    }
}
