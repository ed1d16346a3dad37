/*
 * Scene controller with no overrides: it preloads nothing and reports SceneType None.
 */
using System;
using System.Runtime;
using System.Runtime.InteropServices;
using UnityEngine;
using OBDATEC;

namespace Zenlebex.Framework
{
    [Guid("FECD8545-76F3-4A2C-ACA0-B6493F20A81E")]
    public class LogoPlayer_Controller : BaseSceneController
    {
    }
}
