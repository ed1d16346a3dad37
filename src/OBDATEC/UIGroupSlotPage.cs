/*
 * Declares a UIGroup subclass with no members of its own.
 */
using Zenlebex.Framework.Logging;
using UnityEngine;
using OBDATEC.ClientPlugin;

namespace OBDATEC
{
    public class UIGroupSlotPage : UIGroup
    {
    }
}
