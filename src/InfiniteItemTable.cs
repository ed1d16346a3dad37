/*
 * UITable whose Start does nothing and whose Init only calls the base version.
 */
using UnityEngine;
using Zenlebex.Framework.Logging;
using OBDATEC;
using OBDATEC.Common;

public class InfiniteItemTable : UITable
{
    protected override void Start()
    {
    }

    protected override void Init()
    {
        base.Init();
    }
}
