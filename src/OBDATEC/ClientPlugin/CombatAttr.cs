using System.Collections.Generic;

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// One combat-info update from the server: attribute name to its new value.
    /// </summary>
    public class CombatAttr : Dictionary<string, int>
    {
    }
}
