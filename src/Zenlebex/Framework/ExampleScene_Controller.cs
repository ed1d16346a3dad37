/*
 * Scene controller whose only change from the base is preloading the GeneralEffect group before
 * its scene is switched in.
 */
using UnityEngine;
using OBDATEC;
using System;
using System.Runtime;
using System.Runtime.InteropServices;

namespace Zenlebex.Framework
{
    [Guid("69235C0B-470F-4695-9E07-8275BAE60F57")]
    public class ExampleScene_Controller : BaseSceneController 
    {
        protected override void InitPreloadGroupList()
        {
            SetPreloadGroupList(new string[] { "GeneralEffect" });
        }
    }
}
